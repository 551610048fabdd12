using UnityEngine;

/// <summary>
/// Links the fort scenes of the two players of an online game. The server runs the enemies and the
/// hits and sends what follows from them (the enemies, the state, the actions, the hearts, the
/// sounds); the client sends its readiness, its shots and its player's actions. Each call goes over
/// the network as an RPC; the [RPC] methods are what the other side runs on receipt.
/// </summary>
public class NetworkCapInterface : NetworkInterface
{
	public CAP_Engine m_Cap;

	#region Start
	public void SendServeurImReady()
	{
		SendServer("RpcClientReady");
	}

	/// <summary>
	/// The server builds its fort once, then tells the client it is ready.
	/// </summary>
	[RPC]
	void RpcClientReady()
	{
		if (m_Cap.GetState() == Engine.GAME_STATE.GS_NONE)
			m_Cap.InitCap();
		Send("RpcServerReady");
	}

	[RPC]
	void RpcServerReady()
	{
		m_Cap.SetNetInitialized();
	}

	/// <summary>
	/// The enemies as "type/place" separated by ';'.
	/// </summary>
	public void SendCapEnnemies(string sSerial)
	{
		Send("RpcCapEnnemies", sSerial);
	}

	[RPC]
	void RpcCapEnnemies(string sSerial)
	{
		m_Cap.InitEnemys(sSerial);
	}

	public void ChangeState(int nState)
	{
		Send("RpcChangeState", nState);
	}

	[RPC]
	void RpcChangeState(int nState)
	{
		m_Cap.ChangeState((Engine.GAME_STATE)nState, true);
	}
	#endregion

	#region Enemies
	public void SetClientEnemyAction(int nId, CapEnemyAction action, bool bForceAnim)
	{
		Send("RpcSetEnemyAction", nId, (int)action, bForceAnim ? 1 : 0);
	}

	[RPC]
	void RpcSetEnemyAction(int nId, int nAction, int nForceAnim)
	{
		m_Cap.SetEnemyAction(nId, nAction, nForceAnim != 0);
	}

	public void ShowHideWarningPs(int nId, bool bShow)
	{
		Send("RpcShowHideWarningPs", nId, bShow ? 1 : 0);
	}

	[RPC]
	void RpcShowHideWarningPs(int nId, int nShow)
	{
		m_Cap.ShowHideWarningPs(nId, nShow != 0);
	}

	public void ChangeEnemyPlace(int nId, int nPlace)
	{
		Send("RpcChangeEnemyPlace", nId, nPlace);
	}

	[RPC]
	void RpcChangeEnemyPlace(int nId, int nPlace)
	{
		m_Cap.ChangeEnemyPlace(nId, nPlace);
	}

	public void SetEnemyCount(int nCount)
	{
		Send("RpcSetEnemyCount", nCount);
	}

	[RPC]
	void RpcSetEnemyCount(int nCount)
	{
		m_Cap.SetEnemyCount(nCount);
	}
	#endregion

	#region Player
	/// <summary>
	/// A shot of this peer, which the server plays: the client's bullet count first.
	/// </summary>
	public void SendbulletsCounts(int nCount)
	{
		Send("RpcBulletsCount", nCount);
	}

	[RPC]
	void RpcBulletsCount(int nCount)
	{
		m_Cap.SetBulletCount(nCount);
	}

	/// <summary>
	/// The client's shot, which the server plays.
	/// </summary>
	public void SendShoot(Vector2 v2Pos, bool bDefender)
	{
		SendServer("RpcShoot", new Vector3(v2Pos.x, v2Pos.y, 0f), bDefender ? 1 : 0);
	}

	[RPC]
	void RpcShoot(Vector3 v3Pos, int nDefender)
	{
		m_Cap.ShootAtPosition(v3Pos, nDefender != 0);
	}

	public void UpdateShootSprite(Vector2 v2Pos, bool bIsOwner, bool bTouched, bool bDefender)
	{
		Send("RpcUpdateShootSprite", new Vector3(v2Pos.x, v2Pos.y, 0f), bIsOwner ? 1 : 0, bTouched ? 1 : 0, bDefender ? 1 : 0);
	}

	[RPC]
	void RpcUpdateShootSprite(Vector3 v3Pos, int nIsOwner, int nTouched, int nDefender)
	{
		m_Cap.UpdateShootSprite(v3Pos, nIsOwner != 0, nTouched != 0, nDefender != 0);
	}

	public void SetClientPlayerAction(int nAction, bool bForceAnim)
	{
		Send("RpcSetClientPlayerAction", nAction, bForceAnim ? 1 : 0);
	}

	[RPC]
	void RpcSetClientPlayerAction(int nAction, int nForceAnim)
	{
		m_Cap.SetPlayerAction(nAction, nForceAnim != 0);
	}

	/// <summary>
	/// The client's own action, which the server plays.
	/// </summary>
	public void SendPlayerAction(int nAction)
	{
		SendServer("RpcPlayerAction", nAction);
	}

	[RPC]
	void RpcPlayerAction(int nAction)
	{
		m_Cap.SetPlayerAction(nAction);
	}

	public void SetPlayerLife(int nCount)
	{
		Send("RpcSetPlayerLife", nCount);
	}

	[RPC]
	void RpcSetPlayerLife(int nCount)
	{
		m_Cap.SetPlayerLife(nCount);
	}

	public void SetLifeCount(int nCount)
	{
		Send("RpcSetLifeCount", nCount);
	}

	[RPC]
	void RpcSetLifeCount(int nCount)
	{
		m_Cap.InitHeartLifes(nCount);
	}

	public void SetShootBonusCount(int nCount)
	{
		Send("RpcSetShootBonusCount", nCount);
	}

	[RPC]
	void RpcSetShootBonusCount(int nCount)
	{
		m_Cap.InitPlayerBonus(nCount);
	}
	#endregion

	#region Sound, pause and menu
	public void PlaySound(int nId)
	{
		Send("RpcPlaySound", nId);
	}

	[RPC]
	void RpcPlaySound(int nId)
	{
		m_Cap.PlaySfx(nId);
	}

	public void SetPause(bool bPause)
	{
		Send("RpcSetPause", bPause ? 1 : 0);
	}

	[RPC]
	void RpcSetPause(int nPause)
	{
		m_Cap.SetPause(nPause != 0);
	}

	public void OnMenuResume()
	{
		Send("RpcMenuResume");
	}

	[RPC]
	void RpcMenuResume()
	{
		m_Cap.OnNetMenuResume();
	}

	public void OnMenuTuto(bool bByMenuPopup)
	{
		Send("RpcMenuTuto", bByMenuPopup ? 1 : 0);
	}

	[RPC]
	void RpcMenuTuto(int nByMenuPopup)
	{
		m_Cap.OnMenuHelp();
	}

	public void OnMenuQuit()
	{
		Send("RpcMenuQuit");
	}

	[RPC]
	void RpcMenuQuit()
	{
		m_Cap.OnMenuQuit();
	}

	public void HideMenuPopup()
	{
		Send("RpcHideMenuPopup");
	}

	[RPC]
	void RpcHideMenuPopup()
	{
		m_Cap.ShowMenu(false);
	}

	public void ShowClientPopup(bool bShow, bool bIsMyOrder)
	{
		Send("RpcShowClientPopup", bShow ? 1 : 0);
	}

	[RPC]
	void RpcShowClientPopup(int nShow)
	{
		m_Cap.ShowMenu(nShow != 0);
	}
	#endregion
}
