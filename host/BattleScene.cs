// The "Battle" scene: Battle with the main camera, one HUD a side under the camera (the selected
// regiment's type icon, the cannon's gauge and its ammunition), the touch pad (the retreat and pause
// buttons, in the control panel above y 320), the river, bridge and prop prefabs that the
// battlefield files name by id, and the online client's input listener. Also the prefabs of the
// battle that the game loads by name: "BattleAssetHolder" (units, shots, life square, transition
// popup) and the units' values that GameConfig holds.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The size of the unit sprites: a regiment's formation spaces them by their size.</summary>
	public static readonly Vector2 INFANTRY_SIZE = new Vector2(32f, 48f);
	public static readonly Vector2 CAVALRY_SIZE = new Vector2(48f, 48f);
	public static readonly Vector2 ARTILLERY_SIZE = new Vector2(64f, 48f);

	/// <summary>The river runs down the middle of the field (y -384 to 320), 120 wide.</summary>
	public const float RIVER_WIDTH = 120f;

	/// <summary>A bridge spans the river and 40 of each bank; its deck is the middle half of its height.</summary>
	public const int BRIDGE_WIDTH = 200;
	public const int BRIDGE_HEIGHT = 64;

	private static void BuildBattle()
	{
		Battle battle = Root<Battle>("Battle");
		battle.m_SoundArray = Clips(10);
		battle.MainCamera = Camera.mainCamera;
		Transform cam = battle.MainCamera.transform;

		battle.m_HudArray = new HudInfos[] { Hud("Left", cam, -250f, 1f), Hud("Right", cam, 250f, -1f) };

		// The touch controllers find both buttons by name; BS_Right mirrors the retreat button.
		battle.m_TouchPad = Child("TouchPad", cam);
		Transform tp = battle.m_TouchPad.transform;
		UIActionBtn retreat = Button<UIActionBtn>("Tact_RetreatButton", tp, null, null, "str_map_result_retreat");
		retreat.SetSize(120f, 40f);
		retreat.transform.localPosition = new Vector3(-440f, 370f, 0f);
		UIActionBtn pause = Button<UIActionBtn>("PauseButton", tp, null, null, "str_battle_pause");
		pause.SetSize(80f, 40f);
		pause.transform.localPosition = new Vector3(0f, 350f, 0f);

		battle.m_RiverPrefabArray = new PackedSprite[] { RiverPrefab() };
		battle.m_BridgePrefabArray = new Bridge[] { BridgePrefab("Bridge0", 150f), BridgePrefab("Bridge1", -170f) };
		battle.m_PropsPrefabArray = new PackedSprite[] { SpritePrefab("Tree", 48f, 64f, 1), SpritePrefab("Rock", 40f, 32f, 1) };

		battle.ClientListenerPrefab = Prefabs.Make<BattleClientListener>("BattleClientListener", null);
	}

	/// <summary>A side's HUD, a group at x under the camera: the icon plays the regiment type's
	/// animation, the gauge and the ammunition stand beside it toward the middle (fDir).</summary>
	private static HudInfos Hud(string sSide, Transform cam, float x, float fDir)
	{
		Transform hud = Child(sSide + "Hud", cam).transform;
		hud.localPosition = new Vector3(x, 350f, 0f);
		HudInfos infos = new HudInfos();
		infos.RegIcon = Child(sSide + "RegIcon", hud).AddComponent<PackedSprite>();
		infos.RegIcon.SetSize(40f, 40f);
		infos.RegIcon.animations = Animations(new string[] { "Infantry", "Cavalry", "Artillery" });
		infos.CannonGauge = Text(sSide + "CannonGauge", hud);
		infos.CannonGauge.transform.localPosition = new Vector3(50f * fDir, 0f, 0f);
		infos.CannonAmmunition = Text(sSide + "CannonAmmunition", hud);
		infos.CannonAmmunition.transform.localPosition = new Vector3(110f * fDir, 0f, 0f);
		return infos;
	}

	/// <summary>The river down the middle of the field, behind everything.</summary>
	public static PackedSprite RiverPrefab()
	{
		return Prefabs.Make<PackedSprite>("River", river =>
		{
			river.SetSize(RIVER_WIDTH, 704f);
			river.transform.localPosition = new Vector3(0f, -32f, 800f);
		});
	}

	/// <summary>A bridge across the river at y: its sprite plays the state's animation, its three
	/// deck masks (one a state, black = deck) are whole, broken in the middle, broken over all the
	/// water, and its gates stand at both ends.</summary>
	public static Bridge BridgePrefab(string sName, float y)
	{
		return Prefabs.Make<Bridge>(sName, bridge =>
		{
			bridge.m_Ps = bridge.GetComponent<PackedSprite>();
			bridge.m_Ps.SetSize(BRIDGE_WIDTH, BRIDGE_HEIGHT);
			bridge.m_Ps.animations = Animations(new string[] { "Normal", "Broken", "Broken2" });
			bridge.m_bIsBreakable = true;
			bridge.transform.localPosition = new Vector3(0f, y, 0f);
			bridge.m_texture2DArray = new Texture2D[] { DeckMask(0), DeckMask(40), DeckMask((int)RIVER_WIDTH) };
			Gate("LeftGate", bridge.transform, -BRIDGE_WIDTH / 2f);
			Gate("RightGate", bridge.transform, BRIDGE_WIDTH / 2f);
		});
	}

	private static Texture2D DeckMask(int nGap)
	{
		Texture2D mask = new Texture2D(BRIDGE_WIDTH, BRIDGE_HEIGHT, TextureFormat.RGB24, false);
		for (int x = 0; x < BRIDGE_WIDTH; x++)
		{
			bool bGap = Mathf.Abs(x - BRIDGE_WIDTH / 2f) < nGap / 2f;
			for (int y = 0; y < BRIDGE_HEIGHT; y++)
			{
				bool bDeck = !bGap && y >= BRIDGE_HEIGHT / 4 && y < BRIDGE_HEIGHT * 3 / 4;
				mask.SetPixel(x, y, bDeck ? Color.black : Color.white);
			}
		}
		mask.Apply();
		return mask;
	}

	private static void Gate(string sName, Transform bridge, float x)
	{
		SphereCollider gate = Child(sName, bridge).AddComponent<SphereCollider>();
		gate.transform.localPosition = new Vector3(x, 0f, 0f);
		gate.radius = BRIDGE_HEIGHT / 2f;
	}

	/// <summary>Animations named as given; each plays once.</summary>
	private static UVAnimation[] Animations(string[] names)
	{
		UVAnimation[] anims = new UVAnimation[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			anims[i] = new UVAnimation();
			anims[i].name = names[i];
		}
		return anims;
	}

	/// <summary>A sprite prefab of that size with nAnims animations, each playing once.</summary>
	private static PackedSprite SpritePrefab(string sName, float w, float h, int nAnims)
	{
		return Prefabs.Make<PackedSprite>(sName, ps =>
		{
			ps.SetSize(w, h);
			string[] names = new string[nAnims];
			for (int i = 0; i < nAnims; i++)
				names[i] = sName + i;
			ps.animations = Animations(names);
		});
	}

	/// <summary>A unit: the animations of UNIT_ANIM (idle and run loop), up to the remains (index
	/// 10), so that corpses stay; it is spawned over the network online, where its place on the field
	/// goes to the other side (NetworkRigidbody).</summary>
	private static PackedSprite UnitPrefab(string sName, Vector2 vSize)
	{
		return Prefabs.Make<PackedSprite>(sName, ps =>
		{
			ps.SetSize(vSize.x, vSize.y);
			string[] names = new string[(int)UNIT_ANIM.Anim_Remains + 1];
			for (int i = 0; i < names.Length; i++)
				names[i] = System.Enum.IsDefined(typeof(UNIT_ANIM), i) ? ((UNIT_ANIM)i).ToString() : "Unused" + i;
			ps.animations = Animations(names);
			ps.animations[(int)UNIT_ANIM.Anim_Idle].loopCycles = -1;
			ps.animations[(int)UNIT_ANIM.Anim_Run].loopCycles = -1;
			ps.gameObject.AddComponent<NetworkView>().observed = ps.gameObject.AddComponent<NetworkRigidbody>();
		});
	}

	/// <summary>A shot's sprite, spawned over the network online.</summary>
	private static PackedSprite ShotPrefab(string sName, float w, float h)
	{
		PackedSprite ps = SpritePrefab(sName, w, h, 1);
		ps.gameObject.AddComponent<NetworkView>();
		return ps;
	}

	/// <summary>The "BattleAssetHolder" prefab.</summary>
	public static BattleAssetHolder BattleAssetHolderPrefab()
	{
		return Prefabs.Make<BattleAssetHolder>("BattleAssetHolder", holder =>
		{
			holder.NorthInfPrefab = UnitPrefab("NorthInf", INFANTRY_SIZE);
			holder.SouthInfPrefab = UnitPrefab("SouthInf", INFANTRY_SIZE);
			holder.NorthCavPrefab = UnitPrefab("NorthCav", CAVALRY_SIZE);
			holder.SouthCavPrefab = UnitPrefab("SouthCav", CAVALRY_SIZE);
			holder.NorthArtPrefab = UnitPrefab("NorthArt", ARTILLERY_SIZE);
			holder.SouthArtPrefab = UnitPrefab("SouthArt", ARTILLERY_SIZE);
			holder.BattleBullet = ShotPrefab("BattleBullet", 8f, 4f);
			holder.BattleCannonBall = ShotPrefab("BattleCannonBall", 12f, 12f);
			holder.BattleCannonBallImpact = ShotPrefab("BattleCannonBallImpact", 48f, 48f);
			// The client's life squares: animation 0 green, 1 red.
			holder.LifeSquare = SpritePrefab("LifeSquare", 6f, 6f, 2);
			holder.TransitionPopupPrefab = Prefabs.Make<TransitionPopup>("BattleTransitionPopup", popup => popup.m_Text = Text("BattleTransition", popup.transform));
		});
	}

	/// <summary>GameConfig.UnitInfoArray, by UNIT_TYPE: the time between two volleys (s), the
	/// range, the speed on the field and the shot's speed (pixels a second), the muzzle offsets from
	/// the unit, the damage of a hit and the ammunition (-1 for none counted).</summary>
	public static UnitInfo[] BattleUnitInfos()
	{
		UnitInfo infantry = new UnitInfo(1.5f, 250f, 40f, new Vector2(16f, 12f), 500f, -1);
		infantry.vFireOffset2 = new Vector2(12f, 12f);
		infantry.fFireDamage = 1f;
		UnitInfo cavalry = new UnitInfo(1.0f, 60f, 100f, new Vector2(24f, 10f), 10f, -1);
		cavalry.vFireOffset2 = new Vector2(24f, 10f);
		cavalry.fFireDamage = 1f;
		UnitInfo artillery = new UnitInfo(2.0f, 600f, 25f, new Vector2(32f, 8f), 300f, 5);
		artillery.vFireOffset2 = new Vector2(32f, 8f);
		artillery.fFireDamage = 2f;
		return new UnitInfo[] { infantry, cavalry, artillery };
	}
}
