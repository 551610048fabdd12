// The prefabs that the game loads by name (Resources.Load), with the values that their scripts need,
// and the prefabs that they hold (the popups). They are built outside the scene; the game
// instantiates them. Unset public fields of engine or kit types get placeholders, as in scenes.
using System;
using UnityEngine;

public static class Prefabs
{
	public static void Register()
	{
		// The shop sells the six items of ShopItemList: the umbrella and the protection follow the four
		// of the script's defaults.
		// The units' values of the battle are the scene's (Scenes.BattleUnitInfos).
		Player.RegisterPrefab("GameConfig", Make<GameConfig>("GameConfig", config =>
		{
			config.MapBonusInfoArray = new MapBonusInfo[6] { new MapBonusInfo(0, 3), new MapBonusInfo(1, 4), new MapBonusInfo(2, 2), new MapBonusInfo(3, 5), new MapBonusInfo(4, 2), new MapBonusInfo(5, 3) };
			config.UnitInfoArray = Scenes.BattleUnitInfos();
		}).gameObject);
		Player.RegisterPrefab(Scenes.BOARD_PREFAB, Scenes.BoardPrefab().gameObject);
		Player.RegisterPrefab("BattleAssetHolder", Scenes.BattleAssetHolderPrefab().gameObject);
		// The fort's soldiers, by the Resources paths that the fort scene gives its engine.
		foreach (string sPath in Scenes.FORT_PLAYER_PATHS)
			Player.RegisterPrefab(sPath, Scenes.FortPlayerPrefab(sPath.Substring(sPath.IndexOf('/') + 1)).gameObject);
		foreach (string sPath in Scenes.FORT_ENEMY_PATHS)
			Player.RegisterPrefab(sPath, Scenes.FortEnemyPrefab(sPath.Substring(sPath.IndexOf('/') + 1)).gameObject);
		// The train's riders and soldiers, by the Resources paths that the train scene gives its engine.
		foreach (string sPath in Scenes.TRAIN_PLAYER_PATHS)
			Player.RegisterPrefab(sPath, Scenes.TrainPlayerPrefab(sPath.Substring(sPath.IndexOf('/') + 1)).gameObject);
		foreach (string sPath in Scenes.TRAIN_ENEMY_PATHS)
			Player.RegisterPrefab(sPath, Scenes.TrainEnemyPrefab(sPath.Substring(sPath.IndexOf('/') + 1)).gameObject);
		Player.RegisterPrefab("AssetHolder", Make<AssetHolder>("AssetHolder", holder =>
		{
			// The music of each scene: GameConfig.MusicIdByScene names ids 0 to 4.
			holder.GameAmbArray = Scenes.Clips(5);
			// The map's sounds, one for each MapAudio value.
			holder.MapSfxArray = Scenes.Clips((int)MapAudio.Aud_Count);
			holder.InfoPopupPrefab = Make<InfoPopup>("InfoPopup", BuildInfoPopup);
			holder.HelpPopupPrefab = Make<HelpPopup>("HelpPopup", popup =>
			{
				popup.m_Text = Scenes.Text("HelpText", popup.transform);
				popup.m_OkBtn = Scenes.Button<UIActionBtn>("HelpOk", popup.transform, null, null, "str_menus_continue");
				popup.m_QuitBtn = Scenes.Button<UIActionBtn>("HelpQuit", popup.transform, null, null, "str_battle_popquit_yes");
			});
			holder.TutoPopupPrefab = Make<TutoPopup>("TutoPopup", popup =>
			{
				popup.m_Text = Scenes.Text("TutoText", popup.transform);
				popup.m_OkBtn = Scenes.Button<UIActionBtn>("TutoOk", popup.transform, null, null, "str_menus_continue");
			});
			holder.FreeManagerPrefab = Make<FreeManager>("FreeManager", BuildFreeManager);
		}).gameObject);
	}

	private static void BuildInfoPopup(InfoPopup popup)
	{
		popup.m_Text = Scenes.Text("InfoText", popup.transform);
		popup.m_YesBtn = Scenes.Button<UIActionBtn>("InfoYes", popup.transform, null, null, "str_menus_continue");
		popup.m_NoBtn = Scenes.Button<UIActionBtn>("InfoNo", popup.transform, null, null, "str_battle_popquit_no");
	}

	private static void BuildFreeManager(FreeManager manager)
	{
		Transform offer = (manager.m_InAppPopup = Scenes.Child("InAppPopup", manager.transform)).transform;
		manager.m_InAppText = Scenes.Text("InAppText", offer);
		manager.m_BuyBtn = Scenes.Button<UIActionBtn>("BuyButton", offer, null, null, "str_free_buy");
		manager.m_RestoreBtn = Scenes.Button<UIActionBtn>("RestoreButton", offer, null, null, "str_free_restore");
		manager.m_CloseBtn = Scenes.Button<UIActionBtn>("CloseButton", offer, null, null, "str_free_close");
		manager.m_TempoPopup = Scenes.Child("TempoPopup", manager.transform).AddComponent<FreePopupTempo>();
		manager.m_TempoPopup.m_Text = Scenes.Text("TempoText", manager.m_TempoPopup.transform);
		manager.m_TempoPopup.m_TimeText = Scenes.Text("TempoTime", manager.m_TempoPopup.transform);
	}

	/// <summary>A prefab object holding the script T, built by build, its unset fields then filled
	/// with placeholders.</summary>
	public static T Make<T>(string sName, Action<T> build) where T : MonoBehaviour
	{
		bool bBuilding = Player.BuildingPrefabs;
		Player.BuildingPrefabs = true;
		try
		{
			T script = new GameObject(sName).AddComponent<T>();
			if (build != null)
				build(script);
			Placeholders.Fill(script.gameObject);
			return script;
		}
		finally
		{
			Player.BuildingPrefabs = bBuilding;
		}
	}
}
