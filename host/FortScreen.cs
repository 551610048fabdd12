// What a player sees of the fort capture, for show: the state of the game, the hearts, the bullets
// and the gauge, whether the player is behind cover, and each enemy in sight (its place, what it
// does, and the point that `tap X Y` takes to shoot it), with the count of enemies left. Online, which
// side the human plays; the client's enemies play the server's actions, so what one does is read from
// its animation there, and the defender sees where to tap an enemy's warning to make it fire.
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
		bool bClient = cap.m_NetBehavior == NetworkBehavior.Client;
		screen.WriteLine("fort: " + cap.GetState().ToString().Substring(3).ToLowerInvariant() + (cap.IsMenuShown() ? ", menu" : string.Empty)
			+ (cap.m_NetBehavior == NetworkBehavior.None ? string.Empty : cap.IsDefender() ? ", the human defends" : ", the human attacks"));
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
			if ((!bClient && enemy.m_nRankInPlace != 0) || !enemy.IsVisible())
				continue;
			CAP_EnemyActions.ENEMY_ACTION action = bClient ? ClientAction(enemy) : actions.m_action;
			string sEnemy = "enemy " + enemy.GetID() + " at place " + enemy.GetNumHidingPlace() + ": " + action.ToString().Substring(3).ToLowerInvariant();
			if (action == CAP_EnemyActions.ENEMY_ACTION.EA_WATCH || action == CAP_EnemyActions.ENEMY_ACTION.EA_SHOW
				|| action == CAP_EnemyActions.ENEMY_ACTION.EA_SHOOT || action == CAP_EnemyActions.ENEMY_ACTION.EA_HIDE)
			{
				Vector2 vTap = actions.GetHitCenter();
				if (bClient)
				{
					vTap = Vector2.zero;
					Vector2 vSize = Vector2.zero;
					cap.GetEnSizeAndoffsetForAnimation(action, ref vTap, ref vSize);
					vTap = new Vector2(enemy.GetX() + vTap.x * enemy.GetScale(), enemy.GetY() + vTap.y * enemy.GetScale());
				}
				sEnemy += string.Format(CultureInfo.InvariantCulture, "; tap {0:0} {1:0}", vTap.x, vTap.y);
			}
			else
				sEnemy += ", behind cover";
			if (cap.IsDefender() && enemy.IsWarningActive() && enemy.m_WarningPs != null)
			{
				Transform warning = enemy.m_WarningPs.transform;
				screen.WriteLine(sEnemy + string.Format(CultureInfo.InvariantCulture, "; warning, tap {0:0} {1:0}",
					warning.parent.localPosition.x + warning.localPosition.x * warning.parent.localScale.x + 512f,
					warning.parent.localPosition.y + warning.localPosition.y * warning.parent.localScale.y + 384f));
			}
			else
				screen.WriteLine(sEnemy);
		}
		screen.WriteLine("enemies left " + nAlive);
	}

	/// <summary>
	/// What a client's enemy does, by the animation that the server's action plays.
	/// </summary>
	private static CAP_EnemyActions.ENEMY_ACTION ClientAction(CAP_Enemy enemy)
	{
		string sAnim = enemy.GetAnimationName();
		if (sAnim == "Attack")
			return CAP_EnemyActions.ENEMY_ACTION.EA_SHOOT;
		foreach (CAP_EnemyActions.ENEMY_ACTION action in System.Enum.GetValues(typeof(CAP_EnemyActions.ENEMY_ACTION)))
			if (action.ToString() == "EA_" + (sAnim ?? string.Empty).ToUpperInvariant())
				return action;
		return CAP_EnemyActions.ENEMY_ACTION.EA_IDLE;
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
