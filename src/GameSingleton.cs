/*
 * Holds the game-wide state and services behind one lazily built MonoBehaviour that survives scene
 * loads. The first read of Instance creates it and its components, loads settings, assets, config
 * and save data, and builds the popups. Most gameplay accessors forward to the MapInfo of the
 * profile chosen by saveData.m_OptionsInfo.nSelectedProfile. Popup methods show a popup locally
 * and, in an online game, let the server mirror it to the peer through m_NetLvlLoad. Press
 * counters and a refusal mask then decide when the popup's action runs. Update polls music, the
 * back key, fonts, button modes and the wait for an online player.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameSingleton : MonoBehaviour
{

	/// <summary>
	/// Popup mask bits. TXTID means the strings are text ids, not raw text. ONLYOWNER needs one
	/// press and disables the buttons on the other side. SERVEROWNER makes the server the owner.
	/// WAITTIME delays the info popup's buttons by 5 seconds. NONETWORK keeps a yes/no popup off
	/// the network. For example, the mask 7 used when waiting for a player is
	/// TXTID|ONLYOWNER|SERVEROWNER.
	/// </summary>
	public const int POPUPMASK_TXTID = 1;
	public const int POPUPMASK_ONLYOWNER = 2;
	public const int POPUPMASK_SERVEROWNER = 4;
	public const int POPUPMASK_WAITTIME = 8;
	public const int POPUPMASK_NONETWORK = 16;

	/// <summary>
	/// The map's names for the popup mask: CLIENT, its texts are ids (a client gets its own
	/// text); DIFFERENT, the server's side owns it. CLIENTCANQUIT and FREEMIUM are bits of their
	/// own that the popups do not read.
	/// </summary>
	public const int INFOPOPUPTXT_NONE = 0;
	public const int INFOPOPUPTXT_CLIENT = POPUPMASK_TXTID;
	public const int INFOPOPUPTXT_DIFFERENT = POPUPMASK_SERVEROWNER;
	public const int INFOPOPUPTXT_CLIENTCANQUIT = 32;
	public const int INFOPOPUPTXT_FREEMIUM = 64;
	/// <summary>
	/// GetMaxMultiModeAvailable returns this value.
	/// </summary>
	private const MultiMode MaxMultiModeAvailable = MultiMode.Online;

	/// <summary>
	/// Number of sound-effect AudioSources created in Instance. Valid channel indexes are 0 to 9.
	/// </summary>
	public const int AUDIO_SOURCE_COUNT = 10;
	public const float FREEMIUM_TIME_LIMIT = 15f;

	public GameConfig gameConfig = null;
	public AssetHolder AssetHolder = null;
	public GameContext gameContext = null;

	public UDPConnection m_UDPServer;
	public lw_NetworkManager m_NetworkMng;
	public lw_NetworkManager.lw_NetworkMode m_NetMode;
	public NetworkLevelLoad m_NetLvlLoad;

	public SaveData saveData = null;
	public HelpPopup helpPopup = null;
	public InfoPopup infoPopup = null;
	public TutoPopup tutoPopup = null;

	public GameSetting m_GameSetting = null;
	/// <summary>
	/// True when this program joined another host's game. QuickOnlineGame sets it from
	/// Network.isServer, and OpenInAppPopup and SetFremiumVersion read it.
	/// </summary>
	public bool m_bClientGame = false;
	/// <summary>
	/// Encoded server string from the last ConnectToServerDlg call. QuickOnlineGame decodes it when
	/// this side ends up as the client.
	/// </summary>
	private string m_sJoinedServerInfo;
	public bool m_bIsOnlineGame = false;
	public bool m_bDirtyGame = false;
	public string sNextScene = string.Empty;

	private AudioSource[] m_SfxAudioSrcArray = null;
	private AudioSource m_MusicAudioSource = null;

	/// <summary>
	/// Presses received since the last popup was opened. Each popup-opening method resets it to
	/// zero when online.
	/// </summary>
	private int m_nPopupPressCount = 0;
	/// <summary>
	/// Presses needed before the popup action runs: 1 for owner-only popups, 2 when both players
	/// must answer, and 0 after CleanOnlineDisconnect.
	/// </summary>
	private int m_nPopupPressToDo = 0;
	/// <summary>
	/// Refusal bits: 1 means the server refused, 2 means the client refused. Zero after all presses
	/// means every press confirmed.
	/// </summary>
	public int m_nHelpPopupReturnMask = 0;

	/// <summary>
	/// Set while hosting or quick-joining. Update clears it once UDPConnection reports a player,
	/// and OnCancelOnlinePress also clears it.
	/// </summary>
	private bool m_bIsWaitingNetwork = false;

	public FreeManager m_FreeManager = null;

	/// <summary>
	/// Callback stored by ShowFreePopup. It is handed to FreeManager on the side that shows the
	/// in-app popup, or run once by OnClientInAppClose.
	/// </summary>
	private DelegateOnInfoBtnPress m_InAppPopupDlg = null;
	/// <summary>
	/// Decides in OpenInAppPopup whether this side shows the in-app popup itself or asks the peer
	/// to show it.
	/// </summary>
	private bool m_bIsmeTheInAppPopupOwner = false;
	public bool m_bIsTheOpeningInAppPopupShown = false;

	public string m_sDebugMsg = string.Empty;

	#region Singleton
	private static GameSingleton _instance = null;

	void Update()
	{
		if (m_MusicAudioSource != null)
		{
			m_sDebugMsg = "Update";
			// Music loaded by LoadMusic starts here once its clip is ready. The same check
			// restarts any music source that has stopped with a clip set.
			if (!m_MusicAudioSource.isPlaying && m_MusicAudioSource.clip != null && m_MusicAudioSource.clip.isReadyToPlay)
			{
				m_sDebugMsg = "Play ! ";
				m_MusicAudioSource.Play();
			}
			else
			{
				m_sDebugMsg = "www.ready : " + (m_MusicAudioSource.clip != null) + " ## " + m_MusicAudioSource.isPlaying;
			}
		}

		// Fullscreen is re-checked every frame against the saved option.
		SuperCamera.CheckFullScreen(saveData.m_OptionsInfo.bFullScreen);

		// Escape is the key Unity reports for the Android back button. The callback runs only when
		// a scene has registered one.
		if (Input.GetKeyDown(KeyCode.Escape) && OnBackPressed != null)
		{
			OnBackPressed();
		}

		// swap big fonts for the low resolution font
		if (Tools.IsLowResolution())
		{
			// All SpriteText objects are scanned every frame, so texts that appear in a new scene
			// are also swapped to the low-resolution font.
			SpriteText[] aText = FindObjectsOfType(typeof(SpriteText)) as SpriteText[];
			if (AssetHolder.Font3GS != null && AssetHolder.Font3GSMat != null)
			{
				foreach (SpriteText St in aText)
				{
					if (St.font.name == "Edmunds_32" || St.font.name == "Edmunds_48")
					{
						// Texts that used the 32 font and sit under a UIActionBtn also grow their
						// button by 1.2 in x and y.
						bool bSmallFont = St.font.name == "Edmunds_32";
						St.SetFont(AssetHolder.Font3GS, AssetHolder.Font3GSMat);
						St.pixelPerfect = true;
						St.SetCamera();

						Vector3 vScale = St.transform.localScale;
						GameObject parentObj = St.transform.parent != null ? St.transform.parent.gameObject : null;
						if (bSmallFont && parentObj != null)
						{
							UIActionBtn actionBtn = parentObj.GetComponent<UIActionBtn>();
							if (actionBtn != null)
							{
								vScale = actionBtn.transform.localScale;
								vScale.x *= 1.2f;
								vScale.y *= 1.2f;
								actionBtn.transform.localScale = vScale;
							}
						}
					}
				}
			}
		}

		// Every frame, each UIButton set to fire on TAP is switched to fire on PRESS, covering
		// buttons that appear at any time.
		UIButton[] aButton = FindObjectsOfType(typeof(UIButton)) as UIButton[];
		foreach (UIButton Btn in aButton)
		{
			if (Btn.whenToInvoke == POINTER_INFO.INPUT_EVENT.TAP)
				Btn.whenToInvoke = POINTER_INFO.INPUT_EVENT.PRESS;
		}

		// hide network wait screen
		if (m_bIsWaitingNetwork && m_UDPServer.IsPlayerConnected())
		{
			// The flag is cleared first so the level starts only once. Controllers marked IA
			// become Online, and then all players load "Map" together.
			m_bIsWaitingNetwork = false;
			ConvertIACtrlToOnlineCtrl();
			m_NetLvlLoad.StartLevel("Map");
		}
	}

	public void LaunchOnlineGame()
	{

	}


	// load next level for all players
	public void LoadNetworkScene(string sName)
	{
		m_NetLvlLoad.StartLevel(sName);
	}

	private GameSingleton()
	{
	}

	/// <summary>
	/// Create instance
	/// </summary>
	public static GameSingleton Instance
	{
		// The order of these steps matters. ReadSetting must run before SetPort, which reads
		// m_GameSetting.sNetPort. AssetHolder must load before the popups are built from its
		// prefabs. _instance is assigned before CheckFreemiumVersion, which calls Instance again
		// and must find the object already built.
		get
		{
			if (_instance == null)
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep;

				GameObject go = new GameObject();
				_instance = go.AddComponent<GameSingleton>();
				go.name = "GameSingleton";
				// Keeps the object, and every component added to it, alive across scene loads.
				DontDestroyOnLoad(go);
				_instance.InitASE();

				_instance.ReadSetting();

				// Ten sound-effect sources with playOnAwake off, so they stay silent until PlaySfx
				// or PlaySfxInChannel assigns a clip.
				_instance.m_SfxAudioSrcArray = new AudioSource[GameSingleton.AUDIO_SOURCE_COUNT];
				for (int i = 0; i < GameSingleton.AUDIO_SOURCE_COUNT; i++)
				{
					_instance.m_SfxAudioSrcArray[i] = go.AddComponent<AudioSource>();
					_instance.m_SfxAudioSrcArray[i].playOnAwake = false;
				}
				_instance.m_MusicAudioSource = go.AddComponent<AudioSource>();

				go.AddComponent<OrientationScript>();

				_instance.m_UDPServer = go.AddComponent<UDPConnection>();
				_instance.m_UDPServer.SetPort(_instance.m_GameSetting.sNetPort);
				_instance.m_NetworkMng = go.AddComponent<lw_NetworkManager>();
				_instance.m_NetLvlLoad = go.AddComponent<NetworkLevelLoad>();

				// AssetHolder and GameConfig are instantiated from Resources and kept across scene
				// loads.
				_instance.AssetHolder = Instantiate(Resources.Load("AssetHolder", typeof(AssetHolder))) as AssetHolder;
				DontDestroyOnLoad(_instance.AssetHolder);

				_instance.gameConfig = Instantiate(Resources.Load("GameConfig", typeof(GameConfig))) as GameConfig;
				DontDestroyOnLoad(_instance.gameConfig);

				_instance.gameContext = new GameContext();
				_instance.saveData = SaveLoad.Load();

				// The help and tutorial prefabs may be absent and are then skipped. The info popup
				// is always instantiated and hidden.
				if (_instance.AssetHolder.HelpPopupPrefab != null)
				{
					_instance.helpPopup = Instantiate(_instance.AssetHolder.HelpPopupPrefab) as HelpPopup;
					_instance.helpPopup.ShowHide(false, SceneFrom.From_Map);
				}

				_instance.infoPopup = Instantiate(_instance.AssetHolder.InfoPopupPrefab) as InfoPopup;
				_instance.infoPopup.ShowHide(false);

				if (_instance.AssetHolder.TutoPopupPrefab != null)
				{
					_instance.tutoPopup = Instantiate(_instance.AssetHolder.TutoPopupPrefab) as TutoPopup;
					_instance.tutoPopup.ShowHide(false);
				}

				CheckFreemiumVersion();

				// FreeManager exists only when the FREEMIUM option is set. Methods that use it
				// check for null.
				if (_instance.m_GameSetting.IsOptions("FREEMIUM") && _instance.AssetHolder.FreeManagerPrefab != null)
				{
					_instance.m_FreeManager = Instantiate(_instance.AssetHolder.FreeManagerPrefab) as FreeManager;
					DontDestroyOnLoad(_instance.m_FreeManager);
				}
				Screen.sleepTimeout = SleepTimeout.NeverSleep;

			}

			return _instance;
		}
	}

	#endregion

	#region Singleton Functions

	/// <summary>
	/// Most accessors below index m_MapInfoArray with the same selected profile, so changing
	/// nSelectedProfile redirects all of them.
	/// </summary>
	public MapInfo GetMapInfo()
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile];
	}

	public MapInfo GetMapInfo(int nProfilId)
	{
		return saveData.m_MapInfoArray[nProfilId];
	}

	public ARMY_SIDE GetSideTurn()
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSideTurn;

	}

	public int GetArmyMoney(ARMY_SIDE As)
	{
		if (As == ARMY_SIDE.AS_South)
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold;
		else
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold;
	}

	/// <summary>
	/// Gold is deducted only when there is enough. For example, with 100 gold a cost of 120 returns
	/// false and changes nothing, while a cost of 100 leaves 0 and returns true.
	/// </summary>
	public bool SpendArmyMoney(ARMY_SIDE As, int nCost)
	{
		if (As == ARMY_SIDE.AS_South)
		{
			if (nCost <= saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold)
			{
				saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold -= nCost;
				return true;
			}
		}
		else
		{
			if (nCost <= saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold)
			{
				saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold -= nCost;

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds without any cap or check, so a negative gain lowers the gold.
	/// </summary>
	public void GainArmyMoney(ARMY_SIDE As, int nGain)
	{
		if (As == ARMY_SIDE.AS_South)
		saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold += nGain;
		else
		saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold += nGain;
	}

	public int GetDate()
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate;
	}

	public int GetWarTime()
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetWarTime();
	}

	public void SetDate(int nDate)
	{
		saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate = nDate;
	}

	public bool SetCountrySide(int nId, ARMY_SIDE As)
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].SetCountrySide(nId, As);
	}

	public void SetWeatherMapId(int nId)
	{
		saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].SetWeatherMapId(nId);
	}

	public int GetWeatherMapId()
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetWeatherMapId();
	}

	public ARMY_SIDE GetArmyOnMapId(int nMapId, ref int nArmyId)
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetArmyOnMapId(nMapId, ref nArmyId);
	}

	public ARMY_SIDE GetArmyOnMapId(int nMapId)
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetArmyOnMapId(nMapId);
	}

	/// <summary>
	/// Compares the enum to zero, so the side whose value is 0 gets NorthCtrl and every other
	/// value, including any other side, gets SouthCtrl.
	/// </summary>
	public ControllerMode GetArmyController(ARMY_SIDE As)
	{
		MapInfo minfo = saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile];
		if (As == 0)
		return minfo.NorthCtrl;
		return minfo.SouthCtrl;
	}

	public bool AddBonus(ARMY_SIDE AS, ShopItemList Si, int nIncr)
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].AddBonus(AS, Si, nIncr);
	}

	public int GetBonusCount(ARMY_SIDE AS, ShopItemList Si)
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetBonusCount(AS, Si);
	}

	public bool IsFreeCountry(ARMY_SIDE As)
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].IsFreeCountry(As);
	}

	public bool IsBonusAvailable(ARMY_SIDE AS, ShopItemList Si)
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].IsBonusAvailable(AS, Si);
	}

	/// <summary>
	/// A date of 0 marks a profile with no game in progress, which is what SetNewGame writes.
	/// </summary>
	public bool IsSavedGame()
	{
		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate != 0;
	}

	public void SetNewGame()
	{
		saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate = 0;
		saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].Reset();
	}

	/// <summary>
	/// Takes the first idle source and returns its index. It returns -1 when the clip is null or
	/// all ten sources are busy. The volume is read from the options at the moment playback starts.
	/// </summary>
	public int PlaySfx(AudioClip clip, bool bLoop)
	{
		if (clip != null)
		{
			for (int i = 0; i < AUDIO_SOURCE_COUNT; i++)
			{
				if (m_SfxAudioSrcArray[i] != null && !m_SfxAudioSrcArray[i].isPlaying)
				{
					m_SfxAudioSrcArray[i].volume = saveData.m_OptionsInfo.fSfxVolume;
					m_SfxAudioSrcArray[i].clip = clip;
					m_SfxAudioSrcArray[i].loop = bLoop;
					m_SfxAudioSrcArray[i].Play();
					return i;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Replaces whatever is playing on that channel. nChannel must be between 0 and
	/// AUDIO_SOURCE_COUNT - 1.
	/// </summary>
	public int PlaySfxInChannel(AudioClip clip, bool bLoop, int nChannel)
	{
		if (clip != null && m_SfxAudioSrcArray[nChannel] != null)
		{
			m_SfxAudioSrcArray[nChannel].volume = saveData.m_OptionsInfo.fSfxVolume;
			m_SfxAudioSrcArray[nChannel].clip = clip;
			m_SfxAudioSrcArray[nChannel].loop = bLoop;
			m_SfxAudioSrcArray[nChannel].Play();
			return nChannel;
		}

		return -1;
	}

	/// <summary>
	/// A channel of -1 stops all sources. Any other value outside the array is ignored.
	/// </summary>
	public void StopSfx(int nChannel)
	{
		if (m_SfxAudioSrcArray != null)
		{
			if (nChannel == -1)
			{
				for (int i = 0; i < AUDIO_SOURCE_COUNT; i++)
				{
					if (m_SfxAudioSrcArray[i] != null)
					m_SfxAudioSrcArray[i].Stop();
				}
			}
			else if (nChannel >= 0 && nChannel < m_SfxAudioSrcArray.Length)
			{
				m_SfxAudioSrcArray[nChannel].Stop();
			}
		}
	}

	public bool IsChannelPlaying(int nChannel)
	{
		if (m_SfxAudioSrcArray != null && nChannel >= 0 && nChannel < m_SfxAudioSrcArray.Length)
		return m_SfxAudioSrcArray[nChannel].isPlaying;

		return false;
	}

	/// <summary>
	/// The date is stored as DateTime.Now.ToString(), so its format follows the current culture.
	/// </summary>
	public void Save(bool bUpdateDate)
	{
		if (bUpdateDate)
		{
			System.DateTime time = System.DateTime.Now;
			saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].sSaveDate = time.ToString();
		}

		SaveLoad.Save(saveData);
	}

	public void ShowHelp(bool bIsShow, SceneFrom Sce, DelegateOnHelpPress Dlg, bool bQuitEnable)
	{
		bQuitEnable = false;    /// temporary - no more any QUIT
		// A freshly created popup only gets its scene. ShowHide is called only on an existing
		// popup.
		if (helpPopup == null)
		{
			helpPopup = Instantiate(AssetHolder.HelpPopupPrefab) as HelpPopup;
			helpPopup.m_SceneFrom = Sce;
		}
		else
		{
			helpPopup.ShowHide(bIsShow, Sce);
		}
		helpPopup.m_OnHelpDlg = Dlg;
		helpPopup.EnableQuitButton(bQuitEnable);

		// Online, both players must press, so the counters are reset and two presses are expected.
		// Only the server forwards the popup to the peer.
		if (m_bIsOnlineGame)
		{
			m_nPopupPressCount = 0;
			m_nHelpPopupReturnMask = 0;
			m_nPopupPressToDo = 2;
			if (IsServer())
			{
				m_NetLvlLoad.ShowHelpPopup(bIsShow, Sce, bQuitEnable);
			}
		}
	}

	public bool IsServer()
	{
		return m_NetworkMng.IsServer();
	}

	/// <summary>
	/// Picks the local side. North is used unless it is IA or Online, in which case South is used
	/// with a character offset by 3. For example, a South difficulty of 1 gives character 4.
	/// </summary>
	public void ShowTuto(bool bIsShow, SceneFrom Sce, DelegateOnHelpPress Dlg)
	{
		MapInfo minfo = GetMapInfo();
		ARMY_SIDE As = ARMY_SIDE.AS_North;
		int nChar = (int)minfo.NorthDifficulty;
		if (minfo.NorthCtrl == ControllerMode.Ctrl_IA || minfo.NorthCtrl == ControllerMode.Ctrl_Online)
		{
			As = ARMY_SIDE.AS_South;
			nChar = 3 + (int)minfo.SouthDifficulty;
		}

		ShowTuto(bIsShow, Sce, Dlg, nChar, As);
	}

	public void ShowTuto(bool bIsShow, SceneFrom Sce, DelegateOnHelpPress Dlg, int nChar, ARMY_SIDE As)
	{
		if (tutoPopup == null)
		{
			tutoPopup = Instantiate(AssetHolder.TutoPopupPrefab) as TutoPopup;
		}

		MapInfo mapInfo = GetMapInfo();
		// nWar bit 1 means the automatic event is enabled, and bit 2 means an online game. An
		// online game with the automatic event gives 3.
		int nWar = mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Automatic) ? 1 : 0;

		if (m_bIsOnlineGame)
		{
			nWar |= 2;
			m_nPopupPressCount = 0;
			m_nHelpPopupReturnMask = 0;
			m_nPopupPressToDo = 2;

			// The peer is shown the opposite side's character, using the same offset of 3 for
			// South.
			ARMY_SIDE peerSide = ARMY_SIDE.AS_North;
			int nPeerChar = 0;
			if (As == ARMY_SIDE.AS_North)
			{
				peerSide = ARMY_SIDE.AS_South;
				nPeerChar = 3 + (int)mapInfo.SouthDifficulty;

			}
			else
			{
				peerSide = ARMY_SIDE.AS_North;
				nPeerChar = (int)mapInfo.NorthDifficulty;

			}
			if (IsServer())
			{
				m_NetLvlLoad.ShowTuto(bIsShow, Sce, nPeerChar, peerSide);
			}
		}

		tutoPopup.ShowHide(bIsShow
							, Sce
							, nChar
							, As
							, Dlg
							, nWar);
	}

	public void ShowInfoText(bool bIsShow, DelegateOnInfoBtnPress Dlg, string sTxtId, int nPopupMask)
	{
		ShowInfoTextWithOwnerAndDifferentTextForClient(bIsShow, Dlg, sTxtId, sTxtId, nPopupMask);
	}

	public void ShowInfoTextWithOwnerAndDifferentTextForClient(bool bIsShow, DelegateOnInfoBtnPress Dlg, string sTxtId, string sTxtClient, int nPopupMask)
	{
		// Offline, the local player always counts as the owner, so the popup shows sTxtId.
		bool bOnlyOwner = (nPopupMask & POPUPMASK_ONLYOWNER) != 0;
		bool bServer = ((nPopupMask & POPUPMASK_SERVEROWNER) != 0) || !m_bIsOnlineGame;

		if (infoPopup == null)
		{
			infoPopup = Instantiate(AssetHolder.InfoPopupPrefab) as InfoPopup;
		}
		if (infoPopup != null)
		{
			infoPopup.ShowHide(bIsShow);
			if (bIsShow)
			{
				// The owner sees sTxtId and the other side sees sTxtClient. The server sends the
				// peer whichever text the server itself is not showing.
				if ((nPopupMask & POPUPMASK_TXTID) != 0)
					infoPopup.SetTextId(bServer ? sTxtId : sTxtClient);
				else
					infoPopup.SetText(bServer ? sTxtId : sTxtClient);
			}
		}
		infoPopup.OnInfoPopDlg = Dlg;
		if (m_bIsOnlineGame)
		{
			m_nHelpPopupReturnMask = 0;
			m_nPopupPressCount = 0;
			// An owner-only popup completes after one press, any other after two.
			m_nPopupPressToDo = bOnlyOwner ? 1 : 2;
			Debug.Log("### m_nPopupPressToDo : " + m_nPopupPressToDo);

			bool amIServer = IsServer();
			// On the side that does not own an owner-only popup, the buttons are disabled so only
			// the owner's press counts.
			if (bOnlyOwner && amIServer != bServer)
			{
				infoPopup.activateButton(false);
			}

			if (amIServer)
			{
				m_NetLvlLoad.ShowInfoText(bIsShow, bServer ? sTxtClient : sTxtId, nPopupMask);
			}
		}

		// set wait before showing info popup
		if ((nPopupMask & POPUPMASK_WAITTIME) != 0 && infoPopup != null)
		{
			// With WAITTIME, the info popup waits 5 seconds before becoming active.
			if (bIsShow)
				infoPopup.WaitBeforeActive(5f);
		}
	}

	public void SetInfoPopupTextAlignement(SpriteText.Alignment_Type Alignment)
	{
		if (infoPopup != null)
		{
			infoPopup.SetTextAlignement(Alignment);
		}

		if (m_bIsOnlineGame && IsServer())
		{
			m_NetLvlLoad.SetInfoTextAlignement((int)Alignment);
		}
	}


	public void ChangeInfoPopupBtnText(string sTxtId, int nBtnId)
	{
		infoPopup.ChangeBtnText(sTxtId, nBtnId);
		if (m_bIsOnlineGame && IsServer())
		{
			m_NetLvlLoad.ChangeInfoPopupBtnText(sTxtId, nBtnId);
		}
	}

	/// <summary>
	/// The server counts its own press directly. A client sends its press to the server, which
	/// counts it through ServerCheckOnePressOnInfoPopup.
	/// </summary>
	public void CheckOnePressOnInfoPopup(bool bConfirm)
	{
		if (IsServer())
		{
			ServerCheckOnePressOnInfoPopup(bConfirm, true);
		}
		else
		{
			m_NetLvlLoad.AddOnePopupPress(bConfirm);
		}
	}

	/// <summary>
	/// Runs on the server for each press. The action fires once the count reaches the target, with
	/// true only if nobody refused. For example, if the server confirms and the client refuses on a
	/// two-press popup, the mask is 2 and PlayPressAction(false) runs. Because the check is &gt;=,
	/// any later press fires the action again.
	/// </summary>
	public void ServerCheckOnePressOnInfoPopup(bool bConfirm, bool bServer)
	{
		if (!bConfirm)
		{
			m_nHelpPopupReturnMask |= bServer ? 1 : 2;
		}
		m_nPopupPressCount++;
		Debug.Log("### m_nPopupPressToDo : " + m_nPopupPressToDo + " ## m_nPopupPressCount : " + m_nPopupPressCount);
		if (m_nPopupPressCount >= m_nPopupPressToDo)
		{
			infoPopup.PlayPressAction(m_nHelpPopupReturnMask == 0);
		}
	}

	public void CheckOnePressOnHelpPopup(bool bConfirm)
	{
		if (IsServer())
		{
			ServerCheckOnePressOnHelpPopup(bConfirm, true);
		}
		else
		{
			m_NetLvlLoad.AddOneHelpPopupPress(bConfirm);
		}
	}

	/// <summary>
	/// Uses == so presses beyond the target do nothing. The TUTO option chooses whether the
	/// tutorial or the help popup acts, and the peer's copy is then hidden.
	/// </summary>
	public void ServerCheckOnePressOnHelpPopup(bool bConfirm, bool bServer)
	{
		if (!bConfirm)
		{
			m_nHelpPopupReturnMask |= bServer ? 1 : 2;
		}
		m_nPopupPressCount++;
		if (m_nPopupPressCount == m_nPopupPressToDo)
		{
			if (m_GameSetting.IsOptions("TUTO"))
			{
				tutoPopup.PlayPressAction();
				m_NetLvlLoad.ShowTuto(false, SceneFrom.From_Count, 0, ARMY_SIDE.AS_Neutral);
			}
			else
			{
				helpPopup.PlayPressAction(m_nHelpPopupReturnMask == 0);
				m_NetLvlLoad.ShowHelpPopup(false, SceneFrom.From_Count, false);
			}
		}
	}

	public void ShowYesNoPopup(bool bIsShow, string sTxt, DelegateOnInfoBtnPress Dlg, DelegateOnInfoBtnPress DlgCancel, int nPopupMask)
	{
		ShowYesNoPopupWithSeparateTextForClient(bIsShow, sTxt, sTxt, Dlg, DlgCancel, nPopupMask);
	}

	public void ShowYesNoPopupWithSeparateTextForClient(bool bIsShow, string sTxt, string sTxtClient, DelegateOnInfoBtnPress Dlg, DelegateOnInfoBtnPress DlgCancel, int nPopupMask)
	{
		bool bOnlyOwner = (nPopupMask & POPUPMASK_ONLYOWNER) != 0;
		// Unlike ShowInfoText, an offline call has no fallback here. Without SERVEROWNER, the
		// local popup shows sTxtClient.
		bool bServer = (nPopupMask & POPUPMASK_SERVEROWNER) != 0;

		if (infoPopup == null)
		{
			infoPopup = Instantiate(AssetHolder.InfoPopupPrefab) as InfoPopup;
		}
		if (infoPopup != null)
		{
			infoPopup.ShowHide(bIsShow);
			if (bIsShow)
			{
				if ((nPopupMask & POPUPMASK_TXTID) != 0)
					infoPopup.OpenYesNoPopupWithTxtId(bServer ? sTxt : sTxtClient);
				else
					infoPopup.OpenYesNoPopup(bServer ? sTxt : sTxtClient);
			}

			infoPopup.OnInfoPopDlg = Dlg;
			infoPopup.OnCancelInfoPopDlg = DlgCancel;
		}

		// Defaults to owner. When online and NONETWORK is absent, it is recomputed from ONLYOWNER
		// and the server role.
		m_bIsmeTheInAppPopupOwner = true;
		if (m_bIsOnlineGame)
		{
			// The press target is set even with NONETWORK, but the counters and refusal mask are
			// reset only when the popup goes over the network.
			m_nPopupPressToDo = bOnlyOwner ? 1 : 2;

			if ((nPopupMask & POPUPMASK_NONETWORK) == 0)
			{
				m_nPopupPressCount = 0;
				m_nHelpPopupReturnMask = 0;

				bool amIServer = IsServer();
				if (bOnlyOwner && amIServer != bServer)
				{
					infoPopup.activateButton(false);
					m_bIsmeTheInAppPopupOwner = false;
				}
				else
				{
					m_bIsmeTheInAppPopupOwner = true;
				}

				if (amIServer)
				{
					m_NetLvlLoad.ShowYesNoPopup(bIsShow, bServer ? sTxtClient : sTxt, nPopupMask);
				}
			}
		}
	}

	public void SetInfoPopupZ(float fz)
	{
		if (infoPopup == null)
		{
			infoPopup = Instantiate(AssetHolder.InfoPopupPrefab) as InfoPopup;
		}
		if (infoPopup != null)
		{
			Vector3 v = infoPopup.gameObject.transform.position;
			v.z = fz;
			infoPopup.gameObject.transform.position = v;
		}
	}

	/// <summary>
	/// Restarts only when the clip differs or has stopped. ignoreListenerVolume keeps the music
	/// level independent of AudioListener.volume.
	/// </summary>
	public void PlayAmbiance(AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}

		if (m_MusicAudioSource != null)
		{
			if ((m_MusicAudioSource.clip != clip) || !m_MusicAudioSource.isPlaying)
			{
				float audioVol = saveData.m_OptionsInfo.fMusicVolume;

				m_MusicAudioSource.ignoreListenerVolume = true;
				m_MusicAudioSource.Stop();
				m_MusicAudioSource.clip = clip;
				m_MusicAudioSource.loop = true;
				m_MusicAudioSource.volume = audioVol;
				m_MusicAudioSource.Play();
			}
		}

	}

	/// <summary>
	/// A name already playing is left alone. Otherwise the clip is cleared, which also keeps Update
	/// from replaying the old clip, and LoadMusic fetches sName through WWW, so sName must be a URL
	/// or path WWW accepts.
	/// </summary>
	public void PlayAmbiance(string sName)
	{
		if (m_MusicAudioSource != null)
		{
			if (m_MusicAudioSource.clip != null && m_MusicAudioSource.clip.name == sName && m_MusicAudioSource.isPlaying)
			{
				return;
			}

			float audioVol = saveData.m_OptionsInfo.fMusicVolume;

			m_MusicAudioSource.ignoreListenerVolume = true;
			m_MusicAudioSource.Stop();
			m_MusicAudioSource.clip = null;
			m_MusicAudioSource.loop = true;
			m_MusicAudioSource.volume = audioVol;
			StartCoroutine(gameObject.GetComponent<GameSingleton>().LoadMusic(sName));
		}
	}

	/// <summary>
	/// Coroutine that waits for the WWW download, assigns the downloaded clip and plays it.
	/// m_sDebugMsg records progress.
	/// </summary>
	public IEnumerator LoadMusic(string sName)
	{
		m_sDebugMsg = sName;
		WWW www = new WWW(sName);
		// Wait for download to complete
		yield return www;
		m_MusicAudioSource.clip = www.audioClip;
		m_MusicAudioSource.Play();
		m_sDebugMsg = "www.size : " + www.size + " ## " + m_MusicAudioSource.isPlaying;

	}

	/// <summary>
	/// Dims the music to a third of the lower of the music and sfx volumes. For example, with music
	/// at 0.9 and sfx at 0.6 the music becomes 0.2. When sfx volume is 0, nothing changes.
	/// </summary>
	public void MuteAmb()
	{
		if (saveData.m_OptionsInfo.fSfxVolume > 0.0f)
		m_MusicAudioSource.volume = Mathf.Min(saveData.m_OptionsInfo.fMusicVolume, saveData.m_OptionsInfo.fSfxVolume) / 3.0f;
	}

	public void UnMuteAmb()
	{
		if (saveData.m_OptionsInfo.fSfxVolume > 0.0f)
		{
			m_MusicAudioSource.volume = saveData.m_OptionsInfo.fMusicVolume;
		}
	}

	/// <summary>
	/// The new volume is stored in the options but only reaches disk on the next Save.
	/// </summary>
	public void SetMusicVolume(float fVolume)
	{
		saveData.m_OptionsInfo.fMusicVolume = fVolume;
		if (m_MusicAudioSource != null)
			m_MusicAudioSource.volume = fVolume;
	}

	public void AddAchievement(GameCenterAchievement GC_Ach, int nAdd)
	{
		saveData.m_AchievementInfo.AddAchievement(GC_Ach, nAdd);
	}

	public void SetAchWin(string sLbl)
	{
	}

	public void LoadScene(string sSceneLbl)
	{
		Application.LoadLevel(sSceneLbl);
	}

    /// <summary>
    /// Update invokes OnBackPressed when Escape, the Android back key, is pressed.
    /// </summary>
    public delegate void AndroidBackCallBack();
    public AndroidBackCallBack OnBackPressed;

	/// <summary>
	/// Fits the orthographic camera to screens other than 1024 wide. The camera is scaled against a
	/// 1024x768 reference. For example, a 1280x720 screen gives fx 1.25 and fy 0.9375, and an
	/// orthographicSize of 360 that ends at 359. Child sprites and texts then re-read the camera.
	/// </summary>
	public void ManageResolution(bool bHideIndicator)
	{
		UIManager.instance.autoRotateKeyboardPortrait = false;
		UIManager.instance.autoRotateKeyboardPortraitUpsideDown = false;

		Camera.mainCamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);

		if (!lwRatioAdapter.MustBeStretch())
		{
			SuperCamera.CheckResolution(true);

		}

		if (SuperCamera.ScreenSize.width != 1024)
		{
			Camera cam = Camera.mainCamera;
			float maxMainCamSize = Mathf.Max(Screen.width, Screen.height);
			float minMainCamSize = Mathf.Min(Screen.width, Screen.height);

			cam.orthographicSize = minMainCamSize * 0.5f;

			float fx = 1.0f;
			float fy = 1.0f;

			fx = maxMainCamSize / 1024.0f;
			fy = minMainCamSize / 768.0f;


			Vector3 scaleVector = new Vector3(fx, fy, 1.0f);
			cam.transform.localScale = Vector3.Scale(cam.transform.localScale, scaleVector);

			SpriteRoot[] aSprite = cam.GetComponentsInChildren<SpriteRoot>();

			foreach (SpriteRoot Sr in aSprite)
			Sr.SetCamera();

			SpriteText[] aText = cam.GetComponentsInChildren<SpriteText>();

			foreach (SpriteText St in aText)
			St.SetCamera();
			cam.orthographicSize = minMainCamSize * 0.5f - 1.0f;

		}

	}

	/// <summary>
	/// The key is written only when missing, so the first run fixes the stored value and later
	/// option changes do not overwrite it.
	/// </summary>
	public static void CheckFreemiumVersion()
	{
		if (!PlayerPrefs.HasKey("FreemiumVersion"))
		{

			if (Instance.m_GameSetting.IsOptions("FREEMIUM"))
				PlayerPrefs.SetInt("FreemiumVersion", 1);
			else
				PlayerPrefs.SetInt("FreemiumVersion", 0);
		}
	}

	/// <summary>
	/// Always false when the FREEMIUM option is off. Otherwise it returns the stored PlayerPrefs
	/// value, which SetFremiumVersion can change.
	/// </summary>
	public static bool IsFreemiumVersion()
	{
		if (Instance.m_GameSetting.IsOptions("FREEMIUM"))
		{
			CheckFreemiumVersion();
			return PlayerPrefs.GetInt("FreemiumVersion") == 1;
		}
		return false;
	}

	/// <summary>
	/// Reads _instance directly, so Instance must already have been built. Online, only the host
	/// pushes the new state into the network info.
	/// </summary>
	public static void SetFremiumVersion(bool bFreemium)
	{
		PlayerPrefs.SetInt("FreemiumVersion", bFreemium ? 1 : 0);
		GameSingleton GS = _instance;

		if (GS.m_bIsOnlineGame && !GS.m_bClientGame)
		{
			GameContext GC = GS.gameContext;

			GC.m_NetInfo.SetserverFreemium(bFreemium);
		}
	}


	/// <summary>
	/// Used as the yes callback of ShowFreePopup. It closes the info popup and then opens the
	/// in-app popup.
	/// </summary>
	public void OpenInAppPopupByPopup()
	{
		OnClosePopup();
		OpenInAppPopup(true);
	}

	/// <summary>
	/// Offline, or on the popup's owner, the in-app popup is shown here. A client passes
	/// OnClientInAppReturn so the server learns the outcome, while the host passes the stored
	/// callback and clears it. A non-owner asks the peer to open the popup instead.
	/// </summary>
	public void OpenInAppPopup(bool bCancelAccept)
	{
		if (!m_bIsOnlineGame || m_bIsmeTheInAppPopupOwner)
		{
			if (IsFreemiumVersion() && m_FreeManager != null)
			{
				if (m_bIsOnlineGame && m_bClientGame)
				{
					m_FreeManager.ShowInAppPopup(false, new DelegateOnInfoBtnPress(OnClientInAppReturn));
				}
				else
				{
					m_FreeManager.ShowInAppPopup(false, m_InAppPopupDlg);
					m_InAppPopupDlg = null;
				}
			}
		}
		else
		{
			m_NetLvlLoad.OpenInAppPopup(bCancelAccept);
		}
	}

	public void OnClientInAppReturn()
	{
		m_NetLvlLoad.SendClientFreemiumState();
		m_NetLvlLoad.SendInAppPopupClose();
	}

	/// <summary>
	/// Runs the stored callback at most once, then clears it.
	/// </summary>
	public void OnClientInAppClose()
	{
		if (m_InAppPopupDlg != null)
		{
			m_InAppPopupDlg();
			m_InAppPopupDlg = null;
		}
	}

	public void OpenInAppPopup(bool bTimer, DelegateOnInfoBtnPress Dlg)
	{
		if (IsFreemiumVersion() && m_FreeManager != null)
		{
			m_FreeManager.ShowInAppPopup(false, Dlg);
		}
	}

	#endregion

	#region Settings
	/// <summary>
	/// Always returns false. SPLASH and DEBUG are forced off after parsing, overriding any XML
	/// values.
	/// </summary>
	public bool ReadSetting()
	{
		m_GameSetting = new GameSetting();
		bool bFromResource = true;
		string sText = Tools.LoadTextFile("Settings/Settings", ".xml", ref bFromResource);


		ReadSettingFromXml(sText, bFromResource);
		m_GameSetting.bIsSplash = false;
		m_GameSetting.bIsDebugMenu = false;

		return false;
	}

	/// <summary>
	/// Reads each VARIABLE element's name and value attributes. Element names match in any case,
	/// but name values must match exactly. Any unknown name becomes a boolean option read through
	/// Tools.ReadBool with a default of false. An empty string returns false.
	/// </summary>
	public bool ReadSettingFromXml(string sXml, bool bFromResource)
	{
		if (sXml != string.Empty)
		{
			StringReader stringReader = new StringReader(sXml);

			XmlReader reader = XmlReader.Create(stringReader);

			while (reader.Read())
			{

				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name.ToUpper())
					{
						case "VARIABLE":
						{
							string sName = reader.GetAttribute("name");
							if (sName == "SPLASH")
							{
								string sSplash = reader.GetAttribute("value");
								m_GameSetting.bIsSplash = Tools.ReadBool(sSplash, false);
							}
							else if (sName == "DEBUG")
							{
								string sDebug = reader.GetAttribute("value");
								m_GameSetting.bIsDebugMenu = Tools.ReadBool(sDebug, false);
							}
							else if (sName == "APPNAME")
							{
								m_GameSetting.sAppName = reader.GetAttribute("value");
							}
							else if (sName == "ACH_PREF")
							{
								m_GameSetting.sAchPrefixe = reader.GetAttribute("value");
							}
							else if (sName == "NET_PORT")
							{
								m_GameSetting.sNetPort = reader.GetAttribute("value");
							}
							else if (sName == "NET_VERSION")
							{
								m_GameSetting.nNetVersion = lwTools.GetXmlAttributeInt(reader, "value", m_GameSetting.nNetVersion);
							}
                            			else
                            			{
                                			string sValue = reader.GetAttribute("value");
				                            	bool bValue = Tools.ReadBool(sValue, false);
				                            	m_GameSetting.m_Options.Add(sName, bValue);
                            			}
                        		}
					break;
					}
				}
			}
			return true;
		}
		return false;
	}

#endregion


#region NetworkEngineGame
	public MultiMode GetMaxMultiModeAvailable()
	{
		return MaxMultiModeAvailable;
	}

	public void StartOnlineGame(int nProfil, bool bNew)
	{
		MapInfo minfo = GetMapInfo(nProfil);
		
		Debug.Log("##### StartOnlineGame ");
		// The host plays North unless North is IA, and the client plays the other side. A new game
		// starts from gameContext.m_nStartDate, and a resumed one from the profile's war time.
		ARMY_SIDE serverSide = minfo.NorthCtrl != ControllerMode.Ctrl_IA ? ARMY_SIDE.AS_North : ARMY_SIDE.AS_South;
		ARMY_SIDE clientSide = serverSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;		

        	ServerInfo serverInfo	= new ServerInfo( 
				Network.player.ipAddress.ToString()
				, serverSide == ARMY_SIDE.AS_North
				, minfo.nEnvironmentMask 
				, (int)minfo.GetDifficulty(serverSide)
				, (int)minfo.GetDifficulty(clientSide)
				, bNew ? gameContext.m_nStartDate : minfo.GetWarTime()
				, bNew);
        serverInfo.nGameVersion = m_GameSetting.nNetVersion;

		// Mask 7 gives an owner-only text-id popup owned by the server, so only the host's cancel
		// button works while waiting.
		ShowInfoText(true, OnCancelOnlinePress, "Multi_Wait", 7);
		ChangeInfoPopupBtnText("str_menus_cancel", 0);

		gameContext.m_NetInfo.SetInfo(serverInfo, true);		
 		m_bIsWaitingNetwork = true;
		m_bIsOnlineGame = true;
		m_bDirtyGame = false;
		// After hosting, Update waits for a connected player before loading "Map".
		m_NetworkMng.Host(m_NetMode, serverInfo.GetEncodedString(), "MyRoom");
	}


	/// <summary>
	/// Connect to the first available game
	/// </summary>
	public void QuickOnlineGame(int nProfil)
	{
		// QuickGame calls ConnectToServerDlg for listed games and hosts with this random info when
		// none can be joined. The role is then read from Network.isServer.
		string sServerInfo = ServerInfo.GenerateRandomServerInfo(Network.player.ipAddress.ToString());
		m_bIsOnlineGame = true;
		m_bDirtyGame = false;
		bool bFoundOne = m_NetworkMng.QuickGame(m_NetMode, sServerInfo, "MyRoom", ConnectToServerDlg);
		if (bFoundOne)
		{
			//// start game
			m_bClientGame = !Network.isServer;
			// A client decodes the host's stored info, and a host decodes its own random info.
			ServerInfo serverInfo = ServerInfo.DecodeString(m_bClientGame ? m_sJoinedServerInfo : sServerInfo);
			MapInfo minfo = GetMapInfo(nProfil);
			minfo.ApplyServerInfo(serverInfo);
			// ApplyServerInfo sets the joiner's controllers: with no game listed, this program hosts
			// and plays the server's side.
			if (!m_bClientGame)
			{
				ControllerMode serverCtrl = minfo.SouthCtrl;
				minfo.SouthCtrl = minfo.NorthCtrl;
				minfo.NorthCtrl = serverCtrl;
			}
			ShowInfoText(true, OnCancelOnlinePress, "Multi_Wait", 7);
			ChangeInfoPopupBtnText("str_menus_cancel", 0);

			serverInfo.nGameVersion = m_GameSetting.nNetVersion;
			gameContext.m_NetInfo.SetInfo(serverInfo, !m_bClientGame);
			m_bIsWaitingNetwork = true;
		}
	}

	/// <summary>
	/// The server string is stored before the version check, and a connection is attempted only
	/// when the network versions match.
	/// </summary>
	public bool ConnectToServerDlg(lw_NetworkManager.lwServerInfo serverInfo)
	{
		AvailableServer availableServer = new AvailableServer();
		availableServer.hostData = serverInfo.hostData;
		availableServer.info = ServerInfo.DecodeString(serverInfo.sData);


		m_sJoinedServerInfo = serverInfo.sData;
		if (availableServer.info.nGameVersion == m_GameSetting.nNetVersion)
			return Connect(availableServer.info.ip, availableServer.hostData);

		return false;
	}

	public void OnCancelOnlinePress()
	{
		Disconnect();
		ShowInfoText(false, null, string.Empty, 0);
		ChangeInfoPopupBtnText("str_menus_continue", 0);

		m_bIsWaitingNetwork = false;
	}

	/// <summary>
	/// Only IA controllers are changed, so the human side keeps its controller.
	/// </summary>
	public void ConvertIACtrlToOnlineCtrl()
	{
		MapInfo minfo = GetMapInfo();

		if (minfo.NorthCtrl == ControllerMode.Ctrl_IA)
		minfo.NorthCtrl = ControllerMode.Ctrl_Online;

		if (minfo.SouthCtrl == ControllerMode.Ctrl_IA)
		minfo.SouthCtrl = ControllerMode.Ctrl_Online;
	}

	/// <summary>
	/// Unlike Disconnect, this also clears the press target and resets the network manager.
	/// </summary>
	public void CleanOnlineDisconnect()
	{
		m_bIsOnlineGame = false;
		m_nPopupPressToDo = 0;
		m_NetworkMng.Reset();
	}

	/// <summary>
	/// Online, Network.Instantiate in group 0 replicates the sprite to the peer. Offline, a local
	/// copy is made and its NetworkView destroyed.
	/// </summary>
	public PackedSprite InstantiatePackedSprite(PackedSprite prefab)
	{
		PackedSprite ps = null;
		if (m_bIsOnlineGame)
		{
			ps = Network.Instantiate(prefab, Vector3.zero, Quaternion.Euler(Vector3.zero), 0) as PackedSprite;			
		}
		else
		{
			ps = Instantiate(prefab) as PackedSprite;
			NetworkView nv = ps.gameObject.GetComponent<NetworkView>();
			Destroy(nv);
		}
		return ps;
	}

	public static void DestroyNetworkObject(GameObject obj)
	{
		if ((_instance == null) || (!_instance.m_bIsOnlineGame))
		{
			Destroy(obj);
		}
		else
		{
			Network.Destroy(obj);
		}
	}

	public int GetPressToMaskPopup()
	{
		return m_nPopupPressToDo;
	}

	/// <summary>
	/// Applies the mask to every profile.
	/// </summary>
	public void SetHelpMask(int nMask)
	{
		// Each profile is fetched through Instance and gets the same mask.
		for (int i = 0; i < SaveData.PROFIL_COUNT; i++)
		{
			MapInfo minfo = GameSingleton.Instance.GetMapInfo(i);
			minfo.SetHelpMask(nMask);
		}
	}

	/// <summary>
	/// Rolls back armies caught mid-action, meaning those standing on a country not of their side.
	/// A fort move sends the army back to nMapIdFrom. In a battle, zero-strength armies are
	/// deleted. If only the defender died, the attacker takes the country. If both survived, the
	/// attacker returns. Any other zero-strength army is deleted.
	/// </summary>
	public void CleanSaveWithDisconnect()
	{
		MapInfo minfo = GetMapInfo();

		List<int> aIdArmyToDelete = new List<int>();

		if (minfo.ArmyArray != null)
		{
			int nNbArmy = minfo.ArmyArray.Length;

			for (int j = 0; j < nNbArmy; j++)
			{
				if (!aIdArmyToDelete.Contains(j))
				{
					int nMapId = minfo.ArmyArray[j].nMapId;

					if (minfo.GetCountrySide(nMapId) != minfo.ArmyArray[j].nSide)
					{
						if (gameContext.m_FortInfo.nMapId == nMapId)
						{
							minfo.ArmyArray[j].nMapId = gameContext.m_FortInfo.nMapIdFrom;
							minfo.ArmyArray[j].bAlreadyPlay = false;
						}
						else if (nMapId == gameContext.m_BattleInfo.nMapId)
						{
							int nAttStrength = minfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].GetArmyStrength();
							int nDefStrength = minfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef].GetArmyStrength();

							if (nAttStrength == 0)
							{
								if (!aIdArmyToDelete.Contains(gameContext.m_BattleInfo.nArmyIdAtt))
									aIdArmyToDelete.Add(gameContext.m_BattleInfo.nArmyIdAtt);
							}

							if (nDefStrength == 0)
							{
								if (!aIdArmyToDelete.Contains(gameContext.m_BattleInfo.nArmyIdDef))
									aIdArmyToDelete.Add(gameContext.m_BattleInfo.nArmyIdDef);

								if (nAttStrength != 0)
								{
									minfo.SetCountrySide(nMapId, gameContext.m_BattleInfo.AttackerSide);
									minfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].bAlreadyPlay = true;

								}



							}

							if (nDefStrength != 0 && nAttStrength != 0)
							{
								minfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].nMapId = gameContext.m_BattleInfo.nMapIdFrom;
								minfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].bAlreadyPlay = false;
							}
						}
						else
						{
							int nStrength = minfo.ArmyArray[j].GetArmyStrength();

							if (nStrength == 0)
							{
								aIdArmyToDelete.Add(j);
							}
						}
					}
				}
			}

			// Deletes from the highest index down, moving the last army into each freed slot
			// before shrinking. A moved army is never one still waiting removal. For example,
			// deleting {1,4} from 5 armies drops 4, then moves army 3 into slot 1, leaving 3
			// armies in a new order.
			int[] aIndexes = aIdArmyToDelete.ToArray();
			Array.Sort(aIndexes);

			for (int k = aIndexes.Length - 1; k >= 0; k--)
			{
				if (aIndexes[k] != nNbArmy - 1)
				{
					minfo.ArmyArray[aIndexes[k]] = minfo.ArmyArray[nNbArmy - 1];
				}
				nNbArmy--;
				Array.Resize(ref minfo.ArmyArray, nNbArmy);
			}

		}
	}

	public bool IsInfoPopupOpen()
	{
		if (infoPopup != null)
		{
			return infoPopup.gameObject.active;
		}
		return false;
	}

	public bool IsPopupOpen()
	{
		if (IsInfoPopupOpen())
			return true;
		
		return false;
	}

	/// <summary>
	/// Hides the info popup and restores the default button texts.
	/// </summary>
	public static void OnClosePopup()
	{
		GameSingleton GS = GameSingleton.Instance;

		GS.ShowInfoText(false, null, string.Empty, 0);

		GS.ResetPopupBtnTexts();

	}

	/// <summary>
	/// Online, only the server resets the profile.
	/// </summary>
	public void EraseGame()
	{
		if (m_bIsOnlineGame)
		{
			if (IsServer())
			{
				SetNewGame();
			}
		}
		else
		{
			SetNewGame();
		}
	}

	public void ShowFreemiumStart()
	{
		if (m_FreeManager != null)
		{
			m_FreeManager.ShowInAppPopup(true, null);
		}
	}

	public void ShowTempoPopup(string sTxtId, float fTime, FreePopupTempo.DelegateOnEndTimer Dlg)
	{
		if (m_FreeManager != null)
		{
			m_FreeManager.ShowTempoPopup(sTxtId, fTime, Dlg);
		}
	}

	/// <summary>
	/// In the freemium version, it shows the free popup and returns false so the caller stops.
	/// Otherwise it returns true. The final mask is TXTID|ONLYOWNER|SERVEROWNER|NONETWORK, which is
	/// 23.
	/// </summary>
	public bool IsFreeAdmit(string sTxtId, DelegateOnInfoBtnPress Dlg)
	{
		if (IsFreemiumVersion())
		{
			ShowFreePopup(sTxtId, sTxtId, Dlg, POPUPMASK_SERVEROWNER | POPUPMASK_NONETWORK);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Yes opens the in-app popup and No runs Dlg. Dlg is also stored so it can run after the
	/// in-app popup.
	/// </summary>
	public void ShowFreePopup(string sTxtId, string sOtherTxtId, DelegateOnInfoBtnPress Dlg, int nAddMask)
	{
		m_InAppPopupDlg = Dlg;
		int nMask = POPUPMASK_TXTID | POPUPMASK_ONLYOWNER | nAddMask;
		ShowYesNoPopupWithSeparateTextForClient(true, sTxtId, sOtherTxtId, new DelegateOnInfoBtnPress(OpenInAppPopupByPopup), Dlg, nMask);

		ChangeInfoPopupBtnText("str_battle_popquit_yes", 0);
		ChangeInfoPopupBtnText("str_battle_popquit_no", 1);
	}


	public void ResetPopupBtnTexts()
	{
		ChangeInfoPopupBtnText("str_battle_popquit_yes", 0);
		ChangeInfoPopupBtnText("str_menus_continue", 1);
	}

	/// <summary>
	/// The TUTO option decides whether the tutorial or the help popup counts as the help.
	/// </summary>
	public bool IsHelpShow()
	{
		if (m_GameSetting.IsOptions("TUTO"))
		{
			if (tutoPopup != null)
			{
				return tutoPopup.gameObject.active;
			}
		}
		else
		{
			if (helpPopup != null)
			{
				return helpPopup.gameObject.active;
			}
		}
		return false;
	}


	/// <summary>
	/// Coroutine that downloads an asset bundle, loads all its assets, and loads the scene
	/// asynchronously, logging progress each frame. Unload(false) frees the bundle but keeps
	/// objects already loaded from it. On a download error it logs and stops.
	/// </summary>
	public IEnumerator DownloadAndStartLevel(string url, string sScene)
	{
		// Start a download of the given URL
		WWW www = new WWW(url);

		// Wait for download to complete
		yield return www;

		// check for errors
		if (www.error != null)
		{
			Debug.LogError(www.error);
			www.Dispose();
			yield break;
		}

		www.assetBundle.LoadAll();
		AsyncOperation aOp = Application.LoadLevelAsync(sScene);


		while (!aOp.isDone)
		{
			Debug.Log("### " + aOp.progress);
			yield return null;
		}
		www.assetBundle.Unload(false);
		www.Dispose();
	}

	/// <summary>
	/// Converter passed to GetAvailableServer. It pairs each host with its decoded ServerInfo.
	/// </summary>
	public AvailableServer[] GetServerInfos(lw_NetworkManager.lwServerInfo[] array)
	{
		int nCount = array.Length;
		AvailableServer[] arrayAvailableServer = new AvailableServer[nCount];

		for (int i = 0; i < nCount; ++i)
		{
			arrayAvailableServer[i] = new AvailableServer();
			arrayAvailableServer[i].hostData = array[i].hostData;
			arrayAvailableServer[i].info = ServerInfo.DecodeString(array[i].sData);
		}

		return arrayAvailableServer;
	}

	public bool Connect(string ip, HostData hostData)
	{
		return m_NetworkMng.Connect(m_NetMode, ip, hostData);
	}

	/// <summary>
	/// just close client
	/// </summary>
	public void CloseClient()
	{
		m_bIsOnlineGame = true;
		m_NetworkMng.CloseClient();
	}

	/// <summary>
	/// Marks the game online and clean before joining with the current network mode.
	/// </summary>
	public void Join()
	{
		m_bIsOnlineGame = true;
		GameSingleton.Instance.m_bDirtyGame = false;
		m_NetworkMng.Join(m_NetMode);
	}

	public void Disconnect()
	{
		m_bIsOnlineGame = false;
		m_NetworkMng.Disconnect();
	}


	public AvailableServer[] GetAvailableServer()
	{
		return m_NetworkMng.GetAvailableServer<AvailableServer>(GetServerInfos);
	}
#endregion

	/// <summary>
	/// Called in Instance before settings are read. The ids come from build settings variables.
	/// </summary>
	public void InitASE()
	{
		ASE_ChartBoost.Init(lwBuildSettings.GetVariableValue("CHARTBOOST_APP"), lwBuildSettings.GetVariableValue("CHARTBOOST_SIGN"));
		ASE_Facebook.Connect(lwBuildSettings.GetFacebookId());
		ASE_ChartBoost.CacheMoreApps();
	}
}
