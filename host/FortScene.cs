// The "FortCapture" scene: CAP_Engine with the hiding-place templates (two rows of covers), the HUD
// (the heart and bullet icons that the engine lays from their templates, the shot's impact), the
// hide button and its gauge, the pause button and the in-game menu, the defender's flag, the
// background, the scene's sounds and the cursors. Also the prefabs that the engine loads by their
// Resources paths: the player of each side and two kinds of enemy soldier a side.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The Resources paths of the player prefabs, North then South.</summary>
	public static readonly string[] FORT_PLAYER_PATHS = { "Fort/PlayerNorth", "Fort/PlayerSouth" };

	/// <summary>The Resources paths of the enemy prefabs: North soldiers, then South soldiers.</summary>
	public static readonly string[] FORT_ENEMY_PATHS = { "Fort/EnemyNorth0", "Fort/EnemyNorth1", "Fort/EnemySouth0", "Fort/EnemySouth1" };

	/// <summary>The width of a cover: the copies of a template stand side by side.</summary>
	public const float HIDING_PLACE_WIDTH = 180f;

	private static void BuildFort()
	{
		CAP_Engine cap = Root<CAP_Engine>("CAP_Engine");
		Transform t = cap.transform;
		cap.m_SoundArray = Clips(16);
		cap.m_PlayerPath = FORT_PLAYER_PATHS;
		cap.m_enemyPath = FORT_ENEMY_PATHS;

		// Front row at y -60 from x -360, back row at y 90 from x -270; the back row's soldiers stand
		// further and smaller.
		cap.m_hidingPlaceTemplates = new GameObject[] { HidingPlacePrefab("HidingPlaceFront", -360f, -60f, 0f), HidingPlacePrefab("HidingPlaceBack", -270f, 90f, 20f) };

		cap.m_heartLifeTemplate = IconPrefab("Heart", 30f, new Vector3(-480f, 340f, 0f));
		cap.m_bulletTemplate = IconPrefab("Bullet", 20f, new Vector3(300f, 340f, 0f));
		cap.m_shootSprites = Child("ShootImpact", t).AddComponent<PackedSprite>();

		cap.m_hideButton = Button<UIButton>("HideButton", t, null, null, "str_fort_hide");
		cap.m_hideButton.transform.localPosition = new Vector3(420f, -300f, 0f);
		cap.m_gaugeSlider = Button<UISlider>("GaugeSlider", t, null, null, null);
		cap.m_gaugeSlider.transform.localPosition = new Vector3(420f, -340f, 0f);
		cap.m_pauseButton = Button<UIActionBtn>("PauseButton", t, null, null, "str_battle_pause");
		cap.m_pauseButton.transform.localPosition = new Vector3(0f, 350f, 0f);

		cap.m_menuPopup = Child("MenuPopup", t);
		Transform menu = cap.m_menuPopup.transform;
		cap.m_menuResumeBtn = Button<UIActionBtn>("MenuResume", menu, null, null, "str_menus_continue");
		cap.m_menuHelpBtn = Button<UIActionBtn>("MenuHelp", menu, null, null, "str_map_menu_help");
		cap.m_menuQuitBtn = Button<UIActionBtn>("MenuQuit", menu, null, null, "str_fort_menu_quit");
		cap.m_menuRestartBtn = Button<UIActionBtn>("MenuRestart", menu, null, null, "str_fort_menu_restart");

		cap.m_flagSprites = Child("Flag", t).AddComponent<PackedSprite>();
		cap.m_flagSprites.animations = Animations(new string[] { "Flag_S", "Flag_N" });
		cap.m_flagSprites.animations[0].loopCycles = -1;
		cap.m_flagSprites.animations[1].loopCycles = -1;
		cap.m_bkgSprite = Child("Background", t).AddComponent<Sprite>();
		cap.m_skyAnimateBkg = Child("Sky", t).AddComponent<AnimateBkg>();
		cap.m_loopAudioSrc = Child("LoopAudio", t).AddComponent<AudioSource>();

		cap.m_cursorHitTexture = Cursor("hit cursor");
		cap.m_cursorNopTexture = Cursor("aim cursor");
		cap.m_cursorDefenderHitTexture = Cursor("charge cursor");
		cap.m_cursorDefenderNopTexture = Cursor("watch cursor");
	}

	private static Texture2D Cursor(string sName)
	{
		Texture2D cursor = new Texture2D(32, 32, TextureFormat.RGB24, false);
		cursor.name = sName;
		return cursor;
	}

	/// <summary>A cover at (x, y): the enemies stand at its point, the later ones in its queue a
	/// little higher and behind.</summary>
	private static GameObject HidingPlacePrefab(string sName, float x, float y, float z)
	{
		return Prefabs.Make<CAP_HidingPlace>(sName, place =>
		{
			place.gameObject.AddComponent<PackedSprite>().SetSize(HIDING_PLACE_WIDTH, 80f);
			place.transform.localPosition = new Vector3(x, y, z);
		}).gameObject;
	}

	/// <summary>A HUD icon ("Full" or "Empty") of that width at its place; the engine lays the copies
	/// to its right.</summary>
	private static GameObject IconPrefab(string sName, float fWidth, Vector3 vPos)
	{
		return Prefabs.Make<PackedSprite>(sName, icon =>
		{
			icon.SetSize(fWidth, fWidth);
			icon.animations = Animations(new string[] { "Full", "Empty" });
			icon.transform.localPosition = vPos;
		}).gameObject;
	}

	/// <summary>The fort's shooter: a sprite whose animations are the player's actions.</summary>
	public static PackedSprite FortPlayerPrefab(string sName)
	{
		return Prefabs.Make<PackedSprite>(sName, ps =>
		{
			ps.SetSize(80f, 120f);
			ps.animations = Animations(System.Enum.GetNames(typeof(CapPlayerAction)));
		});
	}

	/// <summary>A fort enemy: a super sprite of the six animations that CAP_Enemy plays, each over
	/// its body sprite, and the warning sprite above its head.</summary>
	public static SuperSprite FortEnemyPrefab(string sName)
	{
		return Prefabs.Make<SuperSprite>(sName, enemy =>
		{
			PackedSprite body = Child("Body", enemy.transform).AddComponent<PackedSprite>();
			body.SetSize(60f, 100f);
			string[] names = { "Idle", "Watch", "Attack", "Show", "Hide", "Hit" };
			body.animations = Animations(names);
			enemy.animations = new SuperSpriteAnim[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				SuperSpriteAnimElement element = new SuperSpriteAnimElement();
				element.sprite = body;
				element.animName = names[i];
				enemy.animations[i] = new SuperSpriteAnim();
				enemy.animations[i].name = names[i];
				enemy.animations[i].spriteAnims = new SuperSpriteAnimElement[] { element };
			}
			PackedSprite warning = Child("CAP_Warning", enemy.transform).AddComponent<PackedSprite>();
			warning.SetSize(40f, 40f);
			warning.transform.localPosition = new Vector3(0f, 80f, 0f);
		});
	}
}
