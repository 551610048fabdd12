// Stand-in for the engine's legacy networking. Offline it answers as the engine does when not
// connected: nothing is instantiated over the network and an RPC goes nowhere. A server can be
// started, but no peer ever connects, and no master server is reached: its host list stays empty.
using System;

namespace UnityEngine
{
	public enum RPCMode
	{
		Server = 0,
		Others = 1,
		OthersBuffered = 5,
		All = 2,
		AllBuffered = 6
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute
	{
	}

	public struct NetworkPlayer
	{
		public string ipAddress
		{
			get { return "127.0.0.1"; }
		}
	}

	public struct NetworkViewID
	{
		internal int m_nId;

		public override string ToString()
		{
			return "NetworkViewID " + m_nId;
		}
	}

	public enum NetworkConnectionError
	{
		NoError = 0,
		ConnectionFailed = 15
	}

	public class HostData
	{
		public string gameType;
		public string gameName;
		public string comment;
		public string[] ip = new string[0];
		public int port;
	}

	/// <summary>No master server is reachable: a registration goes nowhere and the host list is empty.</summary>
	public static class MasterServer
	{
		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
		}

		public static void UnregisterHost()
		{
		}

		public static void RequestHostList(string gameTypeName)
		{
		}

		public static HostData[] PollHostList()
		{
			return new HostData[0];
		}
	}

	public class NetworkView : Behaviour
	{
		public NetworkViewID viewID;

		public static NetworkView Find(NetworkViewID viewID)
		{
			foreach (Object found in Object.FindObjectsOfType(typeof(NetworkView)))
				if (((NetworkView)found).viewID.m_nId == viewID.m_nId)
					return (NetworkView)found;
			return null;
		}

		/// <summary>Not connected: the call goes nowhere.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
		}
	}

	public static class Network
	{
		private static int s_nLastViewId;
		private static bool s_bServer;

		public static bool isServer
		{
			get { return s_bServer; }
		}

		public static bool isClient
		{
			get { return false; }
		}

		/// <summary>The connected peers: none connects here.</summary>
		public static NetworkPlayer[] connections
		{
			get { return new NetworkPlayer[0]; }
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			s_bServer = true;
			return NetworkConnectionError.NoError;
		}

		/// <summary>No peer answers here.</summary>
		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			return NetworkConnectionError.ConnectionFailed;
		}

		public static NetworkConnectionError Connect(HostData hostData)
		{
			return NetworkConnectionError.ConnectionFailed;
		}

		public static void Disconnect()
		{
			s_bServer = false;
		}

		public static NetworkPlayer player
		{
			get { return new NetworkPlayer(); }
		}

		public static NetworkViewID AllocateViewID()
		{
			NetworkViewID id = new NetworkViewID();
			id.m_nId = ++s_nLastViewId;
			return id;
		}

		/// <summary>Not connected: fails as the engine does, and returns null.</summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Debug.LogError("Failed Network.Instantiate because we are not connected.");
			return null;
		}

		public static void Destroy(NetworkViewID viewID)
		{
			NetworkView view = NetworkView.Find(viewID);
			if (view != null)
				Object.Destroy(view.gameObject);
		}

		public static void Destroy(Object gameObject)
		{
			Object.Destroy(gameObject);
		}

		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
		}

		public static void RemoveRPCs(NetworkPlayer playerID)
		{
		}
	}
}
