// What a player sees of the fort capture, for show: the state of the game, the hearts, the bullets
// and the gauge, whether the player is behind cover, and each enemy in sight (its place, what it
// does, and the point that `tap X Y` takes to shoot it), with the count of enemies left.
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class FortScreen
{
	public static void Show(TextWriter screen)
	{
		CAP_Engine cap = (CAP_Engine)Object.FindObjectOfType(typeof(CAP_Engine));
		if (cap == null)
			return;
		screen.WriteLine("fort: " + cap.GetState().ToString().Substring(3).ToLowerInvariant() + (cap.IsMenuShown() ? ", menu" : string.Empty));
		PackedSprite[] hearts = Field<PackedSprite[]>(typeof(Engine), cap, "m_heartLifeArray");
		PackedSprite[] bullets = Field<PackedSprite[]>(typeof(Engine), cap, "m_bulletArray");
		string sLine = "hearts " + Count(hearts) + "/" + (hearts != null ? hearts.Length : 0) + ", bullets " + cap.GetBulletCount() + "/" + (bullets != null ? bullets.Length : 0);
		CAP_PlayerHumanController ctrl = Field<CAP_PlayerActions>(typeof(CAP_Engine), cap, "m_playerActions") as CAP_PlayerHumanController;
		if (ctrl != null)
			sLine += string.Format(CultureInfo.InvariantCulture, ", gauge {0:0.00}{1}", ctrl.GetGauge(), ctrl.IsHidden() ? ", player behind cover" : string.Empty);
		screen.WriteLine(sLine);

		CAP_EnemyActionsArray enemies = Field<CAP_EnemyActionsArray>(typeof(CAP_Engine), cap, "m_enemyActions");
		if (enemies == null || enemies.GetActionArray() == null)
			return;
		int nAlive = 0;
		foreach (CAP_EnemyActions actions in enemies.GetActionArray())
		{
			CAP_Enemy enemy = actions.m_enemy;
			if (enemy == null || enemy.IsDead())
				continue;
			nAlive++;
			if (enemy.m_nRankInPlace != 0 || !enemy.IsVisible())
				continue;
			string sEnemy = "enemy " + enemy.GetID() + " at place " + enemy.GetNumHidingPlace() + ": " + actions.m_action.ToString().Substring(3).ToLowerInvariant();
			if (actions.m_action == CAP_EnemyActions.ENEMY_ACTION.EA_WATCH || actions.m_action == CAP_EnemyActions.ENEMY_ACTION.EA_SHOW
				|| actions.m_action == CAP_EnemyActions.ENEMY_ACTION.EA_SHOOT || actions.m_action == CAP_EnemyActions.ENEMY_ACTION.EA_HIDE)
			{
				Vector2 vTap = actions.GetHitCenter();
				sEnemy += string.Format(CultureInfo.InvariantCulture, "; tap {0:0} {1:0}", vTap.x, vTap.y);
			}
			else
				sEnemy += ", behind cover";
			screen.WriteLine(sEnemy);
		}
		screen.WriteLine("enemies left " + nAlive);
	}

	private static int Count(PackedSprite[] icons)
	{
		int nFull = 0;
		foreach (PackedSprite icon in icons ?? new PackedSprite[0])
			if (icon != null && icon.GetCurAnim() != null && icon.GetCurAnim().name == "Full")
				nFull++;
		return nFull;
	}

	private static T Field<T>(System.Type type, object owner, string sName) where T : class
	{
		return type.GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner) as T;
	}
}
