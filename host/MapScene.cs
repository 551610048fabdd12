// The "Map" scene: MapSpec with the board (MapBoard, its file, the railway splines laid along the
// railways' countries), the army, train, gold and storm sprites, the popups that it instantiates,
// the treasures, the cut-scene player, the skip and menu buttons and the main camera.
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// One path serves both the board's m_sLoadFile and ReadRailways, so the railway splines are
	/// laid from the same board file that the board is given.
	/// </summary>
	public const string BOARD_FILE = "Map/MapBoard";

	/// <summary>The size of an army's sprite, the box that a tap on it hits.</summary>
	public const float ARMY_SIZE = 40f;

	private static void BuildMap()
	{
		MapSpec map = Root<MapSpec>("MapSpec");
		Transform t = map.transform;
		// The scene player takes this same camera further down, so it has to be set before then.
		map.MainCamera = Camera.mainCamera;

		MapBoard board = Child("MapBoard", t).AddComponent<MapBoard>();
		board.m_sLoadFile = BOARD_FILE;
		// BackGround gets a null parent, so it is a root object of its own and not under MapSpec.
		// The railway and highlight objects hang from it, so it must exist before the railway loop
		// runs.
		board.BackGroundMap = Child("BackGround", null);
		board.BackGroundMap.AddComponent<Sprite>();
		board.ArmyflagPrefab = Prefabs.Make<PackedSprite>("ArmyFlag", null);
		board.m_ArmyColor = new Color[] { new Color(0.2f, 0.3f, 0.8f), new Color(0.7f, 0.2f, 0.2f), new Color(0.6f, 0.6f, 0.6f) };
		List<Vector3[]> railways = ReadRailways(BOARD_FILE);
		// Each railway read from the file gets one spline and one highlight sprite. Both arrays
		// use the same index, so railway i of the file is spline i and highlight i; a file with no
		// RailWay element leaves both arrays empty.
		board.m_RWSplineArray = new SplineController[railways.Count];
		board.HighLightRailArray = new PackedSprite[railways.Count];
		for (int i = 0; i < railways.Count; i++)
		{
			board.m_RWSplineArray[i] = Child("Railway" + i, board.BackGroundMap.transform).AddComponent<SplineController>();
			// The Step children are added in the file's order, each placed in world space at its
			// country's pivot, so they carry the railway's points in sequence.
			foreach (Vector3 vPoint in railways[i])
				Child("Step", board.m_RWSplineArray[i].transform).transform.position = vPoint;
			board.HighLightRailArray[i] = Child("RailwayLight" + i, board.BackGroundMap.transform).AddComponent<PackedSprite>();
		}
		map.m_MapBoard = board;

		map.NorthArmyPrefab = ArmyPrefab("NorthArmy");
		map.SouthArmyPrefab = ArmyPrefab("SouthArmy");
		map.MapListenerPrefab = Prefabs.Make<MapClientListener>("MapClientListener", null);
		map.TrainPrefab = Prefabs.Make<PackedSprite>("Train", null);
		map.GoldPrefab = Prefabs.Make<PackedSprite>("Gold", null);
		map.WeatherPrefab = Prefabs.Make<PackedSprite>("Weather", null);
		map.SelectionPrefab = Prefabs.Make<PackedSprite>("Selection", null);

		// Prefabs.Make runs each builder on the new script and only then fills the remaining unset
		// public fields with placeholders. That is why a popup's text fields are set in its
		// builder rather than afterwards.
		map.InfoPopupPrefab = Prefabs.Make<ArmyInfoPopup>("ArmyInfoPopup", popup =>
		{
			popup.m_SideText = Text("ArmySide", popup.transform);
			popup.m_PlaceText = Text("ArmyPlace", popup.transform);
			popup.m_TroopText = Text("ArmyTroops", popup.transform);
			popup.m_ResultText = Text("ArmyResult", popup.transform);
		});
		map.GoldPopupPrefab = Prefabs.Make<ArmyGoldPopup>("GoldPopup", popup =>
		{
			// The gold texts are North then South. The bonus labels run protection and umbrella
			// for North, then the same two for South.
			popup.m_GoldTextArray = new SpriteText[] { Text("NorthGold", popup.transform), Text("SouthGold", popup.transform) };
			popup.m_BonusTextArray = new SpriteText[]
			{
				Label("NorthProtection", popup.transform, "str_map_bonus_protect"),
				Label("NorthUmbrella", popup.transform, "str_map_bonus_umbrella"),
				Label("SouthProtection", popup.transform, "str_map_bonus_protect"),
				Label("SouthUmbrella", popup.transform, "str_map_bonus_umbrella"),
			};
		});
		map.DatePopupPrefab = Prefabs.Make<DatePopup>("DatePopup", popup =>
		{
			popup.m_TurnText = Text("Turn", popup.transform);
			popup.m_DateText = Text("Date", popup.transform);
		});
		map.ChSidePopupPrefab = Prefabs.Make<ChSidePopup>("ChSidePopup", popup => popup.m_Text = Text("TurnSide", popup.transform));
		map.TransitionPopupPrefab = Prefabs.Make<TransitionPopup>("TransitionPopup", popup => popup.m_Text = Text("Transition", popup.transform));
		map.AttackPopupPrefab = Prefabs.Make<AttackPopup>("AttackPopup", popup =>
		{
			popup.m_SideText = Text("AttackSide", popup.transform);
			popup.m_ChanceText = Text("AttackChance", popup.transform);
			popup.m_RollText = Text("AttackRoll", popup.transform);
		});
		map.MenuPopupPrefab = Prefabs.Make<MenuPopup>("MenuPopup", popup =>
		{
			popup.m_ResumeBtn = Button<UIActionBtn>("MenuResume", popup.transform, null, null, "str_menus_continue");
			popup.m_HelpBtn = Button<UIActionBtn>("MenuHelp", popup.transform, null, null, "str_map_menu_help");
			popup.m_QuitBtn = Button<UIActionBtn>("MenuQuit", popup.transform, null, null, "str_map_menu_quit");
		});
		map.ShopPopupPrefab = Prefabs.Make<ShopPopup>("ShopPopup", BuildShopPopup);

		map.TreasureMng = Child("TreasureMng", t).AddComponent<MapTreasureMng>();
		map.m_ScenePlayer = Child("ScenePlayer", t).AddComponent<ScenePlayer>();
		map.m_ScenePlayer.m_MainCamera = map.MainCamera;
		// The array length is Sce_PsMoney plus one, so index (int)v is valid for every value v
		// from 0 up to Sce_PsMoney. Each sprite is named after the enum value at its index.
		map.m_ScenePlayer.m_SceArray = new PackedSprite[(int)Sce_Ps.Sce_PsMoney + 1];
		for (int i = 0; i < map.m_ScenePlayer.m_SceArray.Length; i++)
			map.m_ScenePlayer.m_SceArray[i] = Prefabs.Make<PackedSprite>(((Sce_Ps)i).ToString(), null);
		map.m_ScenePlayer.m_SceSpriteArray = new Sprite[] { Prefabs.Make<Sprite>(Sce_Sprite.Sce_ArmyMoveBkg.ToString(), null) };
		map.m_ScenePlayer.m_SoundArray = Clips(10);

		// MapSpec wires both buttons itself.
		map.m_SkipButton = Button<UIActionBtn>("SkipButton", t, null, null, "str_map_skip");
		map.m_MenuButton = Button<UIActionBtn>("MenuButton", t, null, null, "str_map_menu");
	}

	/// <summary>An army: its sprite holds the animations of its sizes, death and battle, and a
	/// "played" marker.</summary>
	private static PackedSprite ArmyPrefab(string sName)
	{
		return Prefabs.Make<PackedSprite>(sName, army =>
		{
			army.SetSize(ARMY_SIZE, ARMY_SIZE);
			Child("PlayedArmy", army.transform).AddComponent<PackedSprite>();
		});
	}

	/// <summary>The shop: its button first (ShopPopup takes the first button that it holds), the
	/// list of items and the scroll bar.</summary>
	private static void BuildShopPopup(ShopPopup shop)
	{
		// The button stands out of the closed shop's edge, at the screen's left edge.
		Button<UIActionBtn>("ShopButton", shop.transform, shop, "OnshopButtonPress", "str_map_shop").transform.localPosition = new Vector3(170f, 0f, 0f);
		shop.gameObject.AddComponent<BoxCollider>().size = new Vector3(300f, 500f, 1f);
		shop.ShopList = Child("ShopList", shop.transform).AddComponent<ShopUIScrollList>();
		shop.ScrollBar = Child("ShopScroll", shop.transform).AddComponent<UISlider>();
		// The lambda sets item, and Make runs it before returning. After Make, item holds the list
		// item's GameObject, which becomes ShopItemListPrefab; Make's own return value is not
		// kept.
		GameObject item = null;
		Prefabs.Make<ShopUIListItem>("ShopItem", listItem =>
		{
			item = listItem.gameObject;
			ShopItem shopItem = item.AddComponent<ShopItem>();
			shopItem.m_uiListItem = listItem;
			shopItem.ShopBtnPrefab = Prefabs.Make<UIActionBtn>("ShopBuy", btn => btn.spriteText = Label("ShopBuyLabel", btn.transform, "str_battle_bonus_purchase"));
			shopItem.ShopHelpPrefab = Prefabs.Make<UIActionBtn>("ShopHelp", btn => btn.spriteText = Label("ShopHelpLabel", btn.transform, "str_game_shophelp"));
			// ShopItem makes its two buttons from these prefabs when it starts.
			shopItem.m_BtnShop = shopItem.ShopBtnPrefab;
			shopItem.m_BtnHelp = shopItem.ShopHelpPrefab;
			shopItem.m_PriceLabel = Text("ShopPrice", item.transform);
			// One SpriteText serves as both ShopItem's bonus label and the list item's text.
			shopItem.m_BonusLabel = listItem.spriteText = Label("ShopBonus", item.transform, "str_battle_bonus_01_name");
		});
		shop.ShopItemListPrefab = item;
	}

	/// <summary>The points of each railway of the board file: the pivots of its steps' countries.</summary>
	private static List<Vector3[]> ReadRailways(string sBoardFile)
	{
		XmlDocument doc = new XmlDocument();
		// If the resource is missing, Resources.Load returns null and reading text throws.
		doc.LoadXml(((TextAsset)Resources.Load(sBoardFile)).text);
		Dictionary<string, Vector3> pivots = new Dictionary<string, Vector3>();
		foreach (XmlElement country in doc.GetElementsByTagName("Country"))
			pivots[country.GetAttribute("nId")] = ReadVector(country["Pivot"]);
		List<Vector3[]> railways = new List<Vector3[]>();
		foreach (XmlElement railway in doc.GetElementsByTagName("RailWay"))
		{
			List<Vector3> points = new List<Vector3>();
			// GetElementsByTagName matches STP elements at any depth under the railway, in
			// document order.
			foreach (XmlElement step in railway.GetElementsByTagName("STP"))
				points.Add(pivots[step.GetAttribute("nId")]);
			railways.Add(points.ToArray());
		}
		return railways;
	}

	private static Vector3 ReadVector(XmlElement v)
	{
		// The element needs X, Y and Z children, or indexing returns null and this throws. Each
		// value is read with float.Parse, which uses the current culture.
		return new Vector3(float.Parse(v["X"].InnerText), float.Parse(v["Y"].InnerText), float.Parse(v["Z"].InnerText));
	}
}
