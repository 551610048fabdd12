/*
 * Runs the fort-capture minigame. It builds hiding places and the player's shooter, places enemies
 * in randomly chosen hiding places, then drives both each frame through player and enemy action
 * controllers according to the game state. Awake picks offline, server or client mode. Offline,
 * Start calls InitCap directly; a client keeps announcing it is ready until SetNetInitialized
 * runs, and the server sends its enemy layout as a string that clients rebuild with
 * InitEnemys(string). The controllers report shots and hits back through delegates, which update
 * bullets, hearts, sounds and the win/lose state, and mirror them through m_NetInterface when
 * networked.
 */
using UnityEngine;

public class CAP_Engine : Engine
{
	/// <summary>
	/// Ids passed to PlaySfx and to m_NetInterface.PlaySound as plain ints, so each member's
	/// position is its id; reordering or inserting members changes every id after it.
	/// </summary>
	public enum GAME_SOUNDS
	{
		GS_START,    	//= 0
		GS_HEARTLIFE_LOST,
		GS_BUTTON,
		GS_GAUGE_OVER,
		GS_P_SHOW,
		GS_P_HIDE,
		GS_P_SHOOT,
		GS_P_RELOAD,
		GS_P_HIT,
		GS_WIN,
		GS_LOSE,
		GS_GUN_IMPACT,
		GS_E_SHOW,
		GS_E_HIDE,
		GS_E_SHOOT,
		GS_E_HIT		//15
		
	}
	
	private CAP_Player m_player = null;
	/// <summary>
	/// Time.time of the last enemy hit on the player, written in OnEnemyShoot; 0 means the player
	/// has not been hit yet.
	/// </summary>
	private float m_fLastPlayerHitTime = 0.0f;
	/// <summary>
	/// Filled by either InitEnemys overload. The array index is the id passed to each enemy's Init,
	/// and the network setters such as SetEnemyAction and ChangeEnemyPlace use it to find the
	/// enemy.
	/// </summary>
	private CAP_Enemy[] m_enemyArray = null;
	
	private CAP_PlayerActions m_playerActions = null;
	private CAP_EnemyActionsArray m_enemyActions = null;
	
	public GameObject[] m_hidingPlaceTemplates = null;
	/// <summary>
	/// Number of hiding places Init instantiates, cycling through the templates;
	/// UpdateCountToInstantiate overwrites it from Params.
	/// </summary>
	public int m_nHidingPlaceCountToInstanciate = 0;
	/// <summary>
	/// Number of distinct hiding places InitEnemys draws to hold enemies. It must not exceed the
	/// number created, because the distinct draw there could never finish. SaveGameTuning clamps it
	/// to that count.
	/// </summary>
	public int m_nHidingPlaceCountToUse = 0;
	
	private CAP_HidingPlace[] m_hidingPlaceArray = null;
	
	public UIButton m_hideButton = null;
	public UISlider m_gaugeSlider = null;
	public AnimateBkg m_skyAnimateBkg = null;
	public Sprite m_bkgSprite = null;
	public Material[] m_bkgMaterialArray = null;
	public PackedSprite m_flagSprites = null;
	
	public AudioSource m_loopAudioSrc = null;
	
	public Texture2D m_cursorDefenderHitTexture;
	public Texture2D m_cursorDefenderNopTexture;
	
	/// <summary>
	/// Shared static multiplier reset to 1 in Init and lowered by OnEnemyHit as enemies die,
	/// between m_fEnemyEndPercentDelay/100 and 1.
	/// </summary>
	public static float s_fEnemyPercentDelay = 1;
	
	/// <summary>
	/// Casts the base engine singleton with 'as', so it yields null while the running engine is
	/// another Engine subclass.
	/// </summary>
	public static new CAP_Engine Instance {
		get {
			return s_instance as CAP_Engine;
		}
	}
	
	public CAP_Params Params {
		get { return m_params as CAP_Params; }
	}
	
	public NetworkCapInterface m_NetInterface = null;
	/// <summary>
	/// Stays false until InitCap or SetNetInitialized runs. While it is false, Update runs no game
	/// logic, and a client resends its ready message every frame.
	/// </summary>
	private bool m_bNetInitialized = false;
	public CAP_Config m_CapConfig = null;
	
	public bool m_bIsPiratesRules = false;
	public bool m_bIsAllHidingPlaces = false;

	/// <summary>
	/// The int arguments carry remaining hearts (PlayerHitDelegate) and enemies still alive
	/// (EnemyHitDelegate).
	/// </summary>
	public delegate void PlayerHitDelegate( int nHeartLifeCount );
	public delegate void PlayerShootDelegate( Vector2 v2ShootPos, bool bDefender, bool bIsOwner );
	public delegate void EnemyHitDelegate( int nEnemyInLifeCount );
	public delegate void EnemyShootDelegate();

	/// <summary>
	/// Runs before Start and Init, so m_NetBehavior and the controllers are set before either reads
	/// them. A CAP_Config is added when none is assigned, because Init and
	/// GetEnSizeAndoffsetForAnimation read it. In online games m_NetInterface is created here and
	/// given a back reference to this engine.
	/// </summary>
	private void Awake()
	{		
		GameSingleton gs = GameSingleton.Instance;
		gs.ManageResolution(true);
		
		if (m_CapConfig == null)
		{
			m_CapConfig = gameObject.AddComponent<CAP_Config>();
		}
		
		m_NetBehavior = NetworkBehavior.None;
		
		if (gs.m_bIsOnlineGame)
		{
			InitNetworkControllers(gs.gameContext.m_FortInfo.AttackerSide);
			
			m_NetInterface = gameObject.AddComponent<NetworkCapInterface>();
			m_NetInterface.m_Cap = this;
			
			m_NetBehavior = gs.IsServer() ? NetworkBehavior.Server : NetworkBehavior.Client; 
		}
		else 
		{
			InitControllers(gs.gameContext.m_FortInfo.AttackerSide);
		}	
	}
	
	/// <summary>
	/// Decides this machine's role from two facts: whether it is the server, and whether the server
	/// plays the attacker side. Example: this is a client and the server is the attacker, so (false
	/// == true) is false and its negation makes this machine the defender. Only the defender swaps
	/// in its own cursor textures. The result is passed to m_playerActions, so this must run after
	/// the player controller exists.
	/// </summary>
	private void InitDefenderSide()
	{
		GameContext gameCtx = GameSingleton.Instance.gameContext;
		bool bServerAttacker = gameCtx.m_NetInfo.GetServerSide() == gameCtx.m_FortInfo.AttackerSide;
		m_bDefender = !((m_NetBehavior == NetworkBehavior.Server) == bServerAttacker);
		
		if (m_bDefender) {
			m_cursorHitTexture = m_cursorDefenderHitTexture;
			m_cursorNopTexture = m_cursorDefenderNopTexture;
		}
		m_playerActions.SetDefender(m_bDefender);
	}
	
	public bool IsDefender() {
		return m_bDefender;
	}
		
	/// <summary>
	/// Offline play initialises at once. A client only sends its ready message and waits, and the
	/// server does nothing here. Example for the loop sound: an sfx volume of 0.5 gives 0.4.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		if (m_loopAudioSrc != null) {
			m_loopAudioSrc.volume = 0.8f * GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
		}
		
		GameSingleton.Instance.gameContext.PlayAmbiance(AmbScene.Fort);
		
		switch (m_NetBehavior)
		{
		case NetworkBehavior.None:
			InitCap();
			break;
				
		case NetworkBehavior.Client:
			m_NetInterface.SendServeurImReady();
			break;
		}
	}
	
	/// <summary>
	/// Enemies are created before m_bNetInitialized is set, so Update never drives a missing enemy
	/// controller. On the server, InitEnemys also sends the enemy layout, and UpdateHeartLifes
	/// sends the life count before the local hearts are built. Passing -1 makes InitPlayerBonus
	/// look up the bonus count. Changing to GS_STARTING last also broadcasts that state on a
	/// server.
	/// </summary>
	public void InitCap() {
		InitEnemys();
		m_bNetInitialized = true;
		UpdateHeartLifes();
		InitHeartLifes(m_nHeartLifeCountToInstanciate);
		InitPlayerBonus(-1);
		
		ChangeState(Engine.GAME_STATE.GS_STARTING);
	}
	
	public void SetNetInitialized() {
		m_bNetInitialized = true;
	}

	/// <summary>
	/// Reloads the whole "FortCapture" scene, so every object is rebuilt through Awake, Start and
	/// Init rather than reset in place.
	/// </summary>
	protected override void Restart ()
	{
		Debug.Log("#### Restart ");
		Application.LoadLevel("FortCapture");
	}
	
	/// <summary>
	/// Runs base cleanup, then this class's Destroy to remove the objects it instantiated.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		Destroy();
	}

	protected override Settings CreateSetting()
	{
		return gameObject.AddComponent<CAP_Settings>();
	}

	/// <summary>
	/// Sets up the scene in dependency order: background, hiding places, player and its controller,
	/// flag, then the defender role when networked. base.Init runs last. s_fEnemyPercentDelay is
	/// reset here so a new round starts at full delay.
	/// </summary>
	protected override void Init()
	{
		Debug.Log("#### init ");
		s_fEnemyPercentDelay = 1;
		
		// fond
		if (m_CapConfig.m_bChangeBkg && m_bkgSprite != null && m_bkgMaterialArray != null && m_bkgMaterialArray.Length == 2)
		{
			// Material 0 is used when the attacker is the human player, otherwise material 1; this
			// happens only when exactly two materials are assigned.
			m_bkgSprite.SetMaterial(m_bkgMaterialArray[ m_bIsAttackerHumanPlayer ? 0 : 1] );
		}
		
		// cachettes
		GameObject hidingPlace = null;
		
		int nTemplateCount = 0;
		float fPosXRatio, fPosYRatio;
		if (m_hidingPlaceTemplates != null)
		{
			nTemplateCount = m_hidingPlaceTemplates.Length;
			if (nTemplateCount > 0 && m_nHidingPlaceCountToInstanciate > 0)
			{
				m_hidingPlaceArray = new CAP_HidingPlace[m_nHidingPlaceCountToInstanciate];
				
				for (int i = 0; i < m_nHidingPlaceCountToInstanciate; ++i)
				{
					// Templates are reused in turn. Example: 3 templates and 5 places use
					// templates 0, 1, 2, 0, 1.
					int nTemplateIndex = i % nTemplateCount;
					fPosXRatio = 0.0f;
					fPosYRatio = 0.0f;
					
					hidingPlace = (GameObject)InstantiateOffsetSprite(m_hidingPlaceTemplates[nTemplateIndex]);
					m_hidingPlaceArray[i] = hidingPlace.GetComponent<CAP_HidingPlace>();
					m_hidingPlaceArray[i].Init(fPosXRatio, fPosYRatio);
				}
			}
		}
		
		// player
		if (m_PlayerPath != null)
		{
			// Player prefab path 0 is used when the human is in the north army, otherwise path 1.
			int indexPlayer = IsHumanPlayerInNorthArmy() ? 0 : 1;
			GameObject prefab = Resources.Load(m_PlayerPath[indexPlayer]) as GameObject;
			
			// The player starts horizontally centred on the camera width, 150 units up.
			float fPosX = Tools.GetSuperCameraScreenWidth() * 0.5f;
			float fPosY = 150;
			GameObject go = (GameObject)InstantiateGameObject(prefab);
			prefab = null;
			
			m_player = go.AddComponent("CAP_Player") as CAP_Player;
			if (m_player != null) {
				m_player.Init(fPosX, fPosY, m_nHeartLifeCountToInstanciate);
				
				// The same human controller class is used either way. The flag tells it whether
				// the attacker is driven by the first player's mouse.
				bool bHuman = m_attackerCtrl == GAME_CONTROLLER.GC_P1_MOUSE;
				m_playerActions = new CAP_PlayerHumanController(m_player, m_hideButton, m_gaugeSlider, bHuman);		
		
				if (m_playerActions != null) {
					m_playerActions.SetPlayerShootDelegate(new PlayerShootDelegate(OnPlayerShoot));
					m_playerActions.SetPlayerHitDelegate(new PlayerHitDelegate(OnPlayerHit));
				}
			}
		}
		
		if(m_flagSprites != null) {
			// Shows the flag of the army opposite the attacker: "Flag_S" when the attacker is in
			// the north army.
			m_flagSprites.PlayAnim(m_bIsAttackerInNorthArmy ? "Flag_S" : "Flag_N");
		}
		
		// Must stay after player setup, because InitDefenderSide configures m_playerActions.
		if (m_NetBehavior != NetworkBehavior.None) {
			InitDefenderSide();
		}
		base.Init();
	}

	/// <summary>
	/// Needs m_hidingPlaceArray from Init. It draws distinct hiding places, loads enemy prefabs for
	/// one side, instantiates each enemy in one of the drawn places, and builds a layout string
	/// that a client can replay with InitEnemys(string).
	/// </summary>
	public void InitEnemys()
	{
		GameObject enemy = null;
		string sSerial = string.Empty;

		if (m_enemyPath != null)
		{
			int nMaxId = m_enemyPath.Length;
			if (nMaxId > 0 && m_nEnemyCountToInstanciate > 0)
			{
				m_enemyArray = new CAP_Enemy[m_nEnemyCountToInstanciate];
				
				// hidingplaces utilis√©es
				//-----------------------
				int[] hidingPlaceUsedArray = new int[m_nHidingPlaceCountToUse];
				bool bDuplicateFind = false;
				for (int i = 0; i < m_nHidingPlaceCountToUse; ++i)
				{
					// Redraws until the value differs from every earlier pick. This ends only
					// while m_nHidingPlaceCountToUse is no larger than the hiding place count.
					do
					{
						hidingPlaceUsedArray[i] = Random.Range(0, m_hidingPlaceArray.Length);
						
						bDuplicateFind = false;
						for (int j = 0; j < i; ++j)
						{
							if (hidingPlaceUsedArray[i] == hidingPlaceUsedArray[j])
							{
								bDuplicateFind = true;
								break;
							}
						}
						
					} while (bDuplicateFind);
				}
				
				// enemys path selon camps
				//------------------------
				int startId = 0;
				// The first half of m_enemyPath belongs to one side and the second half to the
				// other. Example: 6 paths give 3..5 for a north human and 0..2 otherwise. With 7
				// paths, endId is 3 and the north range 3..6 holds four prefabs.
				int endId = nMaxId / 2;
				
				if (IsHumanPlayerInNorthArmy())
				{
					startId = endId;
					endId = nMaxId;
				}
				
				// preload des enemys du camp
				//---------------------------        
				GameObject[] enemyAsset = new GameObject[endId - startId];
				for (int i = startId; i < endId; ++i)
				{
					enemyAsset[i - startId] = Resources.Load(m_enemyPath[i]) as GameObject;
				}
				
				// Instanciation enemys
				//---------------------	
				for (int i = 0; i < m_nEnemyCountToInstanciate; ++i)
				{
					// choix d'un enemy
					int nTypeEnemyIndex = Random.Range(startId, endId);
					
					// choix d'un hidingPlace
					int nPosIndex = i < m_nHidingPlaceCountToUse ? i : Random.Range(0, m_nHidingPlaceCountToUse);
					int nPlaceFound = hidingPlaceUsedArray[nPosIndex];
					CAP_HidingPlace hidingPlace = m_hidingPlaceArray[nPlaceFound];
					
					// Instantiation
					enemy = (GameObject)InstantiateGameObject(enemyAsset[nTypeEnemyIndex - startId]);
					m_enemyArray[i] = enemy.AddComponent("CAP_Enemy") as CAP_Enemy;
					m_enemyArray[i].Init(hidingPlace, nPlaceFound, i);
					m_enemyArray[i].SetCAPEngine(this);
					
					// Serial
					//--------
					sSerial += nTypeEnemyIndex + "/" + nPlaceFound + (i != m_nEnemyCountToInstanciate - 1 ? ";" : string.Empty);
				}
				
				// Drops the prefab references once every enemy is instantiated.
				for (int i = 0; i < enemyAsset.Length; ++i)
				{
					enemyAsset[i] = null;
				}
				enemyAsset = null;
				
				// Delegate
				if (m_enemyArray != null)
				{               	
					// Only this overload wires the hit delegate, so kills are counted and the game
					// is won only on the machine that runs this version.
					m_enemyActions = new CAP_EnemyAIController(m_enemyArray);		
					if (m_enemyActions != null)
					{
						// on shoot
						//---------
						m_enemyActions.SetEnemyShootDelegate(new EnemyShootDelegate(OnEnemyShoot));
		
						// on hit
						//-------
						m_enemyActions.SetEnemyHitDelegate(new EnemyHitDelegate(OnEnemyHit));
					}
				}
			}
		}
		
		// The server sends the layout; the string is empty when no enemies were created.
		if (m_NetBehavior == NetworkBehavior.Server) {
			m_NetInterface.SendCapEnnemies(sSerial);
		}
	}
	
	/// <summary>
	/// Rebuilds the enemies from a layout string sent by the server. The enemy count is the number
	/// of ';'-separated entries. Each place index looks up this machine's m_hidingPlaceArray, so
	/// both machines rely on the same index meaning the same place. A malformed or empty entry
	/// makes int.Parse throw.
	/// </summary>
	public void InitEnemys(string sSerial)
	{
		GameObject enemy = null;

		if (m_enemyPath != null)
		{
			string[] ennemySerialArray = sSerial.Split(new string[]{";"}, System.StringSplitOptions.None);
			m_nEnemyCountToInstanciate = ennemySerialArray.Length;
			m_enemyArray = new CAP_Enemy[m_nEnemyCountToInstanciate];
				
			// enemys path selon camps
			//------------------------
			int nMaxId = m_enemyPath.Length;
			int startId = 0;
			int endId = nMaxId / 2;
				
			// Here the half of the path table is chosen by the attacker's army rather than by the
			// human player's army.
			if (m_bIsAttackerInNorthArmy)
			{
				startId = endId;
				endId = nMaxId;
			}
				
			// preload des enemys du camp
			//---------------------------        
			GameObject[] enemyAsset = new GameObject[endId - startId];
			for (int i = startId; i < endId; ++i)
			{
				enemyAsset[i - startId] = Resources.Load(m_enemyPath[i]) as GameObject;
			}
				
			// Instanciation enemys
			//---------------------	
			for (int i = 0; i < m_nEnemyCountToInstanciate; ++i)
			{
				// Deserialization
				string[] ennemySerial = ennemySerialArray[i].Split(new string[]{"/"}, System.StringSplitOptions.None);
				int nTypeEnemyIndex = int.Parse(ennemySerial[0]);
				int nPlaceFound = int.Parse(ennemySerial[1]);
				CAP_HidingPlace hidingPlace = m_hidingPlaceArray[nPlaceFound];
					
				// Instantiation
				enemy = (GameObject)InstantiateGameObject(enemyAsset[nTypeEnemyIndex - startId]);
				m_enemyArray[i] = enemy.AddComponent("CAP_Enemy") as CAP_Enemy;
				m_enemyArray[i].Init(hidingPlace, nPlaceFound, i);
				m_enemyArray[i].SetCAPEngine(this);
			}
				
			for (int i = 0; i < enemyAsset.Length; ++i)
			{
				enemyAsset[i] = null;
			}
			enemyAsset = null;
				
			// Delegate
			if (m_enemyArray != null)
			{               	
				m_enemyActions = new CAP_EnemyAIController(m_enemyArray);		
				if (m_enemyActions != null)
				{
					// on shoot
					//---------
					m_enemyActions.SetEnemyShootDelegate(new EnemyShootDelegate(OnEnemyShoot));
		
					// on hit
					//-------
					m_enemyActions.SetEnemyHitDelegate(null);
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys the hiding places, player and enemies, along with their controllers, then clears
	/// references to the assigned assets; base.Destroy runs last. Each controller is destroyed only
	/// when its player or enemy array is non-null.
	/// </summary>
	protected override void Destroy()
	{
		if (m_hidingPlaceArray != null)
		{
			for (int i = 0; i < m_hidingPlaceArray.Length; ++i)
			{
				if (m_hidingPlaceArray[i] != null)
					Object.DestroyObject(m_hidingPlaceArray[i].gameObject);
			}
			m_hidingPlaceArray = null;
		}

		if (m_player != null)
		{
			Object.DestroyObject(m_player.gameObject);
			m_player = null;

			if (m_playerActions != null) {
				m_playerActions.Destroy();
				m_playerActions = null;
			}
		}
		
		if (m_enemyArray != null)
		{
			for (int i = 0; i < m_enemyArray.Length; ++i)
			{
				if (m_enemyArray[i] != null)
					Object.DestroyObject(m_enemyArray[i].gameObject);
			}
			m_enemyArray = null;
		
			if (m_enemyActions != null) {
				m_enemyActions.Destroy();
				m_enemyActions = null;
			}
		}
		

		
		if (m_hidingPlaceTemplates != null)
		{
			for (int i = 0; i < m_hidingPlaceTemplates.Length; ++i)
			{
				m_hidingPlaceTemplates[i] = null;
			}
			m_hidingPlaceTemplates = null;
		}
		
		m_hideButton = null;
		m_gaugeSlider = null;

		m_flagSprites = null;
		m_loopAudioSrc = null;
		
		m_bkgSprite = null;
		m_skyAnimateBkg = null;
		if (m_bkgMaterialArray != null)
		{
			for (int i = 0; i < m_bkgMaterialArray.Length; ++i)
			{
				m_bkgMaterialArray[i] = null;
			}
			m_bkgMaterialArray = null;
		}
		
		m_cursorDefenderHitTexture = null;
		m_cursorDefenderNopTexture = null;
		base.Destroy();
	}
	
	/// <summary>
	/// Uses two paths. The early-return path covers a client, and any machine not yet initialised:
	/// a client keeps sending its ready message, then runs the player controller locally only while
	/// playing. The switch below is reached only offline or on an initialised server, and it is the
	/// only place where the enemy AI advances.
	/// </summary>
	protected override void Update()
	{
		bool bClientUpdate = false;

		// Attente des messages du docker !
		if (m_bNetInitialized == false || m_NetBehavior == NetworkBehavior.Client) {
			// on met a jour l'espion client
			if (m_NetBehavior == NetworkBehavior.Client) {
				bClientUpdate = true;
				
				if (m_bNetInitialized == false) {
					m_NetInterface.SendServeurImReady();
				} else if (m_nState == GAME_STATE.GS_PLAYING) {
					base.Update();
				
					m_bUseHitCursorOnGui = false;
					if (m_playerActions != null)
					{
						m_playerActions.UpdateActions();
					}
					
					if (m_enemyActions != null)
					{
						// On a client the enemy controller is only queried, to choose whether the
						// hit cursor is shown for this machine's role.
						m_bUseHitCursorOnGui = m_enemyActions.CanEnnemyCharge(IsDefender());
					}
				} else {
					UpdateKeyboardInput();
				}
			}
			return;
		}
		
		switch (m_nState)
		{
		case GAME_STATE.GS_NONE:
			break;
		
		case GAME_STATE.GS_STARTING:
			break;
		
		case GAME_STATE.GS_SETTINGS:
			break;
		
		// The hit cursor flag is cleared each frame before the controllers run.
		case GAME_STATE.GS_PLAYING:
			// update du joueur
			m_bUseHitCursorOnGui = false;
			if (m_playerActions != null)
			{
				m_playerActions.UpdateActions();
			}

			// update des monstres
			if (bClientUpdate == false && m_enemyActions != null)
			{
				m_enemyActions.UpdateActions();
			}
		
			break;
		
		case GAME_STATE.GS_WIN:
			break;
		
		case GAME_STATE.GS_LOSE:
			// update du joueur pour rester cach√© 
			if (m_playerActions != null)
			{
				m_playerActions.UpdateActions();
			}
			break;
		
		case GAME_STATE.GS_PAUSE:
			break;
		
		case GAME_STATE.GS_QUIT:
			break;
		}
		
		// Offline and on the server, the base update runs after this engine's state logic each
		// frame.
		base.Update();
	}
	
	/// <summary>
	/// Base callers always use the non-forced path, so on a client they cannot change the state
	/// locally.
	/// </summary>
	public override void ChangeState(GAME_STATE state)
	{
		this.ChangeState(state, false);	
	}
	
	/// <summary>
	/// The shoot sprite is hidden at game end even on a client, before the client guard returns. A
	/// client changes state only when bForceChange is set. A server broadcasts the new state before
	/// applying it.
	/// </summary>
	public void ChangeState(GAME_STATE state, bool bForceChange)
	{
		if ((state == GAME_STATE.GS_LOSE || state == GAME_STATE.GS_WIN) && m_shootSprites != null) {
			m_shootSprites.gameObject.SetActiveRecursively(false);
		}
		
		if (m_NetBehavior == NetworkBehavior.Client && !bForceChange) {
			return;
		}
		
		if (m_NetBehavior == NetworkBehavior.Server) {
			m_NetInterface.ChangeState((int)state);
		}
		
		base.ChangeState(state);
		
		switch (state)
		{
		case GAME_STATE.GS_NONE:
			break;
		
		case GAME_STATE.GS_STARTING:
			// Presets the result as the human's loss: defeat when the human attacks, completion
			// when the human defends. Quitting before the end therefore keeps a loss.
			GameSingleton.Instance.gameContext.m_FortInfo.Fr = m_bIsAttackerHumanPlayer ? FortResult.FR_Att_Defeat : FortResult.FR_Att_Complete;
			break;
		
		case GAME_STATE.GS_SETTINGS:
			break;
		
		case GAME_STATE.GS_PLAYING:
			break;
		
		case GAME_STATE.GS_WIN:	
			// resulat
			//--------
			if (m_NetBehavior == NetworkBehavior.None) {
				GameSingleton.Instance.gameContext.m_FortInfo.Fr = m_bIsAttackerHumanPlayer ? FortResult.FR_Att_Complete : FortResult.FR_Att_Defeat;
			} else {
				GameSingleton.Instance.gameContext.m_FortInfo.Fr = FortResult.FR_Att_Complete;
			}
			break;
		
		case GAME_STATE.GS_LOSE:
			// resulat  
			//--------
			if (m_NetBehavior == NetworkBehavior.None) {
				GameSingleton.Instance.gameContext.m_FortInfo.Fr = m_bIsAttackerHumanPlayer ? FortResult.FR_Att_Defeat : FortResult.FR_Att_Complete;
			} else {
				GameSingleton.Instance.gameContext.m_FortInfo.Fr = FortResult.FR_Att_Defeat;
			}
			break;
			
		case GAME_STATE.GS_QUIT:
			GameSingleton.Instance.gameContext.m_FromScene = SceneFrom.From_Fort;
			break;
		}
	}

	// on rapelle pour que le joueur puisse faire le mouvement de rechargement
	//------------------------------------------------------------------------
	protected override void OnBulletReloaded()
	{
		PlaySfx((int)GAME_SOUNDS.GS_P_RELOAD);
	}

	/// <summary>
	/// Requires m_player, since it is read whenever the controller exists. Once all bullets are
	/// back, a player who is hidden as far as possible sits rather than playing the reload-end
	/// action.
	/// </summary>
	protected override void OnAllBulletsReloaded()
	{
		if (m_playerActions != null)
		{
			// s'il y a une cachette et le joueur se cache deja on imite du calmement...
			if (m_player.IsHideAsHeCan() == false)
			{
				m_playerActions.Action(CAP_PlayerActions.PLAYER_ACTION.PA_RELOAD_END);
			}
			else
			{
				Debug.Log("#### Action idle sit ");
				m_playerActions.Action(CAP_PlayerActions.PLAYER_ACTION.PA_HIDE_SIT);
			}
		}
	}

	#region Delegates
	// player shoot
	//-------------
	private void OnPlayerShoot(Vector2 v2ShootPos, bool bDefender, bool bIsOwner)
	{
		if (m_enemyActions != null) 
		{
			if (bDefender || (m_nBulletCount > 0 && m_bulletArray != null)) {
				if (!bDefender) {
					--m_nBulletCount;
					
					// actualisation des balles
					for (int i = 0; i < m_nBulletCountToInstanciate; ++i)
					{
						m_bulletArray[i].PlayAnim(i < m_nBulletCount ?  "Full"  :  "Empty");
					}
					
					if (m_NetBehavior != NetworkBehavior.None) {
						m_NetInterface.SendbulletsCounts(m_nBulletCount);
					}
				}
	
				if (m_NetBehavior != NetworkBehavior.Client) {
					bool bTouched = m_enemyActions.OnPlayerShoot(v2ShootPos, bDefender);
					
					// visual impact
					//--------------
					UpdateShootSprite(v2ShootPos, bIsOwner, bTouched, bDefender);
					
					if (m_NetBehavior == NetworkBehavior.Server) {
						// Sends the inverse of bIsOwner, so the shot sprite appears only on the
						// machine whose player fired.
						m_NetInterface.UpdateShootSprite(v2ShootPos, !bIsOwner, bTouched, bDefender);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Shows an impact sprite only on the shooter's machine: "Touched" or "Missed" for the
	/// attacker, "Charged" for a defender hit, and nothing for a defender miss.
	/// </summary>
	public void UpdateShootSprite(Vector2 v2ShootPos, bool bIsOwner, bool bHasTouched, bool bDefender) 
	{
		if (m_shootSprites != null && bIsOwner)
		{
			string sAnimName;
			if (!bDefender) {
				sAnimName = bHasTouched ? "Touched" : "Missed";
			} else {
				sAnimName = bHasTouched ? "Charged" : string.Empty;
			}
			
			if (sAnimName != string.Empty)
			{
				Vector3 v3Pos = m_shootSprites.transform.localPosition;
				float fScreenWidth = Tools.GetSuperCameraScreenWidth();
				// Converts the screen position into an offset from the screen centre. Example: a
				// width of 1024 and x = 600 give a local x of 88.
				v3Pos.x = v2ShootPos.x - (fScreenWidth * 0.5f);
				v3Pos.y = v2ShootPos.y - (Tools.GetSuperCameraScreenHeight() * 0.5f);
				m_shootSprites.transform.localPosition = v3Pos;
				m_shootSprites.gameObject.SetActiveRecursively(true);
				m_shootSprites.PlayAnim(sAnimName);
				m_shootTime = Time.time;
			}
		}
		
		// An attacker shot always plays the shot sound, then either the enemy-hit or the impact
		// sound. A defender shot plays the shot sound only when it hit.
		if (!bDefender) {
			PlaySfx((int)GAME_SOUNDS.GS_P_SHOOT);
			
			if (bHasTouched)
				PlaySfx((int)GAME_SOUNDS.GS_E_HIT);
			else
				PlaySfx((int)GAME_SOUNDS.GS_GUN_IMPACT);
		} else {
			if (bHasTouched)
				PlaySfx((int)GAME_SOUNDS.GS_P_SHOOT);
		}
	}
	
	
	// player hit
	//-----------
	private void OnEnemyShoot()
	{
		if (m_playerActions != null)
		{
			bool bCanBeHit = (m_fLastPlayerHitTime == 0.0f) || (Time.time - m_fLastPlayerHitTime > 2.0f);
			// decale pour coller a l'illusion du hit
			bCanBeHit = (m_player.GetAnimationName() != "Hit");
	
			PlaySfx((int)GAME_SOUNDS.GS_E_SHOOT);	
			
			if (bCanBeHit && m_playerActions.IsHidden() == false)
			{
				m_playerActions.Action(CAP_PlayerActions.PLAYER_ACTION.PA_HIT);
				
				m_fLastPlayerHitTime = Time.time;
			}
		}
	}
			
	/// <summary>
	/// Heart icons follow the same Full/Empty rule as bullets. Example: 3 hearts with 1 left shows
	/// icon 0 Full. Reaching zero switches to GS_LOSE, and the new count is sent to the other
	/// machine when networked.
	/// </summary>
	private void OnPlayerHit(int nHearLifeCount)
	{
		// actualisation du life count
		for (int i = 0; i < m_nHeartLifeCountToInstanciate; ++i)
		{
			m_heartLifeArray[i].PlayAnim(i < nHearLifeCount ?  "Full"  :  "Empty");
		}
		
		PlaySfx((int)GAME_SOUNDS.GS_HEARTLIFE_LOST);

		// sfx
		if (nHearLifeCount == 0)
		{
			// end game
			ChangeState(GAME_STATE.GS_LOSE);
			PlaySfx((int)GAME_SOUNDS.GS_LOSE);
		}
		else
		{
			PlaySfx((int)GAME_SOUNDS.GS_P_HIT);
		}

		if (m_NetBehavior != NetworkBehavior.None) {
			m_NetInterface.SetPlayerLife(nHearLifeCount);
		}
	}
	
	/// <summary>
	/// Receiving-side counterpart of OnPlayerHit. It updates the hearts and sounds but does not
	/// change the state, which arrives separately through ChangeState.
	/// </summary>
	public void SetPlayerLife(int nHearLifeCount)
	{
		// actualisation du life count
		for (int i = 0; i < m_nHeartLifeCountToInstanciate; ++i)
		{
			m_heartLifeArray[i].PlayAnim(i < nHearLifeCount ?  "Full"  :  "Empty");
		}
		
		PlaySfx((int)GAME_SOUNDS.GS_HEARTLIFE_LOST);

		// sfx
		if (nHearLifeCount == 0)
		{
			// end game
			PlaySfx((int)GAME_SOUNDS.GS_LOSE);
		}
		else
		{
			PlaySfx((int)GAME_SOUNDS.GS_P_HIT);	
		}
	}

	// enemy hit
	//----------
	private void OnEnemyHit(int nEnemyInLifeCount)
	{
		m_nEnemyCount = nEnemyInLifeCount;
		if (m_NetBehavior != NetworkBehavior.None) {
			m_NetInterface.SetEnemyCount(m_nEnemyCount);
		}
		
		if (m_nEnemyCount > 0)
		{
			s_fEnemyPercentDelay = Mathf.Lerp(Params.m_fEnemyEndPercentDelay/100, 1.0f, (float)(m_nEnemyCount-1) / (float)(m_nEnemyCountToInstanciate-1));
		}
		
		if (nEnemyInLifeCount == 0)
		{
			if (m_playerActions != null) {
				m_playerActions.Action(CAP_PlayerActions.PLAYER_ACTION.PA_WIN);
			}
			s_instance.PlaySfx((int)GAME_SOUNDS.GS_WIN);	
			if (m_NetBehavior == NetworkBehavior.Server) {
				m_NetInterface.PlaySound((int)GAME_SOUNDS.GS_WIN);	
			}	
			ChangeState(GAME_STATE.GS_WIN);
		}
		else
		{
			PlaySfx((int)GAME_SOUNDS.GS_E_HIT);
		}
	}
	#endregion
	
	// ref hidingPlaces
	//-----------------
	public int GetHidingPlaceCount()
	{
		return m_hidingPlaceArray.Length;
	}	

	/// <summary>
	/// Returns null for an index outside the created hiding places.
	/// </summary>
	public CAP_HidingPlace GetHidingPlace(int nNumPlace)
	{
		if (nNumPlace >= 0 && nNumPlace < m_hidingPlaceArray.Length)
		{
			return m_hidingPlaceArray[nNumPlace];
		}
		return null;
	}
	
	// GameTuning
	//-----------
	protected override void InitGameTuning()
	{
		CAP_Params cap = m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != GAME_CONTROLLER.GC_AI) as CAP_Params;
		CAP_Params current = Params;
		CAP_Params min = m_settings.m_minParams as CAP_Params;
		CAP_Params max = m_settings.m_maxParams as CAP_Params;

		m_gameTuning = new GameTuning(20);
		m_gameTuning.AddVariable("Heart Lifes", (float)cap.m_nHeartLifeCount, (float)current.m_nHeartLifeCount, (float)min.m_nHeartLifeCount, (float)max.m_nHeartLifeCount, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Enemy Count", (float)cap.m_nEnemyCount, (float)current.m_nEnemyCount, (float)min.m_nEnemyCount, (float)max.m_nEnemyCount, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Hiding Place Count", (float)cap.m_nHidingPlaceCount, (float)current.m_nHidingPlaceCount, (float)min.m_nHidingPlaceCount, (float)max.m_nHidingPlaceCount, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Hiding Place Used", (float)cap.m_nHidingPlaceUsed, (float)current.m_nHidingPlaceUsed, (float)min.m_nHidingPlaceUsed, (float)max.m_nHidingPlaceUsed, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Enemy At Same Time", (float)cap.m_nEnemyAtSameTime, (float)current.m_nEnemyAtSameTime, (float)min.m_nEnemyAtSameTime, (float)max.m_nEnemyAtSameTime, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Gauge Empty Speed", cap.m_fPlayerHideEmptySpeed, current.m_fPlayerHideEmptySpeed, min.m_fPlayerHideEmptySpeed, max.m_fPlayerHideEmptySpeed, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Gauge Full Speed", cap.m_fPlayerHideFullSpeed, current.m_fPlayerHideFullSpeed, min.m_fPlayerHideFullSpeed, max.m_fPlayerHideFullSpeed, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy Show Delay Min", cap.m_fEnemyShowDelayMin, current.m_fEnemyShowDelayMin, min.m_fEnemyShowDelayMin, max.m_fEnemyShowDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", cap.m_fEnemyShowDelayMax, current.m_fEnemyShowDelayMax, min.m_fEnemyShowDelayMax, max.m_fEnemyShowDelayMax, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy Shoot Delay Min", cap.m_fEnemyShootDelayMin, current.m_fEnemyShootDelayMin, min.m_fEnemyShootDelayMin, max.m_fEnemyShootDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", cap.m_fEnemyShootDelayMax, current.m_fEnemyShootDelayMax, min.m_fEnemyShootDelayMax, max.m_fEnemyShootDelayMax, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy Hide Delay Min", cap.m_fEnemyHideDelayMin, current.m_fEnemyHideDelayMin, min.m_fEnemyHideDelayMin, max.m_fEnemyHideDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", cap.m_fEnemyHideDelayMax, current.m_fEnemyHideDelayMax, min.m_fEnemyHideDelayMax, max.m_fEnemyHideDelayMax, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy Idle Delay Min", cap.m_fEnemyIdleDelayMin, current.m_fEnemyIdleDelayMin, min.m_fEnemyIdleDelayMin, max.m_fEnemyIdleDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", cap.m_fEnemyIdleDelayMax, current.m_fEnemyIdleDelayMax, min.m_fEnemyIdleDelayMax, max.m_fEnemyIdleDelayMax, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Player Shoot Delay (s)", cap.m_fPlayerShootDelay, current.m_fPlayerShootDelay, min.m_fPlayerShootDelay, max.m_fPlayerShootDelay, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Player Bullet Count", (float)cap.m_nBulletCount, (float)current.m_nBulletCount, (float)min.m_nBulletCount, (float)max.m_nBulletCount, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Bullet Reload Time", cap.m_fBulletReloadTime, current.m_fBulletReloadTime, min.m_fBulletReloadTime, max.m_fBulletReloadTime, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy Time To Spawn", cap.m_fEnemyTimeToSpawn, current.m_fEnemyTimeToSpawn, min.m_fEnemyTimeToSpawn, max.m_fEnemyTimeToSpawn, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy End Percent Delay", cap.m_fEnemyEndPercentDelay, current.m_fEnemyEndPercentDelay, min.m_fEnemyEndPercentDelay, max.m_fEnemyEndPercentDelay, TuningVariable.VAR_TYPE.VT_FLOAT, false);
	}
	
	/// <summary>
	/// Refreshes the original and current values of each row, using the same indices as
	/// InitGameTuning.
	/// </summary>
	protected override void UpdateGameTuning()
	{
		CAP_Params cap = m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != GAME_CONTROLLER.GC_AI) as CAP_Params;
		CAP_Params current = Params;

		m_gameTuning.SetValue(0, cap.m_nHeartLifeCount, current.m_nHeartLifeCount);
		m_gameTuning.SetValue(1, cap.m_nEnemyCount, current.m_nEnemyCount);
		m_gameTuning.SetValue(2, cap.m_nHidingPlaceCount, current.m_nHidingPlaceCount);
		m_gameTuning.SetValue(3, cap.m_nHidingPlaceUsed, current.m_nHidingPlaceUsed);
		m_gameTuning.SetValue(4, cap.m_nEnemyAtSameTime, current.m_nEnemyAtSameTime);
		m_gameTuning.SetValue(5, cap.m_fPlayerHideEmptySpeed, current.m_fPlayerHideEmptySpeed);
		m_gameTuning.SetValue(6, cap.m_fPlayerHideFullSpeed, current.m_fPlayerHideFullSpeed);
		m_gameTuning.SetValue(7, cap.m_fEnemyShowDelayMin, current.m_fEnemyShowDelayMin);
		m_gameTuning.SetValue(8, cap.m_fEnemyShowDelayMax, current.m_fEnemyShowDelayMax);
		m_gameTuning.SetValue(9, cap.m_fEnemyShootDelayMin, current.m_fEnemyShootDelayMin);
		m_gameTuning.SetValue(10, cap.m_fEnemyShootDelayMax, current.m_fEnemyShootDelayMax);
		m_gameTuning.SetValue(11, cap.m_fEnemyHideDelayMin, current.m_fEnemyHideDelayMin);
		m_gameTuning.SetValue(12, cap.m_fEnemyHideDelayMax, current.m_fEnemyHideDelayMax);
		m_gameTuning.SetValue(13, cap.m_fEnemyIdleDelayMin, current.m_fEnemyIdleDelayMin);
		m_gameTuning.SetValue(14, cap.m_fEnemyIdleDelayMax, current.m_fEnemyIdleDelayMax);
		m_gameTuning.SetValue(15, cap.m_fPlayerShootDelay, current.m_fPlayerShootDelay);
		m_gameTuning.SetValue(16, cap.m_nBulletCount, current.m_nBulletCount);
		m_gameTuning.SetValue(17, cap.m_fBulletReloadTime, current.m_fBulletReloadTime);
		m_gameTuning.SetValue(18, cap.m_fEnemyTimeToSpawn, current.m_fEnemyTimeToSpawn);
		m_gameTuning.SetValue(19, cap.m_fEnemyEndPercentDelay, current.m_fEnemyEndPercentDelay);
		// pas de controls on peut modifier n'importe quoi
	}
	
	/// <summary>
	/// Writes every row back into Params, then caps the hiding places used and the simultaneous
	/// enemies at the hiding place count. Example: 4 places with 6 used gives 4. The instantiate
	/// counts are then recomputed from the result.
	/// </summary>
	protected override void SaveGameTuning()
	{
		CAP_Params current = Params;
	
		current.m_nHeartLifeCount = m_gameTuning.GetValueInt(0);
		current.m_nEnemyCount = m_gameTuning.GetValueInt(1);
		current.m_nHidingPlaceCount = m_gameTuning.GetValueInt(2);
		current.m_nHidingPlaceUsed = m_gameTuning.GetValueInt(3);
		current.m_nEnemyAtSameTime = m_gameTuning.GetValueInt(4);
		current.m_fPlayerHideEmptySpeed = m_gameTuning.GetValue(5);
		current.m_fPlayerHideFullSpeed = m_gameTuning.GetValue(6);
		current.m_fEnemyShowDelayMin = m_gameTuning.GetValue(7);
		current.m_fEnemyShowDelayMax = m_gameTuning.GetValue(8);
		current.m_fEnemyShootDelayMin = m_gameTuning.GetValue(9);
		current.m_fEnemyShootDelayMax = m_gameTuning.GetValue(10);
		current.m_fEnemyHideDelayMin = m_gameTuning.GetValue(11);
		current.m_fEnemyHideDelayMax = m_gameTuning.GetValue(12);
		current.m_fEnemyIdleDelayMin = m_gameTuning.GetValue(13);
		current.m_fEnemyIdleDelayMax = m_gameTuning.GetValue(14);
		current.m_fPlayerShootDelay = m_gameTuning.GetValue(15);
		current.m_nBulletCount = m_gameTuning.GetValueInt(16);
		current.m_fBulletReloadTime = m_gameTuning.GetValue(17);
		current.m_fEnemyTimeToSpawn = m_gameTuning.GetValue(18);
		current.m_fEnemyEndPercentDelay = m_gameTuning.GetValue(19);
		// controls
		current.m_nHidingPlaceUsed = Mathf.Min(current.m_nHidingPlaceUsed, current.m_nHidingPlaceCount);
		current.m_nEnemyAtSameTime = Mathf.Min(current.m_nEnemyAtSameTime, current.m_nHidingPlaceCount);	
		UpdateCountToInstantiate();
	}
	
	/// <summary>
	/// Copies Params into the counters the engine instantiates from. The live enemy count and
	/// bullet count start equal to their totals.
	/// </summary>
	protected override void UpdateCountToInstantiate()
	{
		CAP_Params current = Params;
		m_nHeartLifeCountToInstanciate = current.m_nHeartLifeCount;
		
		m_nEnemyCount = current.m_nEnemyCount;
		m_nEnemyCountToInstanciate = current.m_nEnemyCount;
		
		m_nHidingPlaceCountToInstanciate = current.m_nHidingPlaceCount;
		m_nHidingPlaceCountToUse = current.m_nHidingPlaceUsed;
		
		m_nBulletCount = current.m_nBulletCount;
		m_nBulletCountToInstanciate = current.m_nBulletCount;
	}
	
	// Helper
	//-------
	protected override string GetExplicationText()
	{
		string s = "=== CAPTURE DU FORT ===\n\n";
		s += "Objectif : tuer les " + m_nEnemyCount.ToString() + " enemis !\n\n";
		s += "Commandes :\n";
		s += " - Cliquer sur les ennemis pour les tuer lorqu'ils sont Ã\u00A0 decouvert\n";
		s += " - Appuyer sur le bouton bleu ou CTRL gauche\n pour se baisser et eviter les balles\n\n";
		return s;
	}
	
	/// <summary>
	/// When quitting is allowed it opens the menu; otherwise it shows the tutorial if the "TUTO"
	/// option is set, or else the help popup. Both return through OnResume.
	/// </summary>
	protected override void ShowHelp(bool bQuitEnable)
	{
		GameSingleton gs = GameSingleton.Instance;
		if (bQuitEnable) ShowMenu(true);
		else if (gs.m_GameSetting.IsOptions("TUTO")) gs.ShowTuto(true, SceneFrom.From_Fort, OnResume);
		else gs.ShowHelp(true, SceneFrom.From_Fort, OnResume, bQuitEnable);
	}

	protected override bool IsHelp()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		return mapInfo.IsHelpShow(SceneFrom.From_Fort);	
	}
	
	/// <summary>
	/// The hero's army is the human player's army.
	/// </summary>
	protected override bool IsHeroInNorthArmy()
	{
		return IsHumanPlayerInNorthArmy();
	}
	
	// Pause
	//------
	protected override void OnPause()
	{
		m_bIsMyOrder = true;
		if (m_NetBehavior != NetworkBehavior.None) {
			m_NetInterface.SetPause(true);
		}
		Pause();
	}

	/// <summary>
	/// Shared pause body: it pauses both controllers, stops the sky scrolling horizontally and
	/// freezes the flag animation.
	/// </summary>
	public void Pause() {
		base.OnPause();


		if (m_playerActions != null)
		{
			m_playerActions.OnPause();
		}
		if (m_enemyActions != null)
		{
			m_enemyActions.OnPause();
		}
		if (m_skyAnimateBkg != null)
		{
			m_skyAnimateBkg.m_v2OffsetBySecond.x = 0.0f;
		}
		
		if (m_flagSprites != null)
		{
			m_flagSprites.PauseAnim();
		}
	}
	
	// on cancel ou on resume la popup
	protected override void OnResume()
	{
		// Only the server broadcasts a resume. The sky scrolls again at -15 per second on x.
		Debug.Log("##### Resume ! ");

		if (m_NetBehavior == NetworkBehavior.Server) {
			m_NetInterface.SetPause(false);
		}

		base.OnResume();
	
		if (m_playerActions != null)
		{
			m_playerActions.OnResume();
		}
		if (m_enemyActions != null)
		{
			m_enemyActions.OnResume();
		}
		if (m_skyAnimateBkg != null)
		{
			m_skyAnimateBkg.m_v2OffsetBySecond.x = -15.0f;
		}
		
		if (m_flagSprites != null)
		{
			m_flagSprites.UnpauseAnim();
		}
	}
	
	// victory or defeat popup
	//------------------------
	public override void ShowEndPopup()
	{
		GameSingleton gs = GameSingleton.Instance;
		GameContext gameCtx = gs.gameContext;
		
		if (m_NetBehavior != NetworkBehavior.Client) {
			// Main Info
			MapInfo mapInfo = gs.GetMapInfo();
			// The winning side: the attacker on completion, otherwise the opposite army.
			int nWinnerSide;
			if (gameCtx.m_FortInfo.Fr == FortResult.FR_Att_Complete) {
				nWinnerSide = (int)gameCtx.m_FortInfo.AttackerSide;
			} else {
				nWinnerSide = (int)gameCtx.m_FortInfo.AttackerSide == (int)ARMY_SIDE.AS_NORTH ? (int)ARMY_SIDE.AS_SOUTH : (int)ARMY_SIDE.AS_NORTH;
			}
			mapInfo.AddPlayerInfo(nWinnerSide, PlayerInfo.InfoType.FortWin, 1);
		}
		
		if (m_NetBehavior != NetworkBehavior.None) {
			ShowNetworkEndPopup();
			return;
		}
		
		bool bHumanWin = false;
		
		string sText = "str_fort_" + (m_bIsAttackerHumanPlayer ? "att_" : "def_");
		if ((gameCtx.m_FortInfo.Fr == FortResult.FR_Att_Complete && m_bIsAttackerHumanPlayer) || (gameCtx.m_FortInfo.Fr != FortResult.FR_Att_Complete && m_bIsAttackerHumanPlayer == false))
		{
			bHumanWin = true;

			// achievement	 
			gs.AddAchievement(GameCenterAchievement.GC_CapturedFortCount, 1);
		}

		string sEntry = "End Fort Attack : ";
		sEntry += bHumanWin ? "Win, " : "Loose, ";
		TestFlightBinding.PassCheckpoint(sEntry);

		sText += bHumanWin ? "win" : "lose";

		gs.SetInfoPopupZ(70.0f);
		gs.ShowInfoText(true, OnEndPopupPress, sText, 1);
		gs.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
	}
	
	/// <summary>
	/// Takes this machine's role from the player controller. It builds one text key for this
	/// machine and the opposite one for the other. Example: an attacker with a completed capture
	/// shows "str_fort_att_win" here and "str_fort_def_lose" there. The achievement is granted
	/// locally on a win; otherwise it is sent to the other machine.
	/// </summary>
	public void ShowNetworkEndPopup() {
		bool bHumanWin = false;
		
		GameSingleton gs = GameSingleton.Instance;
		GameContext gameCtx = gs.gameContext;
		
		bool bAttacker = !m_playerActions.IsDefender();
		
		string sText = "str_fort_" + (bAttacker ? "att_" : "def_");
		string sOtherText = "str_fort_" + (!bAttacker ? "att_" : "def_");
		if ((gameCtx.m_FortInfo.Fr == FortResult.FR_Att_Complete && bAttacker) || (gameCtx.m_FortInfo.Fr != FortResult.FR_Att_Complete && bAttacker == false))
		{
			bHumanWin = true;

			// achievement	 
			gs.AddAchievement(GameCenterAchievement.GC_CapturedFortCount, 1);
		} else {
			gs.m_NetLvlLoad.SendAchievement(GameCenterAchievement.GC_CapturedFortCount, 1);
		}
		
		sText += bHumanWin ? "win" : "lose";
		sOtherText += !bHumanWin ? "win" : "lose";
		
		gs.ShowInfoTextWithOwnerAndDifferentTextForClient(true, OnEndPopupPress, sText, sOtherText, 5);
		gs.SetInfoPopupTextAlignement(SpriteText.Alignment_Type.Center);
	}
	
	// Network
	public void SetEnemyAction(int nId, int action, bool bForceAnim) {
		if (m_enemyArray != null && m_enemyArray.Length > nId && m_enemyArray[nId] != null) {
			m_enemyArray[nId].SetClientAction((CapEnemyAction)action, bForceAnim);
		}
	}
	
	/// <summary>
	/// Sets the player's displayed action directly on the player object, while the single-argument
	/// overload routes the action through the controller with false as its second argument.
	/// </summary>
	public void SetPlayerAction(int action, bool bForceAnim) {
		m_player.SetClientAction((CapPlayerAction)action, bForceAnim);			
	}
	
	public void SetPlayerAction(int action) {
		m_playerActions.Action((CAP_PlayerActions.PLAYER_ACTION)action, false);			
	}
	
	/// <summary>
	/// Moves the enemy to the hiding place with the given index in m_hidingPlaceArray.
	/// </summary>
	public void ChangeEnemyPlace(int nId, int nPlaceFound) {
		if (m_enemyArray != null && m_enemyArray.Length > nId && m_enemyArray[nId] != null) {
			m_enemyArray[nId].ChangeJustPositionPlace(nPlaceFound);
		}
	}
	
	public void ShowHideWarningPs(int nId, bool bShow) {
		if (m_enemyArray != null && m_enemyArray.Length > nId && m_enemyArray[nId] != null) {
			m_enemyArray[nId].ShowHideWarningPs(bShow);
		}		
	}
	
	/// <summary>
	/// Receiving-side update of the live enemy count, used because InitEnemys(string) wires no hit
	/// delegate.
	/// </summary>
	public void SetEnemyCount(int nEnemyCount) {
		m_nEnemyCount = nEnemyCount;
	}
	
	/// <summary>
	/// Replays a shot received from the other machine through the player controller's shoot
	/// delegate.
	/// </summary>
	public void ShootAtPosition(Vector3 v3Pos, bool bDefender) {
		m_playerActions.PlayShootDelegate(v3Pos, bDefender);
	}
	
	/// <summary>
	/// True when the server's army side is the fort's attacker side.
	/// </summary>
	public override bool IsServerAttacker() {
		GameContext gameCtx = GameSingleton.Instance.gameContext;
		return gameCtx.m_FortInfo.AttackerSide == gameCtx.m_NetInfo.GetServerSide();
	}
	
	/// <summary>
	/// Remote pause goes straight to Pause, while remote resume goes through OnResume, which on a
	/// server rebroadcasts the resume.
	/// </summary>
	public void SetPause(bool bPause) {
		if (bPause) {
			Pause();
		} else {
			OnResume();	
		}
	}
	
	/// <summary>
	/// After the base update, a server sends the life count and applies it to the player, and
	/// offline applies it directly. A client does neither here.
	/// </summary>
	protected override void UpdateHeartLifes() {
		base.UpdateHeartLifes();
		if (m_NetBehavior == NetworkBehavior.Server) {
			m_NetInterface.SetLifeCount(m_nHeartLifeCountToInstanciate);
			if (m_player != null) {
				m_player.SetHeartLifeCount(m_nHeartLifeCountToInstanciate);
			}
		} else if (m_NetBehavior == NetworkBehavior.None && m_player != null) {
			m_player.SetHeartLifeCount(m_nHeartLifeCountToInstanciate);
		}		
	}
	
	/// <summary>
	/// -1 means look up the shoot-speed shop bonus for the attacker's army. The server forwards the
	/// final count to the client.
	/// </summary>
	public void InitPlayerBonus(int nBonus) {
		if (nBonus == -1) {
			nBonus = GameSingleton.Instance.GetBonusCount(m_bIsAttackerInNorthArmy ? ARMY_SIDE.AS_NORTH : ARMY_SIDE.AS_SOUTH, ShopItemList.SI_ShootSpeed);
		}
		m_player.SetShootBonusCount(nBonus);
		
		if (m_NetBehavior == NetworkBehavior.Server) {
			m_NetInterface.SetShootBonusCount(nBonus);
		}
	}
	
	/// <summary>
	/// Also applies the count to the player, when one exists.
	/// </summary>
	public override void InitHeartLifes(int nCount) {
		base.InitHeartLifes(nCount);
		if (m_player != null) {
			m_player.SetHeartLifeCount(nCount);
		}
	}
	
	
	// correspondance peux de taff
	// avec la config il faut 1 enemi mais les anims ne corresponde pas belle et bien
	public void GetEnSizeAndoffsetForAnimation(CAP_EnemyActions.ENEMY_ACTION action,  ref Vector2 vOffset, ref Vector2 vSize) {
		int id = 0;
		switch (action) {
			case CAP_EnemyActions.ENEMY_ACTION.EA_WATCH:
				id = 0;
				break;
			case CAP_EnemyActions.ENEMY_ACTION.EA_SHOW:
				id = 1;
				break;
			case CAP_EnemyActions.ENEMY_ACTION.EA_SHOOT:
				id = 2;
				break;
			case CAP_EnemyActions.ENEMY_ACTION.EA_HIDE:
				id = 3;
				break;
		}
	
		if (m_CapConfig != null && m_CapConfig.m_EnHitInfoArray.Length > id) {
			vOffset = m_CapConfig.m_EnHitInfoArray[id].vOffset;
			vSize = m_CapConfig.m_EnHitInfoArray[id].vSize;
		}
	}

	/// <summary>
	/// When networked, the other machine is told about the resume before the shared network resume
	/// handling runs.
	/// </summary>
	public override void OnMenuResume() {
		base.OnMenuResume();
		if (m_NetBehavior != NetworkBehavior.None) {
			m_NetInterface.OnMenuResume();		
		}
		OnNetMenuResume();
	}
	
	/// <summary>
	/// Relies on m_NetInterface, which Awake creates only for online games.
	/// </summary>
	public override void OnNetMenuTuto (bool bByMenuPopup)
	{
		m_NetInterface.OnMenuTuto(bByMenuPopup);
	}
	
	/// <summary>
	/// Shows the tutorial when the "TUTO" option is set, otherwise the help popup. A popup opened
	/// from the menu returns through OnMenuResume and allows quitting; otherwise it returns through
	/// OnResume.
	/// </summary>
	public override void ShowTuto (bool bByMenuPopup, int nPlayerChar, ARMY_SIDE PlayerSide)
	{
		GameSingleton gs = GameSingleton.Instance;
		if (gs.m_GameSetting.IsOptions("TUTO"))
		{
			if (bByMenuPopup) {
				gs.ShowTuto(true, SceneFrom.From_Fort, OnMenuResume, nPlayerChar, PlayerSide);
			} else {
				gs.ShowTuto(true, SceneFrom.From_Fort, OnResume, nPlayerChar, PlayerSide);
			}
		}
		else {
			if (bByMenuPopup) {
				gs.ShowHelp(true, SceneFrom.From_Fort, OnMenuResume, true);
			}
			else {
				gs.ShowHelp(true, SceneFrom.From_Fort, OnResume, false);
			}
		}		
	}
	
	/// <summary>
	/// Forwards the quit request to the network interface, which exists only online.
	/// </summary>
	public override void OnNetMenuQuit ()
	{
		m_NetInterface.OnMenuQuit();		
	}
	
	/// <summary>
	/// Forwards the request to hide the menu popup to the network interface.
	/// </summary>
	public override void OnNetHideMenu ()
	{
		m_NetInterface.HideMenuPopup();
	}
	
	/// <summary>
	/// Shows or hides the client's popup through the network interface, passing along whether the
	/// order came from this machine.
	/// </summary>
	public override void ShowClientMenu (bool bShow, bool bIsMyOrder)
	{
		m_NetInterface.ShowClientPopup(bShow, bIsMyOrder);		
	}
}
