// What a player sees of the train attack, for show: the state of the game, the attacker's hearts and
// bullets and the hit cursor, the defender's launches, the wagons in sight, each enemy in sight (its
// wagon and window or roof place, what it does, and the point that `tap X Y` takes to shoot it when a
// shot can hit it), the arrows with their keys, and the count of enemies left.
using System.Globalization;
using System.IO;
using UnityEngine;

public static class TrainScreen
{
	public static void Show(TextWriter screen)
	{
		ATT_Engine att = (ATT_Engine)Object.FindObjectOfType(typeof(ATT_Engine));
		if (att == null || att.GetEnemies() == null)
			return;
		screen.WriteLine("train: " + att.GetState().ToString().Substring(3).ToLowerInvariant() + (att.IsMenuShown() ? ", menu" : string.Empty)
			+ (att.IsDefender() ? ", the human defends" : ", the human attacks"));
		// Online the attacker's bullets and cursor are on the other side only.
		bool bOtherShoots = att.m_NetBehavior != NetworkBehavior.None && att.IsDefender();
		screen.WriteLine("attacker hearts " + att.GetHeartLifeCount() + (bOtherShoots ? string.Empty : ", bullets " + att.GetBulletCount() + ", cursor " + (att.ShowHitCursor ? "hit" : "aim"))
			+ ", launched " + att.GetLaunchCount());
		for (int i = 0; i < att.GetWagonCount(); i++)
		{
			ATT_Wagon wagon = att.GetWagon(i);
			if (InSight(wagon.GetX(), wagon.m_fWidth * 0.5f))
				screen.WriteLine(string.Format(CultureInfo.InvariantCulture, "wagon {0} at x {1:0}: {2}", i, wagon.GetX(),
					wagon.IsWagonWithoutWindows() ? "no windows, roof" : wagon.GetWindowCount() + " windows"));
		}

		int nAlive = 0;
		ATT_EnemyActions[] actionArray = (ATT_EnemyActions[])typeof(ATT_EnemyActionsArray)
			.GetField("m_actionArray", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(att.GetEnemyActions());
		foreach (ATT_EnemyActions actions in actionArray ?? new ATT_EnemyActions[0])
		{
			ATT_Enemy enemy = actions.m_enemy;
			if (enemy == null || enemy.IsDead())
				continue;
			nAlive++;
			if (!enemy.IsVisible() || !InSight(enemy.GetX(), 0f))
				continue;
			ATT_EnemyActions.ENEMY_ACTION action = actions.m_action;
			string sAction = action.ToString().Substring(3).ToLowerInvariant().Replace('_', ' ');
			bool bOff = action == ATT_EnemyActions.ENEMY_ACTION.EA_FALL || action == ATT_EnemyActions.ENEMY_ACTION.EA_GROUND;
			string sPlace = bOff ? "off the train" : "on wagon " + enemy.GetNumWagon() + (enemy.IsInWindows() ? " window " : " roof ") + enemy.GetNumPlacement();
			string sEnemy = string.Format(CultureInfo.InvariantCulture, "enemy {0} {1}: {2} at {3:0} {4:0}", enemy.GetID(), sPlace, sAction, enemy.GetX(), enemy.GetY());
			Vector2 vTap = new Vector2(enemy.GetX(), enemy.GetY() + (bOff ? 20f : 0f));
			if (actions.Contains(vTap))
				sEnemy += string.Format(CultureInfo.InvariantCulture, "; tap {0:0} {1:0}", vTap.x, vTap.y);
			screen.WriteLine(sEnemy);
		}
		screen.WriteLine("enemies left " + nAlive);

		foreach (GameObject arrow in att.m_arrowArray ?? new GameObject[0])
		{
			if (arrow == null || !arrow.active)
				continue;
			SpriteText key = arrow.GetComponentInChildren<SpriteText>();
			screen.WriteLine(string.Format(CultureInfo.InvariantCulture, "arrow {0} at x {1:0}{2}", arrow.name, arrow.transform.localPosition.x,
				key != null && key.Text.Length > 0 ? ", key " + key.Text : string.Empty));
		}
	}

	private static bool InSight(float fX, float fHalfWidth)
	{
		return fX + fHalfWidth >= 0f && fX - fHalfWidth <= SuperCamera.ScreenSize.width;
	}
}
