/*
 * Runs the campaign map scene as a MonoBehaviour. Awake, Start and InitMapScene build the popups,
 * army sprites and side controllers from the saved MapInfo. After that, Update drives a state
 * machine on MapState, and Map_Play hands each frame to a second machine on MapTurnStep: train
 * run, gold gain, army selection and movement, weather, map events and end of turn. Battles, fort
 * attacks and train attacks either load a mini-game scene or are resolved here with dice, and
 * UpdateFromLastScene applies the result from GameContext. One shared m_MoveInfo animates
 * whichever object is moving. A server mirrors visible changes through m_NetInterface, while a
 * client mostly forwards input.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sub-steps of one side's turn, advanced by UpdateGamePlay while the map is in Map_Play.
/// EnableButtons and UpdateMapPinch test a range by enum order, so Step_SelectArmy, Step_SelectMove
/// and Step_MoveArmy must stay contiguous and in this order.
/// </summary>
public enum MapTurnStep
{
	Step_Start,
	Step_SelectTrain,
	Step_MoveTrain,
	Step_MoneyGain,
	Step_SelectArmy,
	Step_SelectMove,
	Step_MoveArmy,
	Step_SelectWeather,
	Step_MoveWeather,
	Step_MapEvent,
	Step_AnimPlaying,
	Step_EndTurn
};

/// <summary>
/// Top-level states dispatched by Update. Map_Count is the "not set yet" value that m_MapState and
/// m_ResumeState start with. Map_Intro, Map_help and Map_Pause make Update return early, so a popup
/// callback has to set the state back.
/// </summary>
public enum MapState
{
	Map_Sce,
	Map_Play,
	Map_BattleResolution,
	Map_AttackResolution,
	Map_Intro,
	Map_help,
	Map_Tempo,
	Map_Transition,
	Map_Pause,
	Map_Count
};

/// <summary>
/// Pairs an army's data with its index, which is the same index in MapInfo.ArmyArray and in
/// m_ArmyArray. Lookups that find nothing return nId -1 with a null AInfo.
/// </summary>
public struct MapArmyInfo
{
	public ArmyInfo AInfo;
	public int nId;
};

/// <summary>
/// Buttons that BlinkButton alternates between NORMAL and ACTIVE. fStartTime is the phase origin of
/// that alternation.
/// </summary>
public struct BlinkButtonInfo
{
	public List<UIButton> ButtonList;
	public bool bIsBlinking;
	public float fStartTime;
};

/// <summary>
/// Countries offered for selection in the current step. While bIsEnable is true, UpdateCountryBlink
/// pulses their alpha. Setting bIsEnable to false makes SelectArmy or SelectMove rebuild the list
/// on its next frame.
/// </summary>
public struct HighLightCountry
{
	public List<Country> CtryList;
	public bool bIsEnable;
	public float fStartTime;
};

/// <summary>
/// Ps is the army's marker on the map. PsAlreadyPlay is the optional "PlayedArmy" child, shown once
/// the army has acted this turn, and it stays null when the prefab has no such child.
/// </summary>
public struct ArmyObject
{
	public PackedSprite Ps;
	public PackedSprite PsAlreadyPlay;
};

public class MapSpec : MonoBehaviour 
{
	/// <summary>
	/// Period in seconds of the country highlight pulse used by UpdateCountryBlink.
	/// </summary>
	public const float		BLINKTIME					= 0.4f;
	/// <summary>
	/// Added to an army's local position to place the selection sprite in SetArmySelected.
	/// </summary>
	public int				SELECTION_OFFSET_X;
	public int				SELECTION_OFFSET_Y			= -30;
	/// <summary>
	/// Speeds are in map units per second, and each move lasts distance / speed. For example, an
	/// army crossing 600 units at ARMYSPEED takes 2 s.
	/// </summary>
	public const float		ARMYSPEED					= 300.0f;
	public const float		TRAINSPEED					= 200.0f;
	public const float		GOLDSPEED					= 1000.0f;
	/// <summary>
	/// Seconds one gold bag takes to fly from the train, or a treasure, to its slot in the money
	/// counter.
	/// </summary>
	public const float		GOLDTIME					= 0.3f;
	public const float		WEATHERSPEED				= 100.0f;
	/// <summary>
	/// Update waits BACK_TEMPO_TIME in Map_Tempo and END_TEMPO_TIME in Map_Transition.
	/// END_TEMPO_TIME is also the delay before the Ending scene loads.
	/// </summary>
	public const float		BACK_TEMPO_TIME				= 1.0f;
	public const float		END_TEMPO_TIME				= 3.0f;
	/// <summary>
	/// The END_*_TIME values are the animated part of a battle or attack resolution. The
	/// END_*_TEMPO_TIME values are the extra hold before play resumes, so a battle result takes 4.5
	/// s in total.
	/// </summary>
	public const float		END_BATTLE_TIME				= 3.0f;
	public const float		END_ATTACK_TIME				= 3.0f;
	public const float		END_BATTLE_TEMPO_TIME		= 1.5f;
	public const float		END_ATTACK_TEMPO_TIME		= 1.5f;
	/// <summary>
	/// Vertical offsets and z depths for the weather, train, selection and army sprites placed on
	/// the map.
	/// </summary>
	public int				MAP_WEATHER_OFFSET_Y		= 10;
	public int				MAP_TRAIN_OFFSET_Y			= 60;
	public const int		MAP_SELECTION_Z				= -10;
	public const int		MAP_ARMY_Z					= -1000;
	public const int		MAP_TRAIN_Z					= -400;
	public const int		MAP_WEATHER_Z				= -2000;
	public const float		BUTTON_BLINKTIME			= 0.5f;

	/// <summary>
	/// Bit flags combined into the PathPreference passed through to MapBoard.Pathfinding and
	/// IsDangerousCountry.
	/// </summary>
	public const int		PATHPREF_BIGARMY			= 1;
	public const int		PATHPREF_AVOIDOPPONENT		= 2;
	public const int		PATHPREF_REFUSEOPPONENT		= 4;

	/// <summary>
	/// Bits of the environment mask read in Awake. When a bit is clear, the matching board events
	/// are disabled.
	/// </summary>
	public const int		EventMask_Reinforcement		= 1;
	public const int		EventMask_Indian			= 2;
	public const int		EventMask_Mexican			= 4;

	/// <summary>
	/// Bits of m_MoveInfo.nDestinationInfoMask, set by SetMove and read by OnEndTempoMove.
	/// </summary>
	public const int		DestOpponentArmyPresent		= 1;
	public const int		DestAllyArmyPresent			= 2;
	public const int		DestOpponentRailStation		= 4;

	/// <summary>
	/// The only value nDestinationInfoMask takes during a train run, set by ComputeTrainAttack when
	/// an opponent army sits on the line. It shares value 1 with DestOpponentArmyPresent, but the
	/// two are read in different turn steps.
	/// </summary>
	public const int		DestRailAttack				= 1;

	public PackedSprite 	NorthArmyPrefab;
	public PackedSprite 	SouthArmyPrefab;
	public PackedSprite		ArmyflagPrefab;
	public PackedSprite		TrainPrefab;
	public PackedSprite		GoldPrefab;
	public PackedSprite		WeatherPrefab;
	public PackedSprite 	SelectionPrefab;
	public ArmyInfoPopup	InfoPopupPrefab;
	public ArmyGoldPopup	GoldPopupPrefab;
	public DatePopup		DatePopupPrefab;
	public ChSidePopup		ChSidePopupPrefab;
	public ShopPopup		ShopPopupPrefab;
	public TransitionPopup	TransitionPopupPrefab;
	public MenuPopup		MenuPopupPrefab;
	public AttackPopup		AttackPopupPrefab;
	public Camera			MainCamera;
	public MapClientListener MapListenerPrefab;
	public MapTreasureMng	TreasureMng; // Not a prefab

	/// <summary>
	/// Plays the cutscene overlays. PlayScene, StopScene and GetMoneyPosition all tolerate it being
	/// null.
	/// </summary>
	public ScenePlayer		m_ScenePlayer;

	public UIActionBtn		m_SkipButton;
	public UIActionBtn		m_MenuButton;

	/// <summary>
	/// Info popup placements. InfoPopupStdPos is used for the hover popup. For battles,
	/// ShowArmyInfo puts southern armies at InfoPopupDefPos and northern ones at InfoPopupAttPos,
	/// whichever side attacks.
	/// </summary>
	public Vector3			InfoPopupStdPos		= new Vector3(-398.0f, 14.0f, 3000.0f);
	private Vector3			InfoPopupAttPos		= new Vector3( -100.0f, 30.0f, 3000.0f);
	private Vector3			InfoPopupDefPos		= new Vector3( 150.0f,	30.0f, 3000.0f);

	private AttackPopup		m_AttackPopup;

	/// <summary>
	/// One controller per side, indexed by (int)ARMY_SIDE with values 0 and 1. It is filled by
	/// InitController and queried every turn for AI, client and input state.
	/// </summary>
	MapController[]			m_MapcontrollerArray;

	/// <summary>
	/// Parallel to MapInfo.ArmyArray: entry i here is the sprite for army i there. Every addition
	/// or removal must be made in both arrays, as AddArmy does and as callers of DeleteArmy do with
	/// MapInfo.DeleteArmy.
	/// </summary>
	ArmyObject[]			m_ArmyArray;

	/// <summary>
	/// Slot 0 shows the standard or attacking army and slot 1 the defender. ShowArmyInfo picks slot
	/// 1 only for PopupArmyInfoPos.Def.
	/// </summary>
	ArmyInfoPopup[]			m_ArmyInfoPopupArray;
	ArmyGoldPopup 			m_ArmyGoldPopup;

	DatePopup				m_DatePopup;
	ChSidePopup				m_ChSidePopup;
	ShopPopup				m_ShopPopup;
	TransitionPopup			m_TransitionPopup;
	public MenuPopup		m_MenuPopup;

	MapState				m_MapState = MapState.Map_Count;
	/// <summary>
	/// State saved by OpenMenu and restored by Resume when the pause menu closes.
	/// </summary>
	MapState				m_ResumeState = MapState.Map_Count;
	MapTurnStep				m_TurnStep;
	/// <summary>
	/// Scene the transition popup asked for, to be launched or resolved when the transition ends.
	/// From_Map means none, and the tactic-mode branch of EventLaunchSceneWithoutFreemiumTest
	/// resets it to that.
	/// </summary>
	SceneFrom				m_SceneToGoAfterTransition = SceneFrom.From_Map;
	/// <summary>
	/// Cutscene played when the current transition or tempo ends, with Sce_Count meaning none.
	/// m_SceneToFreeze decides whether that scene puts the map into Map_Sce.
	/// </summary>
	Sce_Type				m_SceneToPlayAfterTransition = Sce_Type.Sce_Count;
	bool					m_SceneToFreeze = true;
	/// <summary>
	/// m_TransitionToPlayAfterScene is chained when a freezing scene ends, and
	/// m_TransitionToPlayAfterTransition when a transition ends. In both, Trans_Count means nothing
	/// is queued.
	/// </summary>
	TransitionType			m_TransitionToPlayAfterScene = TransitionType.Trans_Count;
	TransitionType			m_TransitionToPlayAfterTransition = TransitionType.Trans_Count;

	/// <summary>
	/// One-shot override of the side passed to the next PlayScene, which resets it to AS_Neutral
	/// after use.
	/// </summary>
	ARMY_SIDE				m_ArmySideForScene = ARMY_SIDE.AS_Neutral;
	/// <summary>
	/// Army indices whose sprite removal was postponed because the map was in Map_Tempo. The list
	/// is flushed when the tempo ends in Update.
	/// </summary>
	List<int>				m_TempoDeleteArmy = new List<int>();
	/// <summary>
	/// Station total a side must own, checked in SetCountrySide, to earn the rail achievement.
	/// </summary>
	int						m_nRailStationCount = 5;
	/// <summary>
	/// Index in the board's event array of the event being played, or -1 when no event sequence is
	/// running.
	/// </summary>
	int						m_nActualEvent = -1;
	int						m_nEventMapId = -1;

	ARMY_SIDE				m_TurnSide;
	MapArmyInfo				m_OverflyAInfo;
	MapArmyInfo				m_PlayingArmy;
	/// <summary>
	/// Start time of the current timed state. -1 means the timer is not started yet, and the first
	/// frame in that state stores Time.time.
	/// </summary>
	float					m_TempoTime = -1;
	float					m_PauseTime = -1;

	/// <summary>
	/// The list is created here because AddBlinkButton and BlinkButton use it without a null check.
	/// </summary>
	BlinkButtonInfo			m_BlinkInfo = new BlinkButtonInfo { ButtonList = new List<UIButton>() };

	PackedSprite 			m_PsTrain;
	PackedSprite 			m_PsGold;
	PackedSprite 			m_PsWeather;
	PackedSprite			m_SelectionSprite;
	/// <summary>
	/// Shared by every moving element: train, gold bag, army and weather. Only one of them moves at
	/// a time, and each step reinitialises it. It is created in Start.
	/// </summary>
	MoveInfo				m_MoveInfo;
	HighLightCountry		m_HLCountry;

	/// <summary>
	/// True while SelectMove is placing a newly bought unit instead of moving an existing army.
	/// </summary>
	bool					m_bIsForNewUnit;

	/// <summary>
	/// m_bIsFortAttack marks a fort attack that must follow the current battle or retreat.
	/// m_bIsRetreat marks that the army now moving is retreating. Both keep the skip and shop
	/// buttons off.
	/// </summary>
	bool					m_bIsFortAttack;
	bool					m_bIsRetreat;

	bool					m_bIsEventEnded;
	/// <summary>
	/// Set when an umbrella bought during the player's turn pushes the weather away, so that
	/// MoveWeather returns to army selection instead of ending the turn.
	/// </summary>
	bool					m_bIsWeatherInPlayerTurn;
	bool					m_bIsGameEnded;
	bool					m_bIsStartGame;
	bool					m_bIsMapAttackAvoid;
	bool					m_bShowTransition = true;
	bool					m_bPlayEventAfterTransition;

	/// <summary>
	/// Static because the static PlaySfx records into it. It tracks the channel of a sound that
	/// mutes the ambiance until UpdateSpecialSound sees the channel stop.
	/// </summary>
	static SpecialSound		m_SpecialSound = new SpecialSound(-1);

	/// <summary>
	/// Makes the win, defeat or retreat animation fire only once per resolution.
	/// </summary>
	bool					m_bResultAnimShown;

	/// <summary>
	/// Set by SetTreasureGain, so that GainMoney restores the buttons instead of queueing
	/// Trans_Move.
	/// </summary>
	bool					m_bGainMoneyWithTreasure;

	/// <summary>
	/// Probability from 0 to 1 used by CheckSecretTreasure. With 0.3, a roll of 0.25 gives a
	/// treasure and a roll of 0.31 does not.
	/// </summary>
	public float					m_fSecretTreasurePercentChance = 0.3f;

	/// <summary>
	/// Added in Awake only for online or client games, and left null offline.
	/// </summary>
	public NetworkMapInterface 		m_NetInterface;

	public NetworkBehavior			m_NetBehavior;
	/// <summary>
	/// Set by InitMapScene or SetNetInitialized. Until then Update runs no state machine, and a
	/// client keeps resending its ready message.
	/// </summary>
	bool							m_bNetInitialized;

	MapClientListener				m_mapClientListener;
	public ClientInfo				m_ClientInfo;

	public MapPinchManager			m_PinchManager;
	public MapBoard					m_MapBoard;

	public Vector2				m_vInputPos = Vector2.zero;

	/// <summary>
	/// Creates everything that does not depend on save data: popups parented to the camera, the
	/// transition popup, the network interface and the map event masks. Start relies on m_ShopPopup
	/// being created here.
	/// </summary>
	public void Awake()
	{
		GameSingleton.Instance.ManageResolution(true);
		m_MapBoard.Init(string.Empty);

		GameSingleton pGame = GameSingleton.Instance;
		GameContext gameContext = GameSingleton.Instance.gameContext;
		MapInfo MapInfo = pGame.GetMapInfo();
		
		gameContext.PlayAmbiance(AmbScene.Map);

		m_PinchManager = new MapPinchManager(m_MapBoard.BackGroundMap, 2);

		// Offline by default. Online and client-launched games replace this below.
		m_NetBehavior = NetworkBehavior.None;

		int nMask = 0;
		int nEnvironmentMask = 0;
		
		// Online and client games get a NetworkMapInterface, and they read the environment mask
		// from the shared network info so that both peers disable the same events.
		if(MapInfo.GetMultiMode() == MultiMode.Online || pGame.m_bClientGame)
		{
			m_NetInterface = gameObject.AddComponent<NetworkMapInterface>();
			m_NetInterface.m_mapSpec = this;
			m_NetBehavior = pGame.IsServer() ? NetworkBehavior.Server : NetworkBehavior.Client;
			m_ClientInfo = new ClientInfo();
			m_ClientInfo.bPlayMapEvent = false;
			nEnvironmentMask = gameContext.m_NetInfo.GetEnvMask();
		}
		else
			nEnvironmentMask = MapInfo.nEnvironmentMask;

		// A clear reinforcement bit disables board event bits 1 and 2 (value 3). A clear Mexican
		// bit disables bit 4; a set one flags its country. For example, environment mask 4 gives
		// nMask 3, mask 0 gives 7, and mask 5 disables nothing.
		if((nEnvironmentMask & EventMask_Reinforcement) == 0)
			nMask |= 3;

		if((nEnvironmentMask & EventMask_Mexican) == 0)
			nMask |= 4;
		else
			m_MapBoard.FlagMapEventCountry(2);

		if(nMask != 0)
		{
			DisableMapEvent(nMask);
		}

		if(InfoPopupPrefab != null)
		{
			// Two info popups are created: slot 0 for the standard or attacking army and slot 1
			// for the defender.
			m_ArmyInfoPopupArray = new ArmyInfoPopup[2];
			
			for(int i=0; i<2; ++i)
			{
				m_ArmyInfoPopupArray[i]		= Instantiate(InfoPopupPrefab) as ArmyInfoPopup;
				m_ArmyInfoPopupArray[i].ShowHide(false);
				Tools.SetParentCamera(m_ArmyInfoPopupArray[i].gameObject, MainCamera.gameObject);
			}
		}

		
		if(AttackPopupPrefab != null)
		{
			m_AttackPopup		= Instantiate(AttackPopupPrefab) as AttackPopup;
			m_AttackPopup.ShowHide(false);
			Tools.SetParentCamera(m_AttackPopup.gameObject, MainCamera.gameObject);
		}


		if(GoldPopupPrefab != null)
		{
			m_ArmyGoldPopup 	= Instantiate (GoldPopupPrefab) as ArmyGoldPopup;
			Tools.SetParentCamera(m_ArmyGoldPopup.gameObject, MainCamera.gameObject);
		}

		if(ShopPopupPrefab != null)
		{
			m_ShopPopup			= Instantiate(ShopPopupPrefab) as ShopPopup;
			// Each purchase in the shop comes back through UpdateShopping.
			m_ShopPopup.SetShopDoneCbk(new DelegateOnShopDone(UpdateShopping));
			m_ShopPopup.EnableShop(false);
		}

		if(DatePopupPrefab != null)
		{
			m_DatePopup 		= Instantiate (DatePopupPrefab) as DatePopup;
			Tools.SetParentCamera(m_DatePopup.gameObject, MainCamera.gameObject);
		}

		if(ChSidePopupPrefab != null)
		{
			m_ChSidePopup 		= Instantiate (ChSidePopupPrefab) as ChSidePopup;
			Tools.SetParentCamera(m_ChSidePopup.gameObject, MainCamera.gameObject);
		}

     	if(TransitionPopupPrefab != null)
     	{
			// Offline, the popup is a local instance and its NetworkView is removed. A server
			// creates it with Network.Instantiate so that clients get it too. A client creates
			// none here and finds it later by view id in SetTransitionText.
			if(m_NetBehavior == NetworkBehavior.None)
	 		{
				m_TransitionPopup = Instantiate(TransitionPopupPrefab) as TransitionPopup;	

				Tools.SetParentCamera(m_TransitionPopup.gameObject, MainCamera.gameObject);
				NetworkView nw = m_TransitionPopup.gameObject.GetComponent<NetworkView>();

				if(nw != null)
					Destroy(nw);
			}
			else if(m_NetBehavior == NetworkBehavior.Server)
			{
				m_TransitionPopup = Network.Instantiate(TransitionPopupPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero), 0) as TransitionPopup;
				Tools.SetParentCamera(m_TransitionPopup.gameObject, MainCamera.gameObject);
			}

			if(m_TransitionPopup != null)
				m_TransitionPopup.ShowHide(false);
		}

		if(m_SkipButton != null)
		{
			EnableSkipButton(false);
			m_SkipButton.SetValueChangedDelegate(OnSkipButtonPress);
		}

		if(m_ScenePlayer != null)
		{
			m_ScenePlayer.SetMapSpec(this);
		}

		if(MenuPopupPrefab != null)
		{
			m_MenuPopup = Instantiate(MenuPopupPrefab) as MenuPopup;

			m_MenuPopup.SetMapSpec(this);
			m_MenuPopup.InitForMapScene();

			// The menu button is wired now but stays disabled until EnableButtons turns it on
			// during play.
			Tools.SetBtnDelegate(m_MenuButton, OnMenuButtonPress, null);
			EnableMenuButton(false);

			Tools.SetParentCamera(m_MenuPopup.gameObject, MainCamera.gameObject);
		}

		m_MapBoard.HideRailWay();	

		pGame.OnBackPressed = null;
	}

	public void SetClientListener(MapClientListener lst)
	{
		m_mapClientListener = lst;
		m_mapClientListener.m_mapSpec = this;
	}

	private void Start()
	{
		// Created before anything can start a move. InitMapScene and the turn steps all write into
		// it.
		m_MoveInfo = new MoveInfo();

		m_ShopPopup.SetMapSpec(this);

		if(m_NetBehavior != NetworkBehavior.None)
			EnableMenuButton(false);

		// Offline, the map initialises at once. A client announces its freemium state, its version
		// and that it is ready. NetworkBehavior.Server has no case here, so a server's map
		// initialises only when the public InitMapScene is called later.
		switch(m_NetBehavior)
		{
			case NetworkBehavior.None:
				InitMapScene();
				break;
			case NetworkBehavior.Client:
			{
				// Only servers of version 1 or above accept the combined freemium-and-version
				// message.
				if(GameSingleton.Instance.gameContext.m_NetInfo.GetServerVersion() >= 1)
				{
					GameSingleton.Instance.m_NetLvlLoad.SendClientFreemiumStateAndNetVersion();
				}
				else
				{
					GameSingleton.Instance.m_NetLvlLoad.SendClientFreemiumState();
				}

				m_NetInterface.SendServeurImReady();
				break;
			}
		}
	}

	/// <summary>
	/// Runs once, guarded by m_bNetInitialized. It loads a fresh campaign when the profile has
	/// none, builds sprites, weather, armies, countries and controllers, then picks the first
	/// state: help or intro for a new game, Map_Tempo otherwise. Last, it applies the result of the
	/// scene the game came back from.
	/// </summary>
	public void InitMapScene()
	{
		if(m_bNetInitialized)
			return;

		// The server tells clients to parent the networked transition popup to their camera,
		// identified by its view id.
		if(m_NetBehavior == NetworkBehavior.Server && m_TransitionPopup != null)
		{
			NetworkView view = m_TransitionPopup.GetComponent<NetworkView>();

			if(view != null)
				m_NetInterface.SetParentCamera(view.viewID);
		}

		GameSingleton pGame = GameSingleton.Instance;
		GameContext gameContext = GameSingleton.Instance.gameContext;
		MapInfo MapInfo = pGame.GetMapInfo();

		// Set early so that any later call returns at the guard above.
		m_bNetInitialized = true;
		SaveData saveData = GameSingleton.Instance.saveData;
		m_bIsStartGame = false;

		m_bShowTransition = saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].IsTransitionShow();

		// An nDate of 0 marks a profile without a campaign. The config for the start date is
		// loaded, start gold is set, and the profile is saved.
		if(saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate == 0)
		{
			string sFileName = m_MapBoard.GetConfigFileName(gameContext.m_nStartDate);
			saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].LoadFile(sFileName);
			m_bIsStartGame = true;

			SetPocketMoney();
			pGame.Save(true);
		}

		if(TreasureMng != null)
		{
			string sTreasureList = TreasureMng.Init();
			
			if(m_NetBehavior == NetworkBehavior.Server)
			{
				m_NetInterface.InitTreasure(sTreasureList);
			}
		}

		if(SelectionPrefab != null)
		{
			m_SelectionSprite = InstantiatePackedSprite(SelectionPrefab, true);
			SetObjectActive(m_SelectionSprite.gameObject, false);
			Tools.SetParentCamera(m_SelectionSprite.gameObject, m_MapBoard.BackGroundMap);
		}

		if(GoldPrefab != null)
		{
			m_PsGold = InstantiatePackedSprite(GoldPrefab, false);
			SetObjectActive(m_PsGold.gameObject, false);
			Tools.SetParentCamera(m_PsGold.gameObject, MainCamera.gameObject);
		}

		if(TrainPrefab != null)
		{
			m_PsTrain = InstantiatePackedSprite(TrainPrefab, true);
			SetObjectActive(m_PsTrain.gameObject, false);

			Tools.SetParentCamera(m_PsTrain.gameObject, m_MapBoard.BackGroundMap);
		}

		// Without weather, nMeteoMapId becomes -1. InitArmyCountryList compares army countries
		// with it, so then no army loses its action to weather.
		if(WeatherPrefab != null && MapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather))
		{
			m_PsWeather = InstantiatePackedSprite(WeatherPrefab, true);
			InitWeather(m_bIsStartGame);
			Tools.SetParentCamera(m_PsWeather.gameObject, m_MapBoard.BackGroundMap);
		}
		else
			saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nMeteoMapId = -1;

		UpdateGoldInfo();
		UpdateItemInfo();

		m_TurnSide 		= pGame.GetSideTurn();
		UpdateDate(true);

		// The difficulty goes to SetTurn, where ChSidePopup uses the index side*3 + difficulty.
		int nDifficulty = 0;
		if(m_TurnSide == ARMY_SIDE.AS_North)
			nDifficulty = (int)MapInfo.NorthDifficulty;
		else
			nDifficulty = (int)MapInfo.SouthDifficulty;

		SetTurn(m_TurnSide, nDifficulty);

		// Highlight and selection are cleared before the armies exist.
		m_HLCountry.bIsEnable 	= false;
		m_OverflyAInfo.AInfo 	= null;
		m_PlayingArmy.AInfo 	= null;

		// The order matters. InitTroup reads m_TurnSide through InitAlreadyPlayPs, so it comes
		// after the side is set. InitController must run before the m_MapcontrollerArray[0] test
		// below and before UpdateFromLastScene calls SetCountrySide.
		InitTroup();
		InitCountrySide();

		HideAllCountry();
		InitController();

		if(m_bIsStartGame)
		{
			if(saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].IsHelpShow(SceneFrom.From_Map))
			{
				m_MapState 	= MapState.Map_help;
				ARMY_SIDE side = ARMY_SIDE.AS_North;
				int nDiff = (int)MapInfo.NorthDifficulty;

				// When North is AI or remote, help is shown for South, whose difficulty index is
				// offset by 3.
				if(m_MapcontrollerArray[0].IsIA() || m_MapcontrollerArray[0].IsClient())
				{
					side = ARMY_SIDE.AS_South;
					nDiff = 3 + (int)MapInfo.SouthDifficulty;
				}

				if(pGame.m_GameSetting.IsOptions("TUTO"))
				{
					pGame.ShowTuto(true, SceneFrom.From_Map, new DelegateOnHelpPress(OnHelpPress), nDiff, side);
				}
				else
				{
					pGame.ShowHelp(true, SceneFrom.From_Map, new DelegateOnHelpPress(OnHelpPress), false);
				}
			}
			else
			{
				OnHelpPress();
			}
		}
		else 
		{
			// When coming back from another scene, a short tempo runs before play so that result
			// transitions can start.
			m_MapState 	= MapState.Map_Tempo;
			m_TempoDeleteArmy.Clear();
		}

		// Applies the returned battle, fort or train result, then refreshes rail ownership and
		// tests for game end.
		UpdateFromLastScene ();
		CheckRailStationOwner();
		CheckGameEnded();
	}

	public void DisableMapEvent(int nMask)
	{
		m_MapBoard.DisableMapEvent(nMask);
	}

	/// <summary>
	/// A side's difficulty indexes StartGoldArray, and an out-of-range difficulty gives 0 gold.
	/// With a 3-entry array, difficulty 2 gets StartGoldArray[2] and difficulty 3 gets 0.
	/// </summary>
	void SetPocketMoney()
	{
		GameConfig gameConfig= GameSingleton.Instance.gameConfig;
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nDiff;

		nDiff = (int)mapInfo.NorthDifficulty;
		mapInfo.nNorthGold = nDiff < gameConfig.StartGoldArray.Length ? gameConfig.StartGoldArray[nDiff] : 0;

		nDiff = (int)mapInfo.SouthDifficulty;
		mapInfo.nSouthGold = nDiff < gameConfig.StartGoldArray.Length ? gameConfig.StartGoldArray[nDiff] : 0;
	}

	/// <summary>
	/// Destroys the info popups and the four map sprites and drops every other reference. The other
	/// popups are only dereferenced here.
	/// </summary>
	void OnDestroy()
	{
		if(m_ScenePlayer != null)
		{
			m_ScenePlayer= null;
		}

		if(m_TempoDeleteArmy != null)
		{
			m_TempoDeleteArmy.Clear();
			m_TempoDeleteArmy = null;
		}

		m_ArmyArray = null;
		m_MapcontrollerArray = null;

		if(m_ArmyInfoPopupArray != null)
		{
			for(int i=0; i<m_ArmyInfoPopupArray.Length; ++i)
			{
				m_ArmyInfoPopupArray[i].Destroy();
				m_ArmyInfoPopupArray[i] = null;
			}

			m_ArmyInfoPopupArray = null;
		}

		Tools.DeletePackedSprite (ref m_PsTrain);
		Tools.DeletePackedSprite (ref m_PsGold);
		Tools.DeletePackedSprite (ref m_PsWeather);
		Tools.DeletePackedSprite (ref m_SelectionSprite);

		m_ArmyGoldPopup 	= null;
		m_DatePopup 		= null;
		m_ChSidePopup		= null;
		m_ShopPopup			= null;
		m_TransitionPopup	= null;
		m_MenuPopup			= null;

		if(m_HLCountry.CtryList != null)
		{
			m_HLCountry.CtryList.Clear();
			m_HLCountry.CtryList = null;
		}

		NorthArmyPrefab 	= null;
		SouthArmyPrefab 	= null;
		ArmyflagPrefab 		= null;
		TrainPrefab 		= null;
		GoldPrefab 			= null;
		WeatherPrefab 		= null;
		SelectionPrefab 	= null;
		InfoPopupPrefab 	= null;
		GoldPopupPrefab 	= null;
		DatePopupPrefab 	= null;
		ShopPopupPrefab 	= null;
		ChSidePopupPrefab	= null;
		TransitionPopupPrefab = null;
		MenuPopupPrefab		= null;
		MainCamera			= null;
	}
	
	/// <summary>
	/// Help-popup callback, also called directly when help is disabled. A new game goes to the
	/// intro text or straight to play, and a resumed game goes to Map_Tempo.
	/// </summary>
	public void OnHelpPress()
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		if(m_bIsStartGame)
		{
			if(m_MapBoard.m_bIsIntro)
			{
				m_MapState = MapState.Map_Intro;
				// The intro key is built from the start date plus 1861: start date 0 gives
				// "str_battle_intro_1861".
				GameSingleton.Instance.ShowInfoText(true, new DelegateOnInfoBtnPress(OnInfoPopupPress), "str_battle_intro_"+(gameContext.m_nStartDate+1861).ToString(), 1);
				GameSingleton.Instance.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
			}
			else
			{
				m_MapState = MapState.Map_Play;
			}
		}
		else
		{
			m_MapState = MapState.Map_Tempo;
			m_TempoDeleteArmy.Clear();
		}
	}

	/// <summary>
	/// Builds one controller per side from GameSingleton's setting. Any mode other than Ctrl_IA and
	/// Ctrl_Online becomes a local player.
	/// </summary>
	public void InitController()
	{
		m_MapcontrollerArray= new MapController[2];

		for(int i=0; i<2; ++i)
		{
			ControllerMode ctrl = GameSingleton.Instance.GetArmyController((ARMY_SIDE)i);

			switch(ctrl)
			{
				case ControllerMode.Ctrl_IA:
				{
					m_MapcontrollerArray[i]= new MapControllerIA();
					((MapControllerIA)m_MapcontrollerArray[i]).SetMapSpec(this, (ARMY_SIDE)i);
					break;
				}

				case ControllerMode.Ctrl_Online:
				{
					m_MapcontrollerArray[i]= new MapControllerOnline();
					((MapControllerOnline)m_MapcontrollerArray[i]).SetListener(m_mapClientListener);
					break;
				}

				default:
				{
					m_MapcontrollerArray[i]= new MapControllerPlayer();
					break;
				}
			}

			m_MapcontrollerArray[i].m_mapSpec = this;
		}
	}

	public MapTurnStep GetTurnStep()
	{
		return m_TurnStep;
	}

	/// <summary>
	/// Applies the outcome stored in GameContext by a battle, fort or train scene, or by the
	/// tactic-mode resolvers, which set m_FromScene themselves. Armies are removed from both
	/// MapInfo and the sprite array, retreating armies walk away, ownership changes, and
	/// transitions are queued. Returning from the menu or options only chooses the turn step.
	/// </summary>
	public void UpdateFromLastScene()
	{
		GameSingleton game = GameSingleton.Instance;
		GameContext gameContext = GameSingleton.Instance.gameContext;
		MapInfo MapInfo = game.GetMapInfo();
		ARMY_SIDE DestroyedSide	= ARMY_SIDE.AS_Neutral;

		// A debug launch is treated as a fresh start from the menu.
		if(gameContext.m_bIsDebugLaunch)
		{
			gameContext.m_bIsDebugLaunch = false;
			gameContext.m_FromScene = SceneFrom.From_Menu;
		}

		switch(gameContext.m_FromScene)
		{
			case SceneFrom.From_Menu:
			{
				// From the menu, a whole new turn starts. The other sources resume at army
				// selection.
				m_TurnStep		= MapTurnStep.Step_Start;
				break;
			}
			
			case SceneFrom.From_Options:
			{
				m_TurnStep		= MapTurnStep.Step_SelectArmy;
				break;
			}

			case SceneFrom.From_Battle:
			{
				m_TurnStep		= MapTurnStep.Step_SelectArmy;
				
				// The defender is the side opposite the attacker.
				ARMY_SIDE DefenderSide	= (gameContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
				// This becomes true only when BR_Def_Retreat finds no retreat country and falls
				// through to BR_Def_Defeat.
				bool bIsForRetreatFail = false;

				switch(gameContext.m_BattleInfo.Br)
				{
					case BattleResult.BR_Att_Defeat:
					{
						// Attacker lost. The attacker is removed, the defender is removed too when
						// it has no soldiers left, and the country returns to the defender.
						PlaySfx(((DefenderSide == ARMY_SIDE.AS_North) ? MapAudio.Aud_BlowUpSouth : MapAudio.Aud_BlowUpNorth), false);

								
						// Tested before the attacker is deleted, while nArmyIdDef still points at
						// the right army.
						if(!CheckArmyAlive(gameContext.m_BattleInfo.nArmyIdDef))
						{
							DestroyedSide = DefenderSide;
						}
						
						MapInfo.DeleteArmy(gameContext.m_BattleInfo.nArmyIdAtt);
						DeleteArmy(gameContext.m_BattleInfo.nArmyIdAtt, true);

						if(DestroyedSide != ARMY_SIDE.AS_Neutral)
						{
							// The defender is looked up again by country, because deleting the
							// attacker may have shifted its index.
							int nArmyIdDef			= MapInfo.GetArmyId(gameContext.m_BattleInfo.nMapId);
							MapInfo.DeleteArmy(nArmyIdDef);
							DeleteArmy(nArmyIdDef, true);
						}

						SetCountrySide(gameContext.m_BattleInfo.nMapId, DefenderSide);
						SetTransition(TransitionType.Trans_BattleLose);
						break;
					}

					case BattleResult.BR_Def_Defeat:
					{
						PlaySfx(((gameContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North) ? MapAudio.Aud_BlowUpSouth : MapAudio.Aud_BlowUpNorth), false);
						
						// Defender lost. After a failed retreat that leads to a fort attack, its
						// sprite removal is deferred through m_TempoDeleteArmy to the end of the
						// tempo.
						MapInfo.DeleteArmy(gameContext.m_BattleInfo.nArmyIdDef);

						if(bIsForRetreatFail &&  gameContext.m_BattleInfo.bIsFortAttackNext)
						{
							m_TempoDeleteArmy.Add(gameContext.m_BattleInfo.nArmyIdDef);
						}
						else
						{
							DeleteArmy(gameContext.m_BattleInfo.nArmyIdDef, true);
						}

						if(gameContext.m_BattleInfo.bIsFortAttackNext)
						{
							// Removing the defender shifts later armies down one slot. For
							// example, attacker 5 with defender 3 makes the attacker 4.
							if(gameContext.m_BattleInfo.nArmyIdAtt > gameContext.m_BattleInfo.nArmyIdDef)
								gameContext.m_BattleInfo.nArmyIdAtt--;

							// A fort attack follows instead of capturing the country now. Without
							// one, the country is captured and a failed retreat appends a second
							// transition.
							m_bIsFortAttack = true;
							if(bIsForRetreatFail)
								SetTransition(TransitionType.Trans_RetreatFail);
						}
						else
						{
							SetTransition(TransitionType.Trans_BattleWin);							

							if(bIsForRetreatFail)
								m_TransitionToPlayAfterTransition = TransitionType.Trans_RetreatFail;

							SetCountrySide(gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.AttackerSide);
						}
						break;
					}

					case BattleResult.BR_Att_Retreat:
					{
						PlaySfx(((DefenderSide == ARMY_SIDE.AS_North) ? MapAudio.Aud_BlowUpSouth : MapAudio.Aud_BlowUpNorth), false);
						
						// Attacker retreats and walks back to its origin. SetMove with bTestAlly
						// false skips the merge prompt.
						SetPlayingArmy(gameContext.m_BattleInfo.nArmyIdAtt);
						SetMove(GetCountry(gameContext.m_BattleInfo.nMapId), GetCountry(gameContext.m_BattleInfo.nMapIdFrom), false);

						SetCountrySide(gameContext.m_BattleInfo.nMapId, DefenderSide);
						SetTransition(TransitionType.Trans_BattleLose);
						break;
					}

					case BattleResult.BR_Def_Retreat:
					{
						// The defender needs a neighbour owned by its own side. With none, it is
						// handled as a defender defeat flagged as a failed retreat.
						Country retreatCountry = GetRetreatCountry(gameContext.m_BattleInfo.nMapId, DefenderSide);
							
						if(retreatCountry == null)	// IA army can't retreat
						{
							bIsForRetreatFail = true;
							goto case BattleResult.BR_Def_Defeat;
						}
						
						PlaySfx(((gameContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North) ? MapAudio.Aud_BlowUpSouth : MapAudio.Aud_BlowUpNorth), false);
						
						SetCountrySide(gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.AttackerSide);
						SetPlayingArmy(gameContext.m_BattleInfo.nArmyIdDef);
						SetMove(GetCountry(gameContext.m_BattleInfo.nMapId), retreatCountry, false);

						if(gameContext.m_BattleInfo.bIsFortAttackNext)
						{
							m_bIsFortAttack = true;
						}
						else
						{
							SetTransition(TransitionType.Trans_BattleWin);
						}
						break;
					}

					case BattleResult.BR_Draw:
					{
						MapInfo.DeleteArmy(gameContext.m_BattleInfo.nArmyIdAtt);
						DeleteArmy(gameContext.m_BattleInfo.nArmyIdAtt, true);

						// Deleting the attacker shifted the later armies down one slot.
						if(gameContext.m_BattleInfo.nArmyIdDef > gameContext.m_BattleInfo.nArmyIdAtt)
							gameContext.m_BattleInfo.nArmyIdDef--;
						MapInfo.DeleteArmy(gameContext.m_BattleInfo.nArmyIdDef);
						DeleteArmy(gameContext.m_BattleInfo.nArmyIdDef, true);

						// Both armies are gone after a draw, and the country stays with the
						// defender.
						SetCountrySide(gameContext.m_BattleInfo.nMapId, DefenderSide);
						break;
					}

					case BattleResult.BR_AttackFort:
					{
						// The battle was only the step before a fort attack, which starts now.
						LaunchFortAttack(gameContext.m_BattleInfo.nArmyIdAtt, gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.nMapIdFrom);
						break;
					}
				}
				break;
			}

			case SceneFrom.From_Fort:
			{
				m_TurnStep		= MapTurnStep.Step_SelectArmy;
				
				ARMY_SIDE DefenderSide	= (gameContext.m_FortInfo.AttackerSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;

				Debug.Log("#### return for fort attack : "+gameContext.m_FortInfo.Fr);

				switch(gameContext.m_FortInfo.Fr)
				{
					case FortResult.FR_Att_Defeat:
					{
						// Fort lost. The attacker goes back to its origin country and the country
						// returns to the defender. The fort scene plays after the transition.
						PlaySfx((m_TurnSide == ARMY_SIDE.AS_North ? MapAudio.Aud_BlowUpNorth : MapAudio.Aud_BlowUpSouth), false);

						SetCountrySide(gameContext.m_FortInfo.nMapId, DefenderSide);
						SetPlayingArmy(gameContext.m_FortInfo.nArmyIdAtt);
						SetMove(GetCountry(gameContext.m_FortInfo.nMapId), GetCountry(gameContext.m_FortInfo.nMapIdFrom), false);
						SetTransition(TransitionType.Trans_FortLose);
						m_SceneToPlayAfterTransition = Sce_Type.Sce_FortAttack;
						break;
					}

					case FortResult.FR_Att_Complete:
					{
						// Fort taken. The country goes to the side whose turn it is.
						PlaySfx((m_TurnSide == ARMY_SIDE.AS_North ? MapAudio.Aud_BlowUpSouth : MapAudio.Aud_BlowUpNorth), false);
						SetCountrySide(gameContext.m_FortInfo.nMapId, m_TurnSide);
						SetTransition(TransitionType.Trans_FortWin);
						m_SceneToPlayAfterTransition = Sce_Type.Sce_FortComplete;
						break;
					}
				}
				break;
			}

			case SceneFrom.From_Train:
			{
				m_MapState 	= MapState.Map_Play;
				
				switch(gameContext.m_TrainInfo.Tr)
				{
					// Train defended. The train run resumes from the attack point to the
					// destination stored by ComputeTrainAttack.
					case TrainResult.TR_Att_Defeat:
					{
						PlaySfx(((gameContext.m_TrainInfo.AttackerSide == ARMY_SIDE.AS_North) ? MapAudio.Aud_BlowUpNorth : MapAudio.Aud_BlowUpSouth), false);
						m_TurnStep	= MapTurnStep.Step_MoveTrain;
						PlayScene(Sce_Type.Sce_TrainMove, false);

						SetTrainSplineMove(gameContext.m_TrainInfo.fAttackTime, gameContext.m_TrainInfo.fDestTime, gameContext.m_TrainInfo.nRwId);
						break;
					}
					case TrainResult.TR_Att_Complete:
					{
						PlaySfx(((gameContext.m_TrainInfo.AttackerSide == ARMY_SIDE.AS_North) ? MapAudio.Aud_BlowUpSouth : MapAudio.Aud_BlowUpNorth), false);
						// Train robbed. The train is placed at the attack point and gold starts
						// flowing to the attacker.
						Vector3 pos			= gameContext.m_TrainInfo.vAttackPoint;
						pos.y += MAP_TRAIN_OFFSET_Y;
						pos.z 				= MAP_TRAIN_Z;
						m_PsTrain.transform.localPosition	= pos;
						SetObjectActive(m_PsTrain.gameObject, true);
						SetMoneyGain(gameContext.m_TrainInfo.AttackerSide);
						m_TurnStep			= MapTurnStep.Step_MoneyGain;
						// The robber is the opponent of m_TurnSide (see ComputeTrainAttack), so
						// the bank scene is shown for that side.
						m_ArmySideForScene	= (m_TurnSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
						m_SceneToPlayAfterTransition = Sce_Type.Sce_BankOpen;
						m_SceneToFreeze = true;
						SetTransition(TransitionType.Trans_TrainRobed);
						break;
					}
				}
				break;
			}
		}
	}

	void Update()
	{
		// While the game is flagged dirty, nothing updates.
		if(GameSingleton.Instance.m_bDirtyGame)
			return;
		
		UpdateSpecialSound();
		float fTime = Time.time;
		
		// Clients and uninitialised peers skip the state machine. A client resends its ready
		// message until initialised, then only replays the country blink, the map event and the
		// scene player.
		if(m_NetBehavior == NetworkBehavior.Client || !m_bNetInitialized)
		{
			if(m_NetBehavior == NetworkBehavior.Client)
			{
				if(!m_bNetInitialized)
				{
					m_NetInterface.SendServeurImReady();
				}
				else
				{
					if(m_HLCountry.bIsEnable)
						UpdateCountryBlink(Time.time);

					if(m_ClientInfo.bPlayMapEvent)
					{
						MapEvent[] eventArray = m_MapBoard.GetEventArray();
						eventArray[m_nActualEvent].UpdateMapEvent(this, true);
					}
					
					m_ScenePlayer.ClientPlaying();
				}
			}
			
			return;
	   	}
			
		switch(m_MapState)
		{
			case MapState.Map_Intro:
			// In Intro and help, popup callbacks own the state, so Update does nothing.
			case MapState.Map_help:
				return;

			// Timed states. The first frame starts the timer. The state ends after END_TEMPO_TIME
			// for a transition or BACK_TEMPO_TIME for a tempo, or at once when transitions are
			// hidden. After game end, it waits END_TEMPO_TIME and loads the Ending scene.
			case MapState.Map_Tempo:
			case MapState.Map_Transition:
			{
				if(m_TempoTime == -1)
				{
					m_TempoTime = fTime;
				}
				else
				{
					if(m_bIsGameEnded)
					{
						if((fTime - m_TempoTime) > END_TEMPO_TIME)
						{
							EndGame();
							// Map_Intro keeps Update idle while the Ending scene loads.
							m_MapState = MapState.Map_Intro;
						}
						return;
					}

					float fTempoTime = m_MapState == MapState.Map_Transition ? END_TEMPO_TIME : BACK_TEMPO_TIME;

					if(((fTime - m_TempoTime) > fTempoTime) || !m_bShowTransition)
					{
						// Ending a transition: a chained transition restarts the timer, or a
						// pending scene launch or resolution takes over. Either way the state is
						// not returned to play here.
						if(m_MapState == MapState.Map_Transition && m_TransitionPopup != null)
						{
							if(m_bShowTransition)
								m_TransitionPopup.ShowHide(false);

							if(m_TransitionToPlayAfterTransition != TransitionType.Trans_Count)
							{
								m_TempoTime = -1.0f;
								SetTransition(m_TransitionToPlayAfterTransition);
								m_TransitionToPlayAfterTransition = TransitionType.Trans_Count;
								return;
							}
							else if(EventLaunchScene())
							{
								return;
							}
						}

						// Back to play. The move start time is reset so that a move queued during
						// the transition begins now.
						m_TempoTime = -1.0f;
						m_MapState	= MapState.Map_Play;
						m_MoveInfo.SetStartTime(fTime);

						// In army steps, skip and shop are off on AI turns offline, and everything
						// is off during a pending fort attack or retreat. Online, the third
						// argument lets the client get the opposite skip and shop state.
						if(m_TurnStep == MapTurnStep.Step_SelectArmy || m_TurnStep == MapTurnStep.Step_SelectMove || m_TurnStep == MapTurnStep.Step_MoveArmy)
						{
							if(m_NetBehavior == NetworkBehavior.None)
							{	
								bool	bIsIAturn	 	= m_MapcontrollerArray[(int)m_TurnSide].IsIA();
								EnableButtons(!bIsIAturn && !m_bIsFortAttack && !m_bIsRetreat, 
											  !m_bIsFortAttack && !m_bIsRetreat, 
											  false);
							}
							else
							{
								bool	bIsClientTurn = m_MapcontrollerArray[(int)m_TurnSide].IsClient();
								EnableButtons(!bIsClientTurn && !m_bIsFortAttack && !m_bIsRetreat, 
											  !m_bIsFortAttack && !m_bIsRetreat, 
											  !m_bIsFortAttack && !m_bIsRetreat);
							}
						}
						
						// Sprite removals postponed during the tempo are applied now.
						for(int i=0; i<m_TempoDeleteArmy.Count;++i)
						{
							Debug.Log("#### delete army in tempo");
							DeleteArmy(m_TempoDeleteArmy[i], true);
						}
						
						m_TempoDeleteArmy.Clear();

						if(m_SceneToPlayAfterTransition != Sce_Type.Sce_Count)
						{
							// When the pending scene is the bank, the gold target is recomputed
							// after PlayScene from GetMoneyPosition, which asks the scene player
							// when there is one.
							PlayScene(m_SceneToPlayAfterTransition, m_SceneToFreeze);
							
							if(m_TurnStep == MapTurnStep.Step_MoneyGain)
							{
								m_MoveInfo.vEnd 		= GetMoneyPosition(m_MoveInfo.nActualMoney);
								m_MoveInfo.fTotalTime	= GOLDTIME;
							}

							m_SceneToPlayAfterTransition = Sce_Type.Sce_Count;
						}

						// A map event prepared by PlayEvent starts once its announcing transition
						// is over.
						if(m_bPlayEventAfterTransition)
						{
							MapEvent[] eventArray = m_MapBoard.GetEventArray();
							eventArray[m_nActualEvent].Play(false);
							
							if(m_NetBehavior == NetworkBehavior.Server)
								m_NetInterface.PlayMapEvent(false);

							m_bPlayEventAfterTransition = false;
						}

						if(m_TurnStep == MapTurnStep.Step_MoveArmy)
						{
							PlaySfx(MapAudio.Aud_SelectNorth, false);
						}
					}
					else if(m_MapState == MapState.Map_Transition && m_TransitionPopup != null && m_bShowTransition)
					{
						m_TransitionPopup.UpdateInTime();
					}
				}
				break;
			}

			case MapState.Map_Play:
			{
				UpdateGamePlay();
				break;
			}

			case MapState.Map_Sce:
			{
				bool	bIsPlaying = false;
				// Waits until the scene player reports the scene finished, or does not exist. When
				// the server's scene ends while bIsPlaying was reported, clients are told to stop
				// it too.
				if(m_ScenePlayer == null || !m_ScenePlayer.IsPlaying(ref bIsPlaying))
				{
					if(m_NetBehavior == NetworkBehavior.Server && bIsPlaying && GameSingleton.Instance.m_bIsOnlineGame)
						m_NetInterface.StopScene();

					// A transition queued behind the scene, such as a battle announcement, is
					// preceded by the matching defender popup unless this is a debug launch.
					if(m_TransitionToPlayAfterScene != TransitionType.Trans_Count)
					{
						GameContext context = GameSingleton.Instance.gameContext;
						
						if(!context.m_bIsDebugLaunch)
						{
							switch(m_TransitionToPlayAfterScene)
							{
								case TransitionType.Trans_Battle:
								{	
									MapArmyInfo defender;
									defender = new MapArmyInfo();
									defender.AInfo = GameSingleton.Instance.GetMapInfo().ArmyArray[context.m_BattleInfo.nArmyIdDef].GetClone();
									defender.nId = context.m_BattleInfo.nArmyIdDef;
									ShowBattleArmyInfoPopup(true, false, defender);
									break;
								}

								case TransitionType.Trans_FortAttack:
								{
									ARMY_SIDE side = (context.m_FortInfo.AttackerSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
									ShowDefenderPopup(true, side);
									break;
								}

								case TransitionType.Trans_TrainAttack:
								{
									ARMY_SIDE side = (context.m_TrainInfo.AttackerSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
									ShowDefenderPopup(false, side);
									break;
								}
							}
						}

						// The scene is over: SetTransition does nothing while the state is Map_Sce.
						m_MapState = MapState.Map_Play;
						SetTransition(m_TransitionToPlayAfterScene);
						m_TransitionToPlayAfterScene = TransitionType.Trans_Count;
					}
					else if(!EventLaunchScene())
					{
						m_MoveInfo.SetStartTime(fTime);
						m_MapState = MapState.Map_Play;
					}
				}

				break;
			}

			case MapState.Map_Pause:
			{
				return;
			}

			case MapState.Map_BattleResolution:
			{
				UpdateBattleResolution();
				break;
			}

			case MapState.Map_AttackResolution:
			{
				UpdateAttackResolution();
				break;
			}
			
			
		}

		// Pinch and zoom update in every state that reaches here, that is, not for clients or in
		// Intro, help or Pause.
		UpdateMapPinch();

	}

	/// <summary>
	/// Online peers load the Ending scene through the network loader so that both switch together.
	/// </summary>
	void EndGame()
	{
		GameSingleton game = GameSingleton.Instance;
		if(game.m_bIsOnlineGame)
		{
			game.LoadNetworkScene("Ending");
		}
		else
		{
			game.LoadScene("Ending");
		}
	}

	/// <summary>
	/// A train attack by a freemium side stops here with a free-version popup and pauses the map,
	/// and TrainAttackFreemiumReturn continues later. Every other case goes on to
	/// EventLaunchSceneWithoutFreemiumTest.
	/// </summary>
	bool EventLaunchScene()
	{
		GameSingleton game = GameSingleton.Instance;
		GameContext gameContext = game.gameContext;

        if (m_SceneToGoAfterTransition == SceneFrom.From_Train && IsFreemiumSide(gameContext.m_TrainInfo.AttackerSide))
        {
             // Offline the popup always uses the Forbidden colour. Online it does only when the
             // server's side is the attacker.
             bool bIsFreemiumWinner = true;
             if (m_NetBehavior != NetworkBehavior.None)
             {
                bIsFreemiumWinner = gameContext.m_NetInfo.GetServerSide() == gameContext.m_TrainInfo.AttackerSide;
            }
            game.ShowFreePopup("str_free_trainUna", "str_free_trainUnaOpp", new DelegateOnInfoBtnPress(TrainAttackFreemiumReturn), bIsFreemiumWinner ? FreeManager.ColorInfo.Forbidden : FreeManager.ColorInfo.None);
            m_MapState    = MapState.Map_Pause;
            return true;
        }

		return EventLaunchSceneWithoutFreemiumTest();
    }

    /// <summary>
    /// Offline, an AI side is never freemium and a human side is freemium when the build is.
    /// Online, the check is per player, with index 0 for the server's side and 1 for the other.
    /// </summary>
    public bool IsFreemiumSide(ARMY_SIDE As)
    {
        if (m_NetBehavior == NetworkBehavior.None)
        {
            if (m_MapcontrollerArray[(int)As].IsIA())
                return false;

            return GameSingleton.IsFreemiumVersion();
        }
        else
        {
            GameContext gameContext = GameSingleton.Instance.gameContext;
            return gameContext.m_NetInfo.IsFreemiumPlayer(gameContext.m_NetInfo.GetServerSide() == As ? 0 : 1);
        }
    }

    /// <summary>
    /// Closing the freemium popup. If the attacker is no longer freemium, the attack goes ahead.
    /// Otherwise it is cancelled: it is recorded as a defended train attack, as if the train scene
    /// had returned, so UpdateFromLastScene resumes the train run.
    /// </summary>
    void TrainAttackFreemiumReturn()
    {
        m_MapState = MapState.Map_Play;
        GameSingleton.OnClosePopup();
        GameSingleton.Instance.ResetPopupBtnTexts();

        GameContext gameContext = GameSingleton.Instance.gameContext;

        if (!this.IsFreemiumSide(gameContext.m_TrainInfo.AttackerSide))
        {
            this.EventLaunchSceneWithoutFreemiumTest();
        }
        else
        {
            m_SceneToGoAfterTransition = SceneFrom.From_Map;

            gameContext.m_FromScene = SceneFrom.From_Train;

            StopScene();
            StopSfx();

            m_MoveInfo.nDestinationInfoMask = 0;
            gameContext.m_TrainInfo.Tr = TrainResult.TR_Att_Defeat;

            MapArmyInfo defender;
            defender = new MapArmyInfo();

            ShowBattleArmyInfoPopup(false, true, defender);
            ShowBattleArmyInfoPopup(false, false, defender);

            ResumeButtonsAfterTaticResolution();
            
            UpdateFromLastScene();
        }
    }

    /// <summary>
    /// Skip and shop are enabled only for a local human in the two selection steps, and not when
    /// the current move targets an opponent rail station. The third argument lets the client see
    /// the buttons in those steps.
    /// </summary>
    public void ResumeButtonsAfterTaticResolution()
    {
        bool bIsIAturn = m_MapcontrollerArray[(int)m_TurnSide].IsIA();
        bool bIsClientTurn = m_MapcontrollerArray[(int)m_TurnSide].IsClient();
        bool bBtnActive = m_TurnStep == MapTurnStep.Step_SelectArmy || m_TurnStep == MapTurnStep.Step_SelectMove;
        bool bIsOpponentRailStation = (this.m_MoveInfo.nDestinationInfoMask & MapSpec.DestOpponentRailStation) != 0;

        bool bIsSkipActive = !bIsOpponentRailStation && !bIsClientTurn && !bIsIAturn && bBtnActive;

        this.EnableButtons(bIsSkipActive, bIsSkipActive, bBtnActive);
    }

	/// <summary>
	/// In mini-game mode, it loads the scene matching the pending source. In tactic mode, it
	/// resolves the fight on the map. It returns true when a scene was launched or a resolution
	/// started, and false when nothing was pending.
	/// </summary>
	bool EventLaunchSceneWithoutFreemiumTest()
	{
		GameSingleton game = GameSingleton.Instance;
		GameContext gameContext = game.gameContext;

		if(game.GetMapInfo().IsMiniGamesPlay())
		{
			switch(m_SceneToGoAfterTransition)
			{
				case SceneFrom.From_Battle:
				{
					if(m_NetBehavior == NetworkBehavior.None)
						game.LoadScene("Battle");
					else
						game.LoadNetworkScene("Battle");
						
					return true;
				}
				
				case SceneFrom.From_Fort:
				{
					if(m_NetBehavior == NetworkBehavior.None)
						game.LoadScene("FortCapture");
					else
						game.LoadNetworkScene("FortCapture");
						
					return true;
				}
				
				case SceneFrom.From_Train:
				{
					if(m_NetBehavior == NetworkBehavior.None)
						game.LoadScene("TrainAttack");
					else
						game.LoadNetworkScene("TrainAttack");
						
					return true;
				}
			}		
		}
		else // tactic mode
		{
			SceneFrom fromscene = m_SceneToGoAfterTransition;
			// Consumed here, so the resolution triggers only once.
			m_SceneToGoAfterTransition = SceneFrom.From_Map;

			if(m_NetBehavior == NetworkBehavior.None)
			{
				bool bIsIAturn = m_MapcontrollerArray[(int)m_TurnSide].IsIA();
				bool bStepOk = m_TurnStep == MapTurnStep.Step_SelectArmy || m_TurnStep == MapTurnStep.Step_SelectMove || m_TurnStep == MapTurnStep.Step_MoveArmy;

				EnableButtons(!bIsIAturn && bStepOk, !bIsIAturn && bStepOk, false);
			}

			switch(fromscene)
			{
				case SceneFrom.From_Battle:
				{
					EnableButtons(false, false, false);
					// The attacker is marked as played before the dice roll.
					SetArmyPlayed(gameContext.m_BattleInfo.nArmyIdAtt, true);
					ResolveBattle();
					return true;
				}
				
				case SceneFrom.From_Fort:
				{
					EnableButtons(false, false, false);
					SetArmyPlayed(gameContext.m_FortInfo.nArmyIdAtt, true);
					ResolveFortAttack();
					return true;
				}
				
				case SceneFrom.From_Train:
				{
					ResolveTrainAttack();
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Per-frame gameplay: hover tracking and button blinking, then the handler of the current turn
	/// step. Step_AnimPlaying waits without doing anything.
	/// </summary>
	void UpdateGamePlay()
	{
		UpdateArmyOverFly();
		BlinkButton();

		switch(m_TurnStep)
		{
			case MapTurnStep.Step_Start:
			{
				m_TurnStep = MapTurnStep.Step_SelectTrain;
				break;
			}
	
			case MapTurnStep.Step_SelectTrain:
			{
				SelectTrain();
				break;
			}

			case MapTurnStep.Step_MoveTrain:
			{
				MoveTrain();
				break;
			}

			case MapTurnStep.Step_MoneyGain:
			{
				GainMoney();
				break;
			}

			case MapTurnStep.Step_SelectArmy:
			{
				// While the shop is open, army selection pauses. An AI controller is still polled
				// for its action, and a human's tap outside the shop closes it.
				if(!m_ShopPopup.IsOpen())
				{
					// While a fort attack is pending, no army can be selected.
					if(!m_bIsFortAttack)
						SelectArmy();
				}
				else if(m_MapcontrollerArray[(int)m_TurnSide].IsIA())
				{   
					m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();
				}
				else
					CheckIfCloseShop();

				break;
			}

			case MapTurnStep.Step_SelectMove:
			{
				if(!m_ShopPopup.IsOpen())
					SelectMove();
				else if(m_MapcontrollerArray[(int)m_TurnSide].IsIA())   
					m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();
				else
						CheckIfCloseShop();
				break;
			}

			case MapTurnStep.Step_MoveArmy:
			{
				MoveArmy();
				break;
			}

			case MapTurnStep.Step_SelectWeather:
			{
				SelectWeather();
				break;
			}

			case MapTurnStep.Step_MoveWeather:
			{
				MoveWeather();
				break;
			}

			case MapTurnStep.Step_MapEvent:
			{
				PlayEvent();
				break;
			}

			case MapTurnStep.Step_EndTurn:
			{
				EndTurn();
				break;
			}
				
			case MapTurnStep.Step_AnimPlaying:
				break;
		}
		
	}

	/// <summary>
	/// Collects the rails whose two end countries both belong to the side playing. If there are any
	/// and the train has not run this turn, it picks a random direction and chains the rails,
	/// checking each for an ambush. Otherwise it goes straight to army selection with the
	/// Trans_Move transition.
	/// </summary>
	void SelectTrain()
	{
		m_MoveInfo.bIsEnable	= false;
		m_TurnStep		= MapTurnStep.Step_MoveTrain;
		int i 				= 0;
		bool	bHasRailWay		= false;
		List<int>	RwIdArray 	= new List<int>();

		MapInfo			mapInfo	= GameSingleton.Instance.GetMapInfo();
		List<MapBoard.RailWay> RwList	= m_MapBoard.GetRailWays();
		foreach(MapBoard.RailWay Rw in RwList)
		{
			Country Start 	= m_MapBoard.GetCountry(Rw.CountryArray[0].nId);
			Country End 	= m_MapBoard.GetCountry(Rw.CountryArray[Rw.CountryArray.Length - 1].nId);
			if(Start.m_Infos.m_ArmySide == m_TurnSide && End.m_Infos.m_ArmySide == m_TurnSide)
			{
				bHasRailWay = true;
				RwIdArray.Add(i);
			}
			i++;
		}

		if(bHasRailWay && !mapInfo.bIsTrainMove)
		{
			i = -1;
			MapBoard.RailWay[] RwArray = RwList.ToArray();
			MapBoard.RailWay Rw;

			// Random.Range with int bounds excludes the maximum, so this yields 0 or 1 and
			// reverses half the time.
			bool bIsInitReverse = UnityEngine.Random.Range(0, 2) == 0 ? true : false;

			GameContext gameContext = GameSingleton.Instance.gameContext;
			gameContext.m_HighRailWayInfo.RwId 		= RwIdArray.ToArray();
			gameContext.m_HighRailWayInfo.bReverse = bIsInitReverse;
			// A reversed run starts at the last rail and walks down. With 3 rails it uses indices
			// 2, 1, 0, and a forward run uses 0, 1, 2.
			gameContext.m_HighRailWayInfo.nActual	= bIsInitReverse ? gameContext.m_HighRailWayInfo.RwId.Length - 1 : 0;
			i = gameContext.m_HighRailWayInfo.RwId[gameContext.m_HighRailWayInfo.nActual];
			Rw = RwArray[i];
			// Spline time goes from 0 to 1 forward, or from 1 to 0 in reverse.
			SetTrainSplineMove(bIsInitReverse ? 1.0f : 0.0f, (!bIsInitReverse) ? 1.0f : 0.0f, i);
			ComputeTrainAttack(Rw, bIsInitReverse);
			SetTransition(TransitionType.Trans_Train);
			m_SceneToPlayAfterTransition = Sce_Type.Sce_TrainMove;	
			m_SceneToFreeze = false;
		}
		else
		{
			SetTransition(TransitionType.Trans_Move);
			SetPlayerStartTurnInfo();
			// Marks the train as done for this turn. EndTurn clears the flag.
			mapInfo.bIsTrainMove = true;
		}
	}

	/// <summary>
	/// Starts army selection and resets the view for the side playing, then pushes it to the
	/// client.
	/// </summary>
	void SetPlayerStartTurnInfo()
	{
		m_TurnStep = MapTurnStep.Step_SelectArmy;
		if(m_PinchManager != null)
		{
			m_PinchManager.SetPinchInfo((int)m_TurnSide);
			SendPinchToClient();
		}
	}

	/// <summary>
	/// Sets up a train run along rail nRailId between two spline times. The duration is the rail's
	/// fRailTime, or straight distance / TRAINSPEED when that is -1 (for example 400 units gives 2
	/// s), and a computed 0 becomes 1 s.
	/// </summary>
	void SetTrainSplineMove(float fStart, float fEnd, int nRailId)
	{
		float			fStartTime		= Time.time;
		float			fTotalTime		= 0.0f;
		Vector2			vStart			= Vector2.zero;
		Vector2			vEnd			= Vector2.zero;

		if(m_MapBoard.m_RWSplineArray != null && nRailId < m_MapBoard.m_RWSplineArray.Length)
		{
			if(m_MapBoard.m_RWSplineArray[nRailId] != null)
			{
				vStart			= (Vector2)m_MapBoard.m_RWSplineArray[nRailId].GetPositionAtTime(fStart);
				vEnd 			= (Vector2)m_MapBoard.m_RWSplineArray[nRailId].GetPositionAtTime(fEnd);

				MapBoard.RailWay	rw = m_MapBoard.GetRailWay(nRailId);
				if(rw.fRailTime == -1.0f)
				{
					fTotalTime		= (vEnd  - vStart).magnitude / TRAINSPEED;
				}
				else
				{
					fTotalTime		= rw.fRailTime;
				}

				if(fTotalTime == 0.0f)
					fTotalTime = 1.0f;
			}
		}

		m_MoveInfo.InitSplineMove(vStart, vEnd, fStart, fEnd, nRailId, fStartTime, fTotalTime);
		Vector3 pos	= (Vector3)vStart;
		pos.y += MAP_TRAIN_OFFSET_Y;
		pos.z 		= MAP_TRAIN_Z;
		m_PsTrain.transform.localPosition = pos;
		SetObjectActive(m_PsTrain.gameObject, true);

		PlaySfx(MapAudio.Aud_TrainMove, true);
	}

	/// <summary>
	/// Walks the rail in travel direction. The first country holding an opponent army is the
	/// ambush: the attack data is stored, the run is cut short at that point and the mask becomes
	/// DestRailAttack. With no ambush, the mask stays 0 and the run is unchanged.
	/// </summary>
	void ComputeTrainAttack(MapBoard.RailWay Rw, bool bReverse)
	{
		ARMY_SIDE		As			= (m_TurnSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		MapInfo			mapInfo		= GameSingleton.Instance.GetMapInfo();
		GameContext		gameContext	= GameSingleton.Instance.gameContext;

		m_MoveInfo.nDestinationInfoMask = 0;
		
		for(int j = 0; j < Rw.CountryArray.Length; ++j)
		{
			// A reversed walk starts from the far end. With 5 countries, j = 0 reads index 4.
			int nIndice	= bReverse ? Rw.CountryArray.Length-1-j : j;
			
			if(mapInfo.GetArmyOnMapId(Rw.CountryArray[nIndice].nId) == As)
			{
				float	fPosTime 			= m_MapBoard.GetCountryRailTime(nIndice, Rw);
				gameContext.m_TrainInfo.AttackerSide	= As;
				// The original end point and spline time are saved before being overwritten, so
				// that a defended attack can resume the run to the real destination.
				gameContext.m_TrainInfo.vDestPoint		= m_MoveInfo.vEnd;
				gameContext.m_TrainInfo.nRwId		 	= m_MoveInfo.nRwId;
				gameContext.m_TrainInfo.fAttackTime		= fPosTime;
				gameContext.m_TrainInfo.fDestTime		= m_MoveInfo.fSplineEnd;
				gameContext.m_TrainInfo.nArmyIdAtt		= mapInfo.GetArmyId(Rw.CountryArray[nIndice].nId);

				if(m_MapBoard.m_RWSplineArray != null && m_MapBoard.m_RWSplineArray[m_MoveInfo.nRwId] != null)
				{
					m_MoveInfo.vEnd 		= (Vector2)m_MapBoard.m_RWSplineArray[m_MoveInfo.nRwId].GetPositionAtTime(fPosTime);
					m_MoveInfo.fSplineEnd	= fPosTime;
				}

				m_MoveInfo.nDestinationInfoMask =  DestRailAttack;
				// The duration is recomputed from the straight distance to the ambush point and no
				// longer uses the rail's fixed fRailTime.
				m_MoveInfo.fTotalTime 			= (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / TRAINSPEED;
				return;
			}
		}
	}

	/// <summary>
	/// Reports whether any country on the rail holds an opponent army. It also clears
	/// nDestinationInfoMask.
	/// </summary>
	bool IsTrainAttack(MapBoard.RailWay Rw)
	{
		ARMY_SIDE		As			= (m_TurnSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		MapInfo			mapInfo		= GameSingleton.Instance.GetMapInfo();
		
		m_MoveInfo.nDestinationInfoMask = 0;
		
		for(int j = 0; j < Rw.CountryArray.Length; ++j)
		{
			if(mapInfo.GetArmyOnMapId(Rw.CountryArray[j].nId) == As)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Moves the train along the spline from elapsed time. On arrival it either starts the gold
	/// gain or launches the ambush. A finished run chains to the next rail, or closes the sequence
	/// with the bank scene.
	/// </summary>
	private void MoveTrain()
	{
		bool	bIsFinished	= !m_MoveInfo.bIsEnable;
		float	fTime		= Time.time;

		if(m_MoveInfo.bIsEnable)
		{
			// Progress is linear in time and capped at 1. For example, a start at 10 s with a 2 s
			// duration gives 0.5 at 11 s, which is halfway between fSplineStart and fSplineEnd.
			float	fCoeff	= Mathf.Min(1.0f, (fTime - m_MoveInfo.fStartTime) / m_MoveInfo.fTotalTime);
			Vector3 vPos	= (Vector3)(m_MoveInfo.vStart + fCoeff * (m_MoveInfo.vEnd - m_MoveInfo.vStart));

			if(m_MapBoard.m_RWSplineArray != null && m_MapBoard.m_RWSplineArray[m_MoveInfo.nRwId] != null)
			{
				float fSplineTime		= m_MoveInfo.fSplineStart + (m_MoveInfo.fSplineEnd - m_MoveInfo.fSplineStart)	* fCoeff;
				vPos = m_MapBoard.m_RWSplineArray[m_MoveInfo.nRwId].GetPositionAtTime(fSplineTime);
			}
			
			vPos.y += MAP_TRAIN_OFFSET_Y;
			vPos.z	= MAP_TRAIN_Z;
			m_PsTrain.transform.localPosition = vPos;

			Vector3 vScale = m_PsTrain.transform.localScale;
			// The sprite faces its direction of travel: moving left keeps a positive x scale,
			// otherwise it is negated.
			if(vPos.x < m_MoveInfo.vLastPos.x)
				vScale.x = System.Math.Abs(vScale.x);
			else
				vScale.x = -System.Math.Abs(vScale.x);
			
			m_PsTrain.transform.localScale = vScale;
			m_MoveInfo.vLastPos = (Vector2)vPos;

			if(fCoeff == 1.0f)
			{
				if(m_MoveInfo.nDestinationInfoMask == 0)
				{
					StopSfx();
					SetMoneyGain(m_TurnSide);
					bIsFinished	= true;
				}
				else
				{
					StopScene();
					StopSfx();
					// After an ambush, bIsFinished stays false, so the rail sequence does not
					// advance. LaunchTrainAttack queues the attack transition after the scene.
					PlayScene(Sce_Type.Sce_TrainAttack, true);
					LaunchTrainAttack();
				}
			}
		}

		if(bIsFinished)
		{
			GameContext gameContext = GameSingleton.Instance.gameContext;
			// More rails remain in the chosen direction: below the current index in reverse, or
			// above it forward.
			if((gameContext.m_HighRailWayInfo.nActual > 0 && gameContext.m_HighRailWayInfo.bReverse) ||
			   (gameContext.m_HighRailWayInfo.nActual < gameContext.m_HighRailWayInfo.RwId.Length - 1 && !gameContext.m_HighRailWayInfo.bReverse))
			{

				if(gameContext.m_HighRailWayInfo.bReverse)
					gameContext.m_HighRailWayInfo.nActual--;
				else
					gameContext.m_HighRailWayInfo.nActual++;

				MapBoard.RailWay[] RwArray = m_MapBoard.GetRailWays().ToArray();
				int	i = gameContext.m_HighRailWayInfo.RwId[gameContext.m_HighRailWayInfo.nActual];
				SetTrainSplineMove(gameContext.m_HighRailWayInfo.bReverse ? 1.0f : 0.0f, (!gameContext.m_HighRailWayInfo.bReverse) ? 1.0f : 0.0f, i);
				ComputeTrainAttack(RwArray[i], gameContext.m_HighRailWayInfo.bReverse);
			}
			else
			{
				StopScene();
				StopSfx();
				PlaySfx(MapAudio.Aud_TrainStop, false);		
				m_SceneToPlayAfterTransition = Sce_Type.Sce_BankOpen;
				m_SceneToFreeze = true;
				SetTransition(TransitionType.Trans_TrainGain);
				m_TurnStep				= MapTurnStep.Step_MoneyGain;
				MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
				mapInfo.bIsTrainMove = true;
			}
		}
	}

	/// <summary>
	/// Prepares the gold flight. Bags fly from the train to consecutive counter slots. For example,
	/// with 4 gold and 3 stations they go to slots 4, 5 and 6. The bag count is read from
	/// m_TurnSide's stations, while the gold goes to As.
	/// </summary>
	void SetMoneyGain(ARMY_SIDE As)
	{
		float			fTime				= Time.time;
		m_MoveInfo.nActualMoney				= GameSingleton.Instance.GetArmyMoney(As);
		m_MoveInfo.nTotalGoldBag			= GetRailStationCount(m_TurnSide);
		m_MoveInfo.nActualGoldBag			= 0;
		m_MoveInfo.vStart					= (Vector2)m_PsTrain.transform.localPosition;
		m_MoveInfo.vEnd						= GetMoneyPosition(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag);
		m_MoveInfo.fStartTime				= fTime;
		m_MoveInfo.fTotalTime				= GOLDTIME;
		m_MoveInfo.GoldSide					= As;
		m_MoveInfo.bIsEnable				= true;
		Vector3 pos							= (Vector3)m_MoveInfo.vStart;
		pos.z								= 5.0f;
		m_PsGold.transform.localPosition	= pos;
		// The bag stays hidden until GainMoney starts moving it.
		SetObjectActive(m_PsGold.gameObject, false);
	}

	/// <summary>
	/// Hands the turn to the other side and clears the played markers. The date advances only when
	/// North starts, so one date step covers both sides. The banner and shop are refreshed, the
	/// train flag is reset and the game is saved.
	/// </summary>
	void EndTurn()
	{
		GameSingleton 	game = GameSingleton.Instance;
		m_TurnSide 	= (m_TurnSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		game.saveData.SetTurnSide(m_TurnSide);

		MapInfo		mapInfo		= game.GetMapInfo();
		int			nDiff		= 0;

		for(int i = 0; i < m_ArmyArray.Length; ++i)
		{
			if(m_ArmyArray[i].PsAlreadyPlay != null)
			{
				SetArmyPlayed(i, false);
			}
		}

		if(m_TurnSide == ARMY_SIDE.AS_North)
		{
			game.SetDate(game.GetDate() + 1);
			UpdateDate(false);
			nDiff = (int)mapInfo.NorthDifficulty;
		}
		else
		{
			nDiff = (int)mapInfo.SouthDifficulty;
		}

		SetTurn(m_TurnSide, nDiff);
		m_TurnStep = MapTurnStep.Step_Start;

		int money = game.GetArmyMoney(m_TurnSide);
		if(m_ShopPopup != null)
			m_ShopPopup.UpdateItemList(money, m_TurnSide, -1);
		
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		MapInfo.bIsTrainMove = false;

        GameSingleton.Instance.Save(true);

	}
	
	/// <summary>
	/// Updates the turn banners. ChSidePopup takes side*3 + difficulty, so side 1 at difficulty 2
	/// shows frame 5.
	/// </summary>
	public void SetTurn(ARMY_SIDE side, int nDiff)
	{
		if(m_DatePopup != null)
			m_DatePopup.SetTurn(side);

		if(m_ChSidePopup != null)
			m_ChSidePopup.SetTurn((int)side * 3 + nDiff);

		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetTurnAnimation(side, nDiff);
		}
	}

	/// <summary>
	/// Reads the date from GameSingleton, shows it and mirrors it to the client. The public
	/// overload below is what a client applies.
	/// </summary>
	void UpdateDate(bool bIsInit)
	{
		if(m_DatePopup != null)
		{
			int nDate = GameSingleton.Instance.GetDate();
			UpdateDate(nDate, bIsInit);
			
			if(m_NetBehavior == NetworkBehavior.Server)
			{
				m_NetInterface.UpdateDate(nDate, bIsInit);
			}
		}
	}
	
	/// <summary>
	/// The change animation plays only on real date changes, not at scene start.
	/// </summary>
	public void UpdateDate(int nDate, bool bIsInit)
	{	
		if(m_DatePopup != null)
		{
			m_DatePopup.SetDate(nDate);
			if(!bIsInit)
				m_DatePopup.SetDateAnim();
		}
	}

	/// <summary>
	/// Moves the weather to a random neighbour of its current country, taking distance /
	/// WEATHERSPEED seconds. Without weather, the turn moves on: map events after South's turn, end
	/// of turn after North's.
	/// </summary>
	private void SelectWeather()
	{
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();

		if(MapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather))
		{
			Country 	start 	= GetCountry(MapInfo.nMeteoMapId);
			int 		i 		= UnityEngine.Random.Range(0, start.m_Infos.m_nNeighbourgArray.Length);
			Country 	end 	= GetCountry(start.m_Infos.m_nNeighbourgArray[i]);

			Vector2 	vStart 	= new Vector2(start.m_Infos.m_vPivot.x, start.m_Infos.m_vPivot.y);
			Vector2 	vEnd 	= new Vector2(end.m_Infos.m_vPivot.x, end.m_Infos.m_vPivot.y);
			
			m_MoveInfo.InitMove(vStart, vEnd, Time.time, (vEnd - vStart).magnitude / WEATHERSPEED, end.m_Infos.m_nId);

			m_TurnStep = MapTurnStep.Step_MoveWeather;
			PlaySfx(MapAudio.Aud_CloudRain, true);
			// The weather transition is shown only for the end-of-turn move, not when an umbrella
			// pushes it during the player's turn.
			if(!m_bIsWeatherInPlayerTurn)
			{
				SetTransition(TransitionType.Trans_Weather);
			}
		}
		else if(m_TurnSide == ARMY_SIDE.AS_South)
		{
			m_TurnStep = MapTurnStep.Step_MapEvent;
		}
		else
		{
			m_TurnStep = MapTurnStep.Step_EndTurn;
		}
	}

	/// <summary>
	/// Animates the weather. On arrival its new country is stored. If the army there can spend an
	/// umbrella (AddBonus with -1 succeeds), the bonus is used and the weather moves again.
	/// Otherwise play goes back to selection, or on to events or end of turn.
	/// </summary>
	private void MoveWeather()
	{
		bool	bIsFinished	= !m_MoveInfo.bIsEnable;
		float	fTime		= Time.time;

		if(m_MoveInfo.bIsEnable)
		{
			Vector3	vPos		= Vector3.zero;
			bool	bIsFinish	= m_MoveInfo.GetPositionInTime(fTime, ref vPos);
			vPos.y += MAP_WEATHER_OFFSET_Y;
			vPos.z	= MAP_WEATHER_Z;
			m_PsWeather.transform.localPosition = vPos;

			if(bIsFinish)
			{
				bIsFinished 				= true;
				m_MoveInfo.bIsEnable 	= false;
				GameSingleton.Instance.SetWeatherMapId(m_MoveInfo.nTargetMapId);
			}
		}

		if(bIsFinished)
		{
			StopSfx();
			MapArmyInfo info =  GetArmyByCountry(m_MoveInfo.nTargetMapId);
			if(info.nId != -1 && GameSingleton.Instance.AddBonus(info.AInfo.nSide, ShopItemList.SI_Umbrella, -1))
			{
				UseBonusInfo((int)info.AInfo.nSide, ShopItemList.SI_Umbrella);
				m_TurnStep = MapTurnStep.Step_SelectWeather;
				PlaySfx(MapAudio.Aud_Bonus_04, false);
			}
			else
			{
				if(m_bIsWeatherInPlayerTurn)
				{
					m_bIsWeatherInPlayerTurn = false;
					m_TurnStep = MapTurnStep.Step_SelectArmy;
					m_HLCountry.bIsEnable = false;
				}
				else
				{
					if(m_TurnSide == ARMY_SIDE.AS_South)
					{
						m_TurnStep = MapTurnStep.Step_MapEvent;
					}
					else
					{
						m_TurnStep = MapTurnStep.Step_EndTurn;
					}
				}
			}
		}
	}

	/// <summary>
	/// Animates the army being played. On arrival, OnEndTempoMove resolves the destination, except
	/// for a freemium move, whose timer popup calls it when the countdown ends. bIsFinished is read
	/// at entry, so the step returns to SelectArmy only on a later frame.
	/// </summary>
	void MoveArmy()
	{
		bool	bIsFinished	= !m_MoveInfo.bIsEnable;
		float	fTime		= Time.time;

		if(m_MoveInfo.bIsEnable)
		{
			Vector3	vPos		= Vector3.zero;
			bool	bIsFinish	= m_MoveInfo.GetPositionInTime(fTime, ref vPos);
			vPos.z	= MAP_ARMY_Z;
			
			m_ArmyArray[m_PlayingArmy.nId].Ps.transform.localPosition = vPos;

			if(bIsFinish)
			{
				m_MoveInfo.bIsEnable	= false;
				
				if(!m_MoveInfo.bIsFreemium)
					OnEndTempoMove();
			}
		}

		if(bIsFinished && !m_MoveInfo.bIsFreemium)
		{
			m_TurnStep = MapTurnStep.Step_SelectArmy;
		}

		// The scene player is polled every frame of the move, and its result is not used here.
		if(m_ScenePlayer != null)
		{
			bool	bIsPlaying = false;
			m_ScenePlayer.IsPlaying(ref bIsPlaying);
		}
	}

	/// <summary>
	/// If the country holds a treasure, the treasure is removed (on the client too), the gold gain
	/// is started, and true is returned. A value of 0 from GetTreasure means no treasure.
	/// </summary>
	private bool IsTreasure(int nMapId)
	{
		Country c = GetCountry(nMapId);
		if(TreasureMng != null)
		{
			int	gold = TreasureMng.GetTreasure(c.m_Infos.m_nId);
			if(gold != 0)
			{
				if(m_NetBehavior == NetworkBehavior.Server)
				{
					m_NetInterface.DeleteTreasure(c.m_Infos.m_nId);
				}
				
				SetTreasureGain(c.m_Infos.m_nId, gold);
				return true;
			}
		} 

		return false;
	}	

	/// <summary>
	/// Removes an army's sprite and compacts m_ArmyArray so that indices stay aligned with MapInfo,
	/// whose entry the caller removes. During Map_Tempo, it only queues the index. With an
	/// animation, anim 1 plays and OnArmyAnimEvent destroys the object later, but the entry is
	/// dropped now.
	/// </summary>
	void DeleteArmy(int nDeleteArmy, bool bPlayDeleteAnim)
	{
		if(m_MapState == MapState.Map_Tempo)
		{
			m_TempoDeleteArmy.Add(nDeleteArmy);
		}
		else
		{
			Debug.Log("#### DeleteArmy : "+nDeleteArmy+" ## "+bPlayDeleteAnim);
			int nTroopNumber = m_ArmyArray.Length - 1;

			if(bPlayDeleteAnim)
			{
				m_ArmyArray[nDeleteArmy].Ps.transform.Translate(new Vector3(0.0f, 0.0f, -100.0f));
				PlayArmyPsAnim(nDeleteArmy, 1);
				PlaySfx (MapAudio.Aud_DeathUnit, false);
			}
			else if(m_NetBehavior == NetworkBehavior.None)
			{
				Tools.DeletePackedSprite(ref m_ArmyArray[nDeleteArmy].Ps);
			}
			else
			{
				Tools.DeleteNetworkedPackedSprite(ref m_ArmyArray[nDeleteArmy].Ps);
			}

			// Later entries shift down one slot. With 5 armies, deleting 2 moves entries 3 and 4
			// to 2 and 3, and the length becomes 4.
			for(int i=nDeleteArmy; i<nTroopNumber; ++i)
			{
				m_ArmyArray[i] = m_ArmyArray[i+1];
			}
			
			Array.Resize(ref m_ArmyArray, nTroopNumber);
			// Hover and selection are cleared because their indices may now point at other armies.
			m_OverflyAInfo.AInfo 					= null;
		 	m_OverflyAInfo.nId 						= -1;
			m_PlayingArmy.AInfo 					= null;
			m_PlayingArmy.nId 						= -1;
		}
	}

	/// <summary>
	/// An army with zero soldiers counts as dead.
	/// </summary>
	private bool CheckArmyAlive(int nId)
	{
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		if(MapInfo.ArmyArray[nId].GetSoldiersCount() == 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// InstantiateArmy reads MapInfo.ArmyArray at the last index, so MapInfo.AddArmy must append
	/// the new army at the end.
	/// </summary>
	void AddArmy(int nMapId, ARMY_SIDE As)
	{
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		MapInfo.AddArmy(nMapId, As);
		
		int nTroopNumber = m_ArmyArray.Length + 1;
		Array.Resize(ref m_ArmyArray, nTroopNumber);
		
		InstantiateArmy(nTroopNumber - 1, MapInfo);
	}

	/// <summary>
	/// Creates the sprite by side, parents it to the map background, places it on its country's
	/// pivot, and hooks the animation callback, the played marker and the size animation.
	/// </summary>
	void InstantiateArmy(int nId, MapInfo map)
	{
		m_ArmyArray[nId] = new ArmyObject();

		if(map.ArmyArray[nId].nSide == ARMY_SIDE.AS_North)
		{
			m_ArmyArray[nId].Ps = InstantiatePackedSprite(NorthArmyPrefab, true);
		}
		else
		{
			m_ArmyArray[nId].Ps = InstantiatePackedSprite(SouthArmyPrefab, true);
		}

		m_ArmyArray[nId].Ps.transform.parent = m_MapBoard.BackGroundMap.transform;

		m_ArmyArray[nId].Ps.transform.localScale = Vector3.one;
		
		m_ArmyArray[nId].Ps.SetAnimCompleteDelegate(OnArmyAnimEvent);
		Country c = GetCountry(map.ArmyArray[nId].nMapId);

		Vector3 vPos = c.m_Infos.m_vPivot;
		vPos.z -= WEATHERSPEED;
		vPos.z = -1100.0f;

		m_ArmyArray[nId].Ps.gameObject.transform.localPosition = vPos;

		InitAlreadyPlayPs(nId);
		PlayArmySizeAnim(nId);
	}

	/// <summary>
	/// Each bag flies for GOLDTIME seconds. When one lands, 1 gold is added and the counters
	/// refresh, then the next bag retargets. The count is checked only after a bag lands, so at
	/// least one gold is added even when nTotalGoldBag is 0.
	/// </summary>
	void GainMoney()
	{
		bool	bIsFinished	= !m_MoveInfo.bIsEnable;
		float	fTime		= Time.time;

		if(m_MoveInfo.bIsEnable)
		{
			Vector3	vPos		= Vector3.zero;
			bool	bIsFinish	= m_MoveInfo.GetPositionInTime(fTime, ref vPos);
			vPos.z	= 5.0f;
			m_PsGold.transform.localPosition = vPos;
			SetObjectActive(m_PsGold.gameObject, true);

			if(bIsFinish)
			{
				PlaySfx(MapAudio.Aud_TrainMoney, false);
				
				GameSingleton game = GameSingleton.Instance;
				game.GainArmyMoney(m_MoveInfo.GoldSide, 1);
				UpdateGoldInfo();

				if(m_ScenePlayer != null)
				{
					m_ScenePlayer.AddMoney(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag);

					if(m_NetBehavior == NetworkBehavior.Server)
						m_NetInterface.AddScenePlayerMoney(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag);
				}

				m_MoveInfo.nActualGoldBag++;

				if(m_MoveInfo.nActualGoldBag >= m_MoveInfo.nTotalGoldBag)
				{
					bIsFinished 	= true;
					SetObjectActive(m_PsGold.gameObject, false);
					SetObjectActive(m_PsTrain.gameObject, false);
				}
				else
				{
					m_MoveInfo.fStartTime	= fTime;
					m_MoveInfo.vEnd			= GetMoneyPosition(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag);
				}
			}
		}

		if(bIsFinished)
		{
			SetPlayerStartTurnInfo();
			// A normal gain queues Trans_Move behind the bank-closing scene. A treasure gain
			// restores the buttons instead.
			if(!m_bGainMoneyWithTreasure)
				m_TransitionToPlayAfterScene = TransitionType.Trans_Move;
			else
				ResumeButtonsAfterTaticResolution();

			m_bGainMoneyWithTreasure = false;
			PlayScene(Sce_Type.Sce_BankClose, true);
		}
	}

	/// <summary>
	/// Highlights the armies that can still act. With none left, a human gets a blinking skip
	/// button, plus the shop when holding 3 or more gold. A press selects the hovered or tapped
	/// army: its own unplayed army becomes the playing army, any other only shows its info popup.
	/// </summary>
	void SelectArmy()
	{
		float fTime = Time.time;

		if(!m_HLCountry.bIsEnable)
		{
			if(InitArmyCountryList())
			{
				m_HLCountry.bIsEnable	= true;
				m_HLCountry.fStartTime	= fTime;
			}
			else if(!m_MapcontrollerArray[(int)m_TurnSide].IsIA())
			{
				int nMoney = GameSingleton.Instance.GetArmyMoney(m_TurnSide);

				if(m_MapcontrollerArray[(int)m_TurnSide].IsClient())
				{
					AddClientBlinkButton(m_SkipButton);
				
					if(nMoney >= 3)
						AddClientBlinkButton(m_ShopPopup.GetShopButton());
				}
				else
				{
					AddBlinkButton(m_SkipButton);
				
					if(nMoney >= 3)
						AddBlinkButton(m_ShopPopup.GetShopButton());
				}
			}
		}

		UpdateCountryBlink(fTime);

		bool bIsPressed = false;
		if(m_MapcontrollerArray[(int)m_TurnSide] != null)
		{
			bIsPressed = m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();

			if(m_MapcontrollerArray[(int)m_TurnSide].IsIA())
			{
				UpdateArmyOverFly();
			}
		}

		if(bIsPressed)
		{
			// When nothing is hovered, it falls back to the highlighted country under the input.
			if(m_OverflyAInfo.AInfo == null)
			{
				Vector2 vPos = Vector2.zero;
				if(m_MapcontrollerArray[(int)m_TurnSide] != null)
				{
					vPos = GetMapInputPos(m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition());
				}

				Country c	= GetCountryByPos(vPos);
				if(c != null && m_HLCountry.CtryList.Contains(c))
				{
					m_OverflyAInfo = GetArmyByCountry(c.m_Infos.m_nId);
				}
			}

			if(m_OverflyAInfo.AInfo != null)
			{
				if(m_OverflyAInfo.AInfo.nSide == m_TurnSide && !m_OverflyAInfo.AInfo.bAlreadyPlay)
				{
					SetPlayingArmySelected();
				}
				else
				{
					ShowArmyInfoPopup(true);
				}
			}
			else
			{
				ShowArmyInfoPopup(false);
			}
		}
	}

	/// <summary>
	/// Makes the hovered army the playing one and switches to choosing its destination.
	/// </summary>
	private void SetPlayingArmySelected()
	{
		PlaySfx((m_TurnSide == ARMY_SIDE.AS_North) ? MapAudio.Aud_SelectNorth : MapAudio.Aud_SelectSouth, false);
		m_PlayingArmy.AInfo 										= m_OverflyAInfo.AInfo;
		m_PlayingArmy.nId											= m_OverflyAInfo.nId;
		HideAllCountry();
		m_TurnStep 													= MapTurnStep.Step_SelectMove;
		SetArmySelected(true, m_PlayingArmy.nId);
	}

	/// <summary>
	/// Places the selection sprite at the army plus the offsets. When deselecting, nId is not read,
	/// and callers pass -1.
	/// </summary>
	void SetArmySelected(bool bIsSelect, int nId)
	{
		if(m_SelectionSprite != null)
		{
			if(bIsSelect)
			{
				Vector3 pos	= m_ArmyArray[nId].Ps.transform.localPosition;
				pos.z		= MAP_SELECTION_Z;
				pos.x		+= SELECTION_OFFSET_X;
				pos.y		+= SELECTION_OFFSET_Y;
				m_SelectionSprite.gameObject.transform.localPosition = pos;
			}
			
			SetObjectActive(m_SelectionSprite.gameObject, bIsSelect);
		}
		
		ShowArmyInfoPopup(bIsSelect);
	}

	/// <summary>
	/// Hidden when nothing is hovered. AI turns show nothing locally.
	/// </summary>
	void ShowArmyInfoPopup(bool bShow)
	{
		bShow = bShow && m_OverflyAInfo.AInfo != null;

		if(!m_MapcontrollerArray[(int)m_TurnSide].IsIA())
		{
			ShowArmyInfo(bShow, PopupArmyInfoPos.std, m_OverflyAInfo.AInfo);
		}
	}

	private void ShowBattleArmyInfoPopup(bool bShow, bool bAttacker, MapArmyInfo info)
	{
		ShowArmyInfo(bShow, bAttacker ? PopupArmyInfoPos.Att : PopupArmyInfoPos.Def, info.AInfo);
	}

	/// <summary>
	/// std places a popup at InfoPopupStdPos. Att and Def jump to the ArmySide case, which places
	/// it by the army's side, and Def also selects popup slot 1.
	/// </summary>
	public enum PopupArmyInfoPos
	{
		std = 0,
		Att =1,
		Def =2,
		ArmySide = 3
	}
	
	/// <summary>
	/// In tactic mode, a Def popup also starts the looping battle sound. The server mirrors every
	/// call, hidden ones included.
	/// </summary>
	public void ShowArmyInfo(bool bShow, PopupArmyInfoPos PosType, ArmyInfo info)
	{
		int nId = ((PosType == PopupArmyInfoPos.Def) ? 1 : 0);

		if(m_ArmyInfoPopupArray != null && m_ArmyInfoPopupArray[nId] != null)
		{
			switch(PosType)
			{
				case PopupArmyInfoPos.Def: 
				{
					if(!GameSingleton.Instance.GetMapInfo().IsMiniGamesPlay())
						PlaySfx(MapAudio.Aud_Battle, true);

					goto case PopupArmyInfoPos.ArmySide;
				}
				case PopupArmyInfoPos.Att:
				{
					goto case PopupArmyInfoPos.ArmySide;
				}
				case PopupArmyInfoPos.std:
				{
					m_ArmyInfoPopupArray[nId].transform.localPosition = InfoPopupStdPos;
				}
					break;
				case PopupArmyInfoPos.ArmySide:
				{
					if(bShow)
					{
						if(info.nSide == ARMY_SIDE.AS_South)
							m_ArmyInfoPopupArray[nId].transform.localPosition = InfoPopupDefPos;
						else
							m_ArmyInfoPopupArray[nId].transform.localPosition = InfoPopupAttPos;
					}
				}
					break;
			}
			
			m_ArmyInfoPopupArray[nId].ShowHide(bShow);
			
			if(bShow)
			{
				// Popup frame index: side*3 + difficulty.
				int nDiff = ((int)info.nSide * 3) + GetSideDifficulty(info.nSide);
				Debug.Log("#### ShowArmyInfo : "+PosType+" ## "+nId+" ## "+info.nMapId);
				m_ArmyInfoPopupArray[nId].SetInfo(info, GetCountry(info.nMapId), nDiff);
			}
		}

		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.ShowArmyInfo(bShow, PosType, info);
		}
	}

	/// <summary>
	/// Defender popup for fights without a single defending army, that is, a fort or a train. A
	/// missing fort name is taken from the attacked country.
	/// </summary>
	public void ShowDefenderPopup(bool bFortAttack, ARMY_SIDE As)
	{
		ShowDefenderPopup(bFortAttack, As, string.Empty);
	}

	public void ShowDefenderPopup(bool bFortAttack, ARMY_SIDE As, string sFortName)
	{
		int nId = 1;
		string fortName = sFortName;
		if(m_ArmyInfoPopupArray != null && m_ArmyInfoPopupArray[nId] != null)
		{
			GameContext gameContext = GameSingleton.Instance.gameContext;
			if(bFortAttack && fortName == String.Empty)
				fortName = GetCountry(gameContext.m_FortInfo.nMapId).m_Infos.m_sName;

			int nDiff = ((int)As * 3) + GetSideDifficulty(As);
			m_ArmyInfoPopupArray[nId].transform.localPosition = (As == ARMY_SIDE.AS_North) ? InfoPopupAttPos : InfoPopupDefPos;
			
			m_ArmyInfoPopupArray[nId].ShowDefender(bFortAttack, fortName, nDiff);
		}
		
		if(!GameSingleton.Instance.GetMapInfo().IsMiniGamesPlay())
			PlaySfx(MapAudio.Aud_Battle, true);

		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.ShowDefenderPopup(bFortAttack, As, fortName);
		}
	}

	void UpdateCountryBlink(float fTime)
	{
		// Alpha is cos(-1 + 2*phase), with phase from 0 to 1 over BLINKTIME, floored at 0.1. Phase
		// 0 gives about 0.54, 0.5 gives 1, and 1 gives about 0.54 again.
		float fCoeff = Mathf.Max(0.1f, Mathf.Cos(-1 + 2 * (((fTime - m_HLCountry.fStartTime) % BLINKTIME) / BLINKTIME)));
		
		foreach(Country c in m_HLCountry.CtryList)
		{
			Color	col = c.m_Sprite.color;
			c.m_Sprite.SetColor(new Color(col.r, col.g, col.b, fCoeff));
		}
	}

	/// <summary>
	/// Highlights the destinations: neighbours of the playing army, or the free countries when
	/// placing a new unit. A press on a highlighted country moves or places the unit. Outside the
	/// list, tapping the playing army's own country deselects it, and tapping another unplayed own
	/// army switches to it.
	/// </summary>
	void SelectMove()
	{
		float fTime = Time.time;

		if(!m_HLCountry.bIsEnable)
		{
			if(InitMoveCountryList())
			{
				m_HLCountry.bIsEnable	= true;
				m_HLCountry.fStartTime	= fTime;
			}
			else
			{
				m_TurnStep = MapTurnStep.Step_SelectArmy;
				return;
			}
		}

		UpdateCountryBlink(fTime);

		bool bIsPressed = false;
		if(m_MapcontrollerArray[(int)m_TurnSide] != null)
		{
			bIsPressed = m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();
		}

		if(bIsPressed)
		{
			Vector2 vPos = Vector2.zero;
			if(m_MapcontrollerArray[(int)m_TurnSide] != null)
			{
				vPos = GetMapInputPos(m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition());
			}

			Country c	= GetCountryByPos(vPos);
			if(c != null)
			{
				if(m_HLCountry.CtryList.Contains(c))
				{
					PlaySfx((m_TurnSide == ARMY_SIDE.AS_North) ? MapAudio.Aud_SelectNorth : MapAudio.Aud_SelectSouth, false);
					if(m_bIsForNewUnit)
					{
						m_bIsForNewUnit = false;
						m_HLCountry.bIsEnable = false;
						HideAllCountry();
						m_TurnStep = MapTurnStep.Step_SelectArmy;
						
						// A placed unit can land on a treasure, which starts the gold step and
						// ends this frame.
						AddArmy(c.m_Infos.m_nId, m_TurnSide);
					
						bool	bIsClientTurn = m_MapcontrollerArray[(int)m_TurnSide].IsClient();
						bool	bIsIAturn = m_MapcontrollerArray[(int)m_TurnSide].IsIA();
						EnableButtons(!bIsIAturn && !bIsClientTurn, true, true);
						
						if(IsTreasure(c.m_Infos.m_nId))
							return;
					}
					else
					{
						Country	start	= GetCountry(m_PlayingArmy.AInfo.nMapId);
						SetMove(start, c, true);
					}
				}
				else if(!m_bIsForNewUnit)
				{
					if(m_PlayingArmy.AInfo != null && c.m_Infos.m_nId == m_PlayingArmy.AInfo.nMapId && !m_MapcontrollerArray[(int)m_TurnSide].IsIA())
					{
						SetArmySelected(false, -1);
						m_HLCountry.bIsEnable = false;
						HideAllCountry();
						m_TurnStep = MapTurnStep.Step_SelectArmy;
					}
					else if(IsArmyOnCountry(c.m_Infos.m_nId))
					{
						SetArmySelected(false, -1);
						m_OverflyAInfo = GetArmyByCountry(c.m_Infos.m_nId);
						SetPlayingArmySelected();
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds the destination mask (opponent army, ally army, rail station), flags a retreat when
	/// the start country no longer belongs to the army's side, and starts the move. A human merging
	/// into an ally with bTestAlly gets a yes/no popup first.
	/// </summary>
	void SetMove(Country start, Country end, bool bTestAlly)
	{
		m_MoveInfo.nDestinationInfoMask		= 0;
		m_bIsRetreat						= (start.m_Infos.m_ArmySide != m_PlayingArmy.AInfo.nSide);
		GameSingleton	gameSingleton		= GameSingleton.Instance;
		int				nArmyIdDef			= -1;
		ARMY_SIDE		eDefArmySide		= gameSingleton.GetArmyOnMapId(end.m_Infos.m_nId, ref nArmyIdDef);
		
		if(eDefArmySide != ARMY_SIDE.AS_Neutral)
		{
			m_MoveInfo.nDestinationInfoMask |= eDefArmySide != m_PlayingArmy.AInfo.nSide ? DestOpponentArmyPresent : DestAllyArmyPresent;
		}

		if(m_MapBoard.IsRailStation(end.m_Infos.m_nId, m_PlayingArmy.AInfo.nSide))
		{
			m_MoveInfo.nDestinationInfoMask |= DestOpponentRailStation;
		}

		// Anim 4 plays on both armies when an opponent is met.
		if((m_MoveInfo.nDestinationInfoMask & DestOpponentArmyPresent) != 0)
		{
			PlayArmyPsAnim(m_PlayingArmy.nId, 4);
			PlayArmyPsAnim(nArmyIdDef, 4);
		}

		if(m_bIsRetreat || (m_MoveInfo.nDestinationInfoMask & (DestOpponentArmyPresent | DestOpponentRailStation)) != 0)
		{
			EnableButtons(false, false, false);
		}

		Vector2 	vStart 	= new Vector2(start.m_Infos.m_vPivot.x, start.m_Infos.m_vPivot.y);
		Vector2 	vEnd 	= new Vector2(end.m_Infos.m_vPivot.x, end.m_Infos.m_vPivot.y);

		// Duration is distance / ARMYSPEED. The target id is stored for OnEndTempoMove.
		m_MoveInfo.InitMove(vStart, vEnd, Time.time, (vEnd - vStart).magnitude / ARMYSPEED, end.m_Infos.m_nId);

		if(m_MapcontrollerArray[(int)m_TurnSide].IsIA() || !bTestAlly || ((m_MoveInfo.nDestinationInfoMask & DestAllyArmyPresent) == 0))
		{
			SetMoveConfirm(bTestAlly);
		}
		else
		{
			// Map_help freezes Update until OnConfirmMove or OnCancelMove answers.
			m_MapState = MapState.Map_help;
			if(m_NetBehavior == NetworkBehavior.None)
			{
				GameSingleton.Instance.ShowYesNoPopup(true, LangManager.GetInstance().GetString("str_map_fusion"), new DelegateOnInfoBtnPress (OnConfirmMove), new DelegateOnInfoBtnPress(OnCancelMove), GameSingleton.INFOPOPUPTXT_NONE);			
			}
			else
			{
				int nTargetPlayer = GameSingleton.INFOPOPUPTXT_CLIENTCANQUIT | GameSingleton.INFOPOPUPTXT_CLIENT;
				if(!m_MapcontrollerArray[(int)m_TurnSide].IsClient())
					nTargetPlayer |= GameSingleton.INFOPOPUPTXT_DIFFERENT;

				GameSingleton.Instance.ShowYesNoPopupWithSeparateTextForClient(true, "str_map_fusion", "str_map_fusion_opp", new DelegateOnInfoBtnPress (OnConfirmMove), new DelegateOnInfoBtnPress(OnCancelMove), nTargetPlayer);			
			}
		}
	}

	/// <summary>
	/// Starts the move animation. A freemium move adds waiting time and shows a timer popup whose
	/// end callback is OnEndTempoMove, which is why MoveArmy skips its own call for such moves.
	/// </summary>
	public void SetMoveConfirm(bool bTestFreemium)
	{
		float fTime = Time.time;
		SetArmySelected(false, -1);
		m_MoveInfo.fStartTime = fTime;
		HideAllCountry();
		m_TurnStep = MapTurnStep.Step_MoveArmy;
		
		m_MoveInfo.bIsFreemium = (bTestFreemium && this.IsFreemiumSide(m_PlayingArmy.AInfo.nSide));

		if (bTestFreemium && this.IsFreemiumSide(m_PlayingArmy.AInfo.nSide))
        {
            FreeManager freeManager = GameSingleton.Instance.m_FreeManager;
            
            if (freeManager != null)
            {
			    float fTempo = freeManager.GetAddTime((int)m_PlayingArmy.AInfo.nSide);
			    m_MoveInfo.fTotalTime += fTempo;
                freeManager.ShowTempoPopup("str_free_wait_00", m_MoveInfo.fTotalTime, new FreePopupTempo.DelegateOnEndTimer(this.OnEndTempoMove), m_PlayingArmy.AInfo.nSide, (FreePopupTempo.PopupAlign)this.GetPositionVariante());
                freeManager.SetTempoBtnDlg(new DelegateOnInfoBtnPress(this.OnTempoBtn));
                freeManager.SetTempoBackDlg(new DelegateOnInfoBtnPress(this.OnTempoBack));
                this.PlayScene(Sce_Type.Sce_ArmyMove, false);
            }
        }
	}

	/// <summary>
	/// Resolves the arrival. A plain move marks the army played, captures the country and may find
	/// a treasure. A merge deletes the absorbed sprite. An opponent army starts a battle, and a
	/// rail station a fort attack. It returns early while the tempo popup is paused.
	/// </summary>
	public void OnEndTempoMove()
	{
		 if (m_MoveInfo.IsInPause())
            return;

		StopScene();
        
		bool	bIsFriend		= ((m_MoveInfo.nDestinationInfoMask & DestAllyArmyPresent) != 0);
		bool	bIsDestRailWay	= ((m_MoveInfo.nDestinationInfoMask & DestOpponentRailStation) != 0);
        bool	bIsOpponent		= ((m_MoveInfo.nDestinationInfoMask & DestOpponentArmyPresent) != 0);
		int 	nOldId 			= m_PlayingArmy.AInfo.nMapId;

		// nId is passed by reference because the save may renumber the army during a merge. The
		// returned index is the army absorbed, or -1.
		int nDeletedArmy = GameSingleton.Instance.saveData.UpdateMapArmy(ref m_PlayingArmy.nId, m_MoveInfo.nTargetMapId, bIsFriend);
		int nArmyId			= m_PlayingArmy.nId;
		ARMY_SIDE	PlayingSide	= m_PlayingArmy.AInfo.nSide;
		bool	IsArmyTurn = (m_PlayingArmy.AInfo.nSide == m_TurnSide);
		
		if(!bIsDestRailWay && !bIsOpponent)
		{
			// After a merge, the played marker is set further down instead, once DeleteArmy has
			// realigned the indices.
			if(!bIsFriend && IsArmyTurn && m_ArmyArray[nArmyId].PsAlreadyPlay != null)
			{
				SetArmyPlayed(nArmyId, true);
			}

			SetCountrySide(m_MoveInfo.nTargetMapId, m_PlayingArmy.AInfo.nSide);
			
			if(IsTreasure(m_MoveInfo.nTargetMapId))
			{
				EnableButtons(false, false, false);
				return;
			}
		}

		/// si nDeletedArmy != -1 => fusion
		if(nDeletedArmy != -1)
		{
			DeleteArmy(nDeletedArmy, false);
		}

		if(bIsFriend)
		{
			PlayArmySizeAnim(nArmyId);
			
			if(IsArmyTurn && m_ArmyArray[nArmyId].PsAlreadyPlay != null)
			{
				SetArmyPlayed(nArmyId, true);
			}

			CheckBigArmy(PlayingSide);
		}

		if(bIsOpponent)
		{
			LaunchBattle(m_PlayingArmy.nId, m_MoveInfo.nTargetMapId, bIsDestRailWay, nOldId);
		}
		else if(bIsDestRailWay && LaunchFortAttack(m_PlayingArmy.nId, m_MoveInfo.nTargetMapId, nOldId))
		{
			return;
		}

		// A fort attack postponed behind a retreat starts now. The attacker is whatever army of
		// its side stands on the fort country, or else the saved attacker index.
		if(m_bIsFortAttack)
		{
			GameContext	gameContext	= GameSingleton.Instance.gameContext;
			int armyId = GetArmyOnFortAttack(gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.AttackerSide, gameContext.m_BattleInfo.nArmyIdAtt);
			m_bIsFortAttack = false;
			LaunchFortAttack(armyId, gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.nMapIdFrom);
		}
		
		m_TurnStep = MapTurnStep.Step_SelectArmy;

		if(m_bIsRetreat)
		{
			m_bIsRetreat = false;
			ResumeButtonsAfterTaticResolution();
		}
	}

	/// <summary>
	/// The tempo popup's button pauses both the move and the map.
	/// </summary>
	public void OnTempoBtn()
	{
		m_MoveInfo.Pause();
        m_MapState = MapState.Map_Pause;
	}

	/// <summary>
	/// Resumes the move. If the side is no longer freemium, the rest of the move runs at normal
	/// speed from the sprite's current position.
	/// </summary>
	public void OnTempoBack()
	{
		m_MoveInfo.Resume();
        m_MapState = MapState.Map_Play;

		if(!this.IsFreemiumSide(m_PlayingArmy.AInfo.nSide))
		{
			m_MoveInfo.bIsFreemium = false;
			
			Vector2	vStart			= (Vector2)m_ArmyArray[m_PlayingArmy.nId].Ps.transform.localPosition;
			m_MoveInfo.vStart		= vStart;
			m_MoveInfo.fTotalTime	= (m_MoveInfo.vEnd - vStart).magnitude / ARMYSPEED;
			m_MoveInfo.fStartTime	= Time.time;
		}
	}

	public void OnConfirmMove()
	{
		GameSingleton.Instance.ShowYesNoPopup(false, string.Empty, null, null, GameSingleton.INFOPOPUPTXT_NONE);		
		m_MapState = MapState.Map_Play;
		SetMoveConfirm(true);
	}

	/// <summary>
	/// Cancelling the merge keeps the army selected and rebuilds the destination highlights.
	/// </summary>
	public void OnCancelMove()
	{
		GameSingleton.Instance.ShowYesNoPopup(false, string.Empty, null, null, GameSingleton.INFOPOPUPTXT_NONE);		
		m_HLCountry.bIsEnable 	= false;
		m_MapState = MapState.Map_Play;
		m_TurnStep = MapTurnStep.Step_SelectMove;
	}

	private void UpdateArmyOverFly()
	{
		m_OverflyAInfo = GetOverFlyArmy();
	}

	public void HideAllCountry()
	{
		UpdateCountryHiding();
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.HideAllCountry();
		}
	}

	/// <summary>
	/// Also disables highlighting, so the next selection step rebuilds its list.
	/// </summary>
	public void UpdateCountryHiding()
	{
		m_MapBoard.UpdateCountryHiding();		
		m_HLCountry.bIsEnable = false;
	}

	/// <summary>
	/// Rebuilds every sprite from MapInfo, one per army and at the same index.
	/// </summary>
	public void InitTroup()
	{
		MapInfo MapInfo		= GameSingleton.Instance.GetMapInfo();
		int		nTroopNumber = MapInfo.ArmyArray.Length;
		m_ArmyArray 					= new ArmyObject[nTroopNumber];

		for(int i = 0; i < MapInfo.ArmyArray.Length; ++i)
		{
			InstantiateArmy(i, MapInfo);
		}
	}

	/// <summary>
	/// Looks for a child named "PlayedArmy". The marker is shown only for armies that already acted
	/// and belong to the side playing.
	/// </summary>
	public void InitAlreadyPlayPs(int i)
	{		
			Transform PlayedArmy = m_ArmyArray[i].Ps.transform.Find("PlayedArmy");
			if(PlayedArmy != null)
			{
				GameObject Ps = PlayedArmy.gameObject;

				m_ArmyArray[i].PsAlreadyPlay  = Ps.GetComponentInChildren<PackedSprite>();
				if(m_ArmyArray[i].PsAlreadyPlay)
				{
					MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
					m_ArmyArray[i].PsAlreadyPlay.gameObject.SetActiveRecursively(MapInfo.ArmyArray[i].bAlreadyPlay && m_TurnSide == MapInfo.ArmyArray[i].nSide);
					
					if(m_NetBehavior == NetworkBehavior.Server)
						m_NetInterface.SetArmyPlayed(m_ArmyArray[i].Ps.gameObject, MapInfo.ArmyArray[i].bAlreadyPlay && m_TurnSide == MapInfo.ArmyArray[i].nSide);
				}		
			}
	}

	/// <summary>
	/// Only the marker changes here. MapInfo's bAlreadyPlay flag is managed separately.
	/// </summary>
	public void SetArmyPlayed(int nId, bool bPlayed)
	{
		if(m_ArmyArray[nId].PsAlreadyPlay)
		{
			m_ArmyArray[nId].PsAlreadyPlay.gameObject.SetActiveRecursively(bPlayed);
			
			if(m_NetBehavior == NetworkBehavior.Server)
				m_NetInterface.SetArmyPlayed(m_ArmyArray[nId].Ps.gameObject, bPlayed);
		}		
	}

	/// <summary>
	/// Army size selects the sprite animation: 0 gives anim 0, 1 gives anim 2, 2 gives anim 3, and
	/// any other size anim 0. Anims 1 and 4 are used elsewhere for death and confrontation.
	/// </summary>
	public void PlayArmySizeAnim(int nId)
	{
		   MapInfo mapInfo 	= GameSingleton.Instance.GetMapInfo();
		   int nArmySize 	= mapInfo.ArmyArray[nId].GetArmySize();
		   int nAnimId 		= 0;
		   
		   switch(nArmySize)
		   {
		   		case 0: 
		   			nAnimId = 0; 
		   			break;
		   		case 1:	
		   			nAnimId = 2; 
		   			break;
		   		case 2: 
		   			nAnimId = 3; 
		   			break;
		   }

		   PlayArmyPsAnim(nId, nAnimId);
	}

	/// <summary>
	/// Paints every occupied country in its owner's colour from the save.
	/// </summary>
	public void InitCountrySide()
	{
		MapInfo		mapInfo		= GameSingleton.Instance.GetMapInfo();
		
		foreach(OccupiedCountry oc in mapInfo.OccupiedCountryList)
		{
			Country c		= GetCountry(oc.nId);
			c.m_Infos.m_ArmySide	= oc.nSide;
			c.UpdateCountrySide();
			c.ShowHide(true); 
			
			if(m_NetBehavior == NetworkBehavior.Server)
			{
				m_NetInterface.SetCountrySide(oc.nId, oc.nSide, true);
			}
		}
	}

	/// <summary>
	/// Updates the visuals, then GameSingleton's ownership. Only a reported change adds the capture
	/// achievement, refreshes the rail stations (granting the rail achievement when the owner holds
	/// m_nRailStationCount of them) and tests for game end.
	/// </summary>
	public void SetCountrySide(int nId, ARMY_SIDE As)
	{
		Country	c		= GetCountry(nId);
		c.m_Infos.m_ArmySide	= As;
		c.UpdateCountrySide();
		c.ShowHide(true);
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetCountrySide(nId, As, true);
		}
		
		GameSingleton gameSingleton = GameSingleton.Instance;
		if(gameSingleton.SetCountrySide(nId, As))
		{
			if(!m_MapcontrollerArray[(int)m_TurnSide].IsIA())
				gameSingleton.AddAchievement(GameCenterAchievement.GC_CapturedStateCount, 1);

			if(m_MapBoard.IsRailStation(nId, ARMY_SIDE.AS_Neutral))
			{
				CheckRailStationOwner();

				if(GetRailStationCount(As) == m_nRailStationCount && !m_MapcontrollerArray[(int)As].IsIA())
				{
					if(!m_MapcontrollerArray[(int)As].IsClient())
						gameSingleton.AddAchievement(GameCenterAchievement.GC_RailMaster, 1);
					else
						gameSingleton.m_NetLvlLoad.SendAchievement(GameCenterAchievement.GC_RailMaster, 1);
				}
			}

			CheckGameEnded();
		}
	}

	public MapArmyInfo GetOverFlyArmy()
	{
		Vector2 vPos = Vector2.zero;
		if(m_MapcontrollerArray[(int)m_TurnSide] != null)
		{
			vPos = GetMapInputPos(m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition());
		}

		return GetArmyByPos(vPos);
	}

	/// <summary>
	/// Hit-tests a rectangle the size of each sprite, centred on its position. The first match in
	/// array order wins.
	/// </summary>
	public MapArmyInfo GetArmyByPos(Vector2 vPos)
	{
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		MapArmyInfo info;
		info.nId = -1;
		info.AInfo = null;
		for(int i = 0; i < m_ArmyArray.Length; ++i)
		{
			if(m_ArmyArray[i].Ps != null)
			{
				Rect rec = new Rect(m_ArmyArray[i].Ps.transform.localPosition.x - m_ArmyArray[i].Ps.width/2, m_ArmyArray[i].Ps.transform.localPosition.y - m_ArmyArray[i].Ps.height/2, m_ArmyArray[i].Ps.width, m_ArmyArray[i].Ps.height);

				if(rec.Contains(vPos))
				{
					if(MapInfo.ArmyArray[i] != null)
					{
						info.AInfo = MapInfo.ArmyArray[i];
						info.nId = i;
						return info;
					}
				}
			}
		}

		return info;
	}

	/// <summary>
	/// Returns the first army on the country whose sprite still exists.
	/// </summary>
	public MapArmyInfo GetArmyByCountry(int nMapId)
	{
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		MapArmyInfo info;
		info.nId = -1;
		info.AInfo = null;
		for(int i = 0; i < m_ArmyArray.Length; ++i)
		{
			if(m_ArmyArray[i].Ps != null && MapInfo.ArmyArray[i].nMapId == nMapId)
			{
				info.AInfo = MapInfo.ArmyArray[i];
				info.nId = i;
				return info;
			}
		}

		return info;
	}
	
	public void SetPlayingArmy(int nId)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		m_PlayingArmy.nId	= nId;
		m_PlayingArmy.AInfo = mapInfo.ArmyArray[nId];
	}
	
	public Country GetCountryByPos(Vector2 vPos)
	{
		return m_MapBoard.GetCountryByPos(vPos);
	}

	/// <summary>
	/// Collects the unplayed armies of the side playing. An army standing under the weather loses
	/// its action and is marked played instead. The country ids are sent to the client, and the
	/// result tells whether any army can still act.
	/// </summary>
	bool InitArmyCountryList()
	{
		MapInfo	mapInfo		= GameSingleton.Instance.GetMapInfo();
		int		nArmy		= mapInfo.ArmyArray.Length;
		int[]	armyArray	= new int[nArmy];
		int		j			= 0;
		
		if(m_HLCountry.CtryList == null)
			m_HLCountry.CtryList = new List<Country>();
		else
			m_HLCountry.CtryList.Clear();

		bool	bIsArmyTurn	= false;
		for(int i = 0; i < nArmy; ++i)
		{	
			if(mapInfo.ArmyArray[i].nSide == m_TurnSide && !mapInfo.ArmyArray[i].bAlreadyPlay)
			{
				if(mapInfo.ArmyArray[i].nMapId == mapInfo.nMeteoMapId)
				{
					mapInfo.ArmyArray[i].bAlreadyPlay = true;
					SetArmyPlayed(i, true);
				}
				else
				{
					Country c		= m_MapBoard.GetCountry(mapInfo.ArmyArray[i].nMapId);
					bIsArmyTurn		= true;
					
					c.ShowHide(true); 
					m_HLCountry.CtryList.Add(c);

					armyArray[j++] = c.m_Infos.m_nId;
				}
			}
		}

		Array.Resize(ref armyArray, j);

		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetHLCountry(armyArray);
		}

		return bIsArmyTurn;
	}

	/// <summary>
	/// Client-side counterpart: rebuilds the highlight list from ids sent by the server. An empty
	/// array leaves blinking off.
	/// </summary>
	public void SetHLList(int[] array)
	{
		if(m_HLCountry.CtryList == null)
			m_HLCountry.CtryList = new List<Country>();
		else
			m_HLCountry.CtryList.Clear();

		for(int i=0; i<array.Length; ++i)
		{
			Country c		= GetCountry(array[i]);
			
			c.ShowHide(true);
			
			m_HLCountry.CtryList.Add(c);
		}

		if(array.Length > 0)
		{
			m_HLCountry.bIsEnable	= true;
			m_HLCountry.fStartTime	= Time.time;
		}
	}

	bool IsArmyOnCountry(int nMapId)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		for(int i = 0, s = mapInfo.ArmyArray.Length; i < s; ++i)
		{
			if(mapInfo.ArmyArray[i].nSide == m_TurnSide && !mapInfo.ArmyArray[i].bAlreadyPlay && mapInfo.ArmyArray[i].nMapId == nMapId)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Every neighbour is offered, whoever occupies it. The list must already exist, as
	/// InitArmyCountryList creates it.
	/// </summary>
	bool InitMoveCountryList()
	{
		if(m_PlayingArmy.AInfo != null)
		{
			Country		start 		= GetCountry(m_PlayingArmy.AInfo.nMapId);
			int[]		CountryArray= new int[start.m_Infos.m_nNeighbourgArray.Length];
			m_HLCountry.CtryList.Clear();

			for(int i = 0; i < start.m_Infos.m_nNeighbourgArray.Length; ++i)
			{
				Country c = GetCountry(start.m_Infos.m_nNeighbourgArray[i]);
				c.ShowHide(true); 
				m_HLCountry.CtryList.Add(c);
				
				CountryArray[i] = c.m_Infos.m_nId;
			}
			
			if(m_NetBehavior == NetworkBehavior.Server)
			{
				m_NetInterface.SetHLCountry(CountryArray);
			}

			return true;
		}

		return false;
	}
    
    /// <summary>
    /// Offers the countries of the side playing that hold no army. It always returns true, and
    /// bIsEnable is set only when at least one country was found.
    /// </summary>
    bool InitNewUnitCountryList()
    {
        HideAllCountry();
        MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		m_HLCountry.CtryList.Clear();
		m_HLCountry.bIsEnable		= false;
		
		int[]	CountryArray		= new int[m_MapBoard.m_CountryList.Count];
		int		j					= 0;
		
        foreach(Country c in m_MapBoard.m_CountryList)
        {
            if(c.m_Infos.m_ArmySide == m_TurnSide && mapInfo.GetArmyOnMapId(c.m_Infos.m_nId) == ARMY_SIDE.AS_Neutral)
            {
                m_HLCountry.CtryList.Add(c);
                c.ShowHide(true);
				m_HLCountry.bIsEnable = true;
				
				CountryArray[j] = c.m_Infos.m_nId;
				j++;
            }
        }

		Array.Resize(ref CountryArray, j);
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetHLCountry(CountryArray);
		}
		
		return true;
    }

	/// <summary>
	/// Picks at random among the neighbours owned by As, or returns null when there is none.
	/// </summary>
	Country GetRetreatCountry(int nCtryId, ARMY_SIDE As)
	{
		Country[]	ctryArray	= new Country[0];
		Country		ctry		= GetCountry(nCtryId);

		for(int i = 0; i < ctry.m_Infos.m_nNeighbourgArray.Length; ++i)
		{
			Country c = GetCountry(ctry.m_Infos.m_nNeighbourgArray[i]);			
			if(c.m_Infos.m_ArmySide == As)
			{
				Array.Resize(ref ctryArray, ctryArray.Length + 1);
				ctryArray[ctryArray.Length - 1] = c;
			}
		}

		if(ctryArray.Length == 0)
			return null;

		int	j = UnityEngine.Random.Range(0, ctryArray.Length);
		return ctryArray[j];
	}

	public void UpdateGoldInfo()
	{
		GameSingleton game = GameSingleton.Instance;

		for(int i=0; i<2; ++i)
		{
			int	nMoney	= game.GetArmyMoney((ARMY_SIDE) i);
			m_ArmyGoldPopup.SetInfos(i, nMoney);
			
			if(m_NetBehavior == NetworkBehavior.Server)
				m_NetInterface.SetArmyGoldInfos(i, nMoney);
		}

		if(m_ShopPopup != null)
		{
			int money = game.GetArmyMoney(m_TurnSide);
			m_ShopPopup.UpdateItemList(money, m_TurnSide, -1);
		}
	}

	/// <summary>
	/// Packs the bonuses for the client: bit 2i is side i's Indian protection and bit 2i+1 its
	/// umbrella. South's umbrella (i = 1) sets bit 3, value 8.
	/// </summary>
	public void UpdateItemInfo()
	{
		GameSingleton game = GameSingleton.Instance;

		MapInfo mapInfo = game.GetMapInfo();
		int nItemMask = 0;
		for(int i = 0; i < 2 ; ++i)
		{
			if(mapInfo.GetBonusCount((ARMY_SIDE)i, ShopItemList.SI_IndianProtect) > 0)
			{ 
				nItemMask |= 1 << ((i * 2) & 31);
				AddBonusInfo(i, ShopItemList.SI_IndianProtect);
			}
			
			if(mapInfo.GetBonusCount((ARMY_SIDE)i, ShopItemList.SI_Umbrella) > 0)
			{
				nItemMask |= 1 << ((i * 2 + 1) & 31);
				AddBonusInfo(i, ShopItemList.SI_Umbrella);
			}
		}
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetItemInfos(nItemMask);
		}
	}

	/// <summary>
	/// Client-side decoding of the mask built above.
	/// </summary>
	public void UpdateItemInfo(int nMask)
	{
		for(int i=0; i<2; ++i)
		{
			if((nMask & (1 << i*2)) != 0)
			{ 
				AddBonusInfo(i, ShopItemList.SI_IndianProtect);
			}

			if((nMask & (1 << (i*2 + 1))) != 0)
			{
				AddBonusInfo(i, ShopItemList.SI_Umbrella);
			}
		}
	}

	/// <summary>
	/// Applies a purchase after closing the shop, which online is delayed 1 s so the item blink
	/// shows. A new unit starts placement, and bonuses are added. An umbrella is used at once when
	/// an army of the side playing is under the weather, which reactivates it. Humans then get a
	/// confirmation popup.
	/// </summary>
	public void UpdateShopping(ShopItemList Si)
	{
		GameSingleton	game		= GameSingleton.Instance;
		bool			bIsFreemiumShop = false;
		
		Debug.Log("### UpdateShopping : "+m_NetBehavior);

		if(m_NetBehavior != NetworkBehavior.None)
		{
			m_ShopPopup.SetItemBlinking(Si);
			m_NetInterface.SetItemBlinking(Si);
			StartCoroutine(CloseShopAfterTime(1.0f));
		}
		else
		{
			m_ShopPopup.ShowHide(false, false, false, game.GetArmyMoney(m_TurnSide), m_TurnSide);
			CloseShopPopup();
		}

		switch(Si)
		{
			case ShopItemList.SI_NewUnit:
				InitNewUnitCountryList();
				m_bIsForNewUnit 		= true;
				m_TurnStep				= MapTurnStep.Step_SelectMove;
				RemoveBlinkButton(m_SkipButton);
				RemoveBlinkButton(m_ShopPopup.GetShopButton());
				// The fourth argument keeps the shop's own state untouched while the unit is
				// placed.
				EnableButtons(false, false, false, m_NetBehavior != NetworkBehavior.None);
				break;
			case ShopItemList.SI_CannonAmmunition:
			case ShopItemList.SI_ShootSpeed:
			case ShopItemList.SI_LiveUp:
				game.AddBonus(m_TurnSide, Si, 1);
				break;
			case ShopItemList.SI_IndianProtect:
				AddBonusInfo((int)m_TurnSide, ShopItemList.SI_IndianProtect);
				// Jumps to the shared case so that the bonus count is added as well.
				goto case ShopItemList.SI_CannonAmmunition;
			case ShopItemList.SI_Umbrella:
				MapArmyInfo weatherArmyInfo = GetArmyByCountry(game.GetWeatherMapId());
				if(weatherArmyInfo.nId != -1 && weatherArmyInfo.AInfo.nSide == m_TurnSide)
				{

					PlaySfx(MapAudio.Aud_Bonus_04, false);
					MapInfo mapInfo = game.GetMapInfo();
					// The army under the weather gets its action back, and the weather moves
					// during the player's turn.
					mapInfo.ResetArmyPlayed(weatherArmyInfo.nId);
					SetArmyPlayed(weatherArmyInfo.nId, false);
					m_bIsWeatherInPlayerTurn = true;
					m_TurnStep = MapTurnStep.Step_SelectWeather;
					UpdateGoldInfo();
					return;
				}
				else
				{
					AddBonusInfo((int)m_TurnSide, ShopItemList.SI_Umbrella);
					goto case ShopItemList.SI_CannonAmmunition;
				}
		}

		UpdateGoldInfo();

		if(!m_MapcontrollerArray[(int)m_TurnSide].IsIA())
		{
			string		sTxt			= string.Empty;
			string		sTxtClient		= string.Empty;
			bool		bIsClientCanQuit= true;
			int 		nCount			= 0;

			MapInfo		mapInfo			= game.GetMapInfo();
			bool		bIsTacticMode	= !mapInfo.IsMiniGamesPlay();

			switch(Si)
			{
				case ShopItemList.SI_NewUnit:
					sTxt = "str_buy_unit";
					sTxtClient = "str_buy_unit_opp";
					bIsFreemiumShop = this.IsFreemiumSide(m_TurnSide);
					break;
				case ShopItemList.SI_CannonAmmunition:
					bIsClientCanQuit = false;
					nCount = game.GetBonusCount(m_TurnSide, Si);
					// The text is encoded as "key#%TOKEN%;value" for placeholder substitution. Two
					// cannon bonuses give "str_buy_cannon#%COUNT%;2".
					sTxt = "str_buy_cannon#%COUNT%;" + nCount.ToString();
					sTxtClient = "str_buy_cannon_opp#%COUNT%;" + nCount.ToString();
					break;
				case ShopItemList.SI_ShootSpeed:
					bIsClientCanQuit = false;
					nCount = game.GetBonusCount(m_TurnSide, Si);
					sTxt = (bIsTacticMode ? "str_buy_gunspeedTactic" : "str_buy_gunspeed") + "#%TIME%;" + nCount.ToString();
					sTxtClient = (bIsTacticMode ? "str_buy_gunspeedTactic_opp" : "str_buy_gunspeed_opp") + "#%TIME%;" + nCount.ToString();
					break;
				case ShopItemList.SI_LiveUp:
					bIsClientCanQuit = false;
					nCount = game.GetBonusCount(m_TurnSide, Si);
					sTxt = (bIsTacticMode ? "str_buy_extraLifeTactic" : "str_buy_extraLife") + "#%HEART%;" + nCount.ToString();
					sTxtClient = (bIsTacticMode ? "str_buy_extraLifeTactic_opp" : "str_buy_extraLife_opp") + "#%HEART%;" + nCount.ToString();
					break;
				case ShopItemList.SI_IndianProtect:
					sTxt = "str_buy_protect";
					sTxtClient = "str_buy_protect_opp";
					break;
				case ShopItemList.SI_Umbrella:
					sTxt = "str_buy_weather";
					sTxtClient = "str_buy_weather_opp";
					break;
			}
			
			int nTargetPlayer = (bIsClientCanQuit ? GameSingleton.INFOPOPUPTXT_CLIENTCANQUIT : 0) | GameSingleton.INFOPOPUPTXT_CLIENT | (m_MapcontrollerArray[(int)m_TurnSide].IsClient() ? 0 : GameSingleton.INFOPOPUPTXT_DIFFERENT) | (bIsFreemiumShop ? GameSingleton.INFOPOPUPTXT_FREEMIUM : 0);
			GameSingleton.Instance.ShowInfoTextWithOwnerAndDifferentTextForClient(true, new DelegateOnInfoBtnPress(OnShopPopupPress), sTxt, sTxtClient, nTargetPlayer);
			GameSingleton.Instance.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
			// Map_Intro holds the map until OnShopPopupPress.
			m_MapState = MapState.Map_Intro;
		}
	}

	IEnumerator	CloseShopAfterTime(float fWaitTime)
	{
		yield return new WaitForSeconds(fWaitTime);
		GameSingleton	game		= GameSingleton.Instance;

		m_ShopPopup.ShowHide(false, false, false, game.GetArmyMoney(m_TurnSide), m_TurnSide);
		CloseShopPopup();
	}

	public void AddBonusInfo(int nSide, ShopItemList Si)
	{
		m_ArmyGoldPopup.AddBonus(nSide, Si);
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.AddBonusInfo(nSide, Si);
		}
	}

	public void UseBonusInfo(int nSide, ShopItemList Si)
	{
		m_ArmyGoldPopup.UseBonus(nSide, Si);
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.UseBonusInfo(nSide, Si);
		}
	}

	public void OnShopPopupPress()
	{
		GameSingleton.Instance.ShowInfoText(false, null, string.Empty, GameSingleton.INFOPOPUPTXT_NONE);
		// Resets the controller's input timer so the dismissal does not count as idle time.
		m_MapcontrollerArray[(int)m_TurnSide].ReSetLastInputTime();
		m_MapState = MapState.Map_Play;
	}

	public bool IsNewUnit()
	{
		return m_bIsForNewUnit;
	}

	/// <summary>
	/// At game start, or when no weather country is saved, a random index from 0 to the country
	/// count minus 1 is used.
	/// </summary>
	public void InitWeather(bool bStart)
	{
		int nWeatherId = GameSingleton.Instance.GetWeatherMapId();
		if(bStart || nWeatherId == -1)
			nWeatherId = UnityEngine.Random.Range(0, m_MapBoard.m_CountryList.Count);

		SetWeather(nWeatherId);
	}

	/// <summary>
	/// The id is stored only when the weather sprite exists.
	/// </summary>
	public void SetWeather(int nId)
	{
		if(nId != -1)
		{
			Country 	start 	= GetCountry(nId);
			
			if(m_PsWeather != null)
			{
				Vector3 vPos = start.m_Infos.m_vPivot;
				vPos.y += MAP_WEATHER_OFFSET_Y;
				vPos.z = MAP_WEATHER_Z;
				m_PsWeather.transform.localPosition = vPos;
				GameSingleton.Instance.SetWeatherMapId(nId);
			}
		}
	}

	/// <summary>
	/// Fills the battle data: the defender is the other army on the country, a terrain is rolled,
	/// and an AI defender with nowhere to go is flagged as unable to retreat. The freezing battle
	/// scene plays with Trans_Battle queued behind it. It always returns false.
	/// </summary>
	public bool LaunchBattle(int nAttId, int nMapId, bool bIsFortAttack, int nMapIdFrom)
	{
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		ComputeBattleMapId(nMapId);

		GameContext gameContext 				= GameSingleton.Instance.gameContext;
		gameContext.m_BattleInfo.nArmyIdAtt 	= nAttId;
		gameContext.m_BattleInfo.nMapId 		= nMapId;
		gameContext.m_BattleInfo.nMapIdFrom 	= nMapIdFrom;
		gameContext.m_BattleInfo.nArmyIdDef 	= MapInfo.GetOtherArmyOnMapId(nMapId, nAttId);
		gameContext.m_BattleInfo.AttackerSide 	= m_TurnSide;
		gameContext.m_BattleInfo.bIsFortAttackNext = bIsFortAttack;
		gameContext.m_FromScene 				= SceneFrom.From_Map;
		// An attacker id of -1 marks a debug launch, which shows no popup.
		gameContext.m_bIsDebugLaunch			= (nAttId == -1);
		gameContext.m_BattleInfo.bIsIARetreat	= true;
		ARMY_SIDE		AISide 					= (m_TurnSide == ARMY_SIDE.AS_North) ? 
													ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;

		if(m_MapcontrollerArray[(int)AISide].IsIA())
		{
			Country retreatCountry = GetRetreatCountry(gameContext.m_BattleInfo.nMapId, AISide);

			if(retreatCountry == null)	// Intelligence Artificielle
			{
				gameContext.m_BattleInfo.bIsIARetreat = false;
			}
		}
		
		m_TransitionToPlayAfterScene = TransitionType.Trans_Battle;
		PlayScene(Sce_Type.Sce_Battle, true);

		if(!gameContext.m_bIsDebugLaunch)
		{
			MapArmyInfo att;
			att = new MapArmyInfo();
			att.AInfo = GameSingleton.Instance.GetMapInfo().ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].GetClone();
            // The attacker popup shows the army at the country it came from.
            att.AInfo.nMapId = gameContext.m_BattleInfo.nMapIdFrom;
			att.nId = gameContext.m_BattleInfo.nArmyIdAtt;
			ShowBattleArmyInfoPopup(true, true, att);
		}

		return false;
	}

	/// <summary>
	/// Returns the army of side As on the country, or nDefault when there is none or it belongs to
	/// the other side.
	/// </summary>
	public int GetArmyOnFortAttack(int nMapId, ARMY_SIDE As, int nDefault)
	{
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		int nArmyId = MapInfo.GetArmyId(nMapId);

		if(nArmyId != -1)
		{
			if(MapInfo.ArmyArray[nArmyId].nSide == As)
			{
				return nArmyId;
			}
		}
	
		return nDefault;
	}

	/// <summary>
	/// Same pattern as LaunchBattle for a fort, with Trans_FortAttack queued after the scene. It
	/// always returns false, so OnEndTempoMove goes on after calling it.
	/// </summary>
	public bool LaunchFortAttack(int nAttId, int nMapId, int nMapIdFrom)
	{
		GameContext		gameContext					= GameSingleton.Instance.gameContext;
		gameContext.m_FromScene 					= SceneFrom.From_Map;
		gameContext.m_FortInfo.AttackerSide 		= m_TurnSide;
		gameContext.m_FortInfo.nMapIdFrom			= nMapIdFrom;
		gameContext.m_FortInfo.nMapId				= nMapId;
		gameContext.m_FortInfo.nArmyIdAtt			= nAttId;
		gameContext.m_bIsDebugLaunch				= (nAttId == -1);

		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetFortInfo(gameContext.m_FortInfo.AttackerSide, gameContext.m_bIsDebugLaunch);
		}
		
		m_TransitionToPlayAfterScene = TransitionType.Trans_FortAttack;
		PlayScene(Sce_Type.Sce_FortAttack, true);

		if(!gameContext.m_bIsDebugLaunch)
		{
			MapArmyInfo att;
			att = new MapArmyInfo();
			att.AInfo = GameSingleton.Instance.GetMapInfo().ArmyArray[gameContext.m_FortInfo.nArmyIdAtt].GetClone();
            att.AInfo.nMapId = gameContext.m_FortInfo.nMapIdFrom;
			att.nId = gameContext.m_FortInfo.nArmyIdAtt;
			ShowBattleArmyInfoPopup(true, true, att);
		}
		
		return false;		

	}

	/// <summary>
	/// Tactic-mode fort result: success when the chance exceeds a uniform roll. With chance 0.6, a
	/// roll of 0.45 completes the capture and 0.7 fails it.
	/// </summary>
	public void ResolveFortAttack()
	{	
		GameContext gameContext 			= GameSingleton.Instance.gameContext;
		gameContext.m_FromScene				= SceneFrom.From_Fort;
	
		float fChance 						= GetChanceToAttackSuccess(true);
		float fValue 						= UnityEngine.Random.Range(0.0f, 1.0f);
		gameContext.m_FortInfo.Fr			= (fChance > fValue) ? FortResult.FR_Att_Complete : FortResult.FR_Att_Defeat;
		
		LaunchAttackPopup(gameContext.m_FortInfo.AttackerSide, fChance, fValue);
		
		m_MapState							= MapState.Map_AttackResolution;
		m_TempoTime							= -1.0f;
	}

	/// <summary>
	/// Success chance of a fort or train attack. It starts at 0.5, adds the attacker's difficulty
	/// term and removes the defender's, adds 0.1 per attacker speed bonus and removes 0.1 per
	/// defender life bonus, then adds a strength term and clamps the result to 0.1..0.9. The
	/// difficulty arrays accept difficulties 0 to 2.
	/// </summary>
	public float GetChanceToAttackSuccess(bool bFortAttack)
	{
		float[]		DifficultyChance		= new float[3] {
																-0.1f,
																0.0f,
																0.1f
															};
		float[]		StrengthChance		= new float[4] {
																-0.3f,
																0.0f,
                                                                0.2f,
                                                                0.5f,
															};
		float		fAttackBonus		= 0.1f;
		float		fDefenseBonus		= 0.1f;
		GameContext gameContext			= GameSingleton.Instance.gameContext;
		MapInfo		mapInfo				= GameSingleton.Instance.GetMapInfo();
		float		fPercent			= 0.5f;
		int			diff				= (int)((m_TurnSide == ARMY_SIDE.AS_North) ? mapInfo.NorthDifficulty : mapInfo.SouthDifficulty);
		int			odiff				= (int)((m_TurnSide != ARMY_SIDE.AS_North) ? mapInfo.NorthDifficulty : mapInfo.SouthDifficulty);
		
		// A train attacker is the side not playing, so the difficulties are swapped and SideUse
		// becomes that side.
		if(!bFortAttack)
		{
			int tmp = diff;
			diff = odiff;
			odiff = tmp;
		}

		fPercent			+= DifficultyChance[diff];
		fPercent			-= DifficultyChance[odiff];
		ARMY_SIDE SideUse	= bFortAttack ? m_TurnSide : ((m_TurnSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North);
		int nAmmoBonus		= mapInfo.GetBonusCount(SideUse, ShopItemList.SI_ShootSpeed);
		int nLifeBonus		= mapInfo.GetBonusCount((SideUse == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North, ShopItemList.SI_LiveUp);
		Debug.Log("### nAttackBonus : "+nAmmoBonus+" Def bonus : "+nLifeBonus);
		
		fPercent += nAmmoBonus * fAttackBonus - nLifeBonus * fDefenseBonus;
		
		int nArmy 	= bFortAttack ? gameContext.m_FortInfo.nArmyIdAtt : gameContext.m_TrainInfo.nArmyIdAtt;
		int s		= mapInfo.ArmyArray[nArmy].GetArmyStrength();
		
		int refStrength	= ArmyInfo.GetStandardArmyStrength();
		
		float fRatio = (float)s/(float)refStrength;
		float fPos = 0;
		
		// Piecewise linear in strength / standard strength: 0 gives -0.3, 1 gives 0, 2 gives 0.2,
		// 3 gives 0.5, and above 3 it extrapolates. Equal difficulties, no bonuses and a ratio of
		// 1.5 give 0.5 + 0.1 = 0.6.
		if(fRatio < 1)
			fPos = StrengthChance[0] + fRatio * (StrengthChance[1] - StrengthChance[0]);
		else if(fRatio < 2)
		{
			fRatio -= 1;
			fPos = StrengthChance[1] + fRatio * (StrengthChance[2] - StrengthChance[1]);
		}
		else
		{
			fRatio -= 2;
			fPos = StrengthChance[2] + fRatio * (StrengthChance[3] - StrengthChance[2]);
		}
		
		fPercent += fPos;
		fPercent			= Mathf.Clamp(fPercent, 0.1f, 0.9f);
		
		return fPercent;
	}

	/// <summary>
	/// Tactic-mode train result, rolled like the fort. The mask is cleared so that the button check
	/// does not see a pending rail move.
	/// </summary>
	public void ResolveTrainAttack()
	{
		GameContext gameContext 				= GameSingleton.Instance.gameContext;
		gameContext.m_FromScene					= SceneFrom.From_Train;
		StopScene();
		StopSfx();
		m_MoveInfo.nDestinationInfoMask			= 0;

		float fChance 							= GetChanceToAttackSuccess(false);
		float	fValue 							= UnityEngine.Random.Range(0.0f, 1.0f);
		gameContext.m_TrainInfo.Tr				= (fChance > fValue) ? TrainResult.TR_Att_Complete : TrainResult.TR_Att_Defeat;

		PlaySfx(MapAudio.Aud_Battle, true);
		LaunchAttackPopup(gameContext.m_TrainInfo.AttackerSide, fChance, fValue);
		
		m_MapState								= MapState.Map_AttackResolution;
		m_TempoTime								= -1.0f;
	}

	public void LaunchAttackPopup(ARMY_SIDE As, float fChance, float fValue)
	{
		if(m_AttackPopup != null)
		{
			m_AttackPopup.Init(As, fChance, fValue);
		}
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.ShowAttackPopup(true, As, fChance, fValue);
		}
	}

	/// <summary>
	/// Resolves a battle in rounds. The weights 0.9, 1.0 and 1.1 scale losses by difficulty.
	/// Strengths are written back, and Map_BattleResolution animates the outcome.
	/// </summary>
	public void ResolveBattle()
	{
		Debug.Log("#### ResolveBattle ");
		float	fMin 			= 0.0f;
		float	fMax 			= 0.3f;	// Chance de tuer 1 unité d'un escadron
		float[] WeightArray		= new float[3] {0.9f, 1.0f, 1.1f};
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_FromScene = SceneFrom.From_Battle;
		
		MapInfo	MapInfo			= GameSingleton.Instance.GetMapInfo();
		int diffAtt 			= (int)((m_TurnSide == ARMY_SIDE.AS_North) ? MapInfo.NorthDifficulty : MapInfo.SouthDifficulty);
		int diffDef 			= (int)((m_TurnSide != ARMY_SIDE.AS_North) ? MapInfo.NorthDifficulty : MapInfo.SouthDifficulty);

		int a 					= MapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].GetArmyStrength();
		int d 					= MapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef].GetArmyStrength();
		
		float fRatio 			= (float)a / (float)d;
		float fRatioTemp 		= fRatio;

		// Rounds continue until the strength ratio halves or doubles from its start, or a side
		// reaches 0. A round may take from the defender up to 30% of the attacker's strength times
		// its weight, and from the attacker likewise, with at least 1 each.
		while(fRatioTemp > fRatio / 2 && fRatioTemp < fRatio * 2 && a > 0 && d > 0)
		{
			int nAttDeath 		= Mathf.Max(1, (int)(UnityEngine.Random.Range(fMin, fMax) * a * WeightArray[diffAtt]));
			int nDefDeath 		= Mathf.Max(1, (int)(UnityEngine.Random.Range(fMin, fMax) * d * WeightArray[diffDef]));
			a 					= Mathf.Max(0, a - nDefDeath);
			d 					= Mathf.Max(0, d - nAttDeath);
			fRatioTemp 			= (float)a / (float)d;
		}
		
        // a = 0 is an attacker defeat and d = 0 a defender defeat. Otherwise a halved ratio sends
        // the attacker back, and a doubled one the defender.
        if(a == 0)
        {
			gameContext.m_BattleInfo.Br = BattleResult.BR_Att_Defeat;
        }
        else if(d == 0)
        {
			gameContext.m_BattleInfo.Br = BattleResult.BR_Def_Defeat;
		}
		else if(fRatioTemp <= fRatio / 2)
		{
			gameContext.m_BattleInfo.Br = BattleResult.BR_Att_Retreat;
		}
        else
        {
			gameContext.m_BattleInfo.Br = BattleResult.BR_Def_Retreat;
        }

		ArmyRegimentInfo RegimentInfo = MapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].SetArmyStrength(a);
		MapInfo.UpdateArmy(gameContext.m_BattleInfo.nArmyIdAtt, RegimentInfo);
		RegimentInfo = MapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef].SetArmyStrength(d);
		MapInfo.UpdateArmy(gameContext.m_BattleInfo.nArmyIdDef, RegimentInfo);

		PlayArmySizeAnim(gameContext.m_BattleInfo.nArmyIdAtt);
		PlayArmySizeAnim(gameContext.m_BattleInfo.nArmyIdDef);

		m_MapState = MapState.Map_BattleResolution;
		m_TempoTime = -1.0f;
	}

	/// <summary>
	/// The first frame loads the final armies into the popups. Bars animate over END_BATTLE_TIME,
	/// then the result animations play once. After END_BATTLE_TEMPO_TIME more, the popups close and
	/// UpdateFromLastScene applies the result.
	/// </summary>
	public void UpdateBattleResolution()
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		ArmyInfo	info = new ArmyInfo();
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		
		if(m_TempoTime == -1.0f)
		{
			m_TempoTime 	= Time.time;
			m_bResultAnimShown = false;

			info = MapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt];
			SetEndArmyInfo(0, info);
			info = MapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef];
			SetEndArmyInfo(1, info);
		}
		else
		{
			float	fTime			= Time.time - m_TempoTime;
			if(fTime > END_BATTLE_TIME + END_BATTLE_TEMPO_TIME)
			{
				m_TempoTime 	= -1.0f;
				MapArmyInfo defender;
				defender = new MapArmyInfo();
				ShowBattleArmyInfoPopup(false, true, defender);
				ShowBattleArmyInfoPopup(false, false, defender);
				
				StopSfx(-1);
			
				m_MapState		= MapState.Map_Play;

				ResumeButtonsAfterTaticResolution();
				UpdateFromLastScene();

			}
			else
			{
				float fCoeff = Mathf.Clamp(fTime / END_BATTLE_TIME, 0.0f, 1.0f);

				if(fCoeff >= 1.0f && !m_bResultAnimShown)		
				{
					m_bResultAnimShown = true;
					info = MapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt];
					if(info.GetArmyStrength() == 0)
					{
						SetArmyInfoResultAnim(0, ArmyInfoPopup.BattleResult.Defeat);
					}
					else if(gameContext.m_BattleInfo.Br == BattleResult.BR_Att_Retreat)
					{
						SetArmyInfoResultAnim(0, ArmyInfoPopup.BattleResult.Retreat);
					}
					else
					{
						SetArmyInfoResultAnim(0, ArmyInfoPopup.BattleResult.Win);
					}
					
					info = MapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef];
					if(info.GetArmyStrength() == 0)
					{
						SetArmyInfoResultAnim(1, ArmyInfoPopup.BattleResult.Defeat);
					}
					else if(gameContext.m_BattleInfo.Br == BattleResult.BR_Def_Retreat)
					{
						SetArmyInfoResultAnim(1, ArmyInfoPopup.BattleResult.Retreat);
					}
					else
					{
						SetArmyInfoResultAnim(1, ArmyInfoPopup.BattleResult.Win);
					}

					PlaySfx (MapAudio.Aud_MexExplode, false);

				}
				
				for(int i=0; i<2; ++i)
				{
					UpdateArmyInfoAnim(i, fCoeff);
				}
			}
			
		}
	}

	/// <summary>
	/// Same timing for fort and train attacks. The animation shows the AttackPopup's own outcome,
	/// and at the end the winner's statistic is recorded, except on a client.
	/// </summary>
	public void UpdateAttackResolution()
	{
		if(m_TempoTime == -1.0f)
		{	
			m_TempoTime 			= Time.time;
			m_bResultAnimShown		= false;
		}
		else
		{
			float	fTime	= Time.time - m_TempoTime;
			
			if(fTime > END_ATTACK_TIME + END_ATTACK_TEMPO_TIME)
			{
				m_TempoTime 	= -1.0f;
				
				MapArmyInfo		defender;
				defender = new MapArmyInfo();

				ShowBattleArmyInfoPopup(false, true, defender);
				ShowBattleArmyInfoPopup(false, false, defender);

				StopSfx(-1);
				
				if(m_AttackPopup != null)
				{
					m_AttackPopup.ShowHide(false);
				}
				
				if(m_NetBehavior == NetworkBehavior.Server)
				{
					m_NetInterface.ShowAttackPopup(false, ARMY_SIDE.AS_Neutral, 0, 0);
				}
				
				if(m_NetBehavior != NetworkBehavior.Client)
				{
					GameSingleton 	game 		= GameSingleton.Instance;
					GameContext		gameContext = game.gameContext;
					MapInfo 		MapInfo 	= game.GetMapInfo();
					
					if(gameContext.m_FromScene == SceneFrom.From_Train)
					{
						MapInfo.AddPlayerInfo((gameContext.m_TrainInfo.Tr == TrainResult.TR_Att_Complete) ? 
						                      (int)gameContext.m_TrainInfo.AttackerSide :
						                      ((gameContext.m_TrainInfo.AttackerSide == ARMY_SIDE.AS_North) ?
						                       (int)ARMY_SIDE.AS_South : (int)ARMY_SIDE.AS_North),
						                      PlayerInfo.InfoType.TrainWin, 1);
					}
					else
					{
						MapInfo.AddPlayerInfo((gameContext.m_FortInfo.Fr == FortResult.FR_Att_Complete) ? 
						                      (int)gameContext.m_FortInfo.AttackerSide :
						                      ((gameContext.m_FortInfo.AttackerSide == ARMY_SIDE.AS_North) ?
						                       (int)ARMY_SIDE.AS_South : (int)ARMY_SIDE.AS_North),
						                      PlayerInfo.InfoType.FortWin, 1);
					}
				}

				m_MapState		= MapState.Map_Play;
				
				ResumeButtonsAfterTaticResolution();
				UpdateFromLastScene();
			}
			else
			{
				float fCoeff = Mathf.Clamp(fTime / END_ATTACK_TIME, 0.0f, 1.0f);

				if(fCoeff >= 1.0f && !m_bResultAnimShown)
				{
					m_bResultAnimShown = true;
					
					bool bSuccess = false;
					if(m_AttackPopup != null)
					{
						bSuccess = m_AttackPopup.IsSuccess();
					}

					if(bSuccess)
					{
						SetArmyInfoResultAnim(0, ArmyInfoPopup.BattleResult.Win);
						SetArmyInfoResultAnim(1, ArmyInfoPopup.BattleResult.Defeat);
					}
					else
					{
						SetArmyInfoResultAnim(0, ArmyInfoPopup.BattleResult.Defeat);
						SetArmyInfoResultAnim(1, ArmyInfoPopup.BattleResult.Win);
					}

					PlaySfx (MapAudio.Aud_MexExplode, false);

				}
				
				if(m_AttackPopup != null)
				{
					m_AttackPopup.SetAnimTime(fCoeff);
					if(m_NetBehavior == NetworkBehavior.Server)
					{
						m_NetInterface.UpdateAttackInfo(fCoeff);
					}
				}
			}
		}
	}

	public void SetEndArmyInfo(int nId, ArmyInfo info)
	{
		m_ArmyInfoPopupArray[nId].SetEndInfo(info);

		Debug.Log(" SetEndArmyInfo : "+nId+" ## "+info.nMapId+" ## "+info.nSide+" ## "+info.nInf);
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetEndArmyInfo(nId, info);
		}
	}
	
	public void SetArmyInfoResultAnim(int nId, ArmyInfoPopup.BattleResult BResult)
	{
		m_ArmyInfoPopupArray[nId].SetBattleResultAnim(BResult);

		Debug.Log(" SetArmyInfoResultAnim : "+nId+" ## "+BResult);
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetArmyInfoResultAnim(nId, (int)BResult);
		}
	}

	public void UpdateArmyInfoAnim(int nId, float fCoeff)
	{
		m_ArmyInfoPopupArray[nId].UpdateInfos(fCoeff);
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.UpdateArmyInfoAnim(nId, fCoeff);
		}
	}

	public void LaunchTrainAttack()
	{
		LaunchTrainAttack(false);
	}

	/// <summary>
	/// Stores the ambush point. A debug launch plays the scene itself and makes the side playing
	/// the attacker, while MoveTrain has already played the scene in a normal run.
	/// Trans_TrainAttack is queued after the scene.
	/// </summary>
	public void LaunchTrainAttack(bool bIsDebug)
	{
		GameContext gameContext 			= GameSingleton.Instance.gameContext;
		gameContext.m_FromScene 			= SceneFrom.From_Map;
		gameContext.m_bIsDebugLaunch		= bIsDebug;
		gameContext.m_TrainInfo.vAttackPoint = m_MoveInfo.vEnd;

		if(bIsDebug)
		{
			PlayScene(Sce_Type.Sce_TrainAttack, true);
			gameContext.m_TrainInfo.AttackerSide = m_TurnSide;
		}
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetAttInfo(gameContext.m_TrainInfo.AttackerSide, gameContext.m_bIsDebugLaunch);
		}

		m_TransitionToPlayAfterScene 			= TransitionType.Trans_TrainAttack;

		if(!gameContext.m_bIsDebugLaunch)
		{
			MapArmyInfo att;
			att = new MapArmyInfo();
			att.AInfo = GameSingleton.Instance.GetMapInfo().ArmyArray[gameContext.m_TrainInfo.nArmyIdAtt].GetClone();
			att.nId = gameContext.m_TrainInfo.nArmyIdAtt;
			ShowBattleArmyInfoPopup(true, true, att);
		}
	}

	/// <summary>
	/// Steps through the board's events after South's turn. Each event picks a country: -1 skips
	/// it, otherwise an announcing transition plays first and the event starts when it ends. Later
	/// frames update the event until it reports that it is done.
	/// </summary>
	public void PlayEvent()
	{
		MapEvent[] eventArray = m_MapBoard.GetEventArray();
		
		if(m_nActualEvent == -1 || m_bIsEventEnded)
		{
			m_bIsEventEnded = false;
			m_nActualEvent ++;
			MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
			int nShift = 0;
			// Attack disabled (nShift 1) jumps from index 0 to 2. Reinforcement disabled (2) skips
			// the last event. Both disabled (3) ends the sequence at once. Index 2 is announced
			// with the reinforcement transition.
			nShift |= mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Attack) ? 0 : 1;
			nShift |= mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Renfort) ? 0 : 2;
			switch(nShift)
			{
			case 3: 
				m_nActualEvent = eventArray.Length;
				break;
			case 1:
				if(m_nActualEvent == 0)
					m_nActualEvent = 2;
				break;
			case 2:
				if(m_nActualEvent == eventArray.Length - 1)
					m_nActualEvent = eventArray.Length;
				break;
			}
			if(m_nActualEvent >= eventArray.Length)
			{
				m_nActualEvent 							= -1;
				m_TurnStep								= MapTurnStep.Step_EndTurn;
			}
			else
			{
				m_nEventMapId = eventArray[m_nActualEvent].ComputeMapEvent(this);
					
				if(m_nEventMapId == -1)
				{
					m_bIsEventEnded = true;
					return;
				}

				Country c = GetCountry(m_nEventMapId);
				Vector2 v = (Vector2)c.m_Infos.m_vPivot;
				ARMY_SIDE side = c.m_Infos.m_ArmySide;
				eventArray[m_nActualEvent].SetMapEventMapId(side, m_nEventMapId, v);
				if(m_NetBehavior == NetworkBehavior.Server)
					m_NetInterface.InitMapEvent(side, m_nActualEvent, m_nEventMapId, v);

				m_bPlayEventAfterTransition = true;

				if(m_nActualEvent != 2)
				{
					SetTransition(TransitionType.Trans_IndianAttk, eventArray[m_nActualEvent].m_bIsSingular);
				}
				else
				{
					SetTransition(TransitionType.Trans_Renfort);
				}
			}
		}
		else if(eventArray[m_nActualEvent].UpdateMapEvent(this, false))
		{
			m_bIsEventEnded = true;
			
			if(m_NetBehavior == NetworkBehavior.Server)
				m_NetInterface.StopMapEvent();
		}
	}

	/// <summary>
	/// Client-side setup of an event sent by the server.
	/// </summary>
	public void InitMapEvent(ARMY_SIDE As, int EventId, int nMapEventId, Vector2 vPos)
	{
		MapEvent[] eventArray = m_MapBoard.GetEventArray();
		m_nActualEvent = EventId;
		eventArray[m_nActualEvent].SetMapEventMapId(As, nMapEventId, vPos);
	}

	public void PlayMapEvent(bool bLoop)
	{
		MapEvent[] eventArray = m_MapBoard.GetEventArray();
		eventArray[m_nActualEvent].Play(bLoop);
		m_ClientInfo.bPlayMapEvent = true;
	}

	public void StopMapEvent()
	{
		m_ClientInfo.bPlayMapEvent = false;
	}

	public bool IsMapAttackAvoid()
	{
		return m_bIsMapAttackAvoid;
	}
	
	public int GetActualEvent()
	{
		return m_nActualEvent;
	}
	
	public int GetEventMapId()
	{
		return m_nEventMapId;
	}

	/// <summary>
	/// The army on the event country loses one configured batch of each unit type, or is deleted
	/// when nothing is left. An Indian protection bonus is spent instead when available. With art
	/// 2, cav 4, inf 6 and batches 1, 2, 3, the army keeps 1, 2, 3.
	/// </summary>
	public void ResolveEventAttack()
	{
		GameConfig		gameConfig		= GameSingleton.Instance.gameConfig;
		MapInfo 		MapInfo 		= GameSingleton.Instance.GetMapInfo();
		MapArmyInfo		defender		= GetArmyByCountry(m_nEventMapId);
		MapEvent[] eventArray = m_MapBoard.GetEventArray();
		bool bIsSingular = eventArray[m_nActualEvent].m_bIsSingular;
		if(defender.nId != -1)
		{
			m_bIsMapAttackAvoid = false;
			if(!GameSingleton.Instance.AddBonus(defender.AInfo.nSide, ShopItemList.SI_IndianProtect, -1))
			{	   
				ArmyRegimentInfo RegimentInfo;
				RegimentInfo.nArt = Mathf.Max(0, defender.AInfo.nArt - gameConfig.BattleArtUnitsCount);
				RegimentInfo.nCav = Mathf.Max(0, defender.AInfo.nCav - gameConfig.BattleCavUnitsCount);
				RegimentInfo.nInf = Mathf.Max(0, defender.AInfo.nInf - gameConfig.BattleInfUnitsCount);

				if(RegimentInfo.nArt > 0 || RegimentInfo.nCav > 0 || RegimentInfo.nInf > 0)
				{
					MapInfo.UpdateArmy(defender.nId, RegimentInfo);
					PlayArmySizeAnim(defender.nId);
				}
				else
				{
					MapInfo.DeleteArmy(defender.nId);
					DeleteArmy(defender.nId, true);
				}
			}
			else
			{
				m_bIsMapAttackAvoid = true;
				UseBonusInfo((int)defender.AInfo.nSide, ShopItemList.SI_IndianProtect);
				PlaySfx(MapAudio.Aud_Bonus_05, false);
			}
			
			SetTransition(TransitionType.Trans_IndianResult, bIsSingular);
		}
	}

	/// <summary>
	/// The army on the event country gains one batch per type, capped at three batches. Inf 8 with
	/// batch 3 becomes min(9, 11) = 9. An empty country gets a new army for its owner.
	/// </summary>
	public void ResolveRenfort()
	{
		GameConfig		gameConfig		= GameSingleton.Instance.gameConfig;
		MapInfo 		MapInfo 		= GameSingleton.Instance.GetMapInfo();
		MapArmyInfo		defender		= GetArmyByCountry(m_nEventMapId);

		if(defender.nId != -1)
		{
			ArmyRegimentInfo RegimentInfo;
			RegimentInfo.nArt = Mathf.Min(3 * gameConfig.BattleArtUnitsCount, defender.AInfo.nArt + gameConfig.BattleArtUnitsCount);
			RegimentInfo.nCav = Mathf.Min(3 * gameConfig.BattleCavUnitsCount, defender.AInfo.nCav + gameConfig.BattleCavUnitsCount);
			RegimentInfo.nInf = Mathf.Min(3 * gameConfig.BattleInfUnitsCount, defender.AInfo.nInf + gameConfig.BattleInfUnitsCount);
			
			MapInfo.UpdateArmy(defender.nId, RegimentInfo);
			PlayArmySizeAnim(defender.nId);
			CheckBigArmy(defender.AInfo.nSide);

		}
		else
		{
			AddArmy(m_nEventMapId, MapInfo.GetCountrySide(m_nEventMapId));
		}
		
		SetTransition(TransitionType.Trans_RenfortSuccess);
	}

	/// <summary>
	/// HighLightCountry is a struct, so this returns a copy, but the copy's CtryList is the same
	/// list object.
	/// </summary>
	public HighLightCountry GetHighLightCountry()
	{
		return m_HLCountry;
	}

	public ShopPopup GetShopPopup()
	{
		return m_ShopPopup;
	}

	/// <summary>
	/// When death anim 1 finishes, the object is destroyed and the end test runs. A fort attack
	/// waiting behind the battle then starts unless the game has ended.
	/// </summary>
	public void OnArmyAnimEvent(SpriteBase sprt)
	{
		int nAnimId = sprt.CurAnimIndex;

		if(nAnimId == 1)
		{
			if(m_NetBehavior == NetworkBehavior.None)
				Destroy(sprt.gameObject);
			else
				Network.Destroy(sprt.gameObject.GetComponent<NetworkView>().viewID);
				
			CheckGameEnded();
			
			if(m_bIsFortAttack && !m_bIsGameEnded)
			{
				m_bIsFortAttack = false;
				GameContext	gameContext	= GameSingleton.Instance.gameContext;
				int armyId = GetArmyOnFortAttack(gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.AttackerSide, gameContext.m_BattleInfo.nArmyIdAtt);
				LaunchFortAttack(armyId, gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.nMapIdFrom);
			}
		}
	}

	/// <summary>
	/// Sets one bit per side that is still in the game: it has an army, or else a train, or else
	/// enough gold for the cheapest bonus plus a country. ret 3 means both sides are alive.
	/// Otherwise the end screen data is filled and the map waits in Map_Tempo before EndGame.
	/// </summary>
	public void CheckGameEnded()
	{
		GameSingleton game = GameSingleton.Instance;
		MapInfo mapInfo = game.GetMapInfo();
		int len = mapInfo.ArmyArray.Length;
		int ret = 0;
		for(int i = 0 ; i < len; i++)
		{
			// Side value 0 sets bit 1 and side value 1 sets bit 2.
			ret |= 1 << ((int)mapInfo.ArmyArray[i].nSide & 31);
		}

		if(ret != 3)
		{
			ret |= m_MapBoard.HasTrain(ARMY_SIDE.AS_North) ? 1 : 0;
			ret |= m_MapBoard.HasTrain(ARMY_SIDE.AS_South) ? 2 : 0;
		}

		if(ret != 3)
		{			
			GameConfig gameConfig= GameSingleton.Instance.gameConfig;
			int nMinMoney = gameConfig.MapBonusInfoArray[0].nPrice;

			for(int i = 0; i < 2 ; i++)
			{
				int nMoney = game.GetArmyMoney((ARMY_SIDE)i);
				bool bHasArmyAcountry = mapInfo.HasArmyAcountry((ARMY_SIDE)i);
				ret |= (nMoney >= nMinMoney && bHasArmyAcountry) ? 1 << (i & 31) : 0;
			}
		}

		if(ret != 3)
		{
			GameContext gameContext = GameSingleton.Instance.gameContext;
			gameContext.m_FromScene = SceneFrom.From_Menu;
			m_bIsGameEnded = true;
			bool bIsIA1 = m_MapcontrollerArray[0].IsIA() || m_MapcontrollerArray[0].IsClient();
			bool bIsIA2 = m_MapcontrollerArray[1].IsIA() || m_MapcontrollerArray[1].IsClient();
			// ret 1 is a North victory and ret 2 a South one, seen from the local human. With
			// North AI or remote and South local, ret 1 shows as a South defeat. ret 0 is a defeat
			// for every side.
			switch(ret)
			{
				case 0: 
					gameContext.m_EndInfo.bIsWin = false;
					if(bIsIA1 && !bIsIA2)
						gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_South;
					else
						gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_North;
					break;
				case 1: 
					if(bIsIA1 && !bIsIA2)
					{
						gameContext.m_EndInfo.bIsWin 		= false;
						gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_South;
					}
					else
					{
						gameContext.m_EndInfo.bIsWin 		= true;
						gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_North;
					}
					break;
				case 2: 
					if(!bIsIA2 || bIsIA1)
					{
						gameContext.m_EndInfo.bIsWin = true;
						gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_South;
					}
					else
					{	
						gameContext.m_EndInfo.bIsWin = false;
						gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_North;
					}
					break;
			}
			gameContext.m_EndInfo.Diff			= (gameContext.m_EndInfo.ArmySide == ARMY_SIDE.AS_North) ? mapInfo.NorthDifficulty : mapInfo.SouthDifficulty;
			gameContext.m_EndInfo.nMonths		= game.GetWarTime();
			gameContext.m_EndInfo.nRailStationcount 			= new int[2];
			
			for(int i = 0; i < 2 ; i++)
			{
				gameContext.m_EndInfo.nRailStationcount[i] = GetRailStationCountAbs((ARMY_SIDE)i);
			}
			
			
			if(m_NetBehavior == NetworkBehavior.Server)
			{
				// The client receives the mirror image: the opposite result, side and difficulty.
				m_NetInterface.SetEndParamters(!gameContext.m_EndInfo.bIsWin, (gameContext.m_EndInfo.ArmySide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North , (gameContext.m_EndInfo.ArmySide == ARMY_SIDE.AS_North) ? mapInfo.SouthDifficulty : mapInfo.NorthDifficulty , gameContext.m_EndInfo.nMonths);
			}
			
			if(m_TransitionPopup && m_bShowTransition)
				m_TransitionPopup.ShowHide(false);

			m_MapState = MapState.Map_Tempo;
			m_TempoTime = -1;
		}
	}

	public int[] GetNotOwnRailStation(ARMY_SIDE As)
	{
		return m_MapBoard.GetNotOwnRailStation(As);
	}
	
	public int[] GetOpponentArray(ARMY_SIDE As)
	{
		return GetOpponentArrayWithoutCountry(As, -1);
	}

	public int[] GetTreasuresCountry()
	{
		if(TreasureMng != null)
			return TreasureMng.GetTreasuresCountry();

		return new int[0];
	}

	public int[] GetOpponentArrayWithoutCountry(ARMY_SIDE As, int nForbidCountry)
	{
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		List<int> 	OpponentArray 	= new List<int>();

		for(int i = 0; i < MapInfo.ArmyArray.Length; ++i)
		{
			if(MapInfo.ArmyArray[i].nSide != As && MapInfo.ArmyArray[i].nMapId != nForbidCountry)
			{
				OpponentArray.Add(MapInfo.ArmyArray[i].nMapId);
			}
		}
		
		return OpponentArray.ToArray();
	}
	
	public int[] GetOpponentCountryArray(ARMY_SIDE As)
	{
		MapInfo MapInfo 		= GameSingleton.Instance.GetMapInfo();
		List<int> 	OpponentArray 	= new List<int>();

		foreach(OccupiedCountry c in MapInfo.OccupiedCountryList)
		{
			if(c.nSide != As)
			{
				OpponentArray.Add(c.nId);
			}
		}
		
		return OpponentArray.ToArray();
	}

	/// <summary>
	/// A unit being placed already counts for the side playing.
	/// </summary>
	public int GetArmyCount(ARMY_SIDE As)
	{
		MapInfo MapInfo 	= GameSingleton.Instance.GetMapInfo();
		int count = 0;

		for(int i = 0; i < MapInfo.ArmyArray.Length; ++i)
		{
			if(MapInfo.ArmyArray[i].nSide == As)
			{
				count++;
			}
		}

		if(As == m_TurnSide && m_bIsForNewUnit)
			count++;
		
		return count;
	}
	
	public int[] Pathfinding(int nStart, int nEnd, ARMY_SIDE As, int PathPreference)
	{
		return m_MapBoard.Pathfinding(nStart, nEnd, As, PathPreference);
	}

	/// <summary>
	/// Drops the countries holding an army of the other side. If that removes them all, the
	/// original array is returned.
	/// </summary>
	public Country[] RemoveEnnemyCountry(ARMY_SIDE As, Country[] countryArray)
	{
		List<Country>	CtryList 	= new List<Country>();
		MapInfo			MapInfo 	= GameSingleton.Instance.GetMapInfo();
		int				nArmyId		= -1;

		foreach(Country CtryDest in countryArray)
		{
			ARMY_SIDE		eDefArmySide		= MapInfo.GetArmyOnMapId(CtryDest.m_Infos.m_nId, ref nArmyId);
			
			if(eDefArmySide == ARMY_SIDE.AS_Neutral || eDefArmySide == As)
			{
				CtryList.Add(CtryDest);
			}
		}

		Country[] retCtryList = CtryList.ToArray();

		if(retCtryList.Length == 0)
			return countryArray;

		return retCtryList;
	}
	
	public void OnInfoPopupPress()
	{
		GameSingleton.Instance.ShowInfoText(false, null, string.Empty, GameSingleton.INFOPOPUPTXT_NONE);
		PlaySfx(MapAudio.Aud_Btn, false);
		m_MapState = MapState.Map_Play;
		// After the game has ended, dismissing the popup reloads the Map scene.
		if(m_bIsGameEnded)
		{
			Application.LoadLevel("Map");
		}
	}

	/// <summary>
	/// Offline, the skip applies directly. A server ignores it during the client's turn, and a
	/// client forwards the press to the server, which applies it through OnClientSkipButtonPress.
	/// </summary>
	public void OnSkipButtonPress(IUIObject obj)
	{
		PlaySfx(MapAudio.Aud_Btn, false);
		if(m_NetBehavior == NetworkBehavior.None)
		{
			PlaySkipAction();
		}
		else if(m_NetBehavior == NetworkBehavior.Server)
		{
			if(!m_MapcontrollerArray[(int)m_TurnSide].IsClient())
			{				
				PlaySkipAction();
			}
		}
		else
		{
			m_NetInterface.OnSkipButtonPress();
		}
	}

	public void OnClientSkipButtonPress()
	{
		PlaySfx(MapAudio.Aud_Btn, false);
		if(m_MapcontrollerArray[(int)m_TurnSide].IsClient())
		{
			PlaySkipAction();
		}
	}

	/// <summary>
	/// Marks every unplayed army of the side playing as played. From the selection steps it moves
	/// on to weather. During MoveArmy, the current move still finishes first.
	/// </summary>
	public void PlaySkipAction()
	{
		RemoveBlinkButton(m_SkipButton);
		RemoveBlinkButton(m_ShopPopup.GetShopButton());
		ShowArmyInfoPopup(false);
		
		if(m_TurnStep == MapTurnStep.Step_SelectArmy || m_TurnStep == MapTurnStep.Step_SelectMove || m_TurnStep == MapTurnStep.Step_MoveArmy)
		{
			MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
			int nLen = mapInfo.ArmyArray.Length;
			
			for(int i = 0; i < nLen; ++i)
			{
				if(mapInfo.ArmyArray[i].nSide == m_TurnSide && !mapInfo.ArmyArray[i].bAlreadyPlay)
					mapInfo.SetArmyPlayed(i);
			}
			if(m_TurnStep == MapTurnStep.Step_SelectArmy || m_TurnStep == MapTurnStep.Step_SelectMove)
			{
				HideAllCountry();
				m_TurnStep = MapTurnStep.Step_SelectWeather;
			}
			EnableButtons(false, false, false);
		}

		if(m_PinchManager != null)
		{
			m_PinchManager.SetPinchInfo(-1);
			SendPinchToClient();
		}
	}

	public void OnMenuButtonPress(IUIObject obj)
	{
		OpenMenu(true);
		if(m_NetBehavior != NetworkBehavior.None)
		{
			m_NetInterface.OpenMenu();
		}
	}

	/// <summary>
	/// bIsMeTheOwner decides whether this peer's menu buttons respond. Non-clients pause and save
	/// the state for Resume.
	/// </summary>
	public void OpenMenu(bool bIsMeTheOwner)
	{
		if(m_MenuPopup != null)
		{
			m_MenuPopup.ShowHide(true);
			m_MenuPopup.SetButtonAvailable(bIsMeTheOwner);
		}
		
		if(m_NetBehavior != NetworkBehavior.Client)
		{
			PlaySfx(MapAudio.Aud_Btn, false);
			m_ResumeState = m_MapState;
			m_MapState = MapState.Map_Pause;
			EnableButtons(false, false, false);
			m_PauseTime = Time.time;
		}
	}
	
	/// <summary>
	/// Moves are shifted by the pause length. A 5 s pause adds 5 to fStartTime so that progress
	/// continues where it stopped.
	/// </summary>
	public void Resume()
	{
		m_MenuPopup.ShowHide(false);
		
		if(m_NetBehavior != NetworkBehavior.Client)
		{
			m_MapState = m_ResumeState;
			
			bool bIsIAturn = m_MapcontrollerArray[(int)m_TurnSide].IsIA();
			bool bIsClientTurn = m_MapcontrollerArray[(int)m_TurnSide].IsClient();
			bool bStepOk = m_TurnStep == MapTurnStep.Step_SelectArmy || m_TurnStep == MapTurnStep.Step_SelectMove;
			EnableButtons(!bIsClientTurn && !bIsIAturn && bStepOk, !bIsClientTurn && bStepOk, bStepOk);
			float fTime = Time.time - m_PauseTime;
			m_MoveInfo.fStartTime += fTime;
		}
	}

	public void OnTuto()
	{
		if(m_NetBehavior == NetworkBehavior.Client)
		{
			m_NetInterface.OnTuto();
		}
		else
		{
			GameSingleton game = GameSingleton.Instance;
			MapInfo mapInfo = game.GetMapInfo();
			ARMY_SIDE side = ARMY_SIDE.AS_North;
			int nDiff = (int)mapInfo.NorthDifficulty;
			if(mapInfo.GetMultiMode() == MultiMode.Local)
			{
				side = m_TurnSide;
				if(m_TurnSide == ARMY_SIDE.AS_South)
					nDiff = 3 + (int)mapInfo.SouthDifficulty;
			} 
			else if(mapInfo.NorthCtrl == ControllerMode.Ctrl_IA || mapInfo.NorthCtrl == ControllerMode.Ctrl_Online)
			{
				side = ARMY_SIDE.AS_South;
				nDiff = 3 + (int)mapInfo.SouthDifficulty;
			}
			
			m_MapState = MapState.Map_help;

			if(game.m_GameSetting.IsOptions("TUTO"))
			{
				game.ShowTuto(true, SceneFrom.From_Map, new DelegateOnHelpPress(OnTutoResume), nDiff, side);
			}
			else
			{
				game.ShowHelp(true, SceneFrom.From_Map, new DelegateOnHelpPress(OnTutoResume), false);
			}
		}
	}

	/// <summary>
	/// Returns to Map_Pause because the menu is still open behind the tutorial.
	/// </summary>
	public void	OnTutoResume()
	{
		m_MapState = MapState.Map_Pause;
	}
	
	public void EnableMenuButton(bool bEnable)
	{
		if(m_MenuButton != null)
			m_MenuButton.SetControlState(bEnable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
	}

	public void EnableSkipButton(bool bEnable)
	{
		if(m_SkipButton != null)
			m_SkipButton.SetControlState(bEnable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
	}

	public void EnableButtons(bool bEnable, bool bMenuEnable, bool bIsDifferentForClient)
	{
		EnableButtons(bEnable, bMenuEnable, bIsDifferentForClient, false);
	}

	/// <summary>
	/// On a server, the menu is allowed only in army steps and goes to whichever peer is playing.
	/// bIsDifferentForClient sends the client the opposite skip and shop state. bKeepShopOpen
	/// leaves the shop untouched.
	/// </summary>
	public void EnableButtons(bool bEnable, bool bMenuEnable, bool bIsDifferentForClient, bool bKeepShopOpen)
	{
		bool bIsClientMenuPresent = bMenuEnable;
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			bool bIsClientTurn = m_MapcontrollerArray[(int)m_TurnSide].IsClient();
			bMenuEnable = bMenuEnable && (m_TurnStep >= MapTurnStep.Step_SelectArmy && m_TurnStep <= MapTurnStep.Step_MoveArmy);
			bIsClientMenuPresent = bMenuEnable && bIsClientTurn;
			bMenuEnable = bMenuEnable && !bIsClientTurn;
		}
		
		EnableMenuButton(bMenuEnable);
		EnableSkipButton(bEnable);
		
		if(!bKeepShopOpen)
			m_ShopPopup.EnableShop(bEnable);
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.EnableButtons(bIsDifferentForClient ? !bEnable : bEnable, bIsClientMenuPresent);
		}
	}

	public static int PlaySfx(MapAudio MAud, bool bLoop)
	{
		return PlaySfx(MAud, bLoop, -1);
	}

	/// <summary>
	/// Returns the channel used, or -1. Special sounds mute the ambiance until UpdateSpecialSound
	/// sees them end. An online server forwards each sound to the client.
	/// </summary>
	public static int PlaySfx(MapAudio MAud, bool bLoop, int nForceChannel)
	{
		GameSingleton	game			= GameSingleton.Instance;
		AssetHolder		AssetHolder		= game.AssetHolder;
		int 			nId 			= (int)MAud;

		if(AssetHolder.MapSfxArray.Length > nId && AssetHolder.MapSfxArray[nId] != null)
		{
			int nChannel = -1;
			if(nForceChannel == -1)
				nChannel = game.PlaySfx(AssetHolder.MapSfxArray[nId], bLoop);
			else
				nChannel = game.PlaySfxInChannel(AssetHolder.MapSfxArray[nId], bLoop, nForceChannel);

			if(MAud == MapAudio.Aud_Bugle || MAud == MapAudio.Aud_BoatLeft || MAud == MapAudio.Aud_IndianDance)
			{
				if(nChannel != -1)
				{
					m_SpecialSound.bIsPlaying = true; 
					m_SpecialSound.nChannel = nChannel;
					game.MuteAmb();
				}
			}

			if(game.m_bIsOnlineGame && !game.m_bClientGame)
			{
				if(nChannel != -1 || !bLoop)
					game.m_NetLvlLoad.PlayMapSfx(nId, bLoop, nChannel);
			}

			return nChannel;
		}

		return -1;
	}

	public void UpdateSpecialSound()
	{
		if(m_SpecialSound.bIsPlaying && m_SpecialSound.nChannel != -1)
		{
			GameSingleton	game			= GameSingleton.Instance;
			if(!game.IsChannelPlaying(m_SpecialSound.nChannel))
			{
				m_SpecialSound.bIsPlaying = false;
				game.UnMuteAmb();
			}
		}
	}

	static public void StopSfx(int nChannel)
	{
		GameSingleton	game	= GameSingleton.Instance;
		game.StopSfx(nChannel);
		
		if(game.m_bIsOnlineGame && !game.m_bClientGame)
			game.m_NetLvlLoad.StopMapSfx(nChannel);
	}

	static public void StopSfx()
	{
		StopSfx(-1);
	}


	public void SetTransition(TransitionType TType)
	{
		SetTransition(TType, null);
	}

	/// <summary>
	/// The popup picks the text and may request a scene for when the transition ends. The state
	/// becomes Map_Transition even when transitions are hidden, and Update then skips the wait.
	/// </summary>
	public void SetTransition(TransitionType TType, System.Object data)
	{
		if(m_TransitionPopup != null && m_MapState != MapState.Map_Sce)
		{
			string sText = string.Empty;
			string sEncodedText = string.Empty;
			SceneFrom sceToPlay = m_TransitionPopup.SetTransitionText(TType, data, ref sText, this, ref sEncodedText);
			
			if(sceToPlay != SceneFrom.From_Count)
				m_SceneToGoAfterTransition = sceToPlay;
			
			if(m_bShowTransition)
			{
				m_TransitionPopup.StartAnim();
				m_TransitionPopup.SetText(sText);
			
				if(m_NetBehavior == NetworkBehavior.Server)
				{
					NetworkView view = m_TransitionPopup.GetComponent<NetworkView>();
					m_NetInterface.SetTransitionText(view.viewID, sEncodedText == string.Empty ? sText : sEncodedText);
				}
			}
			
			m_MapState = MapState.Map_Transition;
		}
	}

	public ARMY_SIDE GetTurnSide()
	{
		return m_TurnSide;
	}
	
	public bool IsControllerIA(int nCtrlId)
	{
		return m_MapcontrollerArray[nCtrlId].IsIA();
	}
	
	public bool IsControllerClient(int nCtrlId)
	{
		return m_MapcontrollerArray[nCtrlId].IsClient();
	}

	/// <summary>
	/// A client locates the server's transition popup through its view id the first time text
	/// arrives.
	/// </summary>
	public void SetTransitionText(NetworkViewID id, string sTxt)
	{	
		if(m_TransitionPopup == null)
		{
			NetworkView	views = NetworkView.Find(id);
		
			if(views != null)
			{
				m_TransitionPopup = views.gameObject.GetComponent<TransitionPopup>();
			}
		}

		if(m_TransitionPopup != null)
		{
			m_TransitionPopup.SetEncodedText(sTxt);
		}
	}

	/// <summary>
	/// Rolls terrain bits: plain is 1 when the first roll is within the plain percentage, then
	/// canyon 2 or river 4 from a second roll. Plain plus river (5) gives map 3. Canyon and river
	/// exclude each other, so 6 and 7 never occur.
	/// </summary>
	public void ComputeBattleMapId(int nMapId)
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		Country		Cty			= GetCountry(nMapId);
		float		fValue 		= UnityEngine.Random.Range(0.0f, 1.0f);
		int 		nTerrainType = 0;
		
		nTerrainType |= (fValue <= Cty.m_Infos.m_fPlainPercent) ? 1 : 0;
		fValue = UnityEngine.Random.Range(0.0f, 1.0f);
		
		if(fValue <= Cty.m_Infos.m_fCanyonPercent)
			nTerrainType |= 2;
		else if(fValue <= Cty.m_Infos.m_fCanyonPercent + Cty.m_Infos.m_fRiverPercent)
			nTerrainType |= 4;
		
		switch(nTerrainType)
		{
			case 0 :
				gameContext.BattleMapId = 0;
				break;
			case 1 :
				gameContext.BattleMapId = 2;
				break;
			case 2 :
				gameContext.BattleMapId = 1;
				break;
			case 3 :
				gameContext.BattleMapId = 5;
				break;
			case 4 :
				gameContext.BattleMapId = 4;
				break;
			case 5 :
				gameContext.BattleMapId = 3;
				break;
		}

		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetBattleMapId(gameContext.BattleMapId);
		}
	}
	
	/// <summary>
	/// Consumes the side override. The bank scene gets a random variant 0 or 1, and the army move a
	/// screen quadrant. A freezing scene switches to Map_Sce and cancels any pending
	/// post-transition scene.
	/// </summary>
	public void PlayScene(Sce_Type Sce, bool bFreeze)
	{
		if(m_ScenePlayer != null)
        {
			ARMY_SIDE armySide = m_ArmySideForScene == ARMY_SIDE.AS_Neutral ? m_TurnSide : m_ArmySideForScene;
			m_ArmySideForScene = ARMY_SIDE.AS_Neutral;
			int	nMoney = GameSingleton.Instance.GetArmyMoney(armySide);
			int nVariante = 0;
			if(Sce == Sce_Type.Sce_BankOpen)
				nVariante = UnityEngine.Random.Range(0, 2);
			else if(Sce == Sce_Type.Sce_ArmyMove)
				nVariante = GetPositionVariante();

			m_ScenePlayer.PlayScene(Sce, armySide, nMoney, nVariante);
			
			if(bFreeze)
			{
				m_MapState = MapState.Map_Sce;
				m_SceneToPlayAfterTransition = Sce_Type.Sce_Count;
			}
			
			if(m_NetBehavior == NetworkBehavior.Server)
			{
				m_NetInterface.PlayScene(Sce, armySide, nMoney, nVariante);
			}
        }
    }

	/// <summary>
	/// Quadrant of the move's midpoint: bit 1 when left of x = 0, bit 2 when above y = 0. A
	/// midpoint of (-50, 20) gives 3. The same value places the freemium timer popup.
	/// </summary>
	private int GetPositionVariante()
	{
		Vector2 pos = new Vector2((m_MoveInfo.vStart.x + m_MoveInfo.vEnd.x) / 2, (m_MoveInfo.vStart.y + m_MoveInfo.vEnd.y) / 2);

		return (pos.x < 0 ? 1 : 0) | (pos.y > 0 ? 2 : 0);
	}
	
	public void StopScene()
	{
		if(m_ScenePlayer != null)
		{
			
			m_ScenePlayer.StopScene();
		
			if(m_NetBehavior == NetworkBehavior.Server)
			{
				m_NetInterface.StopScene();
			}
		}
	}
	
	public void ForceStopScene()
	{
		if(m_ScenePlayer != null)
		{
			m_ScenePlayer.ForceStopScene();
		}
	}
	
	public Vector2 GetMoneyPosition(int nMoneyId)
	{
		if(m_ScenePlayer != null)
		{
			return m_ScenePlayer.GetMoneyPosition(nMoneyId);
		}
		else
		{
			return (Vector2)m_ArmyGoldPopup.transform.localPosition;
		}
	}

	/// <summary>
	/// The first call with blinking off only records the start time. After that, each half period
	/// flips the buttons. With a 0.5 s period, t = 0.3 gives frame 1, which is ACTIVE. A hovered
	/// (OVER) button is left alone.
	/// </summary>
	public void BlinkButton()
	{
		UIButton[]	ButtonArray	= m_BlinkInfo.ButtonList.ToArray();
		if(m_BlinkInfo.bIsBlinking && ButtonArray.Length > 0)
		{
			float	fTime			= Time.time - m_BlinkInfo.fStartTime;
			int		nFrame			= (int)((fTime % BUTTON_BLINKTIME) / (BUTTON_BLINKTIME / 2.0f));

			foreach(UIButton btn in ButtonArray)
			{
				if(btn.controlState != UIButton.CONTROL_STATE.OVER)
					btn.SetControlState(nFrame == 0 ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.ACTIVE);
			}
		}
		else
		{
			m_BlinkInfo.bIsBlinking = true;
			m_BlinkInfo.fStartTime = Time.time;
		}
	}
	
	public void AddBlinkButton(UIButton Btn)
	{
		if(!m_BlinkInfo.ButtonList.Contains(Btn))
		{
			m_BlinkInfo.ButtonList.Add(Btn);
		}
	}
	
	public void AddClientBlinkButton(UIButton Btn)
	{
		m_NetInterface.AddBlinkButton(Btn.name);
	}
	
	public void RemoveBlinkButton(UIButton Btn)
	{
		if(m_BlinkInfo.ButtonList.Contains(Btn))
		{
			m_BlinkInfo.ButtonList.Remove(Btn);
		}
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.RemoveBlinkButton(Btn.name);
		}
	}

	public void CheckRailStationOwner()
	{
		string railOwned = m_MapBoard.CheckRailStationOwner();
		
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			// The board's string is "id;show;side" entries joined by "#". Entries without exactly
			// three parts are skipped.
			string[] stations = railOwned.Split(new string[1]{"#"}, StringSplitOptions.None);
			
			for(int i=0; i<stations.Length; ++i)
			{
				string[] infos = stations[i].Split(new string[1]{";"}, StringSplitOptions.None);
				
				if(infos.Length == 3)
				{
					int nId =  int.Parse(infos[0]);
					bool bShow =  int.Parse(infos[1]) == 1;
					ARMY_SIDE side =  (ARMY_SIDE) int.Parse(infos[2]);
					
					m_NetInterface.ShowRailway(nId, bShow, side);
				}
			}
		}
	}

	/// <summary>
	/// A tap outside the shop's collider rectangle closes the shop, unless an info popup is open.
	/// </summary>
	private void CheckIfCloseShop()
	{
		bool bIsInfoPopupOpen = false;
		if(GameSingleton.Instance.infoPopup != null && GameSingleton.Instance.infoPopup.gameObject.active)
		{
			bIsInfoPopupOpen = true;
		}
		if(m_MapcontrollerArray[(int)m_TurnSide].IsActionPress() && !bIsInfoPopupOpen)
		{
			Vector2 vPos = GetMapInputPos(m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition());
				
			BoxCollider bc = m_ShopPopup.GetComponent<BoxCollider>();
			if(bc != null)
			{
				Rect	rec = new Rect();
				rec.width = bc.size.x;
				rec.height = bc.size.y;
						
				rec.x = m_ShopPopup.transform.localPosition.x - rec.width / 2; 
				rec.y = m_ShopPopup.transform.localPosition.y - rec.height / 2;
					
				if(!rec.Contains(vPos))
				{
					m_ShopPopup.ShowHide(false, false, false, -1, m_TurnSide);
					CloseShopPopup();
				}
			}
		}
	}

	/// <summary>
	/// On exit during a gold gain, the bags not yet landed are credited at once so the saved total
	/// is complete.
	/// </summary>
	public void CheckSaveBeforeExit()
	{
		MapSpec.StopSfx();

		GameSingleton game = GameSingleton.Instance;
		
		if(m_TurnStep == MapTurnStep.Step_MoneyGain)
		{
			int gold = m_MoveInfo.nTotalGoldBag - m_MoveInfo.nActualGoldBag;
			if(gold != 0)
			{
				game.GainArmyMoney(m_MoveInfo.GoldSide, gold);
			}
		}
	}

	/// utility
	public PackedSprite InstantiatePackedSprite(PackedSprite prefab, bool bMapSon)
	{
		PackedSprite ret = null;
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			ret = Network.Instantiate(prefab, Vector3.zero, Quaternion.Euler(Vector3.zero), 0) as PackedSprite;
			NetworkView nw = ret.gameObject.GetComponent<NetworkView>();
			if(bMapSon)
				m_NetInterface.SetParentMap(nw.viewID);
			else
				m_NetInterface.SetParentCamera(nw.viewID);
		}
		else
		{
			ret = Instantiate(prefab) as PackedSprite;
			NetworkView nw = ret.gameObject.GetComponent<NetworkView>();
			Destroy(nw);
		}
		return ret;
	}

	public void SetParentCamera(GameObject obj)
	{
		Tools.SetParentCamera(obj, MainCamera.gameObject);
	}

	public void SetParentMap(GameObject obj)
	{
		Tools.SetParentCamera(obj, m_MapBoard.BackGroundMap);
	}
	
	/// <summary>
	/// Offline, only the renderer is toggled. Online, the change goes through the network
	/// interface.
	/// </summary>
	public void SetObjectActive(GameObject obj, bool bActive)
	{
		if(m_NetBehavior == NetworkBehavior.None)
			obj.renderer.enabled = bActive;
		else if(m_NetInterface != null)
			m_NetInterface.SetObjectActive(obj, bActive);
	}
	
	public ArmyGoldPopup GetGoldPopup()
	{
		return m_ArmyGoldPopup;
	}

	/// <summary>
	/// A non-server peer creates the networked listener that relays its input.
	/// </summary>
	public void SetNetInitialized()
	{
		m_bNetInitialized = true;
		
		if(m_NetBehavior != NetworkBehavior.Server && MapListenerPrefab != null)
		{
			m_mapClientListener = Network.Instantiate(MapListenerPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero), 0) as MapClientListener;
			m_mapClientListener.m_mapSpec = this;
			m_NetInterface.SetMapClientListener(m_mapClientListener);
		}
	}

	/// <summary>
	/// A client opening the shop first asks the server for its gold. The reply comes back through
	/// ShowHideClientShop.
	/// </summary>
	public void ManageShopButtonPress(bool bShow)
	{
		GameSingleton game = GameSingleton.Instance;
		int	nMoney	= game.GetArmyMoney(m_TurnSide);
		if(m_NetBehavior == NetworkBehavior.None)
		{
			m_ShopPopup.ShowHide(bShow, false, true, nMoney, m_TurnSide);
		}
		else if(m_NetBehavior == NetworkBehavior.Server || !bShow)
		{
			m_ShopPopup.ShowHide(bShow, false, true, nMoney, m_TurnSide);
			m_NetInterface.ShowHideShop(bShow, m_TurnSide);
		}
		else
		{
			m_NetInterface.AskServerAboutMyMoney();
		}
	}

	public void CloseShopPopup()
	{
		if(m_NetBehavior != NetworkBehavior.None)
		{
			m_NetInterface.ShowHideShop(false, m_TurnSide);
		}
	}
	
	public void AskServerAboutMyMoney()
	{
		Debug.Log("#### AskServerAboutMyMoney : ");
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			GameSingleton game		= GameSingleton.Instance;
			int	nMoney	= game.GetArmyMoney(m_TurnSide);
			int nMask = 0;
			// Bit 0 is the free-country check. Bits 1 to 5 tell whether ShopItemList values 1 to 5
			// are available.
			for(int i = 0; i < 6 ; i++)
			{
				if(i == 0)
				{
					if(game.IsFreeCountry(m_TurnSide))
						nMask |= 1 << (i & 31);
				}
				else
				{
					if(game.IsBonusAvailable(m_TurnSide, (ShopItemList)i))
						nMask |= 1 << (i & 31);
				}
			}
			m_NetInterface.TellClientMoney(nMoney, m_TurnSide, nMask);
		}
	}

	public void ShowHideClientShop(int nMoney, ARMY_SIDE As, int nStockMask)
	{
		Debug.Log("#### ShowHideClientShop : "+nMoney);
		m_ShopPopup.ShowHide(true, false, true, nMoney, As, nStockMask);
		m_NetInterface.ShowHideShop(true, As);
	}

	/// <summary>
	/// Offline and on a server, the price is spent and the result returned. A client asks the
	/// server and returns false.
	/// </summary>
	public bool BuyItem(ShopItemList ItemType, int nPrice)
	{
		if(m_NetBehavior == NetworkBehavior.None || m_NetBehavior == NetworkBehavior.Server)
		{
			GameSingleton		game	= GameSingleton.Instance;
			ARMY_SIDE			As		= game.GetSideTurn();
			bool				bRet	= game.SpendArmyMoney(As, nPrice);

			return bRet;
		}
		else
		{
			m_NetInterface.AskServerToBuy(ItemType);
		}

		return false;
	}

	public void PlayArmyPsAnim(int nArmyId, int nAnimId)
	{
		m_ArmyArray[nArmyId].Ps.PlayAnim(nAnimId);

		if(m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.PlayPsAnim(m_ArmyArray[nArmyId].Ps.gameObject, nAnimId);
		}
	}
	
	public void ShowItemHelp(ShopItemList ItemType)
	{
		GameConfig gameConfig = GameSingleton.Instance.gameConfig;
		PlaySfx(MapAudio.Aud_Btn, false);

		// The key is "str_battle_bonus_NN_info", with NN the item value plus 1 on two digits: item
		// 2 gives "03". Life and speed use the "Tactic" variant outside mini-games.
		string	sText = "str_battle_bonus_" + string.Format("{0:00}", ((int)ItemType+1)) + "_info";
		bool	bCanClientQuit = true;

		if(ItemType == ShopItemList.SI_LiveUp || ItemType == ShopItemList.SI_ShootSpeed) 
		{
			MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
			if(!mapInfo.IsMiniGamesPlay())
				sText += "Tactic";
		}

		string sTxt = sText;
		string sTxtClient = sTxt;
		switch(ItemType)
		{		
		case ShopItemList.SI_CannonAmmunition:
			bCanClientQuit		= false;
			sTxt = LangManager.GetInstance().GetString(sText);
			Debug.Log("#### sTxt : "+sTxt);
			sTxt = sTxt.Replace("%CANONBALLBONUS%", gameConfig.CannonBallAdd.ToString());
 			sTxt = sTxt.Replace("%CANONBALLMAX%", gameConfig.CannonBallMax.ToString());
			// The client text carries the raw key and token values for substitution on its side.
			sTxtClient = sTxtClient + "#%CANONBALLBONUS%;" +  gameConfig.CannonBallAdd.ToString() + "#%CANONBALLMAX%;" + gameConfig.CannonBallMax.ToString();
			break;
		case ShopItemList.SI_ShootSpeed :
			bCanClientQuit		= false;
			sTxt    	  = LangManager.GetInstance().GetString(sText);
			sTxt          = sTxt.Replace("%AMMUNITIONSPEEDMAX%", gameConfig.AmmunitionSpeedMax.ToString());
			sTxtClient    = sTxtClient + "#%AMMUNITIONSPEEDMAX%;" + gameConfig.AmmunitionSpeedMax.ToString();
			break;
		case ShopItemList.SI_LiveUp :
			bCanClientQuit		= false;
			sTxt         = LangManager.GetInstance().GetString(sText);
            sTxt         = sTxt.Replace("%LIFEMAX%", gameConfig.LifeMax.ToString());
			sTxtClient	 = sTxtClient + "#%LIFEMAX%;" + gameConfig.LifeMax.ToString();
			break;
		}

	
		int nTargetPlayer = (bCanClientQuit ? GameSingleton.INFOPOPUPTXT_CLIENTCANQUIT : 0) | GameSingleton.INFOPOPUPTXT_CLIENT | (m_MapcontrollerArray[(int)m_TurnSide].IsClient() ? 0 : GameSingleton.INFOPOPUPTXT_DIFFERENT);
		GameSingleton.Instance.ShowInfoTextWithOwnerAndDifferentTextForClient(true, new DelegateOnInfoBtnPress(OnHelpBack), sTxt, sTxtClient, nTargetPlayer);
		GameSingleton.Instance.ChangeInfoPopupBtnText("str_closeHelp", GameSingleton.INFOPOPUPTXT_NONE);
		GameSingleton.Instance.SetInfoPopupTextAlignement(SpriteText.Alignment_Type.Left);
	}
	
	public void OnHelpBack()
	{
		GameSingleton.Instance.ChangeInfoPopupBtnText("str_menus_continue", GameSingleton.INFOPOPUPTXT_NONE);
		m_MapcontrollerArray[(int)m_TurnSide].ReSetLastInputTime();
		GameSingleton.Instance.ShowInfoText(false, null, string.Empty, GameSingleton.INFOPOPUPTXT_NONE);
	}

	/// <summary>
	/// Three or more big armies earn the achievement, for a remote player through the network
	/// loader.
	/// </summary>
	public void CheckBigArmy(ARMY_SIDE As)
	{
		if(!m_MapcontrollerArray[(int)As].IsIA())
		{
			GameSingleton		game		= GameSingleton.Instance;
			MapInfo				MapInfo		= game.GetMapInfo();
			
			int					nBigArmy	= MapInfo.GetBigArmyCount(As);
			if(nBigArmy >= 3)
			{
				if(!m_MapcontrollerArray[(int)As].IsClient())
					game.AddAchievement(GameCenterAchievement.GC_BigArmy, 1);
				else
					game.m_NetLvlLoad.SendAchievement(GameCenterAchievement.GC_BigArmy, 1);
			}
		}
	}

	public bool IsValidInput()
	{
		if(GameSingleton.Instance.IsInfoPopupOpen())
			return false;

		return true;
	}

	/// <summary>
	/// A running pinch animation is advanced first. Otherwise, in army steps with the shop closed,
	/// the controller's pinch input is applied, and the server syncs the view.
	/// </summary>
	public void UpdateMapPinch()
	{
		if(m_PinchManager != null)
		{
			if(m_PinchManager.IsPinchAnimationRunning())
			{
				m_PinchManager.UpdatePinchAnimation();
				SendPinchToClient();
			}
			else if(m_MapState == MapState.Map_Play && (m_TurnStep >= MapTurnStep.Step_SelectArmy && m_TurnStep <= MapTurnStep.Step_MoveArmy ) && !m_ShopPopup.IsOpen())
			{
				int nMask = 0;
				bool bSendPinch = false;
				if(nMask != 0)
				{
					m_PinchManager.UpdatePinchWithMask(nMask, (int)m_TurnSide);
					bSendPinch = true;
				}
				else
				{
					Vector2 vPos = Vector2.zero;
					float fZoomAdd = 1.0f;
					if(m_MapcontrollerArray[(int)m_TurnSide].GetPinchValue(ref vPos, ref fZoomAdd))
					{
						m_PinchManager.UpdatePinchWithAddValue(vPos, fZoomAdd, (int)m_TurnSide);
						bSendPinch = true;
					}
				}
				if(bSendPinch)
				{
					SendPinchToClient();
				}
			}
		}
	}

	public void SendPinchToClient()
	{
		if(m_NetBehavior == NetworkBehavior.Server)
		{
			Vector3 pos = Vector3.zero;
			Vector3 zoom = Vector3.one;
			m_PinchManager.GetPinchValue(ref zoom, ref pos);
					

			m_NetInterface.SendPinchValues(zoom, pos);
		}
	}

	public Vector2 GetMapInputPos(Vector2 input)
	{
		if(m_PinchManager != null)
		{
			return m_PinchManager.GetMapInputPos(input);
		}

		return input;
	}

	/// <summary>
	/// Online, the difficulty comes from the shared network info and not from the local MapInfo.
	/// </summary>
	public int GetSideDifficulty(ARMY_SIDE As)
	{
		if(m_NetBehavior == NetworkBehavior.None)
		{
			MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
			if(As == ARMY_SIDE.AS_North)
			{
				return (int)MapInfo.NorthDifficulty;
			}
			else
			{
				return (int)MapInfo.SouthDifficulty;
			}
		}

		GameContext gameContext = GameSingleton.Instance.gameContext;
		return (int) gameContext.m_NetInfo.GetDifficulty(As);
	}

	public AttackPopup GetAttackPopup()
	{
		return m_AttackPopup;
	}

	public Country GetCountry(int nId)
	{
		if(m_MapBoard != null)
			return m_MapBoard.GetCountry(nId);

		return null;
	}

	public int GetRailStationCount(ARMY_SIDE As)
	{
		return m_MapBoard.GetRailStationCount(As);
	}
	
	public int GetRailStationCountAbs(ARMY_SIDE As)
	{
		return m_MapBoard.GetRailStationCountAbs(As);
	}
	
	public bool IsDangerousCountry(int nId, ARMY_SIDE As, int PathPreference)
	{
		return m_MapBoard.IsDangerousCountry(nId, As, PathPreference);
	}

	/// <summary>
	/// A roll at or below the chance gives a treasure. The popup text depends on the play mode, and
	/// the reward of 1 gold is paid in OnSecretPress.
	/// </summary>
	public void CheckSecretTreasure()
	{
		float	fValue		= UnityEngine.Random.Range(0.0f, 1.0f);

		if(fValue > m_fSecretTreasurePercentChance)
			return;

		string	sText = string.Empty;
		string	sTextClient = string.Empty;
		LangManager		Lm = LangManager.GetInstance();
		bool bIsClientCanQuit = true;
		GameSingleton game = GameSingleton.Instance;
		MultiMode mp = game.GetMapInfo().GetMultiMode();
		switch(mp)
		{
			case MultiMode.Solo:
			{
				if(m_MapcontrollerArray[(int)m_TurnSide].IsIA())
					sText = "str_treasure_other";
				else
					sText = "str_treasure_you";
				break;
			}

			case MultiMode.Local:
			{
				bIsClientCanQuit = false;
				sText = Lm.GetString("str_treasure_PlayerID");
				sText = sText.Replace("%ID%", ((int)m_TurnSide + 1).ToString());
				break;
			}

			case MultiMode.Online:
			{
				sText = "str_treasure_you";
				sTextClient = "str_treasure_other";
			}
			break;
		}
		
		int nTargetPlayer = (bIsClientCanQuit ? GameSingleton.INFOPOPUPTXT_CLIENTCANQUIT : 0) | GameSingleton.INFOPOPUPTXT_CLIENT | (m_MapcontrollerArray[(int)m_TurnSide].IsClient() ? 0 : GameSingleton.INFOPOPUPTXT_DIFFERENT);
		GameSingleton.Instance.ShowInfoTextWithOwnerAndDifferentTextForClient(true, new DelegateOnInfoBtnPress(OnSecretPress), sText, sTextClient, nTargetPlayer);
		m_MapState = MapState.Map_Pause;
	}

	public void OnSecretPress()
	{
		GameSingleton		game		= GameSingleton.Instance;

		game.ShowInfoText(false, null, string.Empty, GameSingleton.INFOPOPUPTXT_NONE);
		game.GainArmyMoney(m_TurnSide, 1);
		UpdateGoldInfo();

		m_MapState = MapState.Map_Play;
	}

	/// <summary>
	/// Returns the strength of the first army on the country, or -1 when there is none.
	/// </summary>
	public int GetArmyStrengthOnMapId(int nMapId)
	{
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		
		for(int i=0; i<m_ArmyArray.Length; ++i)
		{
			if(MapInfo.ArmyArray[i].nMapId == nMapId)
			{
				return MapInfo.ArmyArray[i].GetArmyStrength();
			}
		}
		
		return -1;
	}

	/// <summary>
	/// While placing a new unit, or when the index is out of range, the standard strength is
	/// returned.
	/// </summary>
	public int GetSelectedArmyStrength()
	{
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		
		if(!m_bIsForNewUnit && m_PlayingArmy.nId < MapInfo.ArmyArray.Length && MapInfo.ArmyArray[m_PlayingArmy.nId] != null)
		{
			return MapInfo.ArmyArray[m_PlayingArmy.nId].GetArmyStrength();
		}

		return ArmyInfo.GetStandardArmyStrength();
	}

	public int GetSelectedArmyMapId()
	{
		if(!m_bIsForNewUnit)
		{
			return m_PlayingArmy.AInfo.nMapId;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Reuses the gold step for a treasure. The bag flies from the country's pivot, converted
	/// through the pinch view, towards the counter. The transition shows the amount, and the bank
	/// scene follows it.
	/// </summary>
	void SetTreasureGain(int nMapId, int nGold)
	{
		float			fTime				= Time.time;
		m_MoveInfo.nActualMoney				= GameSingleton.Instance.GetArmyMoney(m_TurnSide);
		m_MoveInfo.nTotalGoldBag			= nGold;
		m_MoveInfo.nActualGoldBag			= 0;
		Vector3 vPos 						= m_MapBoard.GetCountry(nMapId).m_Infos.m_vPivot;
		if(m_PinchManager != null)
			vPos = m_PinchManager.GetInputPosFromMap(vPos);
		vPos.z								= m_PsTrain.transform.localPosition.z;
		m_MoveInfo.InitMove(vPos, GetMoneyPosition(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag), fTime, GOLDTIME, -1);
		m_MoveInfo.GoldSide					= m_TurnSide;
		m_PsGold.transform.localPosition	= vPos;
		SetObjectActive(m_PsGold.gameObject, false);
		
		m_bGainMoneyWithTreasure			= true;
		m_TurnStep 							= MapTurnStep.Step_MoneyGain;
		m_SceneToPlayAfterTransition 		= Sce_Type.Sce_BankOpen;
		m_SceneToFreeze 					= true;

		SetTransition(TransitionType.Trans_TreasureFound, nGold);
	}
}
