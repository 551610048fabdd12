using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The mini-games between the two programs: this process hosts (the North), the peer joins (the
/// South), and the game resumes from Data/MapSave_Turn.xml, where a North army waits in North
/// Carolina, next to Georgia's empty station and on the South's railway.
/// </summary>
public class OnlineMiniGameTests : OnlineTest
{
	/// <summary>Hosts with automatic battles off and the save's board, on the side's turn; the peer joins
	/// and runs the commands.</summary>
	private void HostFromSave(ARMY_SIDE side, params string[] peerCommands)
	{
		HostAndJoin(new[] { "press AdvancedButton", "press AutomaticOff", "press ValidateButton" }, "tests/Game.Tests/Data/MapSave_Turn", peerCommands);
		Profile.nSideTurn = side;
	}

	[Fact]
	public void TheNorthStormsTheFortOfGeorgiaAndBothSeeTheResultOnTheMap()
	{
		HostFromSave(ARMY_SIDE.AS_North, "wait 90 -- FortCapture", "wait 20 HelpOk [NORMAL]", "press HelpOk", "wait 2", "show",
			"wait 60 InfoYes [NORMAL]", "show", "press InfoYes", "wait 30 -- Map", "wait 3", "show", "quit");
		WaitFor("ShopButton [NORMAL]");
		Run("tap 722 99", "wait 1", "tap 522 99");
		WaitFor("-- FortCapture");
		WaitFor("HelpOk [NORMAL]");
		Run("press HelpOk");
		// The attacker shoots whatever enemy is out of cover until the fort is taken or his hearts are out.
		for (int i = 0; i < 600 && Screen.Contains("fort: playing"); i++)
		{
			Match tap = Regex.Match(Screen, @": (watch|show|shoot|hide); (tap \d+ \d+)");
			Run(tap.Success ? tap.Groups[2].Value : "wait 0.1");
		}
		string sEnd = Regex.Match(Screen, "fort: (win|lose)").Value;
		WaitFor("InfoYes [NORMAL]");
		Run("press InfoYes");
		WaitFor("-- Map");
		RunUntilPeerEnds(60);

		string sGeorgia = Regex.Match(Screen, @"country Georgia \(14\): (North|South)").Value;
		Assert.Equal(Game.gameContext.m_FortInfo.Fr == FortResult.FR_Att_Complete ? "country Georgia (14): North" : "country Georgia (14): South", sGeorgia);
		Assert.Contains("fort: playing, the human defends", PeerOutput);
		Assert.Contains(sEnd + ", the human defends", PeerOutput);
		Assert.Contains(sGeorgia + ",", PeerOutput.Substring(PeerOutput.LastIndexOf("-- Map")));
		Assert.DoesNotContain("Exception", PeerOutput);
	}

	[Fact]
	public void TheFreeEditionRefusesTheTrainAmbushOnBothSidesAndTheTrainGoesOn()
	{
		HostFromSave(ARMY_SIDE.AS_South, "wait 60 cannot attack trains", "show", "wait 40 Transition: The railways pay", "show", "quit");
		WaitFor("InfoNo [NORMAL]");
		Assert.Contains("Attacking trains is part of the full game", Screen);
		// The peer looks at its screen now and then: the popup stays long enough for it to see.
		Run("wait 2", "press InfoNo");
		RunUntilPeerEnds(60);

		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal(TrainResult.TR_Att_Defeat, Game.gameContext.m_TrainInfo.Tr);
		Assert.Contains("text InfoText: The other player cannot attack trains in the free edition.\nbutton InfoYes [DISABLED]", PeerOutput.Replace("\r", ""));
		Assert.Contains("Transition: The railways pay The South their gold.", PeerOutput);
	}

	[Fact]
	public void BoughtOnBothSidesTheNorthAmbushesTheTrainAndTheSouthsLaunchesReachIt()
	{
		// The purchase, in both players' preferences.
		Directory.CreateDirectory(Path.Combine(m_sUserData, "peer"));
		File.WriteAllText(Path.Combine(m_sUserData, "PlayerPrefs.txt"), "FreemiumVersion=0\n");
		File.WriteAllText(Path.Combine(m_sUserData, "peer", "PlayerPrefs.txt"), "FreemiumVersion=0\n");
		string[] launches = Enumerable.Repeat(new[] { "press ArrowButton0", "press ArrowButton2", "wait 1" }, 30).SelectMany(c => c).ToArray();
		HostFromSave(ARMY_SIDE.AS_South, new[] { "wait 90 -- TrainAttack", "wait 20 HelpOk [NORMAL]", "press HelpOk", "wait 2", "show" }.Concat(launches)
			.Concat(new[] { "wait 60 InfoYes [NORMAL]", "show", "press InfoYes", "wait 30 -- Map", "wait 5", "show", "quit" }).ToArray());
		WaitFor("-- TrainAttack");
		WaitFor("HelpOk [NORMAL]");
		Run("press HelpOk");
		// The attacker shoots whatever launched enemy he can hit until the train is robbed or his hearts are out.
		for (int i = 0; i < 1800 && !Regex.IsMatch(Screen, "train: (win|lose)"); i++)
		{
			Match tap = Regex.Match(Screen, @"(jump|fall|ground)[^;\n]*; (tap \d+ \d+)");
			Run(tap.Success ? tap.Groups[2].Value : "wait 0.1");
		}
		string sEnd = Regex.Match(Screen, "train: (win|lose)").Value;
		Assert.True(ATT_Engine.Instance.GetLaunchCount() > 0);
		WaitFor("InfoYes [NORMAL]");
		Run("press InfoYes");
		WaitFor("-- Map");
		RunUntilPeerEnds(60);

		Assert.Contains("train: playing, the human defends", PeerOutput);
		Assert.Contains(sEnd + ", the human defends", PeerOutput);
		Assert.Contains(Regex.Match(Screen, "text NorthGold: \\d+").Value, PeerOutput.Substring(PeerOutput.LastIndexOf("-- Map")));
		Assert.DoesNotContain("Exception", PeerOutput);
	}
}
