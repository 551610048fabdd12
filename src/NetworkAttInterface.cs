using UnityEngine;

/// <summary>
/// Links the train scenes of the two players of an online game. The server runs the enemies, the
/// hits and the end, and sends what follows from them (the state, the enemies' actions, places and
/// moves, the hearts); the client sends its readiness, its attacker's shots and its defender's
/// launches. Each call goes over the network as an RPC; the [RPC] methods are what the other side
/// runs on receipt.
/// </summary>
public class NetworkAttInterface : NetworkInterface
{
	public ATT_Engine m_Att;

	#region State
	public void SendServeurImReady()
	{
		SendServer("RpcClientReady");
	}

	/// <summary>
	/// The server answers with its state.
	/// </summary>
	[RPC]
	void RpcClientReady()
	{
		ChangeState((int)m_Att.GetState());
	}

	public void ChangeState(int nState)
	{
		Send("RpcChangeState", nState);
	}

	[RPC]
	void RpcChangeState(int nState)
	{
		m_Att.ChangeState((Engine.GAME_STATE)nState, true);
	}

	public void SetLifeCount(int nCount)
	{
		Send("RpcSetLifeCount", nCount);
	}

	[RPC]
	void RpcSetLifeCount(int nCount)
	{
		m_Att.SetLifeCount(nCount);
	}
	#endregion

	#region Enemies
	public void SetNetworkEnemyAction(int nId, int nAction)
	{
		Send("RpcSetEnemyAction", nId, nAction);
	}

	[RPC]
	void RpcSetEnemyAction(int nId, int nAction)
	{
		m_Att.SetEnemyAction(nId, nAction);
	}

	/// <summary>
	/// Where the enemy left the train or landed, and its drift.
	/// </summary>
	public void SentFixPosX(int nId, float fX, float fDeltaSpeedX)
	{
		Send("RpcFixPosX", nId, fX, fDeltaSpeedX);
	}

	[RPC]
	void RpcFixPosX(int nId, float fX, float fDeltaSpeedX)
	{
		m_Att.SetFixPosX(nId, fX, fDeltaSpeedX);
	}

	public void SendTransformChange(int nId, float fPosX, float fPosY, float fScale)
	{
		Send("RpcTransformChange", nId, fPosX, fPosY, fScale);
	}

	[RPC]
	void RpcTransformChange(int nId, float fPosX, float fPosY, float fScale)
	{
		m_Att.SendTransformChange(nId, fPosX, fPosY, fScale);
	}

	/// <summary>
	/// The enemy's new place: bAfterWatch after a watch, false before a launch.
	/// </summary>
	public void ChangeEnemyPosition(int nId, int nNumWagon, int nNumPlacement, bool bAfterWatch)
	{
		Send("RpcChangeEnemyPosition", nId, nNumWagon, nNumPlacement, bAfterWatch ? 1 : 0);
	}

	[RPC]
	void RpcChangeEnemyPosition(int nId, int nNumWagon, int nNumPlacement, int nAfterWatch)
	{
		m_Att.ChangeEnemyPosition(nId, nNumWagon, nNumPlacement);
	}
	#endregion

	#region Client's sides
	/// <summary>
	/// The client defender's launch, which the server plays.
	/// </summary>
	public void LaunchEnemy(float fX, int nNumWagon, int nNumPlacement)
	{
		SendServer("RpcLaunchEnemy", fX, nNumWagon, nNumPlacement);
	}

	[RPC]
	void RpcLaunchEnemy(float fX, int nNumWagon, int nNumPlacement)
	{
		m_Att.LaunchEnemy(fX, nNumWagon, nNumPlacement);
	}

	/// <summary>
	/// The client attacker's shot, which the server plays.
	/// </summary>
	public void SendShoot(Vector2 v2Pos)
	{
		SendServer("RpcShoot", new Vector3(v2Pos.x, v2Pos.y, 0f));
	}

	[RPC]
	void RpcShoot(Vector3 v3Pos)
	{
		m_Att.ShootAtPosition(v3Pos);
	}
	#endregion
}
