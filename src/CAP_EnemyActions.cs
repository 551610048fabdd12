using UnityEngine;

/// <summary>
/// What one fort enemy does in play, with the params' delays scaled by
/// CAP_Engine.s_fEnemyPercentDelay: after spawning it waits the time to spawn, then idles behind
/// its cover and watches over it now and then (an idle delay); shown, it shoots after a shoot delay,
/// then hides after a hide delay and idles again. Hit, it falls and disappears. It can be shot while
/// it watches, shows, shoots or hides, inside the hit box of that animation.
/// </summary>
public class CAP_EnemyActions : EnemyActions
{
	public enum ENEMY_ACTION
	{
		EA_NONE,
		EA_SPAWN,
		EA_IDLE,
		EA_WATCH,
		EA_SHOW,
		EA_SHOOT,
		EA_HIDE,
		EA_HIT
	}

	public CAP_Enemy m_enemy;
	public ENEMY_ACTION m_action = ENEMY_ACTION.EA_NONE;

	private CAP_Engine.EnemyShootDelegate m_enemyShootCbk = null;
	private float m_fActionDelay = 0.0f;

	/// <summary>
	/// An enemy first in its place starts idle; the others wait their turn.
	/// </summary>
	public CAP_EnemyActions(CAP_Enemy enemy) : base(enemy)
	{
		m_enemy = enemy;
		if (m_enemy.m_nRankInPlace == 0)
			Action(ENEMY_ACTION.EA_IDLE);
	}

	public override void Destroy()
	{
		base.Destroy();
		m_enemy = null;
		m_enemyShootCbk = null;
	}

	public void SetEnemyShootDelegate(CAP_Engine.EnemyShootDelegate cbk)
	{
		m_enemyShootCbk = cbk;
	}

	private static float RandomDelay(float fMin, float fMax)
	{
		return Random.Range(fMin, fMax) * CAP_Engine.s_fEnemyPercentDelay;
	}

	private void StartAction(ENEMY_ACTION action, float fDelay)
	{
		m_action = action;
		m_fActionStartTime = Time.time;
		m_fActionDelay = fDelay;
	}

	/// <summary>
	/// False when the enemy cannot take the action now (dead, already out of cover, just spawned).
	/// </summary>
	public bool Action(ENEMY_ACTION action)
	{
		if (m_enemy == null)
			return false;
		CAP_Params param = CAP_Engine.Instance.Params;

		switch (action)
		{
		case ENEMY_ACTION.EA_SPAWN:
			if (m_enemy.IsDead())
				return false;
			m_enemy.Spawn();
			m_enemy.Stop();
			StartAction(ENEMY_ACTION.EA_SPAWN, param.m_fEnemyTimeToSpawn);
			return true;

		case ENEMY_ACTION.EA_IDLE:
			if (!m_enemy.Idle(true))
				return false;
			StartAction(ENEMY_ACTION.EA_IDLE, RandomDelay(param.m_fEnemyIdleDelayMin, param.m_fEnemyIdleDelayMax));
			return true;

		case ENEMY_ACTION.EA_WATCH:
			if (!m_enemy.Watch(true))
				return false;
			StartAction(ENEMY_ACTION.EA_WATCH, 0.0f);
			return true;

		case ENEMY_ACTION.EA_SHOW:
			if (m_action == ENEMY_ACTION.EA_SHOW || m_action == ENEMY_ACTION.EA_SHOOT || m_action == ENEMY_ACTION.EA_HIDE || !m_enemy.Show(true))
				return false;
			StartAction(ENEMY_ACTION.EA_SHOW, RandomDelay(param.m_fEnemyShootDelayMin, param.m_fEnemyShootDelayMax));
			return true;

		case ENEMY_ACTION.EA_SHOOT:
			if (m_enemy.m_nRankInPlace != 0 || !m_enemy.Shoot(true))
				return false;
			StartAction(ENEMY_ACTION.EA_SHOOT, RandomDelay(param.m_fEnemyHideDelayMin, param.m_fEnemyHideDelayMax));
			if (m_enemyShootCbk != null)
				m_enemyShootCbk();
			return true;

		case ENEMY_ACTION.EA_HIDE:
			if (!m_enemy.Hide(true))
				return false;
			StartAction(ENEMY_ACTION.EA_HIDE, 0.0f);
			return true;

		case ENEMY_ACTION.EA_HIT:
			if (!m_enemy.Hit())
				return false;
			StartAction(ENEMY_ACTION.EA_HIT, 0.0f);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Timed actions move on when their delay has passed, animated ones when their animation ends.
	/// </summary>
	public override void UpdateActions()
	{
		if (m_enemy == null)
			return;
		bool bDelayOver = Time.time - m_fActionStartTime >= m_fActionDelay;
		bool bAnimOver = !m_enemy.IsAnimating();

		switch (m_action)
		{
		case ENEMY_ACTION.EA_SPAWN:
			if (bDelayOver)
				Action(ENEMY_ACTION.EA_IDLE);
			break;

		case ENEMY_ACTION.EA_IDLE:
			if (bDelayOver)
				Action(ENEMY_ACTION.EA_WATCH);
			break;

		case ENEMY_ACTION.EA_WATCH:
		case ENEMY_ACTION.EA_HIDE:
			if (bAnimOver)
				Action(ENEMY_ACTION.EA_IDLE);
			break;

		case ENEMY_ACTION.EA_SHOW:
			if (bDelayOver)
				Action(ENEMY_ACTION.EA_SHOOT);
			break;

		case ENEMY_ACTION.EA_SHOOT:
			if (bDelayOver && bAnimOver)
				Action(ENEMY_ACTION.EA_HIDE);
			break;

		case ENEMY_ACTION.EA_HIT:
			if (bAnimOver)
			{
				m_enemy.Disappear(true);
				m_action = ENEMY_ACTION.EA_NONE;
			}
			break;
		}
	}

	/// <summary>
	/// The attacker hits inside the box of the animation playing; the defender charges an enemy by
	/// its warning.
	/// </summary>
	public bool Contains(Vector2 v2Pos, bool bDefender)
	{
		if (m_enemy == null || m_enemy.IsDead() || m_enemy.m_nRankInPlace != 0 || !m_enemy.IsVisible())
			return false;
		if (bDefender)
			return m_enemy.IsWarningContain(v2Pos);
		if (m_action != ENEMY_ACTION.EA_WATCH && m_action != ENEMY_ACTION.EA_SHOW && m_action != ENEMY_ACTION.EA_SHOOT && m_action != ENEMY_ACTION.EA_HIDE)
			return false;

		Vector2 vOffset = Vector2.zero;
		Vector2 vSize = Vector2.zero;
		CAP_Engine.Instance.GetEnSizeAndoffsetForAnimation(m_action, ref vOffset, ref vSize);
		float fScale = m_enemy.GetScale();
		Rect box = new Rect(m_enemy.GetX() + (vOffset.x - vSize.x * 0.5f) * fScale, m_enemy.GetY() + (vOffset.y - vSize.y * 0.5f) * fScale, vSize.x * fScale, vSize.y * fScale);
		return box.Contains(v2Pos);
	}

	/// <summary>
	/// A defender can make an enemy fire while its warning shows.
	/// </summary>
	public bool CanCharge(bool bIsDefender)
	{
		return bIsDefender && m_enemy != null && !m_enemy.IsDead() && m_enemy.IsWarningActive();
	}

	/// <summary>
	/// The centre of the hit box of the animation playing, in screen points.
	/// </summary>
	public Vector2 GetHitCenter()
	{
		Vector2 vOffset = Vector2.zero;
		Vector2 vSize = Vector2.zero;
		CAP_Engine.Instance.GetEnSizeAndoffsetForAnimation(m_action, ref vOffset, ref vSize);
		float fScale = m_enemy.GetScale();
		return new Vector2(m_enemy.GetX() + vOffset.x * fScale, m_enemy.GetY() + vOffset.y * fScale);
	}
}
