// Stand-in for the engine's legacy networking. Offline it answers as the engine does when not
// connected: nothing is instantiated over the network and an RPC goes nowhere.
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

	public class HostData
	{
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
