/*
 * Drives the front-end scenes through scripted steps (waits, presses of named buttons, keys) and
 * checks what each step leaves: the loaded level, the Profile, the save data and the screen text.
 * Start with a scene name begins there, and Start(null) is expected to begin at Intro. Several
 * tests run a second Start or go back to the title, so these checks depend on the profile and
 * options lasting across scenes and restarts.
 */
using UnityEngine;
using Xunit;

public class FrontEndTests : GameTest
{
	[Fact]
	public void TheStartMakesTheGameThenShowsTheLogoAndTheTitle()
	{
		// A start with no scene name lands on Intro with six maps in the save data, English, and
		// the free edition.
		Start(null);
		Assert.Equal("Intro", Application.loadedLevelName);
		Assert.Equal(6, Game.saveData.m_MapInfoArray.Length);
		Assert.Equal("EN", LangManager.GetInstance().GetCurrentLanguageName());
		Assert.True(GameSingleton.IsFreemiumVersion());

		// Intro gives way to Logo within one second of waiting, and Logo to Title within two more.
		Run("wait 1");
		Assert.Equal("Logo", Application.loadedLevelName);
		Run("wait 2");
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Contains("text InAppText: This is the free edition", Screen);
		Assert.False(Commands.Run("quit", Output));
	}

	[Fact]
	public void TheTitleStartsANewGameInEachMode()
	{
		Start("Title", "press CloseButton", "press SoloButton");
		Assert.Equal("Settings", Application.loadedLevelName);
		Assert.Equal(MultiMode.Solo, Profile.GetMultiMode());

		// Back leaves Settings for the title; Local mode is expected to hand the south side to the
		// second player.
		Run("press BackButton", "press LocalButton");
		Assert.Equal(MultiMode.Local, Profile.GetMultiMode());
		Assert.Equal(ControllerMode.Ctrl_P2, Profile.SouthCtrl);
		Assert.Contains("text SouthPlayer: Player 2", Screen);

		// Escape is used in place of BackButton to leave Settings, so the host button must then be
		// found on the title.
		Run("key Escape", "press HostButton");
		Assert.Equal(MultiMode.Online, Profile.GetMultiMode());

		// Joining sets the online flag and shows the waiting notice; InfoYes on that notice calls
		// the join off, clearing the flag with no server left running.
		Run("press BackButton", "press JoinButton");
		Assert.True(Game.m_bIsOnlineGame);
		Assert.Contains("text InfoText: Waiting for the other player...", Screen);
		Run("press InfoYes");
		Assert.False(Game.m_bIsOnlineGame);
		Assert.False(Network.isServer);
	}

	[Fact]
	public void TheTitleOffersToContinueOnlyASavedGameAndOpensTheOptionsAndAchievements()
	{
		Start("Title");
		// With no saved date the title has no Continue button; setting Profile.nDate to 3 makes it
		// appear once the title is drawn again after the options.
		Assert.DoesNotContain("ContinueButton", Screen);
		Profile.nDate = 3;
		Run("press OptionsButton");
		Assert.Equal(SceneFrom.From_Title, Game.gameContext.m_FromScene);
		Run("press BackButton");
		Assert.Contains("button ContinueButton [NORMAL]", Screen);
		Run("press SuccessButton");
		Assert.Equal("Success", Application.loadedLevelName);
		Run("press BackButton");
		Assert.Equal("Title", Application.loadedLevelName);
	}

	[Fact]
	public void TheSettingsLandInTheProfile()
	{
		// North stays AI while south becomes the second player; one step harder gives Hard, after
		// which NorthHarder is drawn disabled, and one step easier gives Easy.
		Start("Title", "press CloseButton", "press SoloButton", "press SouthControlHuman", "press NorthHarder", "press SouthEasier");
		Assert.Equal(ControllerMode.Ctrl_IA, Profile.NorthCtrl);
		Assert.Equal(ControllerMode.Ctrl_P2, Profile.SouthCtrl);
		Assert.Equal(GameDifficulty.GDiff_Hard, Profile.NorthDifficulty);
		Assert.Equal(GameDifficulty.GDiff_Easy, Profile.SouthDifficulty);
		Assert.Contains("button NorthHarder [DISABLED]", Screen);

		// Cancel drops the advanced choices, so attacks stay on although AttacksOff was pressed;
		// Validate keeps them.
		Run("press AdvancedButton", "press AttacksOff", "press CancelButton");
		Assert.True(Profile.IsEnvironmentInfoEnable(MapEventInfo.Me_Attack));
		Run("press AdvancedButton", "press WeatherOff", "press TreasureOn", "press ValidateButton");
		Assert.False(Profile.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather));
		Assert.True(Profile.IsEnvironmentInfoEnable(MapEventInfo.Me_treasure));
		// After Validate, the back key leaves the settings as after Cancel.
		Run("key Escape");
		Assert.Equal("Title", Application.loadedLevelName);
		Run("press SoloButton");

		// The start-date button sets the start date to 1, and DateHelp opens an info text that
		// InfoYes closes.
		Run("press AdvancedButton", "press OnStartDateButton", "press DateHelp");
		Assert.Equal(1, Game.gameContext.m_nStartDate);
		Assert.Contains("text InfoText: Choose the year the war starts in", Screen);
		Run("press InfoYes", "press ValidateButton", "press GoButton");
		Assert.Equal("Scenario", Application.loadedLevelName);
	}

	[Fact]
	public void TheOptionsChangeTheLanguageTheVolumesAndTheHelpBehindTheFreeEditionCheck()
	{
		// LanguageNext goes from EN to GE, so the texts that follow are German; each volume ends
		// at 0.9, and ShowHelpOff in the free edition brings up the full-game notice.
		Start("Title", "press CloseButton", "press OptionsButton", "press LanguageNext", "press MusicDown", "press SfxDown", "press ShowHelpOff");
		Assert.Equal("GE", LangManager.GetInstance().GetCurrentLanguageName());
		Assert.Contains("text MusicTitle: Musik", Screen);
		Assert.Equal(0.9f, Game.saveData.m_OptionsInfo.fMusicVolume, 3);
		Assert.Equal(0.9f, Game.saveData.m_OptionsInfo.fSfxVolume, 3);
		Assert.Contains("text InfoText: Dies gibt es im vollen Spiel", Screen);
		Assert.Equal(63, Profile.nShowHelpMask);

		Run("press InfoNo", "press CreditsButton");
		Assert.Contains("text CreditsText: Danke", Screen);
		Run("press CreditsBack", "press BackButton");
		Assert.Equal("Title", Application.loadedLevelName);
		// Leaving the options is expected to have written the save file.
		Assert.True(System.IO.File.Exists(SaveLoad.FilePath));
	}

	[Fact]
	public void TheScenariosAreLockedInTheFreeEditionAndTheOpenOneStartsAfterTheWait()
	{
		Start("Scenario");
		Assert.Contains("text ScenarioTitle: 1864: The march to the sea", Screen);
		Assert.Contains("button ScenarioButton [DISABLED]", Screen);

		// In the free edition the first scenario stays disabled after a press and InfoYes; the
		// second leads to a store that is not available and stays locked.
		Run("press CloseButton", "press ScenarioButton", "press InfoYes");
		Assert.Contains("button ScenarioButton [DISABLED]", Screen);
		Run("press ScenarioButton#2", "press InfoYes", "press BuyButton");
		Assert.Contains("text InAppText: The store is not available.", Screen);
		Run("press CloseButton");
		Assert.True(GameSingleton.IsFreemiumVersion());
		Assert.Contains("button ScenarioButton#2 [DISABLED]", Screen);

		// Only ScenarioButton#1 is open: it sets start date 1 and scenario id str_sce_02 and
		// counts down from 10, so a wait of 11 reaches Map.
		Run("press ScenarioButton#1");
		Assert.Contains("text TempoTime: 10", Screen);
		Assert.Equal(1, Game.gameContext.m_nStartDate);
		Assert.Equal("str_sce_02", Game.gameContext.m_StartScenarioInfo.sTitleTxtId);
		Run("wait 11");
		Assert.Equal("Map", Application.loadedLevelName);
	}

	[Fact]
	public void TheProfileTheOptionsAndTheLanguageAreAsLeftAfterARestart()
	{
		// North easier, the language one back from EN (to FR) and the music down must outlast the
		// second Start(null).
		Start("Title", "press CloseButton", "press SoloButton", "press NorthEasier", "press BackButton",
			"press OptionsButton", "press LanguagePrev", "press MusicDown", "press BackButton");
		Start(null);
		Assert.Equal("FR", LangManager.GetInstance().GetCurrentLanguageName());
		Assert.Equal(0.9f, Game.saveData.m_OptionsInfo.fMusicVolume, 3);
		Assert.Equal(GameDifficulty.GDiff_Easy, Profile.NorthDifficulty);
	}
}
