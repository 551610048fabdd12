/*
 * Drives the fort capture through the GameTest host: Start, Run and WaitFor feed scripted taps,
 * presses, keys and waits to the game, and the asserts read the text that Screen shows back. The
 * fort engine, Game, Profile and CAP_Engine.s_fEnemyPercentDelay are shared static state, so a
 * test changes settings, bonuses or controllers first and then calls Reload for the freshly loaded
 * fort to read them. TapOnEnemy pulls a ready tap command out of the screen text, and
 * ShootUntilTheEnd repeats it until the fort's state leaves GS_PLAYING. ResumeNextToGeorgia writes
 * a save from a data file and continues it from the title, so the map tests start from a fixed
 * position.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The fort capture, from the map's launch to the map's result, then the rules that it rests on.
/// Taps are the points that show prints for each enemy in sight.
/// </summary>
public class FortTests : GameTest
{
	/// <summary>
	/// Tap commands on the map screen for the two countries that the resumed save places side by
	/// side.
	/// </summary>
	private const string NORTH_CAROLINA = "tap 722 99", GEORGIA = "tap 522 99";

	private static CAP_Engine Fort
	{
		// Read through CAP_Engine.Instance at each use rather than kept, so after a Reload the
		// tests see whatever instance is current.
		get { return CAP_Engine.Instance; }
	}

	/// <summary>The fort scene started alone (the North attacks, its human shoots), past its help.</summary>
	private void StartFort(int nSeed)
	{
		// Seeded before the scene starts, so enemy appearances repeat from run to run and the
		// waits and counts below hold.
		Random.seed = nSeed;
		Start("FortCapture", "wait 0.5", "press HelpOk");
		Assert.Contains("fort: playing", Screen);
	}

	/// <summary>The fort scene loaded again, in the same run of the game.</summary>
	private void Reload()
	{
		// The statics set since Start (bonuses, controllers, debug setting) outlive the load; the
		// wait lets the new fort start.
		Application.LoadLevel("FortCapture");
		Run("wait 0.5");
	}

	/// <summary>The first enemy in sight that a shot can hit, or null.</summary>
	private static string TapOnEnemy()
	{
		// Only enemies a shot can hit carry "; tap x y" in their line; group 1 is the whole "tap x
		// y" text, handed to Run unchanged.
		Match match = Regex.Match(Screen, @"enemy \d+ at place \d+: \w+; (tap \d+ \d+)");
		return match.Success ? match.Groups[1].Value : null;
	}

	/// <summary>Shoots each enemy as it comes out until the game ends.</summary>
	private void ShootUntilTheEnd()
	{
		// Each pass either taps one enemy or waits 0.1 s; the 3000 cap ends the loop if the game
		// never leaves GS_PLAYING, and the caller's asserts then fail.
		for (int i = 0; i < 3000 && Fort.GetState() == Engine.GAME_STATE.GS_PLAYING; i++)
		{
			string sTap = TapOnEnemy();
			Run(sTap ?? "wait 0.1");
		}
	}

	/// <summary>A solo game with automatic resolution off, resumed at the North's turn of
	/// Data/MapSave_Turn.xml: its army of North Carolina stands next to Georgia, an empty station of
	/// the South.</summary>
	private void ResumeNextToGeorgia()
	{
		Random.seed = 5;
		Start("Title", "wait 3", "press CloseButton", "press SoloButton", "press AdvancedButton", "press AutomaticOff",
			"press AttacksOff", "press WeatherOff", "press TreasureOff", "press ReinforcementOff", "press ValidateButton",
			"press GoButton", "press ScenarioButton#1", "wait 11");
		// The test save replaces the profile; the turn and weather map are then forced, and Save
		// writes it all for the Continue button to load.
		Profile.LoadFile("tests/Game.Tests/Data/MapSave_Turn");
		Profile.nSideTurn = ARMY_SIDE.AS_North;
		Profile.nMeteoMapId = 0;
		Game.Save(true);
		Start("Title", "press CloseButton", "press ContinueButton");
		// Blocks until the map shows the North's army, so the taps that follow land on a ready
		// board.
		WaitFor("country North Carolina (15): South, army North small (4 inf, 2 cav, 1 art), highlighted");
	}

	[Fact]
	public void AMoveOntoAnEmptyEnemyStationLoadsTheFortWithItsHelpThenPlays()
	{
		ResumeNextToGeorgia();
		// The first tap selects the army, the second moves it onto Georgia, the South's empty
		// station, which launches the fort.
		Run(NORTH_CAROLINA, "wait 0.5", GEORGIA);
		WaitFor("fort: starting");
		Assert.Equal("FortCapture", Application.loadedLevelName);
		// The fort records its target (Georgia, 14) and where the attack came from (North
		// Carolina, 15), matching the ids shown on the map.
		Assert.Equal(14, Game.gameContext.m_FortInfo.nMapId);
		Assert.Equal(15, Game.gameContext.m_FortInfo.nMapIdFrom);
		Assert.Contains("text HelpText: Shoot the enemies when they show", Screen);
		Run("press HelpOk");
		Assert.Contains("fort: playing", Screen);
		Assert.Contains("hearts 3/3, bullets 6/6, gauge 1.00", Screen);
	}

	[Fact]
	public void ShotsCostBulletsThatReloadAndTheShopSpeedsThemUp()
	{
		StartFort(3);
		// A tap where no enemy stands still fires and spends a bullet: 6 becomes 5.
		Run("tap 5 5");
		Assert.Contains("bullets 5/6", Screen);
		// A second shot waits out the shoot delay (0.3 s).
		Run("tap 5 5");
		Assert.Contains("bullets 5/6", Screen);
		Run("wait 0.3", "tap 5 5");
		Assert.Contains("bullets 4/6", Screen);
		// One second reloads one bullet, taking 4/6 back to 5/6.
		Run("wait 1");
		Assert.Contains("bullets 5/6", Screen);

		CAP_PlayerHumanController ctrl = Controller;
		Assert.Equal(0.3f, ctrl.GetShootDelay(), 3);
		// One level of the shoot-speed item halves the delay, 0.3 to 0.15; InitPlayerBonus
		// reapplies the bonuses without a reload.
		Game.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_ShootSpeed, 1);
		Fort.InitPlayerBonus(-1);
		Assert.Equal(0.15f, ctrl.GetShootDelay(), 3);
	}

	[Fact]
	public void CoverEmptiesTheGaugeKeepsOffTheShotsAndTheExtraLifeCounts()
	{
		Random.seed = 3;
		Start("FortCapture", "wait 0.5");
		// The bonus comes after the first start, so only the Reload picks it up: 3 hearts plus 1
		// gives 4/4.
		Game.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_LiveUp, 1);
		Reload();
		Run("press HelpOk");
		Assert.Contains("hearts 4/4", Screen);

		// Cover drains the gauge, and while behind it an enemy shot costs no heart.
		Run("key LeftControl 1");
		Assert.Contains("player behind cover", Screen);
		Assert.True(Controller.GetGauge() < 0.6f);
		Fort.SendMessage("OnEnemyShoot");
		Assert.Contains("hearts 4/4", Screen);
		Run("wait 0.5");
		Assert.DoesNotContain("player behind cover", Screen);

		// The hide button takes cover until the gauge is out.
		Run("press HideButton", "wait 0.5");
		Assert.Contains("player behind cover", Screen);
		Run("wait 1.5");
		Assert.DoesNotContain("player behind cover", Screen);
		Assert.True(Controller.GetGauge() < 0.5f);
		// With the gauge spent the player is out of cover, so this shot takes a heart: 4 to 3.
		Fort.SendMessage("OnEnemyShoot");
		Assert.Contains("hearts 3/4", Screen);
	}

	[Fact]
	public void EnemiesShowShootAndHideAndAKillBringsAQueuedOneIn()
	{
		StartFort(3);
		Assert.Contains("enemies left 10", Screen);
		// States are collected across frames, because one frame rarely shows an enemy showing,
		// shooting and hiding together.
		string sSeen = string.Empty;
		for (int i = 0; i < 200 && !(sSeen.Contains("show") && sSeen.Contains("shoot") && sSeen.Contains("hide")); i++)
		{
			Run("wait 0.1");
			foreach (Match m in Regex.Matches(Screen, @"enemy \d+ at place \d+: (\w+)"))
				sSeen += m.Groups[1].Value + " ";
		}
		Assert.Contains("show", sSeen);
		Assert.Contains("shoot", sSeen);
		Assert.Contains("hide", sSeen);

		string sTap = null;
		for (int i = 0; i < 300 && (sTap = TapOnEnemy()) == null; i++)
			Run("wait 0.1");
		Assert.Equal(1f, CAP_Engine.s_fEnemyPercentDelay);
		Run(sTap, "wait 1");
		Assert.Contains("enemies left 9", Screen);
		// 4 places in use for 10 enemies: the queued ones come in, one a place in play.
		Assert.Equal(4, Regex.Matches(Screen, @"enemy \d+ at place").Count);
		// With 9 enemies left the delay scale falls from 1 to 0.4 + 0.6 × 8/9, about 0.933.
		Assert.Equal(Mathf.Lerp(0.4f, 1f, 8f / 9f), CAP_Engine.s_fEnemyPercentDelay, 4);
	}

	[Fact]
	public void TheFortWonIsTheMapsWithItsStatisticAndAchievement()
	{
		ResumeNextToGeorgia();
		// Extra lives keep the human alive while ShootUntilTheEnd clears every enemy.
		Game.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_LiveUp, 7);
		Run(NORTH_CAROLINA, "wait 0.5", GEORGIA);
		WaitFor("fort: starting");
		Run("press HelpOk");
		ShootUntilTheEnd();
		Assert.Equal(Engine.GAME_STATE.GS_WIN, Fort.GetState());
		Assert.Equal(FortResult.FR_Att_Complete, Game.gameContext.m_FortInfo.Fr);
		WaitFor("text InfoText: The fort is taken!");
		// A fort won adds to the North's nFortWin and to the captured-fort achievement; a loss
		// adds to the South's instead.
		Assert.Equal(1, Profile.playerInfoArray[(int)ARMY_SIDE.AS_North].nFortWin);
		Assert.Equal(1, Game.saveData.m_AchievementInfo.m_Progress[(int)GameCenterAchievement.GC_CapturedFortCount]);
		Run("press InfoYes");
		Assert.Equal("Map", Application.loadedLevelName);
		WaitFor("country Georgia (14): North, army North small (4 inf, 2 cav, 1 art)");
	}

	[Fact]
	public void TheFortLostStaysTheEnemysAndTheArmyGoesBack()
	{
		ResumeNextToGeorgia();
		Run(NORTH_CAROLINA, "wait 0.5", GEORGIA);
		WaitFor("fort: starting");
		Run("press HelpOk");
		for (int i = 0; i < 3; i++)
			Fort.SendMessage("OnPlayerHit", 2 - i);
		Assert.Equal(Engine.GAME_STATE.GS_LOSE, Fort.GetState());
		WaitFor("text InfoText: The assault has failed: the fort holds out.");
		Assert.Equal(1, Profile.playerInfoArray[(int)ARMY_SIDE.AS_South].nFortWin);
		Run("press InfoYes");
		WaitFor("country North Carolina (15): North, army North small (4 inf, 2 cav, 1 art)");
		Assert.Contains("country Georgia (14): South, station", Screen);
	}

	[Fact]
	public void PauseOpensTheMenuToResumeSeeTheHelpRestartOrQuit()
	{
		StartFort(3);
		Run("press PauseButton");
		Assert.Contains("fort: pause, menu", Screen);
		Assert.Contains("button MenuResume [NORMAL] \"Continue\"", Screen);
		float fTime = Time.time;
		Run("wait 2", "press MenuResume");
		// The two seconds spent in the menu are counted as pause time, checked to one decimal
		// place.
		Assert.Equal(2f, Fort.GetPauseTime(), 1);
		Assert.Contains("fort: playing", Screen);

		// Escape opens the same pause menu as the pause button, so MenuHelp can be pressed right
		// after.
		Run("key Escape", "press MenuHelp");
		Assert.Contains("text HelpText: Shoot the enemies", Screen);
		Run("press HelpOk");
		Assert.Contains("fort: playing", Screen);

		Run("press PauseButton", "press MenuRestart", "wait 0.5");
		Assert.Contains("fort: starting", Screen);
		Run("press HelpOk", "press PauseButton", "press MenuQuit");
		Assert.Equal("Map", Application.loadedLevelName);
		// Quitting from the pause menu leaves the attacker's defeat as the result for the map.
		Assert.Equal(FortResult.FR_Att_Defeat, Game.gameContext.m_FortInfo.Fr);
	}

	/// <summary>The fort scene started alone with the debug menu on, which no setting can turn on.</summary>
	private void StartWithDebugMenu()
	{
		Random.seed = 3;
		Start("FortCapture", "wait 0.5");
		// Set after the first start, so the Reload that follows has the fort read it.
		Game.m_GameSetting.bIsDebugMenu = true;
		Reload();
	}

	[Fact]
	public void TheDebugMenuOpensTheTuningPanelBeforeThePlay()
	{
		StartWithDebugMenu();
		Run("press HelpOk");
		Assert.Contains("fort: settings", Screen);
		Assert.Contains("gui label: === CAPTURE DU FORT ===", Screen);
		Assert.Contains("gui label: 0 Heart Lifes: 3 (3)", Screen);
		// Row 0 pressed up twice takes the hearts from 3 to 5 and row 1 pressed down takes the
		// enemies from 10 to 9; the value in brackets stays at the original 3.
		Run("press +0", "press +0", "press -1", "press Restart", "wait 0.5");
		Assert.Contains("hearts 5/5", Screen);
		Assert.Equal(9, Fort.Params.m_nEnemyCount);
		Run("press HelpOk");
		Assert.Contains("gui label: 0 Heart Lifes: 5 (3)", Screen);
		Run("press Play");
		Assert.Contains("fort: playing", Screen);
		Assert.Contains("enemies left 9", Screen);
	}

	private static CAP_PlayerHumanController Controller
	{
		// Read by reflection from the private field m_playerActions; renaming that field breaks
		// these tests.
		get { return (CAP_PlayerHumanController)typeof(CAP_Engine).GetField("m_playerActions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Fort); }
	}

	[Fact]
	public void TheParamsComeByDifficultyTheHeartsByTheShopAndTheDelayScaleStartsAnew()
	{
		CAP_Settings settings = new GameObject("Settings").AddComponent<CAP_Settings>();
		// Player values come from ORIGINAL[0] and enemy values from ORIGINAL[2], in a new object
		// rather than the table's own entry.
		CAP_Params easyPlayerHardEnemy = (CAP_Params)settings.GetOriginalParams(0, 2, true);
		Assert.Equal(CAP_Params.ORIGINAL[0].m_nHeartLifeCount, easyPlayerHardEnemy.m_nHeartLifeCount);
		Assert.Equal(CAP_Params.ORIGINAL[0].m_nBulletCount, easyPlayerHardEnemy.m_nBulletCount);
		Assert.Equal(CAP_Params.ORIGINAL[2].m_nEnemyCount, easyPlayerHardEnemy.m_nEnemyCount);
		Assert.NotSame(CAP_Params.ORIGINAL[2], easyPlayerHardEnemy);

		// Set low first, to show that starting the fort puts the scale back to 1.
		CAP_Engine.s_fEnemyPercentDelay = 0.4f;
		StartFort(3);
		Assert.Equal(1f, CAP_Engine.s_fEnemyPercentDelay);
		// LifeMax caps the hearts: 3 plus 3 bought would be 6, but the fort shows 4/4.
		Game.gameConfig.LifeMax = 4;
		Game.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_LiveUp, 3);
		Reload();
		Assert.Contains("hearts 4/4", Screen);
	}

	[Fact]
	public void TheResultForTheMapFollowsTheHumansSideAndAQuitIsADefeat()
	{
		StartFort(3);
		// ChangeState alone writes the fort's result for the map.
		Fort.ChangeState(Engine.GAME_STATE.GS_WIN);
		Assert.Equal(FortResult.FR_Att_Complete, Game.gameContext.m_FortInfo.Fr);
		Fort.ChangeState(Engine.GAME_STATE.GS_LOSE);
		Assert.Equal(FortResult.FR_Att_Defeat, Game.gameContext.m_FortInfo.Fr);

		// The North attacks, the computer's army: the human holds the fort of the South.
		Profile.NorthCtrl = ControllerMode.Ctrl_IA;
		Profile.SouthCtrl = ControllerMode.Ctrl_P1;
		Reload();
		Run("press HelpOk");
		Assert.False(Fort.IsHumanPlayerInNorthArmy());
		Fort.m_shootSprites = null;
		Fort.ChangeState(Engine.GAME_STATE.GS_LOSE);
		// Here the human defends, so the human's loss is the attacker's FR_Att_Complete and the
		// human's win is FR_Att_Defeat.
		Assert.Equal(FortResult.FR_Att_Complete, Game.gameContext.m_FortInfo.Fr);
		Fort.ChangeState(Engine.GAME_STATE.GS_WIN);
		Assert.Equal(FortResult.FR_Att_Defeat, Game.gameContext.m_FortInfo.Fr);

		// A quit before the end leaves the human's defeat, not the last fort's result.
		Reload();
		Run("press HelpOk", "press PauseButton", "press MenuQuit");
		Assert.Equal("Map", Application.loadedLevelName);
		// The human holds the South's fort here, so their defeat reads as the attacker's
		// FR_Att_Complete.
		Assert.Equal(FortResult.FR_Att_Complete, Game.gameContext.m_FortInfo.Fr);
	}

	[Fact]
	public void AKillWithNoFreePlaceMovesTheQueueUpInItsOwnPlace()
	{
		StartWithDebugMenu();
		// Every place of the five in use: none is free after a kill.
		Run("press HelpOk", "press +3", "press Restart", "wait 0.5", "press HelpOk", "press Play");
		Assert.Contains("enemies left 10", Screen);
		Assert.Equal(5, Regex.Matches(Screen, @"enemy \d+ at place").Count);
		// An enemy of a place that holds another one behind it.
		Match target = null;
		for (int i = 0; i < 600 && target == null; i++)
		{
			foreach (Match m in Regex.Matches(Screen, @"enemy \d+ (at place (\d+)): \w+; (tap \d+ \d+)"))
				if (Fort.GetHidingPlace(int.Parse(m.Groups[2].Value)).m_nEnemyCount >= 2)
					target = m;
			if (target == null)
				Run("wait 0.1");
		}
		string sPlace = target.Groups[1].Value;
		Run(target.Groups[3].Value, "wait 1");
		Assert.Contains("enemies left 9", Screen);
		Assert.Equal(5, Regex.Matches(Screen, @"enemy \d+ at place").Count);
		// The same place label shows again: the queued enemy moved up into the place of the one
		// killed.
		Assert.Contains(sPlace + ":", Screen);
	}
}
