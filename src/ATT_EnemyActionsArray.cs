/*
 * Holds one ATT_EnemyActions per enemy and fans per-frame updates, player data, pause and network
 * messages out to them, and picks which enemy acts. LaunchEnemy chooses the jump-capable enemy
 * nearest a target X and sends it to a wagon slot, OnPlayerShoot hits the first enemy under a
 * shot, and GetNearEnemyPos reports the nearest falling or landed enemy. Enemies are addressed by
 * their index in the constructor's array, and the network calls here use that same index.
 */
using UnityEngine;

public class ATT_EnemyActionsArray : EnemyActionsArray
{
	protected ATT_EnemyActions[] m_actionArray;

	/// <summary>
	/// With an empty input the array stays null and the guarded loops do nothing.
	/// </summary>
	public ATT_EnemyActionsArray(ATT_Enemy[] enemies, float fPlayerPosX)
	{
		m_nEnemyCount = enemies.Length;

		if (m_nEnemyCount > 0)
		{
			m_actionArray = new ATT_EnemyActions[m_nEnemyCount];
			for (int i = 0; i < m_nEnemyCount; ++i)
			{
				m_actionArray[i] = new ATT_EnemyActions(enemies[i], fPlayerPosX);
			}
		}
	}

	public override void Destroy()
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			m_actionArray[i].Destroy();
		}
		m_actionArray = null;

		base.Destroy();
	}

	public override void UpdateActions()
	{
		UpdateActions(false);
	}

	public virtual void UpdateActions(bool bClient)
	{
		if (m_actionArray != null)
		{
			for (int i = 0; i < m_nEnemyCount; ++i)
			{
				m_actionArray[i].UpdateActions(bClient);
			}
		}
	}

	public void UpdateBasicActions(bool bClient)
	{
		if (m_actionArray != null)
		{
			for (int i = 0; i < m_nEnemyCount; ++i)
			{
				m_actionArray[i].UpdateBasicActions(bClient);
			}
		}
	}

	/// <summary>
	/// Wakes only the first parked enemy in array order; does nothing if none is parked and alive.
	/// </summary>
	public void WakeUpAnEnemy()
	{
		if (m_actionArray != null)
		{
			for (int i = 0; i < m_nEnemyCount; ++i)
			{
				if (m_actionArray[i].WakeUp())
				{
					break;
				}
			}
		}
	}

	public void Action(ATT_EnemyActions.ENEMY_ACTION action, int nNumEnemy)
	{
		Action(action, nNumEnemy, true);
	}
	
	public void Action(ATT_EnemyActions.ENEMY_ACTION action, int nNumEnemy, bool IsMyOwnDecision)
	{
		if (m_actionArray != null && nNumEnemy >= 0 && nNumEnemy < m_nEnemyCount)
		{
			m_actionArray[nNumEnemy].Action(action, IsMyOwnDecision);
		}
	}

	public void SetObstacleDelegate(ATT_Engine.ObstacleDelegate cbk)
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			ATT_EnemyActions enemyActions = m_actionArray[i];
			enemyActions.SetObstacleDelegate(cbk);
		}
	}

	public void UpdatePlayerSpeed(float fPlayerSpeed)
	{
		if (m_actionArray != null)
		{
			for (int i = 0; i < m_nEnemyCount; ++i)
			{
                ATT_EnemyActions enemyActions = m_actionArray[i];
				enemyActions.UpdatePlayerSpeed(fPlayerSpeed);
			}
		}
	}
	
	public void UpdatePlayerPosY(float fPlayerPosY)
	{
		if (m_actionArray != null)
		{
			for (int i = 0; i < m_nEnemyCount; ++i)
			{
				ATT_EnemyActions enemyActions = m_actionArray[i];
				enemyActions.UpdatePlayerPosY(fPlayerPosY);
			}
		}
	}

	/// <summary>
	/// Tests enemies in array order and hits only the first that contains the point; IsKillInWindow
	/// runs before the hit so it still sees the watch state.
	/// </summary>
	public bool OnPlayerShoot(Vector2 v2ShootPos)
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			ATT_EnemyActions enemyActions = m_actionArray[i];
			if (enemyActions.Contains(v2ShootPos))
			{
				enemyActions.IsKillInWindow();
				enemyActions.Action(ATT_EnemyActions.ENEMY_ACTION.EA_HIT);
				return true;
			}
		}

		return false;
	}

	public bool HasJumped(int nNumEnemy)
	{
		if (m_actionArray != null && nNumEnemy >= 0 && nNumEnemy < m_nEnemyCount)
		{
			return m_actionArray[nNumEnemy].HasJumped();
		}
		return false;
	}

	/// <summary>
	/// Nearest means closest to the coordinate origin, not to the player. A jumped enemy at exactly
	/// (0,0) counts as absent, and Vector2.zero is returned when no enemy has jumped.
	/// </summary>
	public Vector2 GetNearEnemyPos()
	{
		Vector2 v2Near = Vector2.zero;

		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			Vector2 v2Pos = Vector2.zero;
			if (HasJumped(i))
			{
				v2Pos.x = m_actionArray[i].m_enemy.GetX();
				v2Pos.y = m_actionArray[i].m_enemy.GetY();
			}

			if (v2Pos != Vector2.zero)
			{
				if (v2Near == Vector2.zero || v2Pos.sqrMagnitude < v2Near.sqrMagnitude) 
					v2Near = v2Pos;
			}
		}
		
		return v2Near;
	}

	public virtual void SetFirstArrowWagon(int nNumWagon) {} // Put in ATT_EnemyHumanController

	public virtual void SetFirstArrowPlacement(int nNumPlacement) {} // Put in ATT_EnemyHumanController

	public virtual void OnPause()
	{
		if (m_actionArray != null)
		{
			for (int i = 0; i < m_nEnemyCount; ++i)
			{
				m_actionArray[i].OnPause();
			}
		}
	}
	
	public virtual void OnResume()
	{
		if (m_actionArray != null)
		{
			for (int i = 0; i < m_nEnemyCount; ++i)
			{
				m_actionArray[i].OnResume();
			}
		}
	}

	public void SetFixPosX(int nId, float fX, float fDeltaSpeedX)
	{
		if (m_actionArray != null)
		{
			m_actionArray[nId].SetFixPosX(fX, fDeltaSpeedX);
		}
	}

	public void SendTransformChange(int nId, float fPosX, float fPosY, float fScale)
	{
		if (m_actionArray != null)
		{
			m_actionArray[nId].SendTransformChange(fPosX, fPosY, fScale);
		}
	}

	public void EnemyDisappear(int nId)
	{
		if (m_actionArray != null)
		{
			m_actionArray[nId].EnemyDisappear();
		}
	}

	/// <summary>
	/// The search radius starts at camera width times wagon count, so farther enemies are ignored,
	/// and strict &lt; keeps the lower index on ties. The chosen enemy does a roof or normal jump
	/// by the target wagon and is moved to the new slot only if Action accepts; a server then
	/// reports the change.
	/// </summary>
	public bool LaunchEnemy(float fX, int nNumWagon, int nNumPlacement)
	{
		ATT_Engine attEngine = ATT_Engine.Instance;

		float fMinDistance = Tools.GetSuperCameraScreenWidth() * ATT_Engine.Instance.Params.m_nWagonCount;
		int nChosenEnemy = -1;

		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			ATT_EnemyActions enemyActions = m_actionArray[i];
			ATT_Enemy enemy = enemyActions.m_enemy;
			if (enemyActions.CanJump())
			{
				float fDist = Mathf.Abs(fX - enemy.GetX());
				if (fDist < fMinDistance)
				{
					nChosenEnemy = i;
					fMinDistance = fDist;
				}
			}
		}
		
		if (nChosenEnemy != -1)
		{
			ATT_EnemyActions enemyActions = m_actionArray[nChosenEnemy];
			ATT_Enemy enemy = enemyActions.m_enemy;
			ATT_Wagon wagon = attEngine.GetWagon(nNumWagon);

			if (enemyActions.Action(wagon.IsWagonWithoutWindows() ? ATT_EnemyActions.ENEMY_ACTION.EA_ROOF_JUMP : ATT_EnemyActions.ENEMY_ACTION.EA_JUMP))
			{
				enemy.ChangeWagon(nNumWagon, nNumPlacement);
				if (attEngine.m_NetBehavior == NetworkBehavior.Server)
				{
					attEngine.m_NetInterface.ChangeEnemyPosition(nChosenEnemy, nNumWagon, nNumPlacement, false);
				}
				return true;
			}
		}
		return false;
	}
}
