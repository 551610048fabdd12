using UnityEngine;

/// <summary>
/// The game's network link: the port that a hosted game listens on, and whether the other player
/// is connected (a client on the server's side, the server on the client's).
/// </summary>
public class UDPConnection : MonoBehaviour
{
	private int m_nPort = 6868;

	public void SetPort(string sPort)
	{
		m_nPort = int.Parse(sPort);
	}

	public int GetPort()
	{
		return m_nPort;
	}

	public bool IsPlayerConnected()
	{
		if (Network.isServer)
			return Network.connections.Length > 0;
		return Network.isClient;
	}
}
