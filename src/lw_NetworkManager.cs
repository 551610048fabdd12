using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hosting, finding and joining online games over the engine's networking: a hosted game listens
/// on the UDPConnection's port and is listed on the master server with its server info.
/// </summary>
public class lw_NetworkManager : MonoBehaviour
{
	public enum lw_NetworkMode
	{
		Lan,
		Internet
	}

	/// <summary>
	/// A listed game and the server info it advertises.
	/// </summary>
	public class lwServerInfo
	{
		public HostData hostData;
		public string sData;
	}

	public delegate bool ConnectDelegate(lwServerInfo serverInfo);
	public delegate T[] ServerInfoConverter<T>(lwServerInfo[] array);

	private string GameType
	{
		get { return GameSingleton.Instance.m_GameSetting.sAppName; }
	}

	private int Port
	{
		get { return GetComponent<UDPConnection>().GetPort(); }
	}

	public bool IsServer()
	{
		return Network.isServer;
	}

	private bool StartServer(lw_NetworkMode NetMode, string sServerInfo, string sRoom)
	{
		if (Network.InitializeServer(1, Port, NetMode == lw_NetworkMode.Internet) != NetworkConnectionError.NoError)
			return false;
		MasterServer.RegisterHost(GameType, sRoom, sServerInfo);
		return true;
	}

	public void Host(lw_NetworkMode NetMode, string sServerInfo, string sRoom)
	{
		StartServer(NetMode, sServerInfo, sRoom);
	}

	private lwServerInfo[] FindServers()
	{
		MasterServer.RequestHostList(GameType);
		List<lwServerInfo> servers = new List<lwServerInfo>();
		foreach (HostData host in MasterServer.PollHostList())
		{
			lwServerInfo server = new lwServerInfo();
			server.hostData = host;
			server.sData = host.comment;
			servers.Add(server);
		}
		return servers.ToArray();
	}

	/// <summary>
	/// Joins the first listed game that the delegate connects to; with none, hosts a game with the
	/// given server info. False when neither could be done.
	/// </summary>
	public bool QuickGame(lw_NetworkMode NetMode, string sServerInfo, string sRoom, ConnectDelegate ConnectToServerDlg)
	{
		foreach (lwServerInfo server in FindServers())
		{
			if (ConnectToServerDlg(server))
				return true;
		}
		return StartServer(NetMode, sServerInfo, sRoom);
	}

	public bool Connect(lw_NetworkMode NetMode, string sIp, HostData hostData)
	{
		NetworkConnectionError error = hostData != null ? Network.Connect(hostData) : Network.Connect(sIp, Port);
		return error == NetworkConnectionError.NoError;
	}

	/// <summary>
	/// Joins the first listed game that answers.
	/// </summary>
	public void Join(lw_NetworkMode NetMode)
	{
		foreach (lwServerInfo server in FindServers())
		{
			if (Connect(NetMode, null, server.hostData))
				return;
		}
	}

	public void CloseClient()
	{
		if (Network.isClient)
			Network.Disconnect();
	}

	public void Disconnect()
	{
		if (Network.isServer)
			MasterServer.UnregisterHost();
		Network.Disconnect();
	}

	public void Reset()
	{
		Disconnect();
	}

	public T[] GetAvailableServer<T>(ServerInfoConverter<T> converter)
	{
		return converter(FindServers());
	}
}
