using UnityEngine;

/// <summary>
/// A hosted game found on the network, with what it offers.
/// </summary>
public class AvailableServer
{
	public HostData hostData;
	public ServerInfo info;
}
