/*
 * Multiplayer enemy group that adds no behaviour: the mouse flag is ignored and both overrides
 * only call the base.
 */
using UnityEngine;

// It is multiplayer enemies
public class CAP_EnemyHumanController : CAP_EnemyActionsArray {
   public CAP_EnemyHumanController(CAP_Enemy[] enemies, bool bIsMouseCtrl) 
      :base(enemies) {
   }

   override
   public void Destroy() {

      base.Destroy();
   }

   override
   public void UpdateActions() {
      base.UpdateActions();
   }
}
