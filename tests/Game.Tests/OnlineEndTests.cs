using UnityEngine;
using Xunit;

/// <summary>
/// The end of an online game: the war won by a move, and a program that quits mid-game. This process
/// hosts the 1862 scenario as the North, the peer joins as the South.
/// </summary>
public class OnlineEndTests : OnlineTest
{
	/// <summary>Data/MapSave_End.xml (as in MapTests): the South's last army, 1 infantry in Tennessee,
	/// next to the North's big army of Kentucky; the South has no train and no gold.</summary>
	[Fact]
	public void TheWinningMoveTakesBothToTheEndingTheHostWonThePeerLost()
	{
		Random.seed = 3;
		HostAndJoin(new string[0], "tests/Game.Tests/Data/MapSave_End", "wait 60 -- Ending", "wait 1", "show", "quit");
		WaitFor("ShopButton [NORMAL]");
		Run("tap 322 459", "wait 0.5", "tap 422 279");
		WaitFor("-- Ending");
		Assert.Contains("text InfoText: Victory! The North has won the war", Screen);
		RunUntilPeerEnds(30);
		Assert.Contains("text InfoText: Defeat! The South has lost the war", PeerOutput);
		Assert.DoesNotContain("has left", PeerOutput);
	}

	[Fact]
	public void WhenThePeerQuitsTheMapTheHostIsToldAndCanHostTheSavedGameAgain()
	{
		HostAndJoin(new string[0], null, "wait 5", "quit");
		WaitFor("text InfoText: The other player has left the game.");
		RunUntilPeerEnds(5);
		Assert.True(Game.m_bDirtyGame);
		Assert.False(Game.m_bIsOnlineGame);
		Assert.False(Network.isServer);
		Run("press InfoYes", "wait 0.1");
		Assert.Equal("Title", Application.loadedLevelName);
		// The saved game is hosted again for the other player to join.
		Run("press ContinueButton", "wait 0.1");
		Assert.True(Network.isServer);
		Assert.Contains("text InfoText: Waiting for the other player...", Screen);
	}

	[Fact]
	public void WhenTheHostQuitsTheMapThePeerIsTold()
	{
		StartPeer("wait 3", "press CloseButton", "press HostButton", "press GoButton", "press ScenarioButton#1", "wait 40 -- Map", "wait 5", "quit");
		Start("Title", "wait 3", "press CloseButton");
		for (int i = 0; i < 300 && Game.GetAvailableServer().Length == 0; i++)
			System.Threading.Thread.Sleep(100);
		Run("press JoinButton");
		WaitFor("-- Map");
		WaitFor("text InfoText: The other player has left the game.");
		RunUntilPeerEnds(5);
		Assert.False(Network.isClient);
		Run("press InfoYes", "wait 0.1");
		Assert.Equal("Title", Application.loadedLevelName);
	}
}
