using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The campaign map, played from the title through the free scenario (1862), the dice seeded.
/// Taps are the points that show prints for each country.
/// </summary>
public class MapTests : GameTest
{
	private const string KENTUCKY = "tap 322 459", MISSOURI = "tap 122 459", MARYLAND = "tap 722 459", KANSAS = "tap 122 639", TENNESSEE = "tap 422 279";

	/// <summary>A new game of the free scenario from the title: the settings commands run on the
	/// settings screen. Leaves the map at its help page.</summary>
	private void NewGame(string sModeButton, params string[] settings)
	{
		NewGame(5, sModeButton, settings);
	}

	private void NewGame(int nSeed, string sModeButton, params string[] settings)
	{
		Random.seed = nSeed;
		Start("Title", "wait 3", "press CloseButton", "press " + sModeButton);
		Run(settings);
		Run("press GoButton", "press ScenarioButton#1", "wait 11");
	}

	/// <summary>Plays the help and the intro away, then waits for the North's armies.</summary>
	private void FirstTurn()
	{
		Run("press HelpOk", "wait 1", "press InfoYes");
		WaitFor("country Maryland (8): North, army North standard (6 inf, 3 cav, 2 art), highlighted");
	}

	/// <summary>A game of these settings resumed at the turn of the side in Data/MapSave_Turn.xml, the storm
	/// over the country given.</summary>
	private void Resume(ARMY_SIDE side, int nStormMapId, string sModeButton, params string[] settings)
	{
		NewGame(sModeButton, settings);
		Profile.LoadFile("tests/Game.Tests/Data/MapSave_Turn");
		Profile.nSideTurn = side;
		Profile.nMeteoMapId = nStormMapId;
		Game.Save(true);
		Start("Title", "press CloseButton", "press ContinueButton");
	}

	/// <summary>A new game of these settings with automatic battles off, and the first turn's attack of
	/// Kentucky on Tennessee: the battle is under way.</summary>
	private void ToBattle(int nSeed, params string[] settings)
	{
		NewGame(nSeed, "SoloButton", settings.Concat(new[] { "press AdvancedButton", "press AutomaticOff", "press ValidateButton" }).ToArray());
		FirstTurn();
		Run(KENTUCKY, "wait 0.5", TENNESSEE);
		WaitFor("army left (attacker) North: ");
	}

	private static MapSpec Map
	{
		get { return (MapSpec)Object.FindObjectOfType(typeof(MapSpec)); }
	}

	/// <summary>The advanced options that roll dice of their own (storm, attacks, reinforcements,
	/// treasures) off.</summary>
	private static readonly string[] QUIET = { "press AdvancedButton", "press AttacksOff", "press WeatherOff", "press TreasureOff", "press ReinforcementOff", "press ValidateButton" };

	[Fact]
	public void ANewGameLoadsItsYearSetsTheGoldByDifficultyAndShowsTheHelpThenTheIntro()
	{
		NewGame("SoloButton");
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal(15, Profile.nDate);
		Assert.Equal(1, Game.GetArmyMoney(ARMY_SIDE.AS_North));
		// A scene sound on the channel that the server sends plays at the player's sound volume.
		Game.saveData.m_OptionsInfo.fSfxVolume = 0.5f;
		Assert.Equal(2, Map.m_ScenePlayer.PlaySound(0, false, 2));
		Assert.Equal(0.5f, Map.m_ScenePlayer.GetComponentsInChildren<AudioSource>()[2].volume);
		Assert.Contains("text HelpText: Tap one of your highlighted armies", Screen);
		Run("press HelpOk", "wait 1");
		Assert.Contains("text InfoText: 1862: the war spreads", Screen);
		Run("press InfoYes");
		WaitFor("text Transition: The trains of The North are running.");
		WaitFor("train over ");
		WaitFor("text Transition: The railways pay The North their gold.");
		WaitFor("country Kentucky (6): North, army North big (8 inf, 4 cav, 2 art), highlighted");
		Assert.Contains("text Turn: The North", Screen);
		Assert.Contains("text Date: April 1862", Screen);
		// The train paid one gold for each of the two stations that the North holds at both ends of a line.
		Assert.Contains("text NorthGold: 3", Screen);
	}

	[Fact]
	public void TwoPlayersSelectCancelSwitchMergeCaptureAndSkipTurnByTurn()
	{
		NewGame("LocalButton", QUIET);
		FirstTurn();
		Run(KENTUCKY, "wait 0.5");
		Assert.Contains("text ArmyPlace: Kentucky", Screen);
		Assert.Contains("country Ohio (2): North, highlighted", Screen);
		Run(KENTUCKY, "wait 0.5");
		Assert.Contains("country Maryland (8): North, army North standard (6 inf, 3 cav, 2 art), highlighted", Screen);
		Run(MARYLAND, "wait 0.5", KENTUCKY, "wait 0.5");
		Assert.Contains("text ArmyPlace: Kentucky", Screen);
		Assert.Contains("country Missouri (5): North, army North small (5 inf, 2 cav, 1 art), highlighted", Screen);

		Run(MISSOURI, "wait 0.5");
		Assert.Contains("text InfoText: Merge the two armies?", Screen);
		Run("press InfoYes");
		WaitFor("country Missouri (5): North, army North big (13 inf, 6 cav, 3 art) played");
		Assert.DoesNotContain("country Kentucky (6): North, army", Screen);

		Run("press SkipButton");
		WaitFor("country Virginia (11): South, army South standard (6 inf, 3 cav, 2 art), station, highlighted");
		// The South is a player too: nothing moves until it plays.
		Run("wait 10");
		Assert.Contains("country Virginia (11): South, army South standard (6 inf, 3 cav, 2 art), station, highlighted", Screen);
		Run("press SkipButton");
		WaitFor("text Date: May 1862");
		WaitFor("country Missouri (5): North, army North big (13 inf, 6 cav, 3 art), highlighted");

		Run(MISSOURI, "wait 0.5", KANSAS);
		WaitFor("country Kansas (0): North, army North big (13 inf, 6 cav, 3 art) played");
	}

	[Fact]
	public void ABattleAndTheFortAfterItAreSettledOnTheMapOrAskForTheirScenes()
	{
		NewGame(1, "SoloButton", QUIET);
		FirstTurn();
		Run(KENTUCKY, "wait 0.5", TENNESSEE);
		WaitFor("text ArmyResult: Retreat");
		Assert.Equal(SceneFrom.From_Battle, Game.gameContext.m_FromScene);
		Assert.Equal(ARMY_SIDE.AS_North, Game.gameContext.m_BattleInfo.AttackerSide);
		// Tennessee is a station of the South: a won battle goes on with the assault of its fort.
		Assert.True(Game.gameContext.m_BattleInfo.bIsFortAttackNext);
		WaitFor("text AttackChance: Chance of success: ");
		WaitFor("text Transition: The fort holds out against The North!");

		// With automatic battles off the map loads the battle scene: the attacker on the left. Its
		// retreat gives the battle to the defender, and the army goes back where it came from.
		NewGame("SoloButton", "press AdvancedButton", "press AutomaticOff", "press ValidateButton");
		FirstTurn();
		Run(KENTUCKY, "wait 0.5", TENNESSEE);
		WaitFor("text Transition: The North attack: battle!");
		WaitFor("army left (attacker) North: ");
		Assert.Equal("Battle", Application.loadedLevelName);
		Assert.Contains("army right (defender) South: ", Screen);
		Assert.Contains("field 4: river, bridge at y 150", Screen);
		Run("press Tact_RetreatButton");
		WaitFor("text Transition: The North lose the battle!");
		Assert.Equal(BattleResult.BR_Att_Retreat, Game.gameContext.m_BattleInfo.Br);
		WaitFor("country Kentucky (6): North, army North");
		Assert.Contains("country Tennessee (10): South, army South", Screen);
	}

	[Theory]
	[InlineData("press SouthEasier")]
	[InlineData("press SouthHarder")]
	[InlineData("wait 0")]
	public void TheComputerPlaysItsTurnAtEachDifficulty(string sDifficulty)
	{
		NewGame("SoloButton", sDifficulty);
		FirstTurn();
		Run("press SkipButton");
		WaitFor("text Turn: The South");
		WaitFor("text Date: May 1862");
		Assert.Equal(ARMY_SIDE.AS_North, Game.GetSideTurn());
		Assert.Contains(Profile.ArmyArray, army => army.nSide == ARMY_SIDE.AS_South && army.bAlreadyPlay);
	}

	[Fact]
	public void TheEndOfATurnIsSavedAndContinueResumesTheSameBoard()
	{
		NewGame("LocalButton", QUIET);
		FirstTurn();
		Run(MARYLAND, "wait 0.5", "tap 722 639");
		WaitFor("country Pennsylvania (3): North, army North standard (6 inf, 3 cav, 2 art) played");
		Run("press SkipButton");
		WaitFor("text Turn: The South");
		string sBoard = Screen.Substring(Screen.IndexOf("country "));

		Start("Title", "press CloseButton", "press ContinueButton", "wait 3");
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal(ARMY_SIDE.AS_South, Game.GetSideTurn());
		Assert.Contains("text Date: April 1862", Screen);
		Assert.Contains("country Pennsylvania (3): North, army North standard (6 inf, 3 cav, 2 art)", Screen);
		Assert.Contains("country Virginia (11): South, army South standard (6 inf, 3 cav, 2 art), station", sBoard);
		Assert.Contains("country Virginia (11): South, army South standard (6 inf, 3 cav, 2 art), station", Screen);
	}

	[Fact]
	public void TheFreeEditionsMoveWaitsOutItsTempoBeforeArriving()
	{
		NewGame("SoloButton", QUIET);
		FirstTurn();
		Run(MARYLAND, "wait 0.5", "tap 722 639", "wait 1");
		Assert.Contains("text TempoText: Free edition: the army of The North is on its way.", Screen);
		Assert.Equal(8, Profile.ArmyArray[1].nMapId);
		WaitFor("country Pennsylvania (3): North, army North standard (6 inf, 3 cav, 2 art) played");
		Assert.DoesNotContain("TempoText", Screen);
	}

	[Fact]
	public void TheEndOfTheWarShowsTheEndingAndReturnsToTheTitle()
	{
		NewGame("SoloButton", QUIET);
		Profile.LoadFile("tests/Game.Tests/Data/MapSave_End");
		Profile.SouthDifficulty = GameDifficulty.GDiff_Hard;
		Game.Save(true);
		Start("Title", "press CloseButton", "press ContinueButton");
		WaitFor("country Kentucky (6): North, army North big (12 inf, 6 cav, 4 art), highlighted");
		Run(KENTUCKY, "wait 0.5", TENNESSEE);
		WaitFor("text InfoText: Victory! The North has won the war in 0 months.");
		Assert.Equal("Ending", Application.loadedLevelName);
		Assert.True(Game.gameContext.m_EndInfo.bIsWin);
		Run("press SkipButton");
		Assert.Equal("Title", Application.loadedLevelName);

		// Started again: the war is over, and its win against a strong South was kept.
		Start("Title", "wait 3", "press CloseButton");
		Assert.DoesNotContain("ContinueButton", Screen);
		Run("press SuccessButton");
		Assert.Contains("Wars won against a strong army: 1", Screen);
		Assert.Contains("Wars won in a row against a strong army: 1", Screen);
	}

	[Fact]
	public void PathsKeepAwayFromWhatTheirFlagsAvoid()
	{
		NewGame("SoloButton", QUIET);
		FirstTurn();
		// From Ohio to North Carolina the one short way passes Virginia, held by the South's army.
		Assert.Equal(new[] { 2, 7, 11, 15 }, Map.Pathfinding(2, 15, ARMY_SIDE.AS_North, 0));
		Assert.Null(Map.Pathfinding(2, 15, ARMY_SIDE.AS_North, (int)CountryFlags.CF_OppArmy));
		// A start that holds an army of the side is no way in, unless local armies are friendly.
		Assert.Null(Map.Pathfinding(8, 15, ARMY_SIDE.AS_North, 0));
		Assert.Equal(new[] { 8, 11, 15 }, Map.Pathfinding(8, 15, ARMY_SIDE.AS_North, (int)PathFind.BIT_FRIENDLY_IF_LOCAL));
		// Never from a big army's country.
		Assert.Null(Map.Pathfinding(6, 14, ARMY_SIDE.AS_North, (int)PathFind.BIT_FRIENDLY_IF_LOCAL));
		Assert.Empty(Map.Pathfinding(3, 3, ARMY_SIDE.AS_North, 0));
		Assert.True(Map.IsDangerousCountry(11, ARMY_SIDE.AS_North, (int)CountryFlags.CF_OppArmy));
		Assert.False(Map.IsDangerousCountry(11, ARMY_SIDE.AS_North, (int)CountryFlags.CF_Danger));
	}

	[Fact]
	public void TheDiceOfABattleWriteBackArmiesOfTheStrengthThatIsLeft()
	{
		ArmyInfo army = new ArmyInfo { nInf = 8, nCav = 4, nArt = 2 };
		for (int nStrength = 0; nStrength <= army.GetArmyStrength(); nStrength++)
		{
			ArmyRegimentInfo left = army.SetArmyStrength(nStrength);
			Assert.Equal(nStrength, ArmyInfo.GetArmyStrength(left.nInf, left.nCav, left.nArt));
		}

		NewGame("SoloButton", QUIET);
		FirstTurn();
		GameContext context = Game.gameContext;
		context.m_BattleInfo.nArmyIdAtt = 0;
		context.m_BattleInfo.nArmyIdDef = 3;
		int nAtt = Profile.ArmyArray[0].GetArmyStrength(), nDef = Profile.ArmyArray[3].GetArmyStrength();
		Map.ResolveBattle();
		int nAttLeft = Profile.ArmyArray[0].GetArmyStrength(), nDefLeft = Profile.ArmyArray[3].GetArmyStrength();
		Assert.True(nAttLeft < nAtt && nDefLeft < nDef);
		float fRatio = (float)nAtt / nDef, fLeft = (float)nAttLeft / nDefLeft;
		Assert.Equal(nAttLeft == 0 ? BattleResult.BR_Att_Defeat : nDefLeft == 0 ? BattleResult.BR_Def_Defeat : fLeft <= fRatio / 2 ? BattleResult.BR_Att_Retreat : BattleResult.BR_Def_Retreat, context.m_BattleInfo.Br);
	}

	[Fact]
	public void TheBoardAndEachStartYearLoadWhole()
	{
		NewGame("SoloButton", QUIET);
		MapBoard board = Map.m_MapBoard;
		Assert.Equal(16, board.m_CountryList.Count);
		for (int i = 0; i < board.m_CountryList.Count; i++)
		{
			Assert.Equal(i, board.m_CountryList[i].m_Infos.m_nId);
			foreach (int nNeighbour in board.m_CountryList[i].m_Infos.m_nNeighbourgArray)
				Assert.Contains(i, board.GetCountry(nNeighbour).m_Infos.m_nNeighbourgArray);
		}
		Assert.Equal(5, board.GetRailStationCountAbs(ARMY_SIDE.AS_North) + board.GetRailStationCountAbs(ARMY_SIDE.AS_South) + board.GetRailStationCountAbs(ARMY_SIDE.AS_Neutral));
		Assert.Equal(3, board.GetEventArray().Length);
		for (int nYear = 0; nYear < 4; nYear++)
		{
			MapInfo info = new MapInfo();
			Assert.True(info.LoadFile(board.GetConfigFileName(nYear)));
			Assert.NotEqual(0, info.nDate);
			foreach (ArmyInfo army in info.ArmyArray)
				Assert.Equal(army.nSide, info.GetCountrySide(army.nMapId));
		}
	}

	[Fact]
	public void AnAmbushOfTheFreeEditionIsRefusedAndLostAndTheTrainRunsOnToPayItsSide()
	{
		Resume(ARMY_SIDE.AS_South, 0, "LocalButton", QUIET);
		WaitFor("text InfoText: Attacking trains is part of the full game. Get it now?");
		Assert.Contains("train over North Carolina", Screen);
		Run("press InfoNo");
		Assert.Equal(TrainResult.TR_Att_Defeat, Game.gameContext.m_TrainInfo.Tr);
		// A gold for each of the South's stations: Tennessee, Virginia and Georgia.
		WaitFor("text SouthGold: 3");
		Assert.Contains("text NorthGold: 20", Screen);
		// The buttons turned off keep the closed shop where it is.
		float fClosed = Map.GetShopPopup().transform.localPosition.x;
		Map.EnableButtons(false, false, false);
		Assert.Equal(fClosed, Map.GetShopPopup().transform.localPosition.x);
	}

	[Fact]
	public void TheComputersAmbushIsSettledByTheDiceOrAsksForTheTrainAttackScene()
	{
		string[] settings = new[] { "press SouthControlHuman" }.Concat(QUIET).ToArray();
		Resume(ARMY_SIDE.AS_South, 0, "SoloButton", settings);
		WaitFor("text AttackChance: Chance of success: ");
		WaitFor("text Transition: The South: move your armies.");
		bool bRobbed = Game.gameContext.m_TrainInfo.Tr == TrainResult.TR_Att_Complete;
		Assert.Equal(bRobbed ? 23 : 20, Game.GetArmyMoney(ARMY_SIDE.AS_North));
		Assert.Equal(bRobbed ? 0 : 3, Game.GetArmyMoney(ARMY_SIDE.AS_South));

		Resume(ARMY_SIDE.AS_South, 0, "SoloButton", "press SouthControlHuman", "press AdvancedButton", "press AutomaticOff", "press ValidateButton");
		WaitFor("text Transition: An enemy army ambushes the train of The South!");
		WaitFor("train: starting, the human defends");
		Assert.Equal("TrainAttack", Application.loadedLevelName);
	}

	[Fact]
	public void ATreasureIsPaidToTheArmyThatFindsIt()
	{
		Resume(ARMY_SIDE.AS_North, 0, "LocalButton", "press AdvancedButton", "press WeatherOff", "press TreasureOn", "press ValidateButton");
		WaitFor("country Missouri (5): North, army North small (5 inf, 2 cav, 1 art), highlighted");
		int nTreasures = Profile.TreasureInfoArray.Length;
		Run(MISSOURI, "wait 0.5", KANSAS);
		WaitFor("text Transition: The North find a treasure: 2 gold!");
		WaitFor("text NorthGold: 24");
		Assert.Equal(nTreasures - 1, Profile.TreasureInfoArray.Length);
		// The treasures' option leaves the shop whole.
		WaitFor("button ShopButton [NORMAL]");
		Run("press ShopButton", "wait 1");
		Assert.Contains("\"Cannon ammunition\"", Screen);
	}

	[Fact]
	public void TheShopSellsEachItemAtItsPriceAndRefusesWhatTheGoldCannotPay()
	{
		Resume(ARMY_SIDE.AS_North, 0, "LocalButton", "press AdvancedButton", "press ReinforcementOff", "press ValidateButton");
		WaitFor("country Maryland (8): North, army North standard (6 inf, 3 cav, 2 art), highlighted");
		Assert.Contains("text NorthGold: 22", Screen);
		Run("press ShopButton", "wait 1", "press ShopHelp(Clone)#4");
		Assert.Contains("text InfoText: The storm is sent away from your army.", Screen);
		Run("press InfoYes", "press ShopBuy(Clone)", "wait 1");
		Assert.Contains("text InfoText: Tap a free region of yours to place the new army.", Screen);
		Run("press InfoYes", "wait 1", "tap 522 639");
		WaitFor("country Ohio (2): North, army North");
		int nGold = 19;
		foreach (string sItem in new[] { "#1", "#2", "#3", "#4", "#5" })
		{
			Run("wait 1", "press ShopButton", "wait 1", "press ShopBuy(Clone)" + sItem, "wait 1");
			Assert.Contains("button InfoYes", Screen);
			Run("press InfoYes");
			nGold -= new[] { 4, 2, 5, 2, 3 }[sItem[1] - '1'];
			Assert.Equal(nGold, Game.GetArmyMoney(ARMY_SIDE.AS_North));
		}
		Assert.Equal(1, Profile.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_CannonAmmunition));
		Assert.Equal(1, Profile.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_ShootSpeed));
		Assert.Equal(1, Profile.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_LiveUp));
		Run("wait 1", "press ShopButton", "wait 1");
		Assert.Contains("text NorthUmbrella: Umbrella", Screen);
		Assert.Contains("text NorthProtection: Protection", Screen);
		// Three gold left: the cannon ammunition (4) and the extra life (5) are refused, and the umbrella and the
		// protection are held already.
		Assert.Contains("button ShopBuy(Clone)#1 [DISABLED]", Screen);
		Assert.Contains("button ShopBuy(Clone)#2 [NORMAL]", Screen);
		Assert.Contains("button ShopBuy(Clone)#3 [DISABLED]", Screen);
		Assert.Contains("button ShopBuy(Clone)#4 [DISABLED]", Screen);
		Assert.Contains("button ShopBuy(Clone)#5 [DISABLED]", Screen);
	}

	[Fact]
	public void AnArmyUnderTheStormLosesItsTurnUntilAnUmbrellaSendsTheStormOn()
	{
		Resume(ARMY_SIDE.AS_North, 5, "LocalButton", "press AdvancedButton", "press AttacksOff", "press ReinforcementOff", "press ValidateButton");
		WaitFor("country Maryland (8): North, army North standard (6 inf, 3 cav, 2 art), highlighted");
		Assert.Contains("country Missouri (5): North, army North small (5 inf, 2 cav, 1 art) played, storm", Screen);
		Run("press ShopButton", "wait 1", "press ShopBuy(Clone)#4");
		WaitFor("country Missouri (5): North, army North small (5 inf, 2 cav, 1 art), highlighted");
		Assert.Contains(Profile.nMeteoMapId, Map.GetCountry(5).m_Infos.m_nNeighbourgArray);

		// Kansas has Missouri alone for neighbour: the storm goes there, and the umbrella held sends it on.
		Resume(ARMY_SIDE.AS_North, 0, "LocalButton", "press AdvancedButton", "press AttacksOff", "press ReinforcementOff", "press ValidateButton");
		Profile.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_Umbrella, 1);
		WaitFor("country Maryland (8): North, army North standard (6 inf, 3 cav, 2 art), highlighted");
		Run("press SkipButton");
		WaitFor("text Turn: The South");
		Assert.Equal(0, Profile.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_Umbrella));
		Assert.Contains(Profile.nMeteoMapId, Map.GetCountry(5).m_Infos.m_nNeighbourgArray);
	}

	[Fact]
	public void AfterTheSouthsTurnTheProtectionStopsAnAttackAnotherCostsABattlesWorthAndReinforcementsCome()
	{
		Resume(ARMY_SIDE.AS_South, 0, "LocalButton", "press AdvancedButton", "press WeatherOff", "press ValidateButton");
		Profile.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_IndianProtect, 1);
		WaitFor("text InfoText: Attacking trains is part of the full game.");
		Run("press InfoNo");
		// The storms off leave the umbrella out of the shop: the protection bought online blinks in the fifth row.
		Map.GetShopPopup().SetItemBlinking(ShopItemList.SI_IndianProtect);
		Assert.True(Map.GetShopPopup().IsItemBlinking(ShopItemList.SI_IndianProtect));
		// The server's stock for the client's shop (bit i: item i): the umbrella left, the protection held.
		Map.GetShopPopup().ShowHide(true, true, true, 20, ARMY_SIDE.AS_North, 0x1F);
		Assert.Contains("button ShopBuy(Clone)#4 [DISABLED]", Screen);
		Map.GetShopPopup().ShowHide(false, true, true, 20, ARMY_SIDE.AS_North);
		WaitFor("country Virginia (11): South, army South standard (6 inf, 3 cav, 2 art), station, highlighted");
		Run("press SkipButton");
		WaitFor("text Transition: Indian warriors attack an army!");
		WaitFor("text Transition: The army's protection has driven the warriors back.");
		Assert.Equal(0, Profile.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_IndianProtect));
		Assert.Contains("country Missouri (5): North, army North small (5 inf, 2 cav, 1 art)", Screen);
		WaitFor("text Transition: A Mexican raid strikes an army!");
		// Six infantry, three cavalry and two artillery: one battle's worth, the whole army of Mississippi.
		WaitFor("text Transition: The raid has cost the army part of its troops.");
		Assert.DoesNotContain("country Mississippi (13): South, army", Screen);
		Assert.Equal(1, Profile.playerInfoArray[(int)ARMY_SIDE.AS_South].nDeathArmy);
		int nArmies = Profile.ArmyArray.Length, nStrength = Profile.ArmyArray.Sum(army => army.GetArmyStrength());
		WaitFor("text Transition: The reinforcements have joined the army.");
		// Units for an army of the region's owner, or a new army.
		Assert.True(Profile.ArmyArray.Length > nArmies || Profile.ArmyArray.Sum(army => army.GetArmyStrength()) > nStrength);
		WaitFor("text Turn: The North");
	}

	[Fact]
	public void ThePauseMenuResumesShowsTheHelpAndQuitsWithTheGoldInFlightPaidAndSaved()
	{
		Resume(ARMY_SIDE.AS_North, 0, "LocalButton", QUIET);
		WaitFor("country Maryland (8): North, army North standard (6 inf, 3 cav, 2 art), highlighted");
		Run("press MenuButton", "press MenuHelp", "wait 1");
		Assert.Contains("text HelpText: Tap one of your highlighted armies", Screen);
		// The help closed, the map stays paused under the menu.
		Run("press HelpOk", "wait 1", MARYLAND, "wait 0.5", "tap 722 639", "wait 3");
		Assert.Contains("country Maryland (8): North, army North standard (6 inf, 3 cav, 2 art)", Screen);
		Run("press MenuResume", "wait 1");
		Assert.Contains("button MenuButton [NORMAL]", Screen);
		Assert.DoesNotContain("MenuResume", Screen);
		Run("press SkipButton");
		WaitFor("text InfoText: Attacking trains is part of the full game.");
		Run("press InfoNo");
		WaitFor("country Virginia (11): South, army South standard (6 inf, 3 cav, 2 art), station, highlighted");
		Run("press SkipButton");
		// The North's next turn: the menu is opened while the first of its two gold bags is paid.
		WaitFor("text Transition: The railways pay The North their gold.");
		for (int i = 0; i < 100 && Game.GetArmyMoney(ARMY_SIDE.AS_North) == 22; i++)
			Run("wait 0.1");
		Assert.Equal(23, Game.GetArmyMoney(ARMY_SIDE.AS_North));
		Map.OpenMenu(true);
		Run("press MenuQuit");
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Contains("button ContinueButton", Screen);
		SaveData saved = SaveLoad.Load();
		Assert.Equal(24, saved.m_MapInfoArray[saved.m_OptionsInfo.nSelectedProfile].nNorthGold);
	}

	[Fact]
	public void TheSuccessScreenShowsTheStatesCapturedAndTheArmiesLost()
	{
		Resume(ARMY_SIDE.AS_North, 0, "LocalButton", QUIET);
		WaitFor("country Missouri (5): North, army North small (5 inf, 2 cav, 1 art), highlighted");
		Run(MISSOURI, "wait 0.5", KANSAS);
		WaitFor("country Kansas (0): North, army North small (5 inf, 2 cav, 1 art) played");
		Run("wait 1", "press MenuButton", "press MenuQuit", "press SuccessButton");
		Assert.Contains("States captured: 1", Screen);
		Assert.Contains("text StatText: The North: 0 armies lost, 0 fort fights won, 0 train fights won in this war / The South: 0 armies lost", Screen);
	}

	/// <summary>The line of show that begins with sStart: the first, or for bRight the last (the right army
	/// comes second).</summary>
	private static string Line(string sStart, bool bRight)
	{
		string[] lines = System.Array.FindAll(Screen.Split('\n'), sLine => sLine.StartsWith(sStart));
		Assert.NotEmpty(lines);
		return bRight ? lines[lines.Length - 1] : lines[0];
	}

	private static string TapOn(string sRegiment, bool bRight)
	{
		string sLine = Line("  regiment " + sRegiment + ":", bRight);
		return "tap " + sLine.Substring(sLine.LastIndexOf("tap ") + 4);
	}

	[Fact]
	public void InTheBattleThePlayerSelectsPausesAndOrdersAnAttackThatKills()
	{
		ToBattle(5);
		Run("wait 2");
		Run(TapOn("cavalry", false), "wait 0.5");
		Assert.Contains("hud left: cavalry", Screen);
		Assert.Contains(", formation 0, selected", Line("  regiment cavalry:", false));
		// A second tap within 0.3 s: the next formation.
		string sTap = TapOn("cavalry", false);
		Run(sTap, "wait 0.1", sTap, "wait 0.1");
		Assert.Contains(", formation 1, selected", Line("  regiment cavalry:", false));

		Run("press PauseButton");
		Assert.Contains("paused", Screen);
		string sField = Screen;
		Run("wait 2");
		Assert.Equal(sField.Substring(sField.IndexOf("army left")), Screen.Substring(Screen.IndexOf("army left")));
		Run("press PauseButton", "wait 0.5");
		Assert.DoesNotContain("paused", Screen);

		Run(TapOn("infantry", false), "wait 0.5");
		Run(TapOn("infantry", true));
		for (int i = 0; i < 120 && Line("army right", true).Contains(": 12 soldiers"); i++)
			Run("wait 0.5");
		Assert.DoesNotContain(": 12 soldiers", Line("army right", true));
	}

	[Theory]
	[InlineData(5, "press SouthEasier")]
	[InlineData(5, "press SouthHarder")]
	[InlineData(5, "wait 0")]
	[InlineData(12, "press SouthEasier")]
	public void TheComputerFightsTheBattleToTheEndAtEachDifficultyAndTheMapTakesTheSurvivors(int nSeed, string sDifficulty)
	{
		ToBattle(nSeed, sDifficulty);
		// The player gives no order: the computer crosses the river by the bridge and destroys the North
		// (12: the easier one's cavalry, once its guns are out; its charge carries its place on while
		// its riders wait at the river, yet it rides at the North from where they stand).
		WaitFor("text Transition: The North lose the battle!");
		Assert.Equal(BattleResult.BR_Att_Defeat, Game.gameContext.m_BattleInfo.Br);
		WaitFor("country Kentucky (6): North; tap");
		ArmyInfo defender = Profile.ArmyArray[Profile.GetArmyId(10)];
		Assert.True(defender.GetSoldiersCount() > 0 && defender.GetSoldiersCount() <= 12);
		Assert.Contains("country Tennessee (10): South, army South", Screen);
	}

	[Fact]
	public void ADestroyedRegimentComesBackFromTheReserveInItsRowUntilTheReserveIsSpent()
	{
		ToBattle(5);
		// Kentucky's 8 infantry: a regiment of 6 on the field, 2 in reserve.
		Army army = ((Battle)Object.FindObjectOfType(typeof(Battle))).GetArmy(BATTLE_SIDE.BS_Left);
		int nId = 0;
		while (army.GetRegimentById(nId).m_UType != UNIT_TYPE.UType_Infantry)
			nId++;
		int nRow = army.GetRegimentById(nId).m_nYPosition;
		army.GetRegimentById(nId).Destroy();
		Assert.True(army.RegenerateRegiment(nId, UNIT_TYPE.UType_Infantry));
		Assert.Equal(2, army.GetRegimentById(nId).GetSurvivorCount());
		Assert.Equal(nRow, army.GetRegimentById(nId).m_nYPosition);
		army.GetRegimentById(nId).Destroy();
		Assert.False(army.RegenerateRegiment(nId, UNIT_TYPE.UType_Infantry));
	}

	[Theory]
	[InlineData(12)]
	[InlineData(1)]
	public void TheEasierComputersGunsFireTheirLastCannonballAtARiderAtTheEndOfTheirReach(int nSeed)
	{
		// The North idle, the guns end on a rider in their line whose middle lies past their reach
		// (12), or just out of their line once the rider beside him fell while they aimed (1): they
		// still fire, as far as their gauge goes.
		ToBattle(nSeed, "press SouthEasier");
		for (int i = 0; i < 60 && !Line("hud right", true).Contains("cannonballs 0"); i++)
			Run("wait 1");
		Assert.Contains("cannonballs 0", Line("hud right", true));
	}

	[Fact]
	public void TheArtilleryFiresItsAmmunitionThenRetires()
	{
		ToBattle(1, "press SouthEasier");
		Run("wait 5");
		// The guns move up or down only: to the row of the enemy's infantry, which they then attack.
		Run(TapOn("artillery", false), "wait 0.1");
		string sEnemy = TapOn("infantry", true);
		Run("tap 512 " + sEnemy.Substring(sEnemy.LastIndexOf(' ') + 1), "wait 12");
		Run(TapOn("infantry", true));
		Assert.Contains("hud left: artillery, cannonballs 5", Screen);
		for (int i = 0; i < 200 && !Line("hud left", false).Contains("cannonballs 0"); i++)
			Run("wait 0.5");
		Assert.Contains("cannonballs 0", Line("hud left", false));
		Run("wait 1");
		Assert.Contains(", retiring", Line("  regiment artillery:", false));
		Assert.DoesNotContain("hud left: artillery", Screen);
	}
}
