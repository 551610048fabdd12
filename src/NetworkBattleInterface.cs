using UnityEngine;

/// <summary>
/// Links the battle scenes of the two players of an online game. The server, which runs the fight,
/// mirrors on the client the retreat banner and both sides' HUDs; the client gives the server its
/// input listener. Each call goes over the network as an RPC; the [RPC] methods are what the other
/// side runs on receipt.
/// </summary>
public class NetworkBattleInterface : NetworkInterface
{
	public Battle m_Battle;

	/// <summary>
	/// The side As retreats: the client shows the retreat banner.
	/// </summary>
	public void CallRetreat(ARMY_SIDE As)
	{
		Send("RpcCallRetreat", (int)As);
	}

	[RPC]
	void RpcCallRetreat(int nArmySide)
	{
		BattleSingleton.Instance.SetRetreatTransition((ARMY_SIDE)nArmySide);
	}

	public void SetHudCannonValue(BATTLE_SIDE Bs, float fPercent)
	{
		Send("RpcSetHudCannonValue", (int)Bs, fPercent);
	}

	[RPC]
	void RpcSetHudCannonValue(int nBattleSide, float fPercent)
	{
		m_Battle.GetHud((BATTLE_SIDE)nBattleSide).SetHudCannonValue(fPercent);
	}

	public void SetHudCannonAmmunition(BATTLE_SIDE Bs, int nAmmu)
	{
		Send("RpcSetHudCannonAmmunition", (int)Bs, nAmmu);
	}

	[RPC]
	void RpcSetHudCannonAmmunition(int nBattleSide, int nAmmu)
	{
		m_Battle.GetHud((BATTLE_SIDE)nBattleSide).SetHudCannonAmmunition(nAmmu);
	}

	public void SetHudRegimentType(BATTLE_SIDE Bs, UNIT_TYPE uType)
	{
		Send("RpcSetHudRegimentType", (int)Bs, (int)uType);
	}

	[RPC]
	void RpcSetHudRegimentType(int nBattleSide, int nType)
	{
		m_Battle.GetHud((BATTLE_SIDE)nBattleSide).RegIcon.PlayAnim(nType);
	}

	/// <summary>
	/// Gives the server the client's input listener (made with Network.Instantiate).
	/// </summary>
	public void SetBattleClientListener(BattleClientListener lst)
	{
		SendServer("RpcSetBattleClientListener", lst.networkView.viewID);
	}

	[RPC]
	void RpcSetBattleClientListener(NetworkViewID viewID)
	{
		m_Battle.SetClientListener(NetworkView.Find(viewID).GetComponent<BattleClientListener>());
	}
}
