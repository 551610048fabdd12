using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The train attack, from the map's launch to the map's result, then the rules that it rests on.
/// Taps are the points that show prints for each enemy in sight.
/// </summary>
public class TrainTests : GameTest
{
	private static ATT_Engine Train
	{
		get { return ATT_Engine.Instance; }
	}

	/// <summary>The first enemy in sight that a shot can hit, in the state asked, or null.</summary>
	private static string TapOn(string sState)
	{
		Match match = Regex.Match(Screen, @"enemy \d+ [^:]+: " + sState + @" at \d+ \d+; (tap \d+ \d+)");
		return match.Success ? match.Groups[1].Value : null;
	}

	private string WaitForTapOn(string sState)
	{
		string sTap = null;
		for (int i = 0; i < 400 && (sTap = TapOn(sState)) == null; i++)
			Run("wait 0.1");
		Assert.NotNull(sTap);
		return sTap;
	}

	/// <summary>The train scene started alone, past its help: the North attacks; the human plays
	/// the sides that the map says.</summary>
	private void StartTrain(int nSeed, ControllerMode north, ControllerMode south)
	{
		Random.seed = nSeed;
		Start("Title", "wait 3");
		Profile.NorthCtrl = north;
		Profile.SouthCtrl = south;
		Game.gameContext.m_TrainInfo.AttackerSide = ARMY_SIDE.AS_North;
		Application.LoadLevel("TrainAttack");
		Run("wait 0.2", "press HelpOk");
		Assert.Contains("train: playing", Screen);
	}

	/// <summary>A solo game with automatic resolution off and the North played by the computer,
	/// resumed at the South's turn of Data/MapSave_Turn.xml: the South's train runs on its line
	/// 11-15-14, past the North's army in North Carolina.</summary>
	private void AmbushFromTheMap()
	{
		Random.seed = 5;
		Start("Title", "wait 3", "press CloseButton", "press SoloButton", "press SouthControlHuman", "press AdvancedButton", "press AutomaticOff",
			"press AttacksOff", "press WeatherOff", "press TreasureOff", "press ReinforcementOff", "press ValidateButton",
			"press GoButton", "press ScenarioButton#1", "wait 11");
		Profile.LoadFile("tests/Game.Tests/Data/MapSave_Turn");
		Profile.nSideTurn = ARMY_SIDE.AS_South;
		Profile.nMeteoMapId = 0;
		Game.Save(true);
		Start("Title", "press CloseButton", "press ContinueButton");
		WaitFor("text Transition: An enemy army ambushes the train of The South!", 0.1f);
		WaitFor("train: starting, the human defends", 0.1f);
		Run("press HelpOk");
		Assert.Contains("train: playing, the human defends", Screen);
	}

	[Fact]
	public void TheTrainStartsWithItsHelpWhenTheHelpIsOnAndItsOkStartsPlay()
	{
		Start("Title", "wait 3");
		Assert.True(Profile.IsHelpShow(SceneFrom.From_Train));
		Application.LoadLevel("TrainAttack");
		Run("wait 0.2");
		Assert.Contains("train: starting", Screen);
		Assert.Contains("text HelpText: Ride past the whole train to rob it", Screen);
		Run("press HelpOk");
		Assert.Contains("train: playing", Screen);
	}

	[Fact]
	public void TheComputersAmbushOnTheMapLoadsTheTrainAttackThatTheHumanDefends()
	{
		AmbushFromTheMap();
		Assert.Equal("TrainAttack", Application.loadedLevelName);
		Assert.Equal(ARMY_SIDE.AS_North, Game.gameContext.m_TrainInfo.AttackerSide);
		Assert.Contains("attacker hearts 3, bullets 5", Screen);
		Assert.Contains("arrow ArrowButton0 at x ", Screen);
	}

	[Fact]
	public void TheAttackerShootsTheEnemiesAtTheWindowsAndOnTheRoofsUnderTheHitCursor()
	{
		StartTrain(3, ControllerMode.Ctrl_P1, ControllerMode.Ctrl_IA);
		string sTap = WaitForTapOn("watch");
		Run(sTap);
		Assert.Contains("enemies left 9", Screen);
		Run("wait 0.4");
		Run(WaitForTapOn("roof watch"));
		Assert.Contains("enemies left 8", Screen);
		Assert.Contains("bullets 3", Screen);

		// The cursor shows the hit over any enemy that a shot can hit, not only the last one.
		Run("wait 1");
		Match match = Regex.Match(Screen, @"enemy (\d+) [^:]+: (roof )?watch at \d+ \d+; tap (\d+) (\d+)");
		for (int i = 0; i < 400 && !match.Success; i++)
		{
			Run("wait 0.1");
			match = Regex.Match(Screen, @"enemy (\d+) [^:]+: (roof )?watch at \d+ \d+; tap (\d+) (\d+)");
		}
		Assert.True(int.Parse(match.Groups[1].Value) < Train.GetEnemies().Length - 1);
		Input.mousePosition = new Vector2(float.Parse(match.Groups[3].Value), float.Parse(match.Groups[4].Value));
		Run("wait 0.05");
		Assert.Contains("cursor hit", Screen);
		Assert.Contains("gui texture: hit cursor", Screen);
		Input.mousePosition = new Vector2(1000f, 100f);
		Run("wait 0.05");
		Assert.Contains("cursor aim", Screen);
	}

	[Fact]
	public void AnEnemyThatJumpsFallsTowardTheAttackerAndCostsItAHeartWhenItLandsOnIt()
	{
		StartTrain(3, ControllerMode.Ctrl_P1, ControllerMode.Ctrl_IA);
		WaitFor("jump at", 0.1f);
		WaitFor("off the train: fall at", 0.1f);
		WaitFor("attacker hearts 2", 0.1f);
	}

	[Fact]
	public void TheHumanDefenderLaunchesOneEnemyAPressOfAnArrowOrOfItsKey()
	{
		StartTrain(3, ControllerMode.Ctrl_IA, ControllerMode.Ctrl_P1);
		Assert.Contains("the human defends", Screen);
		Run("press ArrowButton0");
		Assert.Contains("launched 1", Screen);
		Assert.Matches(@"enemy \d+ on wagon \d+ (window|roof) \d+: (roof )?jump", Screen);
		Run("wait 0.5");
		Assert.Contains("launched 1", Screen);
		// The ready enemy nearest to the arrow goes.
		string sBefore = Screen;
		int nArrowX = int.Parse(Regex.Match(sBefore, @"arrow ArrowButton1 at x (-?\d+)").Groups[1].Value);
		string sNearest = Regex.Matches(sBefore, @"enemy (\d+) on [^:]+: (roof )?(idle|watch) at (-?\d+)")
			.OrderBy(m => Mathf.Abs(int.Parse(m.Groups[4].Value) - nArrowX)).First().Groups[1].Value;
		Run("press ArrowButton1");
		Assert.Contains("launched 2", Screen);
		Assert.Matches(@"enemy " + sNearest + @" on [^:]+: (roof )?jump", Screen);

		// Two humans: the attacker has the mouse, the defender the keys that the arrows show.
		StartTrain(3, ControllerMode.Ctrl_P1, ControllerMode.Ctrl_P2);
		string sKey = Regex.Match(Screen, @"arrow ArrowButton0 at x \d+, key (\w+)").Groups[1].Value;
		Assert.NotEqual(string.Empty, sKey);
		Run("key " + (sKey.StartsWith("fire") ? "Fire" + sKey.Substring(4) : char.ToUpper(sKey[0]) + sKey.Substring(1) + "Arrow") + " 1");
		Assert.Contains("launched 1", Screen);
	}

	[Fact]
	public void TheComputerDefenderLaunchesByItself()
	{
		StartTrain(3, ControllerMode.Ctrl_P1, ControllerMode.Ctrl_IA);
		Assert.DoesNotContain("arrow ArrowButton0", Screen);
		Run("wait 6");
		Assert.DoesNotContain("launched 0", Screen);
	}

	[Fact]
	public void TheTrainThatPassesTheAttackerIsRobbedAndTheMapPaysTheRobbers()
	{
		AmbushFromTheMap();
		WaitFor("train: win", 0.1f);
		Assert.Equal(TrainResult.TR_Att_Complete, Game.gameContext.m_TrainInfo.Tr);
		WaitFor("text InfoText: The train has been robbed of its gold.", 0.1f);
		Run("press InfoYes", "wait 1");
		Assert.Equal("Map", Application.loadedLevelName);
		WaitFor("text Transition: The South: move your armies.", 0.1f);
		Assert.Equal(23, Game.GetArmyMoney(ARMY_SIDE.AS_North));
		Assert.Equal(0, Game.GetArmyMoney(ARMY_SIDE.AS_South));
	}

	[Fact]
	public void TheAttackerOutOfHeartsLetsTheTrainGoOnToPayItsSide()
	{
		AmbushFromTheMap();
		for (int i = 0; i < 400 && Train != null && Train.GetState() == Engine.GAME_STATE.GS_PLAYING; i++)
			Run("press ArrowButton" + (i % 2), "wait 0.2");
		Assert.Contains("train: lose", Screen);
		Assert.Contains("attacker hearts 0", Screen);
		Assert.Equal(TrainResult.TR_Att_Defeat, Game.gameContext.m_TrainInfo.Tr);
		WaitFor("text InfoText: The ambush is beaten off: the train goes on!", 0.1f);
		Run("press InfoYes", "wait 1");
		Assert.Equal("Map", Application.loadedLevelName);
		WaitFor("text SouthGold: 3", 0.1f);
		Assert.Equal(20, Game.GetArmyMoney(ARMY_SIDE.AS_North));
	}

	[Fact]
	public void AJumpDriftsTowardTheAttackerThenTheFallDropsQuadraticallyAndGrows()
	{
		StartTrain(3, ControllerMode.Ctrl_P1, ControllerMode.Ctrl_P2);
		ATT_EnemyActionsArray enemies = Train.GetEnemyActions();
		ATT_Enemy enemy = Train.GetEnemies()[3];
		float fWindowY = enemy.GetY();
		Assert.True(enemies.LaunchEnemy(enemy.GetX(), 3, 0));
		for (int i = 0; i < 100 && !enemies.HasJumped(3); i++)
			Run("wait 0.05");
		float fX0 = enemy.GetInitialPosX();
		Run("wait 0.5");
		// y drops 200 t^2: 50 after half a second; the scale grows 0.5 a second from 0.75.
		Assert.InRange(fWindowY - enemy.GetY(), 45f, 56f);
		Assert.InRange(enemy.GetScale(), 0.99f, 1.03f);
		// From the right of the attacker (x 200) it drifts at the train's speed less 100 at most.
		float fTrainSpeed = ATT_Engine.m_fTrainSpeed * Train.Params.m_fTrainSpeedRatio - Train.Params.m_fPlayerSpeed;
		Assert.InRange((enemy.GetX() - fX0) / (Time.time - enemy.GetInitialTime()), fTrainSpeed - 101f, fTrainSpeed - 99f);
	}

	[Fact]
	public void TheHitBoxesFollowTheAnimationAndTheScale()
	{
		StartTrain(3, ControllerMode.Ctrl_P1, ControllerMode.Ctrl_P2);
		ATT_EnemyActions actions = new ATT_EnemyActions(Train.GetEnemies()[0], 200f);
		// 60 by 80 at a scale of 0.75: 45 by 60 around the point.
		Assert.True(actions.ContainsWithRect(new Vector2(122f, 129f), 100f, 100f, 60f, 80f, 0.75f));
		Assert.False(actions.ContainsWithRect(new Vector2(123f, 100f), 100f, 100f, 60f, 80f, 0.75f));
		Assert.False(actions.ContainsWithRect(new Vector2(100f, 131f), 100f, 100f, 60f, 80f, 0.75f));
		// Idle at its window, no shot hits it.
		Assert.False(actions.Contains(new Vector2(Train.GetEnemies()[0].GetX(), Train.GetEnemies()[0].GetY())));
	}

	[Fact]
	public void ALaunchTakesTheReadyEnemyNearestToTheArrowToItsPlaceEvenOverAGoodsWagon()
	{
		StartTrain(3, ControllerMode.Ctrl_P1, ControllerMode.Ctrl_P2);
		ATT_EnemyActionsArray enemies = Train.GetEnemyActions();
		// Onto the roof of the goods wagon 2: a roof jump.
		Assert.True(enemies.LaunchEnemy(Train.GetEnemies()[8].GetX(), 2, 1));
		Assert.Matches(@"enemy 8 on wagon 2 roof 1: roof jump", Screen);
		// The arrows that start over the goods wagon's roof wrap onto the next wagon by its three
		// places, as over a wagon of three windows.
		enemies.SetFirstArrowWagon(2);
		enemies.SetFirstArrowPlacement(2);
		Assert.DoesNotMatch(@"enemy \d+ on wagon 3 window 0: jump", Screen);
		// Arrow 1 stands at the ninth place of the train: the key "down".
		Input.Set("DownArrow", true);
		((ATT_EnemyHumanController)enemies).UpdateArrows();
		Input.Set("DownArrow", false);
		Assert.Equal(1, Train.GetLaunchCount());
		Assert.Matches(@"enemy \d+ on wagon 3 window 0: jump", Screen);
	}

	[Fact]
	public void TheResultIsWrittenForTheMapWithTheTrainWonInTheStatistics()
	{
		StartTrain(3, ControllerMode.Ctrl_P1, ControllerMode.Ctrl_IA);
		Assert.Equal(TrainResult.TR_Att_Defeat, Game.gameContext.m_TrainInfo.Tr);
		Train.ChangeState(Engine.GAME_STATE.GS_WIN);
		Assert.Equal(TrainResult.TR_Att_Complete, Game.gameContext.m_TrainInfo.Tr);
		int nWon = Profile.playerInfoArray[(int)ARMY_SIDE.AS_North].nTrainWin;
		WaitFor("text InfoText: The train is robbed: its gold is yours!", 0.1f);
		Assert.Equal(nWon + 1, Profile.playerInfoArray[(int)ARMY_SIDE.AS_North].nTrainWin);
		Train.OnEndPopupPress();
		Assert.Equal(SceneFrom.From_Train, Game.gameContext.m_FromScene);
		Run("wait 0.5");
		Assert.Equal("Map", Application.loadedLevelName);
	}
}
