using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The online game between two programs on this machine: this test process hosts, a second Host
/// program joins over loopback, as two terminals would. Then the rules they rest on.
/// </summary>
public class OnlineTests : GameTest
{
	private readonly string m_sMasterServer = Path.Combine(Path.GetTempPath(), "game-ms-" + Guid.NewGuid().ToString("N"));

	[Fact]
	public void HostAndJoinReachTheMap()
	{
		Environment.SetEnvironmentVariable("GAME_MASTER_SERVER", m_sMasterServer);
		string sJoinData = m_sUserData + "-join";
		string sScript = Path.Combine(m_sUserData, "join.txt");
		File.WriteAllLines(sScript, new[] { "wait 3", "press CloseButton", "press JoinButton", "wait 20", "show", "quit" });
		try
		{
			Start("Title", "wait 3", "press CloseButton", "press HostButton", "press GoButton", "press ScenarioButton#1", "wait 11");
			Assert.True(Network.isServer);
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" Title --script \"" + sScript + "\"");
			start.WorkingDirectory = Directory.GetCurrentDirectory();
			start.RedirectStandardOutput = true;
			start.Environment["GAME_USER_DATA"] = sJoinData;
			start.Environment["GAME_MASTER_SERVER"] = m_sMasterServer;
			using (Process joiner = Process.Start(start))
			{
				string sJoined = null;
				joiner.OutputDataReceived += (s, e) => { if (e.Data != null) lock (this) sJoined += e.Data + "\n"; };
				joiner.BeginOutputReadLine();
				for (int i = 0; i < 40 * 30 && !joiner.HasExited; i++)
					Player.Frame();
				Assert.True(joiner.WaitForExit(30000));
				joiner.WaitForExit();
				Assert.Equal("Map", Application.loadedLevelName);
				Assert.Equal(ControllerMode.Ctrl_P1, GameSingleton.Instance.GetMapInfo().NorthCtrl);
				Assert.Equal(ARMY_SIDE.AS_North, GameSingleton.Instance.gameContext.m_NetInfo.GetServerSide());
				Assert.Contains("-- Map", sJoined);
				Assert.Contains("text Turn: The North", sJoined);
				Assert.Contains("text Date: April 1862", sJoined);
			}
		}
		finally
		{
			Network.Disconnect();
			Environment.SetEnvironmentVariable("GAME_MASTER_SERVER", null);
			if (Directory.Exists(sJoinData))
				Directory.Delete(sJoinData, true);
			if (Directory.Exists(m_sMasterServer))
				Directory.Delete(m_sMasterServer, true);
		}
	}

	[Fact]
	public void ServerInfoStringBothWays()
	{
		ServerInfo info = new ServerInfo("host", true, 5, 2, 0, 15, true);
		info.nGameVersion = 1;
		ServerInfo back = ServerInfo.DecodeString(info.GetEncodedString());
		Assert.Equal(info.GetEncodedString(), back.GetEncodedString());
		Assert.True(back.bJoinNordist);
		Assert.Equal(15, back.nDate);
	}

	[Fact]
	public void BothProgramsAgreeOnTheSides()
	{
		Start("Title");
		GameSingleton gs = GameSingleton.Instance;
		// The server plays the South: its info says the server is not North.
		ServerInfo info = new ServerInfo("host", false, 0, 2, 0, 0, true);
		gs.gameContext.m_NetInfo.SetInfo(info, true);
		Assert.Equal(ARMY_SIDE.AS_South, gs.gameContext.m_NetInfo.GetServerSide());
		// The client, reading the same info, takes the North in its hands and leaves the South to the server.
		MapInfo minfo = gs.GetMapInfo();
		minfo.ApplyServerInfo(info);
		Assert.Equal(ControllerMode.Ctrl_P1, minfo.NorthCtrl);
		Assert.Equal(ControllerMode.Ctrl_IA, minfo.SouthCtrl);
		Assert.Equal(GameDifficulty.GDiff_Hard, minfo.SouthDifficulty);
	}

	[Fact]
	public void RpcArgumentsRoundTrip()
	{
		Type network = typeof(Network);
		MethodInfo write = network.GetMethod("WriteValue", BindingFlags.NonPublic | BindingFlags.Static);
		MethodInfo read = network.GetMethod("ReadValue", BindingFlags.NonPublic | BindingFlags.Static);
		object[] values = { 7, 2.5f, true, "a;b#c", new Vector2(1, 2), new Vector3(1, 2, 3), new Quaternion(0, 0, 0, 1), Network.AllocateViewID(), Network.player };
		MemoryStream ms = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(ms);
		foreach (object value in values)
			write.Invoke(null, new object[] { writer, value });
		BinaryReader reader = new BinaryReader(new MemoryStream(ms.ToArray()));
		foreach (object value in values)
			Assert.Equal(value.ToString(), read.Invoke(null, new object[] { reader }).ToString());
	}
}
