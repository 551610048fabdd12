/*
 * Adds a NetworkView to the list's mover, either with a newly allocated view ID that is returned
 * or with an ID passed in, so the mover has a network identity.
 */
using UnityEngine;

public class ShopUIScrollList : UIScrollList
{

	public ShopUIScrollList()
	{
	}

	public NetworkViewID SetNetworkViewToMover()
	{
		if(mover != null)
		{
			NetworkView NetView = mover.AddComponent<NetworkView>();
			
			NetView.viewID = Network.AllocateViewID();

			return NetView.viewID;
		}
		return new NetworkViewID();
	}

	public void SetNetworkViewToMover(NetworkViewID id)
	{
		if(mover != null)
		{
			NetworkView NetView = mover.AddComponent<NetworkView>();
			
			NetView.viewID = id;
		}
	}
}
