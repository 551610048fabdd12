using UnityEngine;

/// <summary>
/// Links the options screens of the two players of an online game: the client says it is ready and
/// the server answers with its help setting, and each Back press is told to the other side.
/// </summary>
public class NetworkOptInterface : NetworkInterface
{
	public MNU_Options m_MnuOpt;

	public void SendServeurImReady()
	{
		networkView.RPC("RpcClientReady", RPCMode.Server);
	}

	[RPC]
	void RpcClientReady()
	{
		if (!m_MnuOpt.m_bNetInitialized)
		{
			m_MnuOpt.InitNetInfos();
			networkView.RPC("RpcServerReady", RPCMode.Others);
		}
	}

	[RPC]
	void RpcServerReady()
	{
		m_MnuOpt.InitNetInfos();
	}

	public void ShowHelp(bool bNewShowHelp)
	{
		networkView.RPC("RpcShowHelp", RPCMode.Others, bNewShowHelp ? 1 : 0);
	}

	[RPC]
	void RpcShowHelp(int nShowHelp)
	{
		m_MnuOpt.UpdateShowHelp(nShowHelp != 0);
	}

	/// <summary>
	/// The client's Back press, counted by the server.
	/// </summary>
	public void SendBackPress()
	{
		networkView.RPC("RpcBackPress", RPCMode.Server);
	}

	/// <summary>
	/// The server's Back press, shown on the client.
	/// </summary>
	public void TellClientIPress()
	{
		networkView.RPC("RpcBackPress", RPCMode.Others);
	}

	[RPC]
	void RpcBackPress()
	{
		m_MnuOpt.AddBackPress(false);
	}
}
