using UnityEngine;

/// <summary>
/// The train attack: a train of m_nWagonCount wagons runs past the attacker, who rides beside it
/// faster than the train and shoots the enemies at its windows and on its roofs; the defender
/// launches them at the attacker. The attacker robs the train if it rides past the whole train with
/// a heart left, and fails once its hearts are out. The screen follows the attacker: the train moves
/// on it at the train's speed less the attacker's.
/// </summary>
public class ATT_Engine : Engine
{
	public delegate bool ObstacleDelegate(ATT_Obstacle.OBSTACLE_TYPE type);

	/// <summary>
	/// The train's speed at a ratio of 1, in pixels a second.
	/// </summary>
	public static float m_fTrainSpeed = 150.0f;

	public static int m_nEnemyByWagonMax = 3;

	public static float m_fEnemyIdleDelayMin = 2.0f;
	public static float m_fEnemyIdleDelayMax = 4.0f;

	/// <summary>
	/// Where the attacker rides, on the screen.
	/// </summary>
	public float m_fPlayerPosX = 200.0f;
	public float m_fPlayerPosY = 200.0f;

	/// <summary>
	/// The wagons, by turns from the back of the train, each carrying ATT_Wagon.
	/// </summary>
	public GameObject[] m_wagonTemplates = null;

	/// <summary>
	/// The defender's launch buttons over the places of the train, each holding a UIActionBtn and
	/// a SpriteText (its key); their x is on the screen.
	/// </summary>
	public GameObject[] m_arrowArray = null;

	public ATT_Config m_AttConfig = null;
	public NetworkAttInterface m_NetInterface = null;

	private ATT_Wagon[] m_wagonArray = null;
	private ATT_Enemy[] m_enemyArray = null;
	private ATT_EnemyActionsArray m_enemyActions = null;
	private bool m_bDefenderHuman = false;
	private int m_nHeartLifeCount = 0;
	private float m_fLastShootTime = -100.0f;
	private float m_fAimStartTime = -1.0f;
	private float m_fNextWakeUpTime = 0.0f;
	private int m_nLaunchCount = 0;

	public static new ATT_Engine Instance {
		get { return s_instance as ATT_Engine; }
	}

	public ATT_Params Params {
		get { return m_params as ATT_Params; }
	}

	/// <summary>
	/// The hit cursor, shown while the mouse is over an enemy that a shot can hit.
	/// </summary>
	public bool ShowHitCursor {
		get { return m_bUseHitCursorOnGui; }
		set { m_bUseHitCursorOnGui = value; }
	}

	/// <summary>
	/// Offline the human shoots when he attacks and launches when he defends; online each peer plays
	/// its side.
	/// </summary>
	private void Awake()
	{
		GameSingleton gs = GameSingleton.Instance;
		gs.ManageResolution(true);
		if (m_AttConfig == null)
		{
			m_AttConfig = gameObject.AddComponent<ATT_Config>();
		}

		ARMY_SIDE attackerSide = gs.gameContext.m_TrainInfo.AttackerSide;
		m_NetBehavior = NetworkBehavior.None;
		if (gs.m_bIsOnlineGame)
		{
			InitNetworkControllers(attackerSide);
			m_NetInterface = gameObject.AddComponent<NetworkAttInterface>();
			m_NetInterface.m_Att = this;
			m_NetBehavior = gs.IsServer() ? NetworkBehavior.Server : NetworkBehavior.Client;
			GameContext gameCtx = gs.gameContext;
			m_bDefender = (m_NetBehavior == NetworkBehavior.Server) != (gameCtx.m_NetInfo.GetServerSide() == attackerSide);
			m_bDefenderHuman = m_bDefender;
		}
		else
		{
			InitControllers(attackerSide);
			MapInfo mapInfo = gs.GetMapInfo();
			m_bDefenderHuman = (attackerSide == ARMY_SIDE.AS_North ? mapInfo.SouthCtrl : mapInfo.NorthCtrl) != ControllerMode.Ctrl_IA;
			m_bDefender = !m_bIsAttackerHumanPlayer;
			m_attackerCtrl = m_bIsAttackerHumanPlayer ? GAME_CONTROLLER.GC_P1_MOUSE : GAME_CONTROLLER.GC_AI;
		}
	}

	public bool IsDefender()
	{
		return m_bDefender;
	}

	protected override Settings CreateSetting()
	{
		return gameObject.AddComponent<ATT_Settings>();
	}

	protected override void UpdateCountToInstantiate()
	{
		base.UpdateCountToInstantiate();
		m_nEnemyCountToInstanciate = Params.m_nEnemyCount;
	}

	protected override void Start()
	{
		base.Start();
		if (m_NetBehavior == NetworkBehavior.Client)
		{
			m_NetInterface.SendServeurImReady();
		}
		else
		{
			ChangeState(GAME_STATE.GS_STARTING);
		}
	}

	/// <summary>
	/// The train, its enemies and the defender's controller; both peers build the same.
	/// </summary>
	protected override void Init()
	{
		m_fEnemyIdleDelayMin = Params.m_fEnemyIdleDelayMin;
		m_fEnemyIdleDelayMax = Params.m_fEnemyIdleDelayMax;

		m_wagonArray = new ATT_Wagon[Params.m_nWagonCount];
		float fX = 0.0f;
		for (int i = 0; i < m_wagonArray.Length; ++i)
		{
			GameObject go = (GameObject)InstantiateGameObject(m_wagonTemplates[i % m_wagonTemplates.Length]);
			m_wagonArray[i] = go.GetComponent<ATT_Wagon>();
			m_wagonArray[i].SetX(fX + m_wagonArray[i].m_fWidth * 0.5f);
			fX += m_wagonArray[i].m_fWidth;
		}

		if (m_PlayerPath != null)
		{
			GameObject player = (GameObject)InstantiateGameObject(Resources.Load(m_PlayerPath[m_bIsAttackerInNorthArmy ? 0 : 1]) as GameObject);
			player.transform.localPosition = new Vector3(m_fPlayerPosX - SuperCamera.ScreenSize.width * 0.5f, m_fPlayerPosY - SuperCamera.ScreenSize.height * 0.5f, 0f);
		}

		// The defenders are the soldiers of the side that is not attacking: the second half of the
		// paths when the North attacks. Enemy i stands in wagon i, then on the next places.
		int nHalf = m_enemyPath.Length / 2;
		int nStart = m_bIsAttackerInNorthArmy ? nHalf : 0;
		m_enemyArray = new ATT_Enemy[m_nEnemyCountToInstanciate];
		for (int i = 0; i < m_enemyArray.Length; ++i)
		{
			GameObject go = (GameObject)InstantiateGameObject(Resources.Load(m_enemyPath[nStart + i % nHalf]) as GameObject);
			m_enemyArray[i] = go.AddComponent<ATT_Enemy>();
			int nWagon = i % m_wagonArray.Length;
			m_enemyArray[i].Init(i, nWagon, (i / m_wagonArray.Length) % m_wagonArray[nWagon].GetPlacementCount());
		}

		if (m_bDefenderHuman)
		{
			m_enemyActions = new ATT_EnemyHumanController(m_enemyArray, m_fPlayerPosX, m_arrowArray, m_bDefender);
		}
		else if (m_NetBehavior == NetworkBehavior.None)
		{
			m_enemyActions = new ATT_EnemyAIController(m_enemyArray, m_fPlayerPosX);
		}
		else
		{
			m_enemyActions = new ATT_EnemyActionsArray(m_enemyArray, m_fPlayerPosX);
		}
		m_enemyActions.SetObstacleDelegate(new ObstacleDelegate(OnObstacle));
		m_enemyActions.UpdatePlayerSpeed(Params.m_fPlayerSpeed);
		m_enemyActions.UpdatePlayerPosY(m_fPlayerPosY);

		for (int i = 0; m_arrowArray != null && i < m_arrowArray.Length; ++i)
		{
			m_arrowArray[i].SetActiveRecursively(m_bDefenderHuman);
		}

		UpdateHeartLifes();
		InitHeartLifes(m_nHeartLifeCountToInstanciate);
		base.Init();
	}

	public override void InitHeartLifes(int nCount)
	{
		base.InitHeartLifes(nCount);
		m_nHeartLifeCount = nCount;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (m_enemyActions != null)
		{
			m_enemyActions.Destroy();
			m_enemyActions = null;
		}
		Destroy();
	}

	public ATT_Wagon GetWagon(int nNumWagon)
	{
		if (nNumWagon >= 0 && nNumWagon < m_wagonArray.Length)
		{
			return m_wagonArray[nNumWagon];
		}
		return null;
	}

	public int GetWagonCount()
	{
		return m_wagonArray.Length;
	}

	public int GetHeartLifeCount()
	{
		return m_nHeartLifeCount;
	}

	public int GetLaunchCount()
	{
		return m_nLaunchCount;
	}

	public ATT_EnemyActionsArray GetEnemyActions()
	{
		return m_enemyActions;
	}

	public ATT_Enemy[] GetEnemies()
	{
		return m_enemyArray;
	}

	#region Play
	/// <summary>
	/// While playing: the train moves, the arrows follow its places, the enemies act, the jumped ones
	/// come back to the train one a delay, and the attacker shoots.
	/// </summary>
	protected override void Update()
	{
		if (m_nState == GAME_STATE.GS_PLAYING)
		{
			bool bClient = m_NetBehavior == NetworkBehavior.Client;
			m_bUseHitCursorOnGui = false;
			MoveTrain(bClient);
			UpdateArrows();
			m_enemyActions.UpdateActions(bClient);

			if (!bClient && Time.time >= m_fNextWakeUpTime)
			{
				m_enemyActions.WakeUpAnEnemy();
				m_fNextWakeUpTime = Time.time + Params.m_fEnemyWakeUpDelay;
			}

			if (m_attackerCtrl == GAME_CONTROLLER.GC_P1_MOUSE && !m_bDefender)
			{
				if (Input.GetMouseButtonDown(0))
				{
					Shoot(Tools.GetMousePosition());
				}
			}
			else if (m_attackerCtrl == GAME_CONTROLLER.GC_AI && !bClient)
			{
				UpdateAttackerAI();
			}
		}
		base.Update();
	}

	/// <summary>
	/// The train has passed once its front wagon is behind the left edge of the screen.
	/// </summary>
	private void MoveTrain(bool bClient)
	{
		float fDeltaX = (m_fTrainSpeed * Params.m_fTrainSpeedRatio - Params.m_fPlayerSpeed) * Time.deltaTime;
		for (int i = 0; i < m_wagonArray.Length; ++i)
		{
			m_wagonArray[i].SetX(m_wagonArray[i].GetX() + fDeltaX);
		}
		ATT_Wagon last = m_wagonArray[m_wagonArray.Length - 1];
		if (!bClient && last.GetX() + last.m_fWidth * 0.5f < 0.0f)
		{
			ChangeState(GAME_STATE.GS_WIN);
		}
	}

	/// <summary>
	/// The first arrow goes over the first place ahead of the attacker, the others over the next
	/// places, as far as the train goes.
	/// </summary>
	private void UpdateArrows()
	{
		if (m_arrowArray == null || m_arrowArray.Length == 0 || !m_bDefenderHuman)
		{
			return;
		}
		int nSlot = 0;
		int nLastSlot = m_wagonArray.Length * m_nEnemyByWagonMax - m_arrowArray.Length;
		while (nSlot < nLastSlot && GetSlotPos(nSlot).x < m_fPlayerPosX)
		{
			++nSlot;
		}
		m_enemyActions.SetFirstArrowWagon(nSlot / m_nEnemyByWagonMax);
		m_enemyActions.SetFirstArrowPlacement(nSlot % m_nEnemyByWagonMax);
		for (int i = 0; i < m_arrowArray.Length; ++i)
		{
			Vector2 v2Pos = GetSlotPos(nSlot + i);
			Vector3 v3Pos = m_arrowArray[i].transform.localPosition;
			v3Pos.x = v2Pos.x;
			m_arrowArray[i].transform.localPosition = v3Pos;
		}
	}

	private Vector2 GetSlotPos(int nSlot)
	{
		return m_wagonArray[nSlot / m_nEnemyByWagonMax].GetPlacementPos(nSlot % m_nEnemyByWagonMax);
	}

	/// <summary>
	/// The place of the train nearest to fX on the screen.
	/// </summary>
	public bool GetNearestPlacement(float fX, out int nNumWagon, out int nNumPlacement)
	{
		nNumWagon = -1;
		nNumPlacement = -1;
		float fMinDistance = float.MaxValue;
		for (int i = 0; i < m_wagonArray.Length; ++i)
		{
			for (int j = 0; j < m_wagonArray[i].GetPlacementCount(); ++j)
			{
				float fDist = Mathf.Abs(m_wagonArray[i].GetPlacementPos(j).x - fX);
				if (fDist < fMinDistance)
				{
					fMinDistance = fDist;
					nNumWagon = i;
					nNumPlacement = j;
				}
			}
		}
		return nNumWagon != -1;
	}

	/// <summary>
	/// An enemy was launched from that place.
	/// </summary>
	public void UseArrow(int nNumWagon, int nNumPlacement)
	{
		++m_nLaunchCount;
	}

	/// <summary>
	/// A shot of the attacker, once a shoot delay, with a bullet left; the server or a local game
	/// decides the hit, a client sends it there.
	/// </summary>
	public void Shoot(Vector2 v2ShootPos)
	{
		if (m_nBulletCount <= 0 || Time.time - m_fLastShootTime < Params.m_fPlayerShootDelay)
		{
			return;
		}
		m_fLastShootTime = Time.time;
		--m_nBulletCount;
		for (int i = 0; m_bulletArray != null && i < m_bulletArray.Length; ++i)
		{
			m_bulletArray[i].PlayAnim(i < m_nBulletCount ? "Full" : "Empty");
		}
		if (m_NetBehavior == NetworkBehavior.Client)
		{
			m_NetInterface.SendShoot(v2ShootPos);
			return;
		}
		ShootAtPosition(v2ShootPos);
	}

	public void ShootAtPosition(Vector2 v2ShootPos)
	{
		bool bTouched = m_enemyActions.OnPlayerShoot(v2ShootPos);
		if (m_shootSprites != null)
		{
			m_shootSprites.transform.localPosition = new Vector3(v2ShootPos.x - SuperCamera.ScreenSize.width * 0.5f, v2ShootPos.y - SuperCamera.ScreenSize.height * 0.5f, 0f);
			m_shootSprites.gameObject.SetActiveRecursively(true);
			m_shootSprites.PlayAnim(bTouched ? "Touched" : "Missed");
			m_shootTime = Time.time;
		}
	}

	/// <summary>
	/// The computer attacker aims at the jumped enemy nearest to the corner of the screen, if it is in
	/// sight, and shoots it after its aim delay.
	/// </summary>
	private void UpdateAttackerAI()
	{
		Vector2 v2Target = m_enemyActions.GetNearEnemyPos();
		if (v2Target == Vector2.zero || v2Target.x < 0.0f)
		{
			m_fAimStartTime = -1.0f;
		}
		else if (m_fAimStartTime < 0.0f)
		{
			m_fAimStartTime = Time.time;
		}
		else if (Time.time - m_fAimStartTime >= Params.m_fAttackerAimDelay)
		{
			Shoot(v2Target);
			m_fAimStartTime = -1.0f;
		}
	}

	/// <summary>
	/// An enemy landed on the attacker: a heart less, and the end with the last.
	/// </summary>
	private bool OnObstacle(ATT_Obstacle.OBSTACLE_TYPE type)
	{
		if (m_NetBehavior != NetworkBehavior.Client)
		{
			SetLifeCount(m_nHeartLifeCount - 1);
			if (m_NetBehavior == NetworkBehavior.Server)
			{
				m_NetInterface.SetLifeCount(m_nHeartLifeCount);
			}
			if (m_nHeartLifeCount == 0)
			{
				ChangeState(GAME_STATE.GS_LOSE);
			}
		}
		return true;
	}

	public void SetLifeCount(int nCount)
	{
		m_nHeartLifeCount = Mathf.Max(nCount, 0);
		for (int i = 0; m_heartLifeArray != null && i < m_heartLifeArray.Length; ++i)
		{
			m_heartLifeArray[i].PlayAnim(i < m_nHeartLifeCount ? "Full" : "Empty");
		}
	}
	#endregion

	#region State and result
	public override void ChangeState(GAME_STATE state)
	{
		ChangeState(state, false);
	}

	/// <summary>
	/// The result for the map: the train robbed when the attacker wins, gone on when it loses; a game
	/// left before its end counts as lost by the human.
	/// </summary>
	public void ChangeState(GAME_STATE state, bool bForceChange)
	{
		if (m_NetBehavior == NetworkBehavior.Client && !bForceChange)
		{
			return;
		}
		if (m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.ChangeState((int)state);
		}
		base.ChangeState(state);

		GameContext gameCtx = GameSingleton.Instance.gameContext;
		switch (state)
		{
		case GAME_STATE.GS_STARTING:
			gameCtx.m_TrainInfo.Tr = m_bIsAttackerHumanPlayer ? TrainResult.TR_Att_Defeat : TrainResult.TR_Att_Complete;
			break;
		case GAME_STATE.GS_LOSE:
			gameCtx.m_TrainInfo.Tr = TrainResult.TR_Att_Defeat;
			break;
		case GAME_STATE.GS_WIN:
			gameCtx.m_TrainInfo.Tr = TrainResult.TR_Att_Complete;
			break;
		case GAME_STATE.GS_QUIT:
			gameCtx.m_FromScene = SceneFrom.From_Train;
			break;
		}
	}

	/// <summary>
	/// Records the train's winner in the map's statistics, then tells the human (each peer online)
	/// whether he won.
	/// </summary>
	public override void ShowEndPopup()
	{
		GameSingleton gs = GameSingleton.Instance;
		TrainInfo trainInfo = gs.gameContext.m_TrainInfo;
		bool bRobbed = trainInfo.Tr == TrainResult.TR_Att_Complete;
		if (m_NetBehavior != NetworkBehavior.Client)
		{
			ARMY_SIDE winner = bRobbed ? trainInfo.AttackerSide : (trainInfo.AttackerSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North);
			gs.GetMapInfo().AddPlayerInfo((int)winner, PlayerInfo.InfoType.TrainWin, 1);
		}

		bool bAttacker = !m_bDefender;
		bool bWin = bRobbed == bAttacker;
		string sText = "str_train_" + (bAttacker ? "att_" : "def_") + (bWin ? "win" : "lose");
		if (m_NetBehavior != NetworkBehavior.None)
		{
			string sOtherText = "str_train_" + (bAttacker ? "def_" : "att_") + (bWin ? "lose" : "win");
			gs.ShowInfoTextWithOwnerAndDifferentTextForClient(true, OnEndPopupPress, sText, sOtherText, 5);
			return;
		}
		gs.SetInfoPopupZ(70.0f);
		gs.ShowInfoText(true, OnEndPopupPress, sText, 1);
	}
	#endregion

	#region Pause
	protected override void OnPause()
	{
		base.OnPause();
		m_enemyActions.OnPause();
	}

	protected override void OnResume()
	{
		base.OnResume();
		m_enemyActions.OnResume();
	}

	/// <summary>
	/// The menu's continue resumes the game.
	/// </summary>
	public override void OnMenuResume()
	{
		OnNetMenuResume();
	}

	/// <summary>
	/// The start shows the train's help page when the help option is on for the train.
	/// </summary>
	protected override bool IsHelp()
	{
		return GameSingleton.Instance.GetMapInfo().IsHelpShow(SceneFrom.From_Train);
	}

	/// <summary>
	/// The pause button opens the menu; at the start, the help page, whose close goes on to play.
	/// </summary>
	protected override void ShowHelp(bool bQuitEnable)
	{
		if (bQuitEnable)
		{
			ShowMenu(true);
		}
		else
		{
			GameSingleton.Instance.ShowHelp(true, SceneFrom.From_Train, OnResume, false);
		}
	}

	/// <summary>
	/// The menu's help: the train's help page, whose close resumes the game.
	/// </summary>
	public override void ShowTuto(bool bByMenuPopup, int nPlayerChar, ARMY_SIDE side)
	{
		GameSingleton.Instance.ShowHelp(true, SceneFrom.From_Train, OnMenuResume, true);
	}
	#endregion

	#region Network
	public void SetEnemyAction(int nId, int nAction)
	{
		m_enemyActions.Action((ATT_EnemyActions.ENEMY_ACTION)nAction, nId, false);
	}

	public void SetFixPosX(int nId, float fX, float fDeltaSpeedX)
	{
		m_enemyActions.SetFixPosX(nId, fX, fDeltaSpeedX);
	}

	public void SendTransformChange(int nId, float fPosX, float fPosY, float fScale)
	{
		m_enemyActions.SendTransformChange(nId, fPosX, fPosY, fScale);
	}

	public void ChangeEnemyPosition(int nId, int nNumWagon, int nNumPlacement)
	{
		m_enemyArray[nId].ChangeWagon(nNumWagon, nNumPlacement);
	}

	/// <summary>
	/// A launch of the client's defender, which the server plays.
	/// </summary>
	public void LaunchEnemy(float fX, int nNumWagon, int nNumPlacement)
	{
		if (m_enemyActions.LaunchEnemy(fX, nNumWagon, nNumPlacement))
		{
			UseArrow(nNumWagon, nNumPlacement);
		}
	}
	#endregion
}
