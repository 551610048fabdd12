using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The root of the "Battle" scene. It builds the field from the battlefield file of
/// gameContext.BattleMapId and the two armies of gameContext.m_BattleInfo (the attacker on the left,
/// the defender on the right), runs the fight each frame, then writes the result and the survivors
/// for the map and loads it. Online the server runs the fight; the client only shows it, mirrors the
/// HUDs and sends its taps through its BattleClientListener.
/// </summary>
public class Battle : MonoBehaviour
{
	/// <summary>
	/// The battlefield files, followed by the map id 0 to 5 (Assets/Resources/Battle/Battlefield_N.xml).
	/// </summary>
	public const string BATTLEFIELD_FILE = "Battle/Battlefield_";

	public NetworkBehavior m_NetBehavior;
	public NetworkBattleInterface m_NetInterface;

	public Camera MainCamera;
	/// <summary>
	/// One HUD a side, indexed by BATTLE_SIDE.
	/// </summary>
	public HudInfos[] m_HudArray;
	/// <summary>
	/// The control panel of the touch controllers; it holds "Tact_RetreatButton" and "PauseButton".
	/// </summary>
	public GameObject m_TouchPad;
	/// <summary>
	/// The prefabs that a battlefield file names by id: rivers (nRiverId), bridges (BRIDGE ID) and
	/// props (PROP nId).
	/// </summary>
	public PackedSprite[] m_RiverPrefabArray;
	public Bridge[] m_BridgePrefabArray;
	public PackedSprite[] m_PropsPrefabArray;
	/// <summary>
	/// The regiments' sounds, by the id that Regiment.PlaySound takes.
	/// </summary>
	public AudioClip[] m_SoundArray = new AudioClip[0];
	/// <summary>
	/// What an online client makes to send its input to the server.
	/// </summary>
	public BattleClientListener ClientListenerPrefab;

	private BattleField m_Map;
	/// <summary>
	/// Indexed by BATTLE_SIDE; null on a client and once the battle is left.
	/// </summary>
	private Army[] m_ArmyArray;
	private ShotContainer m_ShotContainer;
	private BattleClientListener m_ClientListener;
	private bool m_bIsEnded;
	private List<SpriteBase> m_PausedSpriteList = new List<SpriteBase>();

	void Awake()
	{
		GameSingleton gs = GameSingleton.Instance;

		m_NetBehavior = NetworkBehavior.None;

		if (gs.m_bIsOnlineGame)
		{
			m_NetInterface = gameObject.AddComponent<NetworkBattleInterface>();
			m_NetInterface.m_Battle = this;

			m_NetBehavior = gs.IsServer() ? NetworkBehavior.Server : NetworkBehavior.Client;
		}
	}

	void Start()
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;

		BattlefieldInfo info = new BattlefieldInfo();
		info.loadFromFile(BATTLEFIELD_FILE + gameContext.BattleMapId);
		m_Map = new BattleField(info, this);

		FindTouchPadButton("PauseButton").SetValueChangedDelegate(OnPausePress);

		if (m_NetBehavior == NetworkBehavior.Client)
		{
			// The server fights; the client's taps and retreat go to it through the listener.
			m_ClientListener = Network.Instantiate(ClientListenerPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero), 0) as BattleClientListener;
			m_NetInterface.SetBattleClientListener(m_ClientListener);
			FindTouchPadButton("Tact_RetreatButton").SetValueChangedDelegate(OnClientRetreatPress);
			return;
		}

		m_ShotContainer = new ShotContainer();
		ShotContainer.Instance = m_ShotContainer;

		InitArmies();
	}

	/// <summary>
	/// The attacker takes the left side and the defender the right; each army gets its side's HUD.
	/// </summary>
	private void InitArmies()
	{
		GameSingleton gs = GameSingleton.Instance;
		BattleInfo battleInfo = gs.gameContext.m_BattleInfo;
		MapInfo mapInfo = gs.GetMapInfo();

		Army[] armyArray = new Army[2];
		armyArray[(int)BATTLE_SIDE.BS_Left] = CreateArmy(mapInfo.ArmyArray[battleInfo.nArmyIdAtt], BATTLE_SIDE.BS_Left);
		armyArray[(int)BATTLE_SIDE.BS_Right] = CreateArmy(mapInfo.ArmyArray[battleInfo.nArmyIdDef], BATTLE_SIDE.BS_Right);
		m_ArmyArray = armyArray;
	}

	private Army CreateArmy(ArmyInfo aInfo, BATTLE_SIDE Bs)
	{
		Army army = new Army(new TeamInfos(aInfo.nSide, Bs), GetControllerMode(aInfo.nSide), m_HudArray[(int)Bs], m_TouchPad, aInfo, Bs, MainCamera.transform, this);

		BattleControllerOnline ctrlOnline = army.m_Controller as BattleControllerOnline;
		if (ctrlOnline != null && m_ClientListener != null)
		{
			ctrlOnline.SetListener(m_ClientListener);
		}
		return army;
	}

	/// <summary>
	/// The computer and the online player keep their map controller. A human alone plays with the
	/// player's controller (MapInfo.PlayerCtrl, the touch pad); two humans on one device play with
	/// the map's own Ctrl_P1 and Ctrl_P2 (the keyboard controllers).
	/// </summary>
	private ControllerMode GetControllerMode(ARMY_SIDE As)
	{
		GameSingleton gs = GameSingleton.Instance;
		ControllerMode mode = gs.GetArmyController(As);

		if (mode == ControllerMode.Ctrl_IA || mode == ControllerMode.Ctrl_Online)
		{
			return mode;
		}

		ARMY_SIDE opponentSide = (As == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		ControllerMode opponentMode = gs.GetArmyController(opponentSide);
		if (opponentMode == ControllerMode.Ctrl_IA || opponentMode == ControllerMode.Ctrl_Online)
		{
			return gs.GetMapInfo().PlayerCtrl;
		}
		return mode;
	}

	/// <summary>
	/// One step of the fight: the armies play, the shots fly, the armies take the hits and the
	/// falls off the bridges, the ended shots go. A side with no regiment left is beaten; a side
	/// whose Update ends (its retreat is over) has retreated. Once the result is written, the battle
	/// waits for the retreat banner to go before it leaves.
	/// </summary>
	void Update()
	{
		if (m_ArmyArray == null)
		{
			return;
		}

		BattleSingleton battleSingleton = BattleSingleton.Instance;

		if (m_bIsEnded)
		{
			if (!battleSingleton.IsTransitionVisible())
			{
				Leave();
			}
			return;
		}

		if (battleSingleton.m_bPause)
		{
			return;
		}

		Army armyLeft = m_ArmyArray[(int)BATTLE_SIDE.BS_Left];
		Army armyRight = m_ArmyArray[(int)BATTLE_SIDE.BS_Right];

		bool bLeftPlaying = armyLeft.Update(m_Map, armyRight);
		bool bRightPlaying = armyRight.Update(m_Map, armyLeft);

		m_ShotContainer.Update();
		m_Map.ResolveShots(m_ShotContainer);

		bool bLeftDestroyed = armyLeft.Resolve(ref m_ShotContainer, m_Map);
		bool bRightDestroyed = armyRight.Resolve(ref m_ShotContainer, m_Map);

		// ResolveBridge can take an army's last regiment without saying so.
		armyLeft.ResolveBridge(m_Map);
		armyRight.ResolveBridge(m_Map);
		bLeftDestroyed = bLeftDestroyed || armyLeft.GetRegimentById(0) == null;
		bRightDestroyed = bRightDestroyed || armyRight.GetRegimentById(0) == null;

		m_ShotContainer.DestroyEndedShots();

		if (bLeftDestroyed || bRightDestroyed || !bLeftPlaying || !bRightPlaying)
		{
			BattleResult result;
			if (bLeftDestroyed && bRightDestroyed)
				result = BattleResult.BR_Draw;
			else if (bLeftDestroyed)
				result = BattleResult.BR_Att_Defeat;
			else if (bRightDestroyed)
				result = BattleResult.BR_Def_Defeat;
			else if (!bLeftPlaying)
				result = BattleResult.BR_Att_Retreat;
			else
				result = BattleResult.BR_Def_Retreat;

			EndBattle(result);
		}
	}

	/// <summary>
	/// Writes the result and both armies' survivors (troops on the field and reserve) into the map's
	/// data.
	/// </summary>
	private void EndBattle(BattleResult result)
	{
		GameSingleton gs = GameSingleton.Instance;
		GameContext gameContext = gs.gameContext;
		MapInfo mapInfo = gs.GetMapInfo();

		gameContext.m_BattleInfo.Br = result;
		mapInfo.UpdateArmy(gameContext.m_BattleInfo.nArmyIdAtt, m_ArmyArray[(int)BATTLE_SIDE.BS_Left].GetSurvivor());
		mapInfo.UpdateArmy(gameContext.m_BattleInfo.nArmyIdDef, m_ArmyArray[(int)BATTLE_SIDE.BS_Right].GetSurvivor());

		m_bIsEnded = true;
	}

	/// <summary>
	/// Clears the field, saves and goes back to the map (with the client, online).
	/// </summary>
	private void Leave()
	{
		GameSingleton gs = GameSingleton.Instance;

		for (int i = 0; i < m_ArmyArray.Length; i++)
		{
			m_ArmyArray[i].Destroy();
		}
		m_ArmyArray = null;

		m_ShotContainer.Destroy();
		ShotContainer.Instance = null;
		m_Map.Destroy();

		gs.gameContext.m_FromScene = SceneFrom.From_Battle;
		gs.Save(true);

		if (m_NetBehavior == NetworkBehavior.Server)
			gs.LoadNetworkScene("Map");
		else
			gs.LoadScene("Map");
	}

	/// <summary>
	/// True while the fight runs: started, not over and not paused.
	/// </summary>
	public bool IsPlaying()
	{
		return m_ArmyArray != null && !m_bIsEnded && !BattleSingleton.Instance.m_bPause;
	}

	/// <summary>
	/// The pause stops the fight and the sprites' animations (a unit that fires shoots on an
	/// animation frame). On resume the shots are moved on by the time spent in pause.
	/// </summary>
	public void OnPausePress(IUIObject obj)
	{
		if (m_ArmyArray == null || m_bIsEnded)
		{
			return;
		}

		BattleSingleton battleSingleton = BattleSingleton.Instance;
		battleSingleton.SetPause(!battleSingleton.m_bPause);

		if (battleSingleton.m_bPause)
		{
			foreach (PackedSprite ps in FindObjectsOfType(typeof(PackedSprite)))
			{
				if (ps.IsAnimating())
				{
					ps.PauseAnim();
					m_PausedSpriteList.Add(ps);
				}
			}
		}
		else
		{
			foreach (SpriteBase sprite in m_PausedSpriteList)
			{
				if (sprite != null)
				{
					sprite.UnpauseAnim();
				}
			}
			m_PausedSpriteList.Clear();

			m_ShotContainer.UpdateStartTime(battleSingleton.m_fTimer);
		}
	}

	private void OnClientRetreatPress(IUIObject obj)
	{
		m_ClientListener.SendRetreatPress();
	}

	/// <summary>
	/// On the server, the client's listener goes to the online controller of the client's army.
	/// </summary>
	public void SetClientListener(BattleClientListener lst)
	{
		m_ClientListener = lst;

		if (m_ArmyArray != null)
		{
			for (int i = 0; i < m_ArmyArray.Length; i++)
			{
				BattleControllerOnline ctrlOnline = m_ArmyArray[i].m_Controller as BattleControllerOnline;
				if (ctrlOnline != null)
				{
					ctrlOnline.SetListener(lst);
				}
			}
		}
	}

	private UIActionBtn FindTouchPadButton(string sName)
	{
		foreach (UIActionBtn btn in m_TouchPad.GetComponentsInChildren<UIActionBtn>())
		{
			if (btn.name == sName)
			{
				return btn;
			}
		}
		return null;
	}

	public HudInfos GetHud(BATTLE_SIDE Bs)
	{
		return m_HudArray[(int)Bs];
	}

	/// <summary>
	/// The army on that side; null on a client and once the battle is left.
	/// </summary>
	public Army GetArmy(BATTLE_SIDE Bs)
	{
		return (m_ArmyArray != null) ? m_ArmyArray[(int)Bs] : null;
	}

	public BattleField GetBattleField()
	{
		return m_Map;
	}
}
