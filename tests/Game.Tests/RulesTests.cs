/*
 * Checks single rules of the game outside a full match: how settings XML becomes options, language
 * texts, the save round trip, the free edition flag, toggle callbacks, achievement counters, the
 * popup's notice queue, a collision point and the server advert string. Most tests first load a
 * scene with Start so that the Game, Profile and language singletons exist; the save, achievement,
 * collision and advert tests build their objects directly. Several tests change shared state
 * (Game.m_GameSetting, the current language, PlayerPrefs, the save file) and then assert on what
 * later calls return.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class RulesTests : GameTest
{
	[Fact]
	public void SettingsReadEveryOtherVariableAsAnOptionAndKeepTheNetVersionWhenItIsNotANumber()
	{
		Start("Success");
		GameSetting setting = Game.m_GameSetting;
		Assert.True(setting.IsOptions("FREEMIUM"));
		Assert.True(setting.IsOptions("EXT_SCENARIO"));
		Assert.Equal(1, setting.nNetVersion);

		// A fresh setting is used so that only the XML below decides the options; a variable
		// counts as an option only when its value is "yes", so "maybe" gives false and an absent
		// name gives false too.
		Game.m_GameSetting = new GameSetting();
		Assert.True(Game.ReadSettingFromXml("<S><Variable name=\"TUTO\" value=\"yes\"/><Variable name=\"NO_NL\" value=\"maybe\"/>"
			+ "<Variable name=\"NET_VERSION\" value=\"x\"/><Variable name=\"NET_PORT\" value=\"7000\"/></S>", true));
		Assert.True(Game.m_GameSetting.IsOptions("TUTO"));
		Assert.False(Game.m_GameSetting.IsOptions("NO_NL"));
		Assert.False(Game.m_GameSetting.IsOptions("BATTLESPEED"));
		// NET_VERSION "x" is not a number, so the fresh setting keeps its 0, while NET_PORT is
		// stored as the string "7000".
		Assert.Equal(0, Game.m_GameSetting.nNetVersion);
		Assert.Equal("7000", Game.m_GameSetting.sNetPort);
	}

	[Fact]
	public void TextsFollowTheLanguageAndDecodeTheirTokens()
	{
		Start("Success");
		LangManager lang = LangManager.GetInstance();
		Assert.Equal(6, LangManager.GetLanguageCount());
		// An unknown key yields the empty string rather than the key or null.
		Assert.Equal(string.Empty, lang.GetString("no_such_text"));
		// The text after '#' gives token;value pairs: %YEAR% in the looked-up text is replaced by
		// 1863.
		Assert.Equal("The war starts in 1863.", Tools.DecodeText("str_settings_year#%YEAR%;1863"));

		lang.ChangeCurrentLanguage("FR");
		Assert.Equal("La guerre commence en 1863.", Tools.DecodeText("str_settings_year#%YEAR%;1863"));
		// With 6 languages, the out-of-range index 99 ends on NL, the last one, and index 5 is
		// what PlayerPrefs keeps.
		lang.ChangeCurrentLanguage(99);
		Assert.Equal("NL", lang.GetCurrentLanguageName());
		Assert.Equal(5, PlayerPrefs.GetInt("Language"));
	}

	[Fact]
	public void TheSaveComesBackAsItWasAndAnUnreadableOneGivesNewProfiles()
	{
		SaveData data = new SaveData();
		data.m_OptionsInfo.nSelectedProfile = 2;
		data.m_OptionsInfo.fSfxVolume = 0.3f;
		data.m_AchievementInfo.AddAchievement(GameCenterAchievement.GC_GameWon, 2);
		MapInfo map = data.m_MapInfoArray[2];
		map.nDate = 14;
		map.SetMultiMode(MultiMode.Local);
		map.SetCountrySide(4, ARMY_SIDE.AS_South);
		map.ArmyArray = new ArmyInfo[] { new ArmyInfo { nMapId = 4, nSide = ARMY_SIDE.AS_South, nInf = 6, nCav = 3, nArt = 2 } };
		SaveLoad.Save(data);

		SaveData loaded = SaveLoad.Load();
		Assert.Equal(2, loaded.m_OptionsInfo.nSelectedProfile);
		Assert.Equal(0.3f, loaded.m_OptionsInfo.fSfxVolume);
		Assert.Equal(2, loaded.m_AchievementInfo.m_Progress[(int)GameCenterAchievement.GC_GameWon]);
		MapInfo loadedMap = loaded.m_MapInfoArray[2];
		Assert.Equal(14, loadedMap.nDate);
		Assert.Equal(MultiMode.Local, loadedMap.GetMultiMode());
		Assert.Equal(ARMY_SIDE.AS_South, loadedMap.GetCountrySide(4));
		Assert.Equal(4, loadedMap.ArmyArray[0].nMapId);

		// A file that cannot be read as a save makes Load return new profiles, whose nDate is 0.
		File.WriteAllText(SaveLoad.FilePath, "not a save");
		Assert.Equal(0, SaveLoad.Load().m_MapInfoArray[2].nDate);
	}

	[Fact]
	public void TheFreeEditionHoldsUntilAPurchaseTurnsItOffAndOnlyWithItsOption()
	{
		Start("Success");
		Assert.True(GameSingleton.IsFreemiumVersion());
		Assert.Equal(1, PlayerPrefs.GetInt("FreemiumVersion"));
		Assert.False(Game.IsFreeAdmit("str_free_optUna", null));

		GameSingleton.SetFremiumVersion(false);
		Assert.False(GameSingleton.IsFreemiumVersion());
		Assert.True(Game.IsFreeAdmit("str_free_optUna", null));

		GameSingleton.SetFremiumVersion(true);
		// Even with the purchase undone, the FREEMIUM option off means no free edition.
		Game.m_GameSetting.m_Options["FREEMIUM"] = false;
		Assert.False(GameSingleton.IsFreemiumVersion());
	}

	[Fact]
	public void AToggleCallsBackOnlyWhenAPressChangesItsState()
	{
		Start("Title", "press CloseButton", "press SoloButton", "press AdvancedButton");
		MNU_Settings settings = (MNU_Settings)Object.FindObjectOfType(typeof(MNU_Settings));
		int nCalls = 0, nLastState = -1;
		settings.m_attacksToggle.SetButtonValidateDelegate(nState => { nCalls++; nLastState = nState; });

		// The state is set directly, so pressing Off again changes nothing and must not call back.
		settings.m_attacksToggle.SetButtonState(ToggleButtons.STATE_OFF);
		Run("press AttacksOff");
		Assert.Equal(0, nCalls);
		Run("press AttacksOn");
		Assert.Equal(1, nCalls);
		Assert.Equal(ToggleButtons.STATE_ON, nLastState);

		// A disabled toggle ignores the press: no call and the state stays on.
		settings.m_attacksToggle.SetButtonEnable(false);
		Run("press AttacksOff");
		Assert.Equal(1, nCalls);
		Assert.Equal(ToggleButtons.STATE_ON, settings.m_attacksToggle.GetState());
	}

	[Fact]
	public void AchievementsCountExceptTheDifficultyBitsAndTheRowOfHardWins()
	{
		AchievementInfo ach = new AchievementInfo();
		// Each value d sets bit 1 << d: 5 gives 32, 0 gives 1, a second 5 adds nothing, so 32 | 1
		// = 33.
		ach.AddAchievement(GameCenterAchievement.GC_DifficultyWon, 5);
		ach.AddAchievement(GameCenterAchievement.GC_DifficultyWon, 0);
		ach.AddAchievement(GameCenterAchievement.GC_DifficultyWon, 5);
		Assert.Equal(33, ach.m_Progress[(int)GameCenterAchievement.GC_DifficultyWon]);

		ach.AddAchievement(GameCenterAchievement.GC_HardGameWonRow, 1);
		ach.AddAchievement(GameCenterAchievement.GC_HardGameWonRow, 1);
		Assert.Equal(2, ach.m_Progress[(int)GameCenterAchievement.GC_HardGameWonRow]);
		// A negative value resets the row to 0 rather than subtracting from 2.
		ach.AddAchievement(GameCenterAchievement.GC_HardGameWonRow, -1);
		Assert.Equal(0, ach.m_Progress[(int)GameCenterAchievement.GC_HardGameWonRow]);
	}

	[Fact]
	public void ANoticeThatArrivesDuringAHintShowsOnceTheHintHides()
	{
		Start("Success");
		OverPopup popup = new GameObject("OverPopup").AddComponent<OverPopup>();
		Placeholders.Fill(popup.gameObject);
		popup.SetText("hint");
		popup.UpdateLastTime();
		popup.ShowHide(true);
		// The notice arrives while the hint is shown; after half a second it has left the waiting
		// queue and is the current one.
		popup.ShowOnTop("str_success_gamewon", 1);
		Run("wait 0.5");
		Assert.Empty(popup.m_WaitingAch);
		Assert.Equal("str_success_gamewon", popup.m_ActualAch.sId);
	}

	[Fact]
	public void TheCollisionPointOfAVerticalMoveLiesOnItInsideTheRect()
	{
		Rect rect = new Rect(0, 0, 10, 10);
		// Both results are the middle of the part of the move inside the rect: y 0 to 10 gives 5,
		// y 5 to 10 gives 7.5.
		Assert.Equal(new Vector2(5, 5), Tools.ComputeCollisionPoint(rect, new Vector2(5, -5), new Vector2(5, 15)));
		Assert.Equal(new Vector2(5, 7.5f), Tools.ComputeCollisionPoint(rect, new Vector2(5, 5), new Vector2(5, 15)));
	}

	[Fact]
	public void AServerInfoComesBackFromItsAdvertisedString()
	{
		// The game version is set after construction to check that it travels in the string too;
		// comparing the two encodings checks every field at once.
		ServerInfo info = new ServerInfo("127.0.0.1", true, 71 | (2 << 4), 2, 0, 3, true);
		info.nGameVersion = 1;
		ServerInfo decoded = ServerInfo.DecodeString(info.GetEncodedString());
		Assert.Equal(info.GetEncodedString(), decoded.GetEncodedString());
		Assert.True(decoded.bJoinNordist);
		Assert.Equal(2, decoded.nServerDiff);
		Assert.Equal(1, decoded.nGameVersion);
	}
}
