/*
 * Per-enemy action base that records whether pausing actually halted the enemy's animation, so
 * resuming unpauses only what pausing stopped. Every resume also moves m_fActionStartTime forward
 * by the pause length.
 */
using UnityEngine;

public class EnemyActions
{
	protected Enemy		m_enemyBase;
	
    protected float 	m_fActionStartTime = 0;  
    protected bool 		m_bWasAnimating = false;
	
	public EnemyActions(Enemy enemy)
	{
		m_enemyBase = enemy;
	}
	
	public virtual void Destroy()
	{
		m_fActionStartTime = 0;
		m_bWasAnimating = false;
		m_enemyBase = null;
	}
	
	public virtual void UpdateActions()
	{

	}

	public virtual void OnPause()
	{
		if( m_enemyBase != null && m_enemyBase.IsAnimating() )
		{
			m_bWasAnimating = true;

			m_enemyBase.OnPause();
		}
	}

	public virtual void OnResume()
	{
		if( m_enemyBase != null && m_bWasAnimating )
		{
			m_bWasAnimating = false;
			m_enemyBase.OnResume();
		}

		// accumulate time
		float pauseTime = Engine.Instance.GetPauseTime();
		// Runs even with no enemy, so elapsed time measured from m_fActionStartTime leaves out the
		// pause.
		m_fActionStartTime += pauseTime;
	}
}
