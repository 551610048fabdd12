using UnityEngine;

/// <summary>
/// What the fort's shooter does: his actions and their animations, whether he is behind cover, his
/// hits, and the shots that he fires through the shoot delegate. A client's own actions go to the
/// server, which plays them too.
/// </summary>
public class CAP_PlayerActions
{
	/// <summary>
	/// Sent over the network as an int.
	/// </summary>
	public enum PLAYER_ACTION
	{
		PA_IDLE,
		PA_SHOOT,
		PA_HIDE,
		PA_HIDE_SIT,
		PA_SHOW,
		PA_RELOAD_END,
		PA_HIT,
		PA_WIN
	}

	protected CAP_Player m_player;
	protected bool m_bDefender = false;
	protected bool m_bHidden = false;
	protected bool m_bWin = false;
	protected CAP_Engine.PlayerShootDelegate m_playerShootCbk = null;
	protected CAP_Engine.PlayerHitDelegate m_playerHitCbk = null;

	public CAP_PlayerActions(CAP_Player player)
	{
		m_player = player;
	}

	public virtual void Destroy()
	{
		m_player = null;
		m_playerShootCbk = null;
		m_playerHitCbk = null;
	}

	public void SetDefender(bool bDefender)
	{
		m_bDefender = bDefender;
	}

	public bool IsDefender()
	{
		return m_bDefender;
	}

	public bool IsHidden()
	{
		return m_bHidden;
	}

	public void SetPlayerShootDelegate(CAP_Engine.PlayerShootDelegate cbk)
	{
		m_playerShootCbk = cbk;
	}

	public void SetPlayerHitDelegate(CAP_Engine.PlayerHitDelegate cbk)
	{
		m_playerHitCbk = cbk;
	}

	/// <summary>
	/// A shot that came from the other peer.
	/// </summary>
	public void PlayShootDelegate(Vector2 v2ShootPos, bool bDefender)
	{
		if (m_playerShootCbk != null)
			m_playerShootCbk(v2ShootPos, bDefender, false);
	}

	public bool Action(PLAYER_ACTION action)
	{
		return Action(action, true);
	}

	/// <summary>
	/// Hiding goes down (then sits), showing stands up, a hit costs a heart unless he is down; the
	/// win ends his actions. False when the action does nothing.
	/// </summary>
	public bool Action(PLAYER_ACTION action, bool bIsMyOwnDecision)
	{
		if (m_player == null || (m_bWin && action != PLAYER_ACTION.PA_WIN))
			return false;

		CAP_Engine cap = CAP_Engine.Instance;
		if (bIsMyOwnDecision && cap.m_NetBehavior == NetworkBehavior.Client && action != PLAYER_ACTION.PA_HIT)
		{
			cap.m_NetInterface.SendPlayerAction((int)action);
		}

		switch (action)
		{
		case PLAYER_ACTION.PA_IDLE:
			m_bHidden = false;
			m_player.PlayAction(CapPlayerAction.Idle, true);
			break;

		case PLAYER_ACTION.PA_SHOOT:
			if (m_bHidden)
				return false;
			m_player.PlayAction(CapPlayerAction.Shoot, true);
			break;

		case PLAYER_ACTION.PA_HIDE:
			m_bHidden = true;
			cap.PlaySfx((int)CAP_Engine.GAME_SOUNDS.GS_P_HIDE);
			m_player.PlayAction(CapPlayerAction.Hide, true);
			break;

		case PLAYER_ACTION.PA_HIDE_SIT:
			m_bHidden = true;
			m_player.PlayAction(CapPlayerAction.HideSit, true);
			break;

		case PLAYER_ACTION.PA_SHOW:
			m_bHidden = false;
			cap.PlaySfx((int)CAP_Engine.GAME_SOUNDS.GS_P_SHOW);
			m_player.PlayAction(CapPlayerAction.Show, true);
			break;

		case PLAYER_ACTION.PA_RELOAD_END:
			if (m_bHidden)
				return false;
			m_player.PlayAction(CapPlayerAction.ReloadEnd, true);
			break;

		case PLAYER_ACTION.PA_HIT:
			if (m_bHidden)
				return false;
			int nHeartLifeCount = m_player.LoseHeartLife();
			m_player.PlayAction(CapPlayerAction.Hit, true);
			if (m_playerHitCbk != null)
				m_playerHitCbk(nHeartLifeCount);
			break;

		case PLAYER_ACTION.PA_WIN:
			m_bWin = true;
			m_bHidden = false;
			m_player.PlayAction(CapPlayerAction.Win, true);
			break;
		}
		return true;
	}

	/// <summary>
	/// At the end of an animation: down he sits, standing he idles.
	/// </summary>
	public virtual void UpdateActions()
	{
		if (m_player == null || m_player.IsAnimating() || m_bWin)
			return;
		CapPlayerAction current = m_player.GetAction();
		if (current == CapPlayerAction.Hide)
			Action(PLAYER_ACTION.PA_HIDE_SIT, false);
		else if (current != CapPlayerAction.Idle && current != CapPlayerAction.HideSit)
			Action(PLAYER_ACTION.PA_IDLE, false);
	}

	public virtual void OnPause()
	{
		if (m_player != null)
			m_player.OnPause();
	}

	public virtual void OnResume()
	{
		if (m_player != null)
			m_player.OnResume();
	}
}
