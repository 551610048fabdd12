/*
 * Drives a group of enemies: each CAP_Enemy gets its own CAP_EnemyActions wrapper, and actions,
 * pause, resume and delegates are passed on to those wrappers. The class also keeps the indices of
 * living enemies at rank 0 in their hiding place, which are the ones that can be picked, and a
 * count of all living enemies. A player shot is tested against the wrappers in order. A hit
 * reshuffles hiding places and ranks, then recounts enemies before the hit callback gets the
 * living total.
 */
using UnityEngine;

public class CAP_EnemyActionsArray : EnemyActionsArray {

  // Attributes

  protected CAP_EnemyActions[] m_actionArray;

  // Array of index of active enemies
   protected int[] m_nActiveEnemyIndexArray;
   /// <summary>
   /// Number of leading entries in m_nActiveEnemyIndexArray that hold real indices.
   /// </summary>
   protected int   m_nActiveEnemyCount;

   /// <summary>
   /// Counts every living enemy whatever its rank, and is the value passed to the hit callback.
   /// </summary>
   protected int 	m_nEnemyInLifeCount;

   protected CAP_Engine.EnemyHitDelegate	m_enemyHitCbk;


   public CAP_EnemyActionsArray(CAP_Enemy[] enemies) {
      m_nEnemyCount = enemies.Length;

      // With no enemies, both arrays stay null and the counts stay at zero.
      if (m_nEnemyCount > 0) {
	 m_actionArray		= new CAP_EnemyActions[m_nEnemyCount];
	 m_nActiveEnemyIndexArray	= new int[m_nEnemyCount];

	 for(int i=0; i<m_nEnemyCount; i++) {
	    m_actionArray[i] = new CAP_EnemyActions(enemies[i]);
	 }

	 ComputeActiveEnemies();
      } 
   } 

   override
   public void Destroy() {
      for (int i=0; i<m_nEnemyCount; i++) {
	 m_actionArray[i].Destroy();
      }
      m_actionArray		=null;
      m_nActiveEnemyIndexArray	=null;
      m_nActiveEnemyCount  	=0;
      m_nEnemyInLifeCount	=0;
      m_enemyHitCbk		=null;

      base.Destroy();
   }

   public void SetEnemyHitDelegate(CAP_Engine.EnemyHitDelegate cbk) {
      m_enemyHitCbk = cbk;
   }

   public void SetEnemyShootDelegate(CAP_Engine.EnemyShootDelegate cbk) {
      if(m_actionArray!=null) {
	 for (int i=0; i<m_nEnemyCount; i++) {
	    if(m_actionArray[i]!=null)
	       m_actionArray[i].SetEnemyShootDelegate(cbk);	 
	 }
      }
   }

   /// <summary>
   /// For example, with four enemies where enemy 1 is dead, 0 and 3 are at rank 0 and 2 is at rank
   /// 1, the index array becomes [0,3,-1,-1] with an active count of 2 and a living count of 3.
   /// </summary>
   public virtual void ComputeActiveEnemies() {
      m_nActiveEnemyCount	= 0;
      m_nEnemyInLifeCount	= 0;

      for(int i=0; i<m_nEnemyCount; i++) {
	 CAP_Enemy enemy = m_actionArray[i].m_enemy;
	 if(!enemy.IsDead()) {
	    m_nEnemyInLifeCount++;
	    if (enemy.m_nRankInPlace==0) 
	       m_nActiveEnemyIndexArray[m_nActiveEnemyCount++] = i;
	 }
      }

      // Slots past the active count are set to -1.
      for(int k=m_nActiveEnemyCount; k<m_nEnemyCount; k++)
	 m_nActiveEnemyIndexArray[k] = -1;
   }

   // Choose an Index in active enemies
   public int ChooseAnActiveEnemy( ) {
      // Integer Random.Range excludes the upper bound, so only filled slots are picked; with no
      // active enemy Range(0,0) gives 0, and the -1 filler is returned.
      int index = Random.Range(0, m_nActiveEnemyCount);
      return m_nActiveEnemyIndexArray[index];
   }

   // ActionArray implementations
   override
   public void UpdateActions() {
      for(int i=0; i<m_nEnemyCount; i++) {
	 m_actionArray[i].UpdateActions();
      }
   }

   // Check Array for available Action
   public bool CanEnnemyCharge(bool bIsDefender) {
      bool bCanCharge = false;

      // The loop stops at the first enemy that can charge.
      for(int i=0; i<m_nEnemyCount && !bCanCharge; i++) {
	 if(m_actionArray[i].CanCharge(bIsDefender))
	    bCanCharge = true;
      }

      return bCanCharge;
   }


   public void Action(CAP_EnemyActions.ENEMY_ACTION action, int nNumEnemy) {
      if (m_actionArray!=null && nNumEnemy>=0 && nNumEnemy < m_nEnemyCount) {
	 m_actionArray[nNumEnemy].Action(action);
      }
   }
   		
   /// <summary>
   /// Only the first enemy that contains the shot is handled, and true is returned for it; false
   /// means the shot missed every enemy.
   /// </summary>
   public bool OnPlayerShoot(Vector2 v2ShootPos, bool bDefender) {
      CAP_Engine cap_engine = CAP_Engine.Instance;    
      for(int i=0; i<m_nEnemyCount; i++) {
	 if(m_actionArray[i].Contains(v2ShootPos, bDefender)) {
	    if(bDefender) {
	       m_actionArray[i].Action(CAP_EnemyActions.ENEMY_ACTION.EA_SHOOT);
	    } else {
	       m_actionArray[i].Action(CAP_EnemyActions.ENEMY_ACTION.EA_HIT);

	       // Store current hiding place
	       int nHPLastIndex	= m_actionArray[i].m_enemy.GetNumHidingPlace();

	       // Assign new hiding place to hit character
	       CAP_HidingPlace hpNew = null;
	       int nHPNewIndex = -1;
	       int nMaxHp = cap_engine.GetHidingPlaceCount();
	       // The hit enemy leaves its place: that place's count drops and its rank becomes -1.
	       cap_engine.GetHidingPlace(nHPLastIndex).m_nEnemyCount--;
	       m_actionArray[i].m_enemy.m_nRankInPlace = -1;
	       // The search starts at a random place and wraps, so with 4 places and nFirst 2 it
	       // checks 2, 3, 0, 1 and skips the old place.
	       int nFirst = Random.Range(0, nMaxHp);
	       for(int k=0; k<nMaxHp; k++) {
		  int j = (nFirst + k) % nMaxHp;
		  if(j!=nHPLastIndex) {	// Not use last Hiding Place
		     CAP_HidingPlace hp = cap_engine.GetHidingPlace(j);
				
		     if(hp.m_nEnemyCount==0) {
			// Found another free hiding place
			hpNew = hp;
			nHPNewIndex = j;
			break;
		     }
		  } // Not on last HP
	       } // Loop on all hiding places
	
	       if(hpNew!=null) {
		  // Assign a new hiding place to shifted enemies
		  for(int k=0; k< m_nEnemyCount; k++) {
		     CAP_Enemy enemy = m_actionArray[k].m_enemy;
		     // The enemies queued behind the hit one (its place, rank above 0) move.
		     if(i!=k && enemy.GetNumHidingPlace()==nHPLastIndex && enemy.m_nRankInPlace>0) {
			// Moved enemies keep their rank, and peers are told when networking is on.
			enemy.ChangePlace(hpNew, nHPNewIndex);  // set local place

			if (cap_engine.m_NetBehavior!=NetworkBehavior.None)
			   cap_engine.m_NetInterface.ChangeEnemyPlace(enemy.GetID(), nHPNewIndex);
		     }
		  }
	       } else
		  nHPNewIndex = nHPLastIndex;

	       // Assign Ranking for new hiding places
	       for(int k=0; k< m_nEnemyCount; k++) {
		  CAP_Enemy enemy = m_actionArray[k].m_enemy;
		  if(enemy.GetNumHidingPlace()==nHPNewIndex) {
		     // With no free place, ranks in the old place shift down: ranks 1 and 2 become 0 and
		     // 1.
		     if(hpNew==null)		// - Local only
			enemy.m_nRankInPlace --;

		     // An enemy other than the hit one that now holds rank 0 becomes the new visible
		     // target and spawns.
		     if(i!=k && enemy.m_nRankInPlace==0) {	// New target enemy
			enemy.Appear(false);
			enemy.ShowHideWarningPs(false);
			m_actionArray[k].Action(CAP_EnemyActions.ENEMY_ACTION.EA_SPAWN);
		     }
		  }
	       }

	       // Recounting before the callback makes the reported count include this hit.
	       ComputeActiveEnemies();
	       if(m_enemyHitCbk!=null)
		  m_enemyHitCbk(m_nEnemyInLifeCount);
	    }
	    return true;
	 }
      }         

      return false;
   }


   virtual
   public void OnPause() {
      if(m_actionArray!=null) {
	 for(int i=0; i<m_nEnemyCount; i++) {
	    m_actionArray[i].OnPause();
	 }
      }
   }

   virtual
   public void OnResume() {
      if(m_actionArray!=null) {
	 for(int i=0; i<m_nEnemyCount; i++) {
	    m_actionArray[i].OnResume();
	 }
      }
   }

   /// <summary>
   /// The internal array itself is returned, so changes by the caller affect this object.
   /// </summary>
   public CAP_EnemyActions[] GetActionArray() {
      return m_actionArray;
   }

}
