using UnityEngine;
using Xunit;

/// <summary>A battle between the two players of an online game: the server runs it, the client shows it and
/// sends its taps.</summary>
public class OnlineBattleTests : OnlineTest
{
	/// <summary>The server's North attacks the client's South on a small board (Data/MapSave_Battle.xml, loaded
	/// while the server waits for the client). The client sees the server's soldiers; its tap selects its cavalry
	/// on the server and its retreat ends the battle; both maps show Tennessee taken and the South in Mississippi.</summary>
	[Fact]
	public void TheClientRetreatsFromTheServersAttack()
	{
		Random.seed = 2;
		HostAndJoin(new[] { "press AdvancedButton", "press AttacksOff", "press WeatherOff", "press ReinforcementOff", "press AutomaticOff", "press ValidateButton" }, "tests/Game.Tests/Data/MapSave_Battle",
			"wait 40 Tact_RetreatButton", "wait 5", "show", "tap 819 352", "wait 1",
			"press Tact_RetreatButton", "wait 1", "show", "wait 30 TurnSide", "wait 2", "show", "quit");
		WaitFor("highlighted");
		Run("tap 322 459", "wait 0.5", "tap 422 279");
		WaitFor("army right (defender) South: 3 soldiers");
		WaitFor("hud right: cavalry");
		WaitFor("TurnSide");
		RunUntilPeerEnds(30);
		Assert.Contains("country Tennessee (10): North, army North small (2 inf, 1 cav, 0 art) played", Screen);
		Assert.Contains("country Mississippi (13): South, army South small (2 inf, 1 cav, 0 art)", Screen);
		Assert.Contains("South cavalry: 1 soldiers; tap 819 352", PeerOutput);
		Assert.Contains("hud right: cavalry", PeerOutput);
		Assert.Contains("text BattleTransition: The South retreat!", PeerOutput);
		Assert.Contains("country Tennessee (10): North, army North small", PeerOutput);
		Assert.Contains("country Mississippi (13): South, army South small", PeerOutput);
	}
}
