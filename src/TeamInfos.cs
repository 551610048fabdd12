/*
 * Pairs an army side with a battle side in one value type.
 */
using UnityEngine;

public struct TeamInfos {

	public ARMY_SIDE As;
	public BATTLE_SIDE Bs;
	
	public TeamInfos(ARMY_SIDE a, BATTLE_SIDE b)
	{
		As = a;
		Bs = b;
	}
}
