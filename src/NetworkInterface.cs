using UnityEngine;

/// <summary>
/// The base of the game's RPC relays between the two players of an online game: a NetworkView with a
/// view id of its own, an RPC sent to the other side or to the server. The [RPC] methods of each
/// relay are what the other side runs on receipt.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class NetworkInterface : MonoBehaviour
{
	void Awake()
	{
		networkView.viewID = Network.AllocateViewID();
	}

	protected void Send(string sRpc, params object[] args)
	{
		networkView.RPC(sRpc, RPCMode.Others, args);
	}

	protected void SendServer(string sRpc, params object[] args)
	{
		networkView.RPC(sRpc, RPCMode.Server, args);
	}
}
