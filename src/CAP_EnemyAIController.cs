/*
 * Schedules enemy attacks on top of the base action array. A set of EnemyActionInfo slots each run
 * their own countdown on every UpdateActions call. Half a second before a slot's deadline, it
 * picks an active enemy that no other slot holds and shows that enemy's warning, or it reschedules
 * if that enemy spawned too recently. At the deadline it orders the enemy to EA_SHOW and draws a
 * new random delay. OnResume shifts every countdown by the pause length.
 */
using System;

using UnityEngine;

/// <summary>
/// State for one slot: the chosen enemy index (-1 before any choice), the time since the last
/// schedule, the delay at which the enemy is told to show, and whether the warning for that shot is
/// already up.
/// </summary>
public class EnemyActionInfo
{
    public int nNumEnemy;
    public float fAccumulatedTime;
    public float fNextTime;
    public bool bWarningShow;

    public EnemyActionInfo()
    {
        nNumEnemy = -1;
        fAccumulatedTime = 0;
        fNextTime = 0;
        bWarningShow = false;
    }
}

public class CAP_EnemyAIController : CAP_EnemyActionsArray
{
    private const float WARNING_SHOW_TIME = 0.5f;
    private EnemyActionInfo[] m_enemyActionInfoArray = null;
    private int m_enemyActionInfoCount = 0;

    public CAP_EnemyAIController( CAP_Enemy[] enemies ) : base( enemies )
    {
        // The slot count is the smaller of m_nEnemyAtSameTime and the number of active enemies.
        // For example, 3 allowed with 2 active enemies gives 2 slots.
        m_enemyActionInfoCount = CAP_Engine.Instance.Params.m_nEnemyAtSameTime;
        if( m_nActiveEnemyCount < m_enemyActionInfoCount )
            m_enemyActionInfoCount = m_nActiveEnemyCount;

        // The array is sized only here. Later changes only lower m_enemyActionInfoCount, so the
        // count never exceeds the array length.
        m_enemyActionInfoArray = new EnemyActionInfo[m_enemyActionInfoCount];
        for( int i = 0; i < m_enemyActionInfoCount; i++ )
        {
            m_enemyActionInfoArray[i] = new EnemyActionInfo();
            InitNextTime( i, true ); // première init -> + 3 sec
        }
    }

    public override void Destroy()
    {
        base.Destroy();
        m_enemyActionInfoArray = null;
    }

    public override void UpdateActions()
    {
        base.UpdateActions();

        for( int i = 0; i < m_enemyActionInfoCount; i++ )
            ManageEnemyActionInfo( i );
    }

    private void ManageEnemyActionInfo( int nNumEnemyActionInfo )
    {
        if( nNumEnemyActionInfo >= 0 && nNumEnemyActionInfo < m_enemyActionInfoCount )
        {
            EnemyActionInfo eai = m_enemyActionInfoArray[nNumEnemyActionInfo];
            eai.fAccumulatedTime += Time.deltaTime;
            // The warning phase opens WARNING_SHOW_TIME before fNextTime. bWarningShow makes it
            // run once per shot, and after that the else branch waits for the deadline itself.
            if( eai.fAccumulatedTime > eai.fNextTime - WARNING_SHOW_TIME && !eai.bWarningShow )
            {
                // faut pas qu'il soit déjà choisi pour un autre eai
                // + faut que ce soit un spawn ok
                ChooseEnemyToShoot( nNumEnemyActionInfo );
                float fSpawnTime = m_actionArray[eai.nNumEnemy].m_enemy.GetSpawnTime();
                // No warning is given for a freshly spawned enemy. InitNextTime restarts the
                // countdown with a new random delay and leaves bWarningShow false, so the slot
                // tries again later.
                if( ( Time.time - fSpawnTime ) < CAP_Enemy.SPAWN_TIME_MIN )
                {
                    InitNextTime( nNumEnemyActionInfo, false );
                }
                else
                {
                    eai.bWarningShow = true;
                    m_actionArray[eai.nNumEnemy].m_enemy.ShowHideWarningPs( true );
                }
            }
            else if (eai.fAccumulatedTime > eai.fNextTime)
            {
                TellEnemyToShoot(nNumEnemyActionInfo);
                eai.bWarningShow = false;
                // Clearing the flag and drawing a new delay restarts the cycle for this slot.
                // nNumEnemy keeps its value until the next choice.
                InitNextTime(nNumEnemyActionInfo, false);
            }
        }
    }

    private void InitNextTime( int nNumEnemyActionInfo, bool bFirstInit )
    {
        if( nNumEnemyActionInfo >= 0 && nNumEnemyActionInfo < m_enemyActionInfoCount )
        {
            EnemyActionInfo eai = m_enemyActionInfoArray[nNumEnemyActionInfo];
            // The delay is a random value between the show-delay minimum and maximum, multiplied
            // by s_fEnemyPercentDelay. The first schedule also adds SPAWN_TIME_MIN. For example,
            // min 2, max 4, factor 1 and a draw of 3 give 3 s, or 6 s on first init, with the
            // warning at 2.5 s or 5.5 s.
            eai.fNextTime = UnityEngine.Random.Range( CAP_Engine.Instance.Params.m_fEnemyShowDelayMin, 
				CAP_Engine.Instance.Params.m_fEnemyShowDelayMax ) * CAP_Engine.s_fEnemyPercentDelay;
            if( bFirstInit )
                eai.fNextTime += CAP_Enemy.SPAWN_TIME_MIN;
            eai.fAccumulatedTime = 0;
        }
    }
    
    private void ChooseEnemyToShoot( int nNumEnemyActionInfo )
    {
        if( nNumEnemyActionInfo >=0 && nNumEnemyActionInfo < m_enemyActionInfoCount )
        {
            EnemyActionInfo eai = m_enemyActionInfoArray[nNumEnemyActionInfo];
            bool bEnemyPresent = false;
            // Redraws until the chosen enemy is held by no other slot, so two slots never target
            // the same enemy at once.
            do
            {
                bEnemyPresent = false;
                eai.nNumEnemy = ChooseAnActiveEnemy();
                // test to see if not already chosen
                for( int i = 0; i < m_enemyActionInfoCount; i ++ )
                {
                    if( i != nNumEnemyActionInfo && eai.nNumEnemy == m_enemyActionInfoArray[i].nNumEnemy )
                        bEnemyPresent = true; // wait for another iteration
                }
            }while( bEnemyPresent );
        }
    }
    
    public void TellEnemyToShoot( int nNumEnemyActionInfo )
    {
        if( nNumEnemyActionInfo >=0 && nNumEnemyActionInfo < m_enemyActionInfoCount )
        {
            EnemyActionInfo eai = m_enemyActionInfoArray[nNumEnemyActionInfo];
			
			CAP_Engine capEngine = CAP_Engine.Instance ;
			// Networked games skip an enemy that is already in EA_SHOW. In local play the show is
			// always issued again.
			if( capEngine.m_NetBehavior != NetworkBehavior.Local && m_actionArray[eai.nNumEnemy].m_action == CAP_EnemyActions.ENEMY_ACTION.EA_SHOW )
				return ; // Se correct par lui même car c'est l'équipe attack qui gère
			
            Action( CAP_EnemyActions.ENEMY_ACTION.EA_SHOW, eai.nNumEnemy );
        }
    }
    
    public override void ComputeActiveEnemies()
    {
        base.ComputeActiveEnemies();

        // The count only shrinks. If more enemies become active later, the slot count stays at the
        // lower value.
        if( m_nActiveEnemyCount < m_enemyActionInfoCount )
            m_enemyActionInfoCount = m_nActiveEnemyCount;
    }

    public override void OnResume()
	{
		base.OnResume();
		// Adding the pause length to both values keeps each slot's remaining time, fNextTime minus
		// fAccumulatedTime, unchanged. For example, 2 of 5 s with a 10 s pause becomes 12 of 15 s,
		// still 3 s to go.
		float fPauseTime = CAP_Engine.Instance.GetPauseTime();
		for( int i = 0; i < m_enemyActionInfoCount; i++ )
        {
            EnemyActionInfo eai = m_enemyActionInfoArray[i];
            eai.fAccumulatedTime += fPauseTime;
            eai.fNextTime += fPauseTime;
        }
	}
}
