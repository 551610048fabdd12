using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The online game between two programs on this machine: the test process plays one side, a second
/// Host program (the peer) the other over loopback, as two terminals would.
/// </summary>
public abstract class OnlineTest : GameTest
{
	private readonly string m_sMasterServer = Path.Combine(Path.GetTempPath(), "game-ms-" + Guid.NewGuid().ToString("N"));
	private Process m_Peer;
	private readonly StringBuilder m_PeerOutput = new StringBuilder();

	protected OnlineTest()
	{
		Environment.SetEnvironmentVariable("GAME_MASTER_SERVER", m_sMasterServer);
	}

	/// <summary>Starts the peer at the Title with its own player data, running the commands.</summary>
	protected void StartPeer(params string[] commands)
	{
		string sScript = Path.Combine(m_sUserData, "peer.txt");
		File.WriteAllLines(sScript, commands);
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" Title --script \"" + sScript + "\"");
		start.WorkingDirectory = Directory.GetCurrentDirectory();
		start.RedirectStandardOutput = true;
		start.RedirectStandardError = true;
		start.Environment["GAME_USER_DATA"] = Path.Combine(m_sUserData, "peer");
		start.Environment["GAME_MASTER_SERVER"] = m_sMasterServer;
		m_Peer = Process.Start(start);
		m_Peer.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_PeerOutput) m_PeerOutput.AppendLine(e.Data); };
		m_Peer.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (m_PeerOutput) m_PeerOutput.AppendLine(e.Data); };
		m_Peer.BeginOutputReadLine();
		m_Peer.BeginErrorReadLine();
	}

	/// <summary>Hosts the 1862 scenario (the North) with the settings' presses between Host and Go, puts
	/// the save (if any) in the waiting host's profile (a game resumed: no help, no intro), lets the
	/// peer join (the South) and run the commands once on the map.</summary>
	protected void HostAndJoin(string[] settings, string sSave, params string[] peerCommands)
	{
		Start("Title", "wait 3", "press CloseButton", "press HostButton");
		Run(settings);
		Run("press GoButton", "press ScenarioButton#1", "wait 11");
		Assert.True(Network.isServer);
		if (sSave != null)
			Profile.LoadFile(sSave);
		StartPeer(new[] { "wait 3", "press CloseButton", "press JoinButton", "wait 60 -- Map" }.Concat(peerCommands).ToArray());
	}

	/// <summary>What the peer has printed so far, its errors too.</summary>
	protected string PeerOutput
	{
		get { lock (m_PeerOutput) return m_PeerOutput.ToString(); }
	}

	/// <summary>Runs this side's frames until the peer has ended (at most fSeconds).</summary>
	protected void RunUntilPeerEnds(float fSeconds)
	{
		for (int i = (int)(fSeconds * 30); i > 0 && !m_Peer.HasExited; i--)
			Player.Frame();
		Assert.True(m_Peer.WaitForExit(10000));
		m_Peer.WaitForExit();
	}

	public override void Dispose()
	{
		if (m_Peer != null && !m_Peer.HasExited)
			m_Peer.Kill();
		Network.Disconnect();
		Environment.SetEnvironmentVariable("GAME_MASTER_SERVER", null);
		if (Directory.Exists(m_sMasterServer))
			Directory.Delete(m_sMasterServer, true);
		base.Dispose();
	}
}

/// <summary>Host and join, then the rules that the online game rests on.</summary>
public class OnlineTests : OnlineTest
{
	[Fact]
	public void HostAndJoinReachTheMap()
	{
		HostAndJoin(new string[0], null, "wait 2", "show", "quit");
		RunUntilPeerEnds(40);
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal(ControllerMode.Ctrl_P1, Profile.NorthCtrl);
		Assert.Equal(ARMY_SIDE.AS_North, Game.gameContext.m_NetInfo.GetServerSide());
		Assert.Contains("-- Map", PeerOutput);
		Assert.Contains("text Turn: The North", PeerOutput);
		Assert.Contains("text Date: April 1862", PeerOutput);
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
	public void AJoinWithNoGameListedHostsAndPlaysTheServerSide()
	{
		Start("Title", "wait 3", "press CloseButton", "press JoinButton");
		Assert.True(Network.isServer);
		ARMY_SIDE serverSide = Game.gameContext.m_NetInfo.GetServerSide();
		Assert.Equal(ControllerMode.Ctrl_P1, serverSide == ARMY_SIDE.AS_North ? Profile.NorthCtrl : Profile.SouthCtrl);
		Assert.Equal(ControllerMode.Ctrl_IA, serverSide == ARMY_SIDE.AS_North ? Profile.SouthCtrl : Profile.NorthCtrl);
	}
}
