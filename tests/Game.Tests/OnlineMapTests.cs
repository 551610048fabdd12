using System.Linq;
using Xunit;

/// <summary>The mirrored map: each program plays its own turns and sees the other's.</summary>
public class OnlineMapTests : OnlineTest
{
	[Fact]
	public void EachSideMovesOnItsOwnTurnAndTheOtherSeesTheMove()
	{
		// The peer (South) presses the shared popups, then on its turn moves Mississippi to the neutral Arkansas and ends it.
		HostAndJoin(new[] { "press AdvancedButton", "press AttacksOff", "press WeatherOff", "press TreasureOff", "press ReinforcementOff", "press ValidateButton" }, null,
			"wait 10 HelpOk", "press HelpOk", "wait 20 InfoYes", "wait 6", "press InfoYes",
			"wait 90 SkipButton [NORMAL]", "show", "tap 322 99", "wait 0.5", "tap 122 279", "wait 8", "show", "press SkipButton", "wait 30 Turn: The North", "show", "quit");
		WaitFor("-- Map");
		WaitFor("button HelpOk");
		Run("press HelpOk");
		WaitFor("button InfoYes");
		Run("wait 6", "press InfoYes");
		WaitFor("button SkipButton [NORMAL]");
		Run("tap 722 459", "wait 0.5", "tap 722 639");
		WaitFor("country Pennsylvania (3): North, army North standard (6 inf, 3 cav, 2 art) played");
		Run("press SkipButton");
		WaitFor("button SkipButton [DISABLED]");
		// The South's turn is the peer's: this side's taps move nothing.
		Run("wait 1", "tap 722 279", "wait 0.5", "tap 722 459", "wait 1");
		WaitFor("country Arkansas (9): South, army South small (4 inf, 2 cav, 2 art) played");
		RunUntilPeerEnds(40);
		Assert.Equal(ARMY_SIDE.AS_North, Game.GetSideTurn());
		Assert.Equal(11, Profile.ArmyArray.Single(army => army.nSide == ARMY_SIDE.AS_South && army.nInf == 6).nMapId);
		Assert.Contains("country Pennsylvania (3): North, army North standard;", PeerOutput);
		Assert.Contains("button SkipButton [NORMAL]", PeerOutput);
		// After its move, the peer's screen shows the army played there and no longer the turn's transition banner.
		string sAfterMove = PeerOutput.Split("-- Map")[2];
		Assert.Contains("country Arkansas (9): South, army South small played;", sAfterMove);
		Assert.DoesNotContain("text Transition:", sAfterMove);
		Assert.Contains("text Date: May 1862", PeerOutput);
	}
}
