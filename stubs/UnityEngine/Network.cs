// Stand-in for the engine's legacy networking, carried for real between two running programs on this
// machine over loopback TCP: one server and one client. Network.InitializeServer listens on the given
// port; Network.Connect joins it. The connection and disconnection messages are sent to every script
// of the scene (OnServerInitialized, OnPlayerConnected, OnConnectedToServer, OnPlayerDisconnected,
// OnDisconnectedFromServer, OnFailedToConnect); NetworkView.RPC calls the method of that name, with
// its arguments (int, float, bool, string, Vector2/3, Quaternion, NetworkViewID, NetworkPlayer), on
// the scripts of the NetworkView of the same view id on the other side; the Buffered modes are kept by
// the server and sent to a peer that connects later; Network.Instantiate and Network.Destroy act on
// both sides with the same view id; a view sends its state to the other side's copy (its Transform's local
// values, or what the script that it observes writes in OnSerializeNetworkView). What arrives is read
// once a frame (Player.Frame), and a message that loads a level holds the rest until the level is
// loaded, as the engine's message queue does.
// Network.Disconnect, and the end of the program, tell the other side before closing: a client so told
// gets OnDisconnectedFromServer(Disconnected), a server OnPlayerDisconnected; a connection that ends
// untold (the peer's program killed) gives the client LostConnection. The side that disconnects gets
// OnDisconnectedFromServer(Disconnected) too, server or client.
//
// View ids: an id allocated while a scene loads (a script's Awake in the scene) is the same on both
// sides (the scene's index and the order of allocation), as the engine's scene views are; one given to
// an object kept across levels (DontDestroyOnLoad) is numbered in the order of such objects; any other
// is unique to the side that allocates it.
//
// The master server is not rebuilt: MasterServer keeps a plain file per hosted game in a folder
// (the environment variable GAME_MASTER_SERVER, else game-master-server in the temporary folder),
// which the other program lists.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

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

	public enum NetworkPeerType
	{
		Disconnected = 0,
		Server = 1,
		Client = 2,
		Connecting = 3
	}

	public enum NetworkDisconnection
	{
		LostConnection = 20,
		Disconnected = 19
	}

	/// <summary>A peer: 0 is the server, 1 the client.</summary>
	public struct NetworkPlayer
	{
		internal int m_nIndex;

		internal NetworkPlayer(int nIndex)
		{
			m_nIndex = nIndex;
		}

		/// <summary>This machine's address: both peers run on it.</summary>
		public string ipAddress
		{
			get { return IPAddress.Loopback.ToString(); }
		}

		public override string ToString()
		{
			return m_nIndex.ToString();
		}

		public static bool operator ==(NetworkPlayer a, NetworkPlayer b)
		{
			return a.m_nIndex == b.m_nIndex;
		}

		public static bool operator !=(NetworkPlayer a, NetworkPlayer b)
		{
			return a.m_nIndex != b.m_nIndex;
		}

		public override bool Equals(object obj)
		{
			return obj is NetworkPlayer p && p.m_nIndex == m_nIndex;
		}

		public override int GetHashCode()
		{
			return m_nIndex;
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

	/// <summary>The state of an observed script, written on the side that owns the view and read on
	/// the other.</summary>
	public class BitStream
	{
		private readonly BinaryWriter m_Writer;
		private readonly BinaryReader m_Reader;

		internal BitStream(BinaryWriter writer, BinaryReader reader)
		{
			m_Writer = writer;
			m_Reader = reader;
		}

		public bool isWriting
		{
			get { return m_Writer != null; }
		}

		public bool isReading
		{
			get { return m_Reader != null; }
		}

		public void Serialize(ref Vector3 value)
		{
			if (isWriting)
				Network.WriteValue(m_Writer, value);
			else
				value = (Vector3)Network.ReadValue(m_Reader);
		}

		public void Serialize(ref Quaternion value)
		{
			if (isWriting)
				Network.WriteValue(m_Writer, value);
			else
				value = (Quaternion)Network.ReadValue(m_Reader);
		}
	}

	public struct NetworkMessageInfo
	{
		public NetworkView networkView;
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

	/// <summary>Not the engine's master server: a plain file per hosted game, in the folder named by
	/// GAME_MASTER_SERVER (else game-master-server in the temporary folder), lists the games hosted on
	/// this machine to the other program. A file is removed when its game is unregistered, when its
	/// program disconnects or ends, and is ignored once its program is gone.</summary>
	public static class MasterServer
	{
		private static string s_sRegistered;
		private static HostData[] s_HostList = new HostData[0];

		private static string Folder
		{
			get
			{
				string sPath = Environment.GetEnvironmentVariable("GAME_MASTER_SERVER");
				if (string.IsNullOrEmpty(sPath))
					sPath = Path.Combine(Path.GetTempPath(), "game-master-server");
				Directory.CreateDirectory(sPath);
				return sPath;
			}
		}

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			if (!Network.isServer)
				return;
			UnregisterHost();
			s_sRegistered = Path.Combine(Folder, "host-" + Network.ListenPort + ".txt");
			File.WriteAllLines(s_sRegistered, new string[] { gameTypeName, gameName, comment, Network.player.ipAddress, Network.ListenPort.ToString(), Environment.ProcessId.ToString() });
		}

		public static void UnregisterHost()
		{
			if (s_sRegistered != null && File.Exists(s_sRegistered))
				File.Delete(s_sRegistered);
			s_sRegistered = null;
		}

		public static void RequestHostList(string gameTypeName)
		{
			List<HostData> hosts = new List<HostData>();
			foreach (string sFile in Directory.GetFiles(Folder, "host-*.txt"))
			{
				string[] lines;
				try
				{
					lines = File.ReadAllLines(sFile);
				}
				catch (IOException)
				{
					continue;
				}
				if (lines.Length < 6 || lines[0] != gameTypeName || !IsAlive(int.Parse(lines[5])) || int.Parse(lines[5]) == Environment.ProcessId)
					continue;
				hosts.Add(new HostData { gameType = lines[0], gameName = lines[1], comment = lines[2], ip = new string[] { lines[3] }, port = int.Parse(lines[4]) });
			}
			s_HostList = hosts.ToArray();
		}

		private static bool IsAlive(int nPid)
		{
			try
			{
				return !Process.GetProcessById(nPid).HasExited;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		public static HostData[] PollHostList()
		{
			return s_HostList;
		}
	}

	public class NetworkView : Behaviour
	{
		internal NetworkViewID m_ViewID;

		/// <summary>What the view sends to the other side: null for its Transform, else a script whose
		/// OnSerializeNetworkView(BitStream, NetworkMessageInfo) writes and reads the state.</summary>
		public Component observed;

		/// <summary>An allocated id is settled when it is given to a view (see the top of the file).</summary>
		public NetworkViewID viewID
		{
			get { return m_ViewID; }
			set { m_ViewID = Network.SettleViewID(this, value); }
		}

		public static NetworkView Find(NetworkViewID viewID)
		{
			foreach (GameObject go in Player.SceneObjects)
				foreach (Component comp in go.m_Components)
					if (comp is NetworkView view && !comp.m_bDestroyed && view.m_ViewID.m_nId == viewID.m_nId)
						return view;
			return null;
		}

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			Network.SendRPC(this, name, mode, args ?? new object[0]);
		}
	}

	public static class Network
	{
		private const byte MSG_WELCOME = 1, MSG_RPC = 2, MSG_INSTANTIATE = 3, MSG_DESTROY = 4, MSG_STATE = 5, MSG_BYE = 6;
		private const int ALLOCATED = 1 << 30, KEPT_BASE = 1000, SCENE_BASE = 100000, OWNER_BASE = 10000000;

		private sealed class Peer
		{
			public TcpClient m_Tcp;
			public Stream m_Stream;
			public NetworkPlayer m_Player;
			public bool m_bClosed;
			public bool m_bTold;
		}

		private sealed class Incoming
		{
			public Peer m_From;
			public byte[] m_Data;
		}

		private static TcpListener s_Listener;
		private static Peer s_Peer;
		private static NetworkPeerType s_PeerType = NetworkPeerType.Disconnected;
		private static NetworkPlayer s_Me;
		private static int s_nListenPort;
		private static int s_nLastViewId, s_nKeptViews, s_nSceneViews, s_nSceneIndex = -1;
		private static readonly ConcurrentQueue<Incoming> s_Inbox = new ConcurrentQueue<Incoming>();
		private static readonly List<byte[]> s_Buffered = new List<byte[]>();
		private static readonly List<KeyValuePair<int, byte[]>> s_BufferedOwners = new List<KeyValuePair<int, byte[]>>();
		private static bool s_bExitHooked;
		private static readonly Dictionary<int, byte[]> s_SentStates = new Dictionary<int, byte[]>();

		public static bool isMessageQueueRunning = true;

		public static bool isServer
		{
			get { return s_PeerType == NetworkPeerType.Server; }
		}

		public static bool isClient
		{
			get { return s_PeerType == NetworkPeerType.Client; }
		}

		/// <summary>True while a server listens or a client is connected or connecting: the frame loop
		/// then keeps to real time, so that the two programs meet.</summary>
		public static bool IsOpen
		{
			get { return s_PeerType != NetworkPeerType.Disconnected; }
		}

		internal static int ListenPort
		{
			get { return s_nListenPort; }
		}

		/// <summary>The connected peers: the client on the server, the server on the client.</summary>
		public static NetworkPlayer[] connections
		{
			get
			{
				if (s_Peer == null || s_Peer.m_bClosed || s_PeerType == NetworkPeerType.Connecting)
					return new NetworkPlayer[0];
				return new NetworkPlayer[] { s_Peer.m_Player };
			}
		}

		public static NetworkPlayer player
		{
			get { return s_Me; }
		}

		#region Connecting
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			Disconnect();
			try
			{
				s_Listener = new TcpListener(IPAddress.Loopback, listenPort);
				s_Listener.Start();
			}
			catch (SocketException e)
			{
				s_Listener = null;
				Debug.LogError("Network.InitializeServer: " + e.Message);
				return NetworkConnectionError.ConnectionFailed;
			}
			HookExit();
			s_nListenPort = listenPort;
			s_PeerType = NetworkPeerType.Server;
			s_Me = new NetworkPlayer(0);
			Player.SendToAll("OnServerInitialized", null);
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			Disconnect();
			TcpClient tcp = new TcpClient();
			try
			{
				if (!tcp.ConnectAsync(IP, remotePort).Wait(3000))
					throw new SocketException((int)SocketError.TimedOut);
			}
			catch (Exception e)
			{
				tcp.Dispose();
				Debug.LogWarning("Network.Connect " + IP + ":" + remotePort + ": " + (e.InnerException ?? e).Message);
				Player.SendToAll("OnFailedToConnect", new object[] { NetworkConnectionError.ConnectionFailed });
				return NetworkConnectionError.ConnectionFailed;
			}
			HookExit();
			s_PeerType = NetworkPeerType.Connecting;
			s_Me = new NetworkPlayer(1);
			s_Peer = Open(tcp, new NetworkPlayer(0));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData hostData)
		{
			return Connect(hostData.ip.Length > 0 ? hostData.ip[0] : IPAddress.Loopback.ToString(), hostData.port);
		}

		public static void Disconnect()
		{
			MasterServer.UnregisterHost();
			bool bWasOpen = s_PeerType == NetworkPeerType.Server || s_PeerType == NetworkPeerType.Client;
			if (s_Peer != null)
				Leave(s_Peer);
			s_Peer = null;
			if (s_Listener != null)
				s_Listener.Stop();
			s_Listener = null;
			s_PeerType = NetworkPeerType.Disconnected;
			s_Buffered.Clear();
			s_BufferedOwners.Clear();
			s_SentStates.Clear();
			while (s_Inbox.TryDequeue(out _))
			{
			}
			if (bWasOpen)
				Player.SendToAll("OnDisconnectedFromServer", new object[] { NetworkDisconnection.Disconnected });
		}

		private static void HookExit()
		{
			if (s_bExitHooked)
				return;
			s_bExitHooked = true;
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { MasterServer.UnregisterHost(); if (s_Peer != null) Leave(s_Peer); };
		}

		private static Peer Open(TcpClient tcp, NetworkPlayer who)
		{
			tcp.NoDelay = true;
			Peer peer = new Peer { m_Tcp = tcp, m_Stream = tcp.GetStream(), m_Player = who };
			Thread reader = new Thread(() => Read(peer));
			reader.IsBackground = true;
			reader.Start();
			return peer;
		}

		/// <summary>Tells the other side that this one leaves, then closes.</summary>
		private static void Leave(Peer peer)
		{
			Write(peer, new byte[] { MSG_BYE });
			Close(peer);
		}

		private static void Close(Peer peer)
		{
			peer.m_bClosed = true;
			try
			{
				peer.m_Tcp.Close();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>The reader of a peer's messages, on its own thread: each message is queued whole
		/// for the frame; an empty one marks the end of the connection.</summary>
		private static void Read(Peer peer)
		{
			BinaryReader reader = new BinaryReader(peer.m_Stream);
			try
			{
				while (true)
				{
					int nLength = reader.ReadInt32();
					s_Inbox.Enqueue(new Incoming { m_From = peer, m_Data = reader.ReadBytes(nLength) });
				}
			}
			catch (Exception)
			{
			}
			s_Inbox.Enqueue(new Incoming { m_From = peer, m_Data = null });
		}

		private static void Write(Peer peer, byte[] data)
		{
			if (peer == null || peer.m_bClosed)
				return;
			try
			{
				byte[] frame = new byte[data.Length + 4];
				BitConverter.GetBytes(data.Length).CopyTo(frame, 0);
				data.CopyTo(frame, 4);
				peer.m_Stream.Write(frame, 0, frame.Length);
			}
			catch (Exception)
			{
				Close(peer);
			}
		}
		#endregion

		#region The frame
		/// <summary>Run at the start of each frame: takes a waiting client, then runs what has arrived,
		/// stopping after a message that loads a level.</summary>
		internal static void Poll()
		{
			SendStates();
			if (s_Listener != null && s_PeerType == NetworkPeerType.Server && s_Listener.Pending())
			{
				TcpClient tcp = s_Listener.AcceptTcpClient();
				if (s_Peer != null && !s_Peer.m_bClosed)
					tcp.Close();
				else
				{
					s_Peer = Open(tcp, new NetworkPlayer(1));
					Write(s_Peer, new byte[] { MSG_WELCOME });
					foreach (byte[] buffered in s_Buffered)
						Write(s_Peer, buffered);
					Player.SendToAll("OnPlayerConnected", new object[] { s_Peer.m_Player });
				}
			}
			Incoming msg;
			while (isMessageQueueRunning && !Player.LevelPending && s_Inbox.TryPeek(out msg))
			{
				s_Inbox.TryDequeue(out msg);
				if (msg.m_From != s_Peer)
					continue;
				if (msg.m_Data == null)
					Lost(msg.m_From);
				else
					Receive(msg.m_From, msg.m_Data);
			}
		}

		private static void Lost(Peer peer)
		{
			Close(peer);
			s_Peer = null;
			if (s_PeerType == NetworkPeerType.Server)
				Player.SendToAll("OnPlayerDisconnected", new object[] { peer.m_Player });
			else if (s_PeerType == NetworkPeerType.Connecting)
			{
				s_PeerType = NetworkPeerType.Disconnected;
				Player.SendToAll("OnFailedToConnect", new object[] { NetworkConnectionError.ConnectionFailed });
			}
			else if (s_PeerType == NetworkPeerType.Client)
			{
				s_PeerType = NetworkPeerType.Disconnected;
				Player.SendToAll("OnDisconnectedFromServer", new object[] { peer.m_bTold ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection });
			}
		}

		private static void Receive(Peer from, byte[] data)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(data));
			switch (reader.ReadByte())
			{
				case MSG_WELCOME:
					s_PeerType = NetworkPeerType.Client;
					Player.SendToAll("OnConnectedToServer", null);
					break;
				case MSG_BYE:
					from.m_bTold = true;
					break;
				case MSG_RPC:
				{
					int nViewId = reader.ReadInt32();
					string sName = reader.ReadString();
					object[] args = new object[reader.ReadInt32()];
					for (int i = 0; i < args.Length; i++)
						args[i] = ReadValue(reader);
					if (isServer && (RPCMode)reader.ReadByte() is RPCMode mode && ((int)mode & 4) != 0)
						s_BufferedOwners.Add(new KeyValuePair<int, byte[]>(from.m_Player.m_nIndex, data));
					Call(nViewId, sName, args);
					break;
				}
				case MSG_INSTANTIATE:
				{
					string sPrefab = reader.ReadString();
					int nViewId = reader.ReadInt32();
					Vector3 pos = (Vector3)ReadValue(reader);
					Quaternion rot = (Quaternion)ReadValue(reader);
					Object prefab = Player.FindPrefab(sPrefab);
					if (prefab == null)
						Debug.LogError("Network.Instantiate: no prefab " + sPrefab);
					else
						Spawn(prefab, nViewId, pos, rot);
					break;
				}
				case MSG_STATE:
				{
					NetworkView view = NetworkView.Find(new NetworkViewID { m_nId = reader.ReadInt32() });
					if (view != null)
						Serialize(view, new BitStream(null, reader));
					break;
				}
				case MSG_DESTROY:
				{
					NetworkViewID id = new NetworkViewID { m_nId = reader.ReadInt32() };
					NetworkView view = NetworkView.Find(id);
					if (view != null)
						Object.Destroy(view.gameObject);
					break;
				}
			}
		}
		#endregion

		/// <summary>The state of the views that this side made with Network.Instantiate, sent to the other
		/// side whenever it has changed (see Serialize).</summary>
		private static void SendStates()
		{
			if (!IsConnected)
				return;
			int nBase = OWNER_BASE * (s_Me.m_nIndex + 1);
			foreach (GameObject go in Player.SceneObjects)
				foreach (Component comp in go.m_Components)
				{
					if (!(comp is NetworkView view) || comp.m_bDestroyed || view.m_ViewID.m_nId < nBase || view.m_ViewID.m_nId >= nBase + OWNER_BASE)
						continue;
					MemoryStream state = new MemoryStream();
					Serialize(view, new BitStream(new BinaryWriter(state), null));
					byte[] sent, data = state.ToArray();
					if (s_SentStates.TryGetValue(view.m_ViewID.m_nId, out sent) && ((ReadOnlySpan<byte>)sent).SequenceEqual(data))
						continue;
					s_SentStates[view.m_ViewID.m_nId] = data;
					MemoryStream ms = new MemoryStream();
					BinaryWriter writer = new BinaryWriter(ms);
					writer.Write(MSG_STATE);
					writer.Write(view.m_ViewID.m_nId);
					writer.Write(data);
					Write(s_Peer, ms.ToArray());
				}
		}

		/// <summary>Writes or reads the state of a view: what its observed script writes in
		/// OnSerializeNetworkView, else its transform's local position, scale and rotation, as the
		/// engine's NetworkView observing its Transform does.</summary>
		private static void Serialize(NetworkView view, BitStream stream)
		{
			if (view.observed == null)
			{
				Transform t = view.transform;
				stream.Serialize(ref t.localPosition);
				stream.Serialize(ref t.localScale);
				stream.Serialize(ref t.localRotation);
				return;
			}
			MethodInfo method = FindRpc(view.observed.GetType(), "OnSerializeNetworkView", 2);
			try
			{
				if (method != null)
					method.Invoke(view.observed, new object[] { stream, new NetworkMessageInfo { networkView = view } });
			}
			catch (TargetInvocationException e)
			{
				Player.LogException(e.InnerException ?? e);
			}
		}

		#region View ids
		public static NetworkViewID AllocateViewID()
		{
			return new NetworkViewID { m_nId = ALLOCATED | ++s_nLastViewId };
		}

		internal static NetworkViewID SettleViewID(NetworkView view, NetworkViewID id)
		{
			if ((id.m_nId & ALLOCATED) == 0)
				return id;
			GameObject go = view.gameObject;
			if (go != null && go.transform.Root.gameObject.m_bKeepOnLoad)
				id.m_nId = KEPT_BASE + ++s_nKeptViews;
			else if (Player.LoadingScene)
			{
				if (s_nSceneIndex != Application.loadedLevel || Player.SceneLoadCount != s_nSceneLoads)
				{
					s_nSceneIndex = Application.loadedLevel;
					s_nSceneLoads = Player.SceneLoadCount;
					s_nSceneViews = 0;
				}
				id.m_nId = SCENE_BASE + (s_nSceneIndex + 1) * 1000 + ++s_nSceneViews;
			}
			else
				id.m_nId = OWNER_BASE * (s_Me.m_nIndex + 1) + (id.m_nId & ~ALLOCATED);
			return id;
		}

		private static int s_nSceneLoads = -1;

		/// <summary>The engine's start: not connected, no view allocated yet.</summary>
		internal static void Reset()
		{
			Disconnect();
			s_nLastViewId = s_nKeptViews = s_nSceneViews = 0;
			s_nSceneIndex = s_nSceneLoads = -1;
		}
		#endregion

		#region RPC
		internal static void SendRPC(NetworkView view, string sName, RPCMode mode, object[] args)
		{
			NetworkViewID id = view.viewID;
			bool bLocal = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && isServer);
			bool bBuffered = ((int)mode & 4) != 0;
			bool bSend = IsConnected && !(mode == RPCMode.Server && isServer);
			if (bSend || (isServer && bBuffered))
			{
				MemoryStream ms = new MemoryStream();
				BinaryWriter writer = new BinaryWriter(ms);
				writer.Write(MSG_RPC);
				writer.Write(id.m_nId);
				writer.Write(sName);
				writer.Write(args.Length);
				foreach (object arg in args)
					WriteValue(writer, arg);
				writer.Write((byte)mode);
				byte[] data = ms.ToArray();
				// A buffered call is kept by the server for a client that connects later.
				if (bBuffered && isServer)
					s_Buffered.Add(data);
				if (bSend)
					Write(s_Peer, data);
			}
			if (bLocal)
				Call(id.m_nId, sName, args);
		}

		private static bool IsConnected
		{
			get { return s_Peer != null && !s_Peer.m_bClosed && (s_PeerType == NetworkPeerType.Server || s_PeerType == NetworkPeerType.Client); }
		}

		/// <summary>Runs the RPC on the scripts of every view of that id that have a method of that
		/// name and number of arguments.</summary>
		private static void Call(int nViewId, string sName, object[] args)
		{
			bool bFound = false;
			foreach (GameObject go in Player.SceneObjects)
			{
				foreach (Component comp in go.m_Components.ToArray())
				{
					if (!(comp is NetworkView view) || comp.m_bDestroyed || view.m_ViewID.m_nId != nViewId)
						continue;
					bFound = true;
					foreach (Component script in go.m_Components.ToArray())
					{
						if (!(script is MonoBehaviour) || script.m_bDestroyed)
							continue;
						MethodInfo method = FindRpc(script.GetType(), sName, args.Length);
						if (method == null)
							continue;
						try
						{
							method.Invoke(script, args);
						}
						catch (TargetInvocationException e)
						{
							Player.LogException(e.InnerException ?? e);
						}
					}
				}
			}
			if (!bFound)
				Debug.LogWarning("RPC " + sName + ": no NetworkView of id " + nViewId + " here");
		}

		private static MethodInfo FindRpc(Type type, string sName, int nArgs)
		{
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == sName && m.GetParameters().Length == nArgs)
						return m;
			return null;
		}

		internal static void WriteValue(BinaryWriter writer, object value)
		{
			switch (value)
			{
				case int n: writer.Write('i'); writer.Write(n); break;
				case float f: writer.Write('f'); writer.Write(f); break;
				case bool b: writer.Write('b'); writer.Write(b); break;
				case string s: writer.Write('s'); writer.Write(s); break;
				case Vector2 v2: writer.Write('2'); writer.Write(v2.x); writer.Write(v2.y); break;
				case Vector3 v3: writer.Write('3'); writer.Write(v3.x); writer.Write(v3.y); writer.Write(v3.z); break;
				case Quaternion q: writer.Write('q'); writer.Write(q.x); writer.Write(q.y); writer.Write(q.z); writer.Write(q.w); break;
				case NetworkViewID id: writer.Write('v'); writer.Write(id.m_nId); break;
				case NetworkPlayer p: writer.Write('p'); writer.Write(p.m_nIndex); break;
				default: throw new ArgumentException("An RPC cannot send " + (value == null ? "null" : value.GetType().Name));
			}
		}

		internal static object ReadValue(BinaryReader reader)
		{
			switch (reader.ReadChar())
			{
				case 'i': return reader.ReadInt32();
				case 'f': return reader.ReadSingle();
				case 'b': return reader.ReadBoolean();
				case 's': return reader.ReadString();
				case '2': return new Vector2(reader.ReadSingle(), reader.ReadSingle());
				case '3': return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
				case 'q': return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
				case 'v': return new NetworkViewID { m_nId = reader.ReadInt32() };
				case 'p': return new NetworkPlayer(reader.ReadInt32());
				default: throw new InvalidDataException("Unknown RPC argument");
			}
		}
		#endregion

		#region Instantiate and Destroy
		/// <summary>Creates the prefab here and, by its name, on the other side, with one view id.</summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			if (!IsOpen)
			{
				Debug.LogError("Failed Network.Instantiate because we are not connected.");
				return null;
			}
			NetworkViewID id = new NetworkViewID { m_nId = OWNER_BASE * (s_Me.m_nIndex + 1) + (++s_nLastViewId) };
			Object clone = Spawn(prefab, id.m_nId, position, rotation);
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write(MSG_INSTANTIATE);
			writer.Write(prefab.name);
			writer.Write(id.m_nId);
			WriteValue(writer, position);
			WriteValue(writer, rotation);
			byte[] data = ms.ToArray();
			if (isServer)
				s_Buffered.Add(data);
			else
				s_BufferedOwners.Add(new KeyValuePair<int, byte[]>(s_Me.m_nIndex, data));
			if (IsConnected)
				Write(s_Peer, data);
			return clone;
		}

		private static Object Spawn(Object prefab, int nViewId, Vector3 position, Quaternion rotation)
		{
			Object clone = Object.Instantiate(prefab, position, rotation);
			GameObject go = clone is GameObject g ? g : ((Component)clone).gameObject;
			NetworkView view = go.GetComponent<NetworkView>();
			if (view == null)
				view = go.AddComponent<NetworkView>();
			view.viewID = new NetworkViewID { m_nId = nViewId };
			return clone;
		}

		public static void Destroy(NetworkViewID viewID)
		{
			NetworkView view = NetworkView.Find(viewID);
			if (view != null)
				Object.Destroy(view.gameObject);
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write(MSG_DESTROY);
			writer.Write(viewID.m_nId);
			if (IsConnected)
				Write(s_Peer, ms.ToArray());
		}

		public static void Destroy(Object gameObject)
		{
			GameObject go = gameObject is Component c ? c.gameObject : gameObject as GameObject;
			NetworkView view = go != null ? go.GetComponent<NetworkView>() : null;
			if (view != null)
				Destroy(view.viewID);
			else
				Object.Destroy(gameObject);
		}

		/// <summary>The objects that the peer made with Network.Instantiate are destroyed here.</summary>
		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			int nBase = OWNER_BASE * (playerID.m_nIndex + 1);
			foreach (GameObject go in Player.SceneObjects)
				foreach (Component comp in go.m_Components)
					if (comp is NetworkView view && view.m_ViewID.m_nId >= nBase && view.m_ViewID.m_nId < nBase + OWNER_BASE)
						Object.Destroy(go);
		}

		/// <summary>The buffered calls that the peer sent are dropped.</summary>
		public static void RemoveRPCs(NetworkPlayer playerID)
		{
			foreach (KeyValuePair<int, byte[]> owned in s_BufferedOwners.ToArray())
				if (owned.Key == playerID.m_nIndex)
				{
					s_Buffered.Remove(owned.Value);
					s_BufferedOwners.Remove(owned);
				}
		}
		#endregion
	}
}
