// The "TrainAttack" scene: ATT_Engine with its wagon templates (two passenger wagons of three windows
// and a goods wagon whose enemies stand on the roof, by turns), the defender's four launch arrows
// above the train (each a button and its key's label; their x is on the screen, so they hang from a
// row at the screen's left edge), the HUD (the attacker's hearts and bullets, the shot's impact), the
// pause button and the in-game menu, and the cursors. Also the prefabs that the engine loads by
// their Resources paths: the attacker of each side and two kinds of enemy soldier a side.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The Resources paths of the attacker prefabs, North then South.</summary>
	public static readonly string[] TRAIN_PLAYER_PATHS = { "Train/RiderNorth", "Train/RiderSouth" };

	/// <summary>The Resources paths of the enemy prefabs: North soldiers, then South soldiers.</summary>
	public static readonly string[] TRAIN_ENEMY_PATHS = { "Train/EnemyNorth0", "Train/EnemyNorth1", "Train/EnemySouth0", "Train/EnemySouth1" };

	/// <summary>The animations of a train enemy, with the parts of each (ATT_EnemyActions.Contains
	/// reads three parts of a watch and two of a jump); an idle and a fall last until the next
	/// action.</summary>
	private static readonly string[] TRAIN_ENEMY_ANIMS = { "Idle", "Watch", "Jump", "RoofIdle", "RoofWatch", "RoofJump", "Fall", "Ground", "Hit" };
	private static readonly int[] TRAIN_ENEMY_PARTS = { 1, 3, 2, 1, 3, 2, 1, 1, 1 };

	private static void BuildTrain()
	{
		ATT_Engine att = Root<ATT_Engine>("ATT_Engine");
		Transform t = att.transform;
		att.m_PlayerPath = TRAIN_PLAYER_PATHS;
		att.m_enemyPath = TRAIN_ENEMY_PATHS;
		att.m_wagonTemplates = new GameObject[] { WagonPrefab("PassengerWagon", 3), WagonPrefab("PassengerWagon", 3), WagonPrefab("GoodsWagon", 0) };

		Transform row = Child("Arrows", t).transform;
		row.localPosition = new Vector3(-512f, 0f, 0f);
		att.m_arrowArray = new GameObject[4];
		for (int i = 0; i < att.m_arrowArray.Length; i++)
		{
			GameObject arrow = att.m_arrowArray[i] = Button<UIActionBtn>("ArrowButton" + i, row, null, null, null).gameObject;
			arrow.transform.localPosition = new Vector3(0f, 300f, 0f);
			Text("ArrowKey" + i, arrow.transform);
		}

		att.m_heartLifeTemplate = IconPrefab("Heart", 30f, new Vector3(-480f, 340f, 0f));
		att.m_bulletTemplate = IconPrefab("Bullet", 20f, new Vector3(300f, 340f, 0f));
		att.m_shootSprites = Child("ShootImpact", t).AddComponent<PackedSprite>();
		att.m_pauseButton = Button<UIActionBtn>("PauseButton", t, null, null, "str_battle_pause");
		att.m_pauseButton.transform.localPosition = new Vector3(0f, 350f, 0f);
		att.m_menuPopup = Child("MenuPopup", t);
		Transform menu = att.m_menuPopup.transform;
		att.m_menuResumeBtn = Button<UIActionBtn>("MenuResume", menu, null, null, "str_menus_continue");
		att.m_menuHelpBtn = Button<UIActionBtn>("MenuHelp", menu, null, null, "str_map_menu_help");
		att.m_menuQuitBtn = Button<UIActionBtn>("MenuQuit", menu, null, null, "str_train_menu_quit");
		att.m_menuRestartBtn = Button<UIActionBtn>("MenuRestart", menu, null, null, "str_fort_menu_restart");
		att.m_cursorHitTexture = Cursor("hit cursor");
		att.m_cursorNopTexture = Cursor("aim cursor");
	}

	/// <summary>A wagon of 300 pixels with that many windows (none: a goods wagon).</summary>
	private static GameObject WagonPrefab(string sName, int nWindows)
	{
		return Prefabs.Make<ATT_Wagon>(sName, wagon =>
		{
			wagon.m_nWindowCount = nWindows;
			wagon.gameObject.AddComponent<PackedSprite>().SetSize(wagon.m_fWidth, 160f);
		}).gameObject;
	}

	/// <summary>The attacker on his horse.</summary>
	public static PackedSprite TrainPlayerPrefab(string sName)
	{
		return Prefabs.Make<PackedSprite>(sName, ps =>
		{
			ps.SetSize(120f, 120f);
			ps.animations = Animations(new string[] { "Ride" });
		});
	}

	/// <summary>A train enemy: a super sprite of the animations that ATT_Enemy plays, their parts over
	/// its body sprite.</summary>
	public static SuperSprite TrainEnemyPrefab(string sName)
	{
		return Prefabs.Make<SuperSprite>(sName, enemy =>
		{
			PackedSprite body = Child("Body", enemy.transform).AddComponent<PackedSprite>();
			body.SetSize(60f, 80f);
			body.animations = Animations(TRAIN_ENEMY_ANIMS);
			enemy.animations = new SuperSpriteAnim[TRAIN_ENEMY_ANIMS.Length];
			for (int i = 0; i < TRAIN_ENEMY_ANIMS.Length; i++)
			{
				enemy.animations[i] = new SuperSpriteAnim();
				enemy.animations[i].name = TRAIN_ENEMY_ANIMS[i];
				enemy.animations[i].loopCycles = TRAIN_ENEMY_ANIMS[i].EndsWith("Idle") || TRAIN_ENEMY_ANIMS[i] == "Fall" ? -1 : 0;
				enemy.animations[i].spriteAnims = new SuperSpriteAnimElement[TRAIN_ENEMY_PARTS[i]];
				for (int j = 0; j < TRAIN_ENEMY_PARTS[i]; j++)
				{
					enemy.animations[i].spriteAnims[j] = new SuperSpriteAnimElement();
					enemy.animations[i].spriteAnims[j].sprite = body;
					enemy.animations[i].spriteAnims[j].animName = TRAIN_ENEMY_ANIMS[i];
				}
			}
		});
	}
}
