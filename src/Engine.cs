using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of the mini-game scenes: the flow from the help to the end popup and back to the map,
/// the tuning panel of the debug menu, the player's bullets and their reload, the hearts, the pause
/// and its menu, the hit cursor and the keyboard. One engine runs a scene; Instance is set in Start.
/// </summary>
public class Engine : MonoBehaviour
{
	/// <summary>
	/// Sent over the network as an int.
	/// </summary>
	public enum GAME_STATE
	{
		GS_NONE,
		GS_STARTING,
		GS_SETTINGS,
		GS_PLAYING,
		GS_WIN,
		GS_LOSE,
		GS_PAUSE,
		GS_QUIT
	}

	/// <summary>
	/// Seconds between the end of the game and its popup.
	/// </summary>
	public const float END_POPUP_DELAY = 2.0f;

	/// <summary>
	/// Seconds that a shot's impact stays in sight.
	/// </summary>
	public const float SHOOT_SPRITE_TIME = 0.5f;

	protected static Engine s_instance = null;

	/// <summary>
	/// The values tuned in the panel before a restart, used by the restarted scene.
	/// </summary>
	private static EngineParams s_tunedParams = null;

	public static Engine Instance {
		get { return s_instance; }
	}

	public NetworkBehavior m_NetBehavior = NetworkBehavior.None;
	protected bool m_bDefender = false;

	public Texture2D m_cursorHitTexture;
	public Texture2D m_cursorNopTexture;
	protected bool m_bUseHitCursorOnGui = false;

	/// <summary>
	/// This peer asked for the pause, so its menu answers.
	/// </summary>
	protected bool m_bIsMyOrder = false;

	protected bool m_bIsAttackerHumanPlayer = true;
	protected bool m_bIsAttackerInNorthArmy = true;

	/// <summary>
	/// Resources paths of the player prefab, [0] North and [1] South.
	/// </summary>
	public string[] m_PlayerPath = null;

	/// <summary>
	/// Resources paths of the enemy prefabs: the first half North soldiers, the second half South.
	/// </summary>
	public string[] m_enemyPath = null;

	protected int m_nEnemyCount = 0;
	protected int m_nEnemyCountToInstanciate = 0;

	protected int m_nHeartLifeCountToInstanciate = 0;
	public GameObject m_heartLifeTemplate = null;
	protected PackedSprite[] m_heartLifeArray = null;

	protected int m_nBulletCount = 0;
	protected int m_nBulletCountToInstanciate = 0;
	public GameObject m_bulletTemplate = null;
	protected PackedSprite[] m_bulletArray = null;

	public PackedSprite m_shootSprites = null;
	protected float m_shootTime = 0.0f;

	public GAME_CONTROLLER m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
	protected int m_nPlayerDifficulty = 0;
	protected int m_nEnemyDifficulty = 0;

	protected EngineParams m_params = null;
	protected Settings m_settings = null;
	protected GameTuning m_gameTuning = null;

	protected GAME_STATE m_nState = GAME_STATE.GS_NONE;

	/// <summary>
	/// The scene's sounds, by the game's sound ids.
	/// </summary>
	public AudioClip[] m_SoundArray = new AudioClip[0];

	public UIButton m_pauseButton = null;
	public GameObject m_menuPopup = null;
	public UIButton m_menuResumeBtn = null;
	public UIButton m_menuHelpBtn = null;
	public UIButton m_menuQuitBtn = null;
	public UIButton m_menuRestartBtn = null;

	private GAME_STATE m_statePaused = GAME_STATE.GS_PLAYING;
	private float m_fPauseStartTime = 0.0f;
	private float m_fPauseTime = 0.0f;
	private float m_fStateTime = 0.0f;
	private bool m_bEndPopupShown = false;
	private bool m_bMenuShown = false;
	private float m_fReloadTime = 0.0f;
	private int m_nLastBulletCount = 0;
	private Dictionary<GameObject, int> m_offsetCountDict = new Dictionary<GameObject, int>();

	#region Start and end
	protected virtual void Start()
	{
		s_instance = this;

		m_settings = CreateSetting();
		m_params = s_tunedParams != null ? s_tunedParams : m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != GAME_CONTROLLER.GC_AI);
		s_tunedParams = null;
		UpdateCountToInstantiate();

		Init();
		InitBullets();

		Tools.SetBtnDelegate(m_pauseButton, OnPauseButton, null);
		Tools.SetBtnDelegate(m_menuResumeBtn, OnMenuResumeButton, null);
		Tools.SetBtnDelegate(m_menuHelpBtn, OnMenuHelpButton, null);
		Tools.SetBtnDelegate(m_menuQuitBtn, OnMenuQuitButton, null);
		Tools.SetBtnDelegate(m_menuRestartBtn, OnMenuRestartButton, null);
		ShowMenu(false);
	}

	protected virtual Settings CreateSetting()
	{
		return gameObject.AddComponent<Settings>();
	}

	protected virtual void Init()
	{
		m_nState = GAME_STATE.GS_NONE;
		if (m_shootSprites != null)
		{
			m_shootSprites.gameObject.SetActiveRecursively(false);
		}
		if (GameSingleton.Instance.m_GameSetting.bIsDebugMenu)
		{
			InitGameTuning();
		}
	}

	/// <summary>
	/// Reloads the scene.
	/// </summary>
	protected virtual void Restart()
	{
		Application.LoadLevel(Application.loadedLevelName);
	}

	protected virtual void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	protected virtual void Destroy()
	{
		DestroyIcons(m_heartLifeArray);
		m_heartLifeArray = null;
		DestroyIcons(m_bulletArray);
		m_bulletArray = null;
		m_heartLifeTemplate = null;
		m_bulletTemplate = null;
		m_shootSprites = null;
		m_offsetCountDict.Clear();
		m_gameTuning = null;
		m_params = null;
		m_settings = null;
	}

	private void DestroyIcons(PackedSprite[] icons)
	{
		if (icons != null)
		{
			for (int i = 0; i < icons.Length; ++i)
			{
				if (icons[i] != null)
					Object.DestroyObject(icons[i].gameObject);
			}
		}
	}
	#endregion

	#region Controllers
	/// <summary>
	/// Offline: the human at the mouse shoots, whichever side he plays; the difficulties are those of
	/// his side and of the other.
	/// </summary>
	public void InitControllers(ARMY_SIDE attackerSide)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		m_bIsAttackerInNorthArmy = attackerSide == ARMY_SIDE.AS_North;
		ControllerMode attackerCtrl = m_bIsAttackerInNorthArmy ? mapInfo.NorthCtrl : mapInfo.SouthCtrl;
		ControllerMode defenderCtrl = m_bIsAttackerInNorthArmy ? mapInfo.SouthCtrl : mapInfo.NorthCtrl;
		m_bIsAttackerHumanPlayer = attackerCtrl != ControllerMode.Ctrl_IA;
		bool bHumanInGame = m_bIsAttackerHumanPlayer || defenderCtrl != ControllerMode.Ctrl_IA;
		m_attackerCtrl = bHumanInGame ? GAME_CONTROLLER.GC_P1_MOUSE : GAME_CONTROLLER.GC_AI;

		bool bHumanNorth = IsHumanPlayerInNorthArmy();
		m_nPlayerDifficulty = (int)(bHumanNorth ? mapInfo.NorthDifficulty : mapInfo.SouthDifficulty);
		m_nEnemyDifficulty = (int)(bHumanNorth ? mapInfo.SouthDifficulty : mapInfo.NorthDifficulty);
	}

	/// <summary>
	/// Online both players are human: the attacker counts as the human player on both peers, so both
	/// pick the same half of the enemy paths.
	/// </summary>
	public void InitNetworkControllers(ARMY_SIDE attackerSide)
	{
		NetInfo netInfo = GameSingleton.Instance.gameContext.m_NetInfo;
		m_bIsAttackerInNorthArmy = attackerSide == ARMY_SIDE.AS_North;
		m_bIsAttackerHumanPlayer = true;
		m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
		m_nPlayerDifficulty = (int)netInfo.GetDifficulty(attackerSide);
		m_nEnemyDifficulty = (int)netInfo.GetDifficulty(m_bIsAttackerInNorthArmy ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North);
	}

	public bool IsHumanPlayerInNorthArmy()
	{
		return m_bIsAttackerHumanPlayer ? m_bIsAttackerInNorthArmy : !m_bIsAttackerInNorthArmy;
	}

	protected virtual bool IsHeroInNorthArmy()
	{
		return IsHumanPlayerInNorthArmy();
	}

	/// <summary>
	/// Whether the server plays the attacking side.
	/// </summary>
	public virtual bool IsServerAttacker()
	{
		return m_NetBehavior == NetworkBehavior.Server;
	}
	#endregion

	#region Instantiation
	/// <summary>
	/// A copy of the template beside the others of the same template: the n-th copy stands n sprite
	/// widths to the right of the template's position.
	/// </summary>
	public Object InstantiateOffsetSprite(GameObject template)
	{
		int nIndex = 0;
		m_offsetCountDict.TryGetValue(template, out nIndex);
		m_offsetCountDict[template] = nIndex + 1;

		GameObject go = (GameObject)Instantiate(template);
		go.transform.parent = transform;
		Vector3 v3Pos = template.transform.localPosition;
		SpriteRoot sprite = template.GetComponent<SpriteRoot>();
		if (sprite != null)
		{
			v3Pos.x += nIndex * sprite.width * template.transform.localScale.x;
		}
		go.transform.localPosition = v3Pos;
		go.transform.localScale = template.transform.localScale;
		return go;
	}

	/// <summary>
	/// A copy of the prefab in the scene, at the prefab's position.
	/// </summary>
	public Object InstantiateGameObject(GameObject prefab)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		go.transform.parent = transform;
		go.transform.localPosition = prefab.transform.localPosition;
		return go;
	}

	private PackedSprite[] InstantiateIcons(GameObject template, int nCount)
	{
		PackedSprite[] icons = new PackedSprite[nCount];
		if (template != null)
		{
			m_offsetCountDict.Remove(template);
			for (int i = 0; i < nCount; ++i)
			{
				GameObject go = (GameObject)InstantiateOffsetSprite(template);
				icons[i] = go.GetComponent<PackedSprite>();
				icons[i].PlayAnim("Full");
			}
		}
		return icons;
	}
	#endregion

	#region Params and tuning
	/// <summary>
	/// Copies the params into the counts of what Init builds.
	/// </summary>
	protected virtual void UpdateCountToInstantiate()
	{
		m_nHeartLifeCountToInstanciate = m_params.m_nHeartLifeCount;
		m_nBulletCount = m_params.m_nBulletCount;
		m_nBulletCountToInstanciate = m_params.m_nBulletCount;
	}

	protected virtual void InitGameTuning()
	{
	}

	protected virtual void UpdateGameTuning()
	{
	}

	protected virtual void SaveGameTuning()
	{
	}

	/// <summary>
	/// What the game is about and its controls, at the top of the tuning panel.
	/// </summary>
	protected virtual string GetExplicationText()
	{
		return string.Empty;
	}
	#endregion

	#region Hearts and bullets
	/// <summary>
	/// The params' hearts plus the shop's extra lives of the human's side, up to GameConfig.LifeMax.
	/// </summary>
	protected virtual void UpdateHeartLifes()
	{
		GameSingleton gs = GameSingleton.Instance;
		int nBonus = gs.GetBonusCount(IsHeroInNorthArmy() ? ARMY_SIDE.AS_North : ARMY_SIDE.AS_South, ShopItemList.SI_LiveUp);
		m_nHeartLifeCountToInstanciate = Mathf.Min(m_params.m_nHeartLifeCount + nBonus, gs.gameConfig.LifeMax);
	}

	/// <summary>
	/// Builds nCount full heart icons in place of the old ones.
	/// </summary>
	public virtual void InitHeartLifes(int nCount)
	{
		DestroyIcons(m_heartLifeArray);
		m_nHeartLifeCountToInstanciate = nCount;
		m_heartLifeArray = InstantiateIcons(m_heartLifeTemplate, nCount);
	}

	private void InitBullets()
	{
		DestroyIcons(m_bulletArray);
		m_bulletArray = InstantiateIcons(m_bulletTemplate, m_nBulletCountToInstanciate);
		m_nLastBulletCount = m_nBulletCount;
		m_fReloadTime = 0.0f;
	}

	/// <summary>
	/// Below the full count, a bullet comes back each reload time from the last shot or the last
	/// bullet back.
	/// </summary>
	private void UpdateBullets()
	{
		if (m_nBulletCount < m_nLastBulletCount)
		{
			m_fReloadTime = 0.0f;
		}
		if (m_nBulletCount < m_nBulletCountToInstanciate)
		{
			m_fReloadTime += Time.deltaTime;
			if (m_fReloadTime >= m_params.m_fBulletReloadTime)
			{
				m_fReloadTime = 0.0f;
				++m_nBulletCount;
				if (m_bulletArray != null && m_bulletArray[m_nBulletCount - 1] != null)
				{
					m_bulletArray[m_nBulletCount - 1].PlayAnim("Full");
				}
				OnBulletReloaded();
				if (m_nBulletCount == m_nBulletCountToInstanciate)
				{
					OnAllBulletsReloaded();
				}
			}
		}
		m_nLastBulletCount = m_nBulletCount;
	}

	protected virtual void OnBulletReloaded()
	{
	}

	protected virtual void OnAllBulletsReloaded()
	{
	}

	public int GetBulletCount()
	{
		return m_nBulletCount;
	}

	/// <summary>
	/// The other peer's count of bullets, on the icons.
	/// </summary>
	public void SetBulletCount(int nCount)
	{
		m_nBulletCount = nCount;
		m_nLastBulletCount = nCount;
		for (int i = 0; m_bulletArray != null && i < m_bulletArray.Length; ++i)
		{
			if (m_bulletArray[i] != null)
				m_bulletArray[i].PlayAnim(i < nCount ? "Full" : "Empty");
		}
	}
	#endregion

	#region Flow
	protected virtual void Update()
	{
		UpdateKeyboardInput();

		switch (m_nState)
		{
		case GAME_STATE.GS_PLAYING:
			UpdateBullets();
			break;

		case GAME_STATE.GS_WIN:
		case GAME_STATE.GS_LOSE:
			if (!m_bEndPopupShown && Time.time - m_fStateTime >= END_POPUP_DELAY)
			{
				m_bEndPopupShown = true;
				ShowEndPopup();
			}
			break;
		}

		if (m_shootSprites != null && m_shootSprites.gameObject.active && Time.time - m_shootTime > SHOOT_SPRITE_TIME)
		{
			m_shootSprites.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// STARTING shows the help or the tutorial first if the scene's help is on, then goes on to the
	/// tuning panel (debug menu) or the game; WIN and LOSE wait for the end popup; QUIT goes back to
	/// the map.
	/// </summary>
	public virtual void ChangeState(GAME_STATE state)
	{
		m_nState = state;
		m_fStateTime = Time.time;

		switch (state)
		{
		case GAME_STATE.GS_STARTING:
			if (IsHelp())
				ShowHelp(false);
			else
				StartPlaying();
			break;

		case GAME_STATE.GS_SETTINGS:
			UpdateGameTuning();
			break;

		case GAME_STATE.GS_WIN:
		case GAME_STATE.GS_LOSE:
			m_bEndPopupShown = false;
			break;

		case GAME_STATE.GS_QUIT:
			ShowMenu(false);
			GameSingleton gs = GameSingleton.Instance;
			if (m_NetBehavior == NetworkBehavior.Server)
				gs.LoadNetworkScene("Map");
			else if (m_NetBehavior == NetworkBehavior.None)
				gs.LoadScene("Map");
			break;
		}
	}

	private void StartPlaying()
	{
		ChangeState(GameSingleton.Instance.m_GameSetting.bIsDebugMenu && m_gameTuning != null ? GAME_STATE.GS_SETTINGS : GAME_STATE.GS_PLAYING);
	}

	public GAME_STATE GetState()
	{
		return m_nState;
	}

	protected virtual bool IsHelp()
	{
		return false;
	}

	/// <summary>
	/// With bQuitEnable the in-game menu opens; otherwise the scene's help runs and its close goes on.
	/// </summary>
	protected virtual void ShowHelp(bool bQuitEnable)
	{
		if (bQuitEnable)
			ShowMenu(true);
		else
			OnResume();
	}

	public virtual void ShowTuto(bool bByMenuPopup, int nPlayerChar, ARMY_SIDE side)
	{
	}

	public virtual void ShowEndPopup()
	{
		OnEndPopupPress();
	}

	public void OnEndPopupPress()
	{
		ChangeState(GAME_STATE.GS_QUIT);
	}
	#endregion

	#region Pause and menu
	/// <summary>
	/// How long the last pause lasted; 0 once the game runs on.
	/// </summary>
	public float GetPauseTime()
	{
		return m_fPauseTime;
	}

	protected virtual void OnPause()
	{
		if (m_nState != GAME_STATE.GS_PAUSE)
		{
			m_statePaused = m_nState;
			m_nState = GAME_STATE.GS_PAUSE;
			m_fPauseStartTime = Time.time;
		}
	}

	/// <summary>
	/// Ends a pause, or the help of the start; anything else leaves the game as it is.
	/// </summary>
	protected virtual void OnResume()
	{
		m_fPauseTime = 0.0f;
		if (m_nState == GAME_STATE.GS_PAUSE)
		{
			m_fPauseTime = Time.time - m_fPauseStartTime;
			m_nState = m_statePaused;
			m_bIsMyOrder = false;
		}
		else if (m_nState == GAME_STATE.GS_STARTING)
		{
			StartPlaying();
		}
	}

	private void OnPauseButton(IUIObject obj)
	{
		if (m_nState == GAME_STATE.GS_PLAYING)
		{
			OnPause();
			ShowHelp(true);
			if (m_NetBehavior != NetworkBehavior.None)
			{
				ShowClientMenu(true, m_bIsMyOrder);
			}
		}
	}

	/// <summary>
	/// Its buttons answer only the peer that paused.
	/// </summary>
	public void ShowMenu(bool bShow)
	{
		m_bMenuShown = bShow;
		if (m_menuPopup != null)
		{
			m_menuPopup.SetActiveRecursively(bShow);
		}
		bool bEnable = m_NetBehavior == NetworkBehavior.None || m_bIsMyOrder;
		Tools.EnableBtn(m_menuResumeBtn, bEnable);
		Tools.EnableBtn(m_menuHelpBtn, bEnable);
		Tools.EnableBtn(m_menuQuitBtn, bEnable);
		Tools.EnableBtn(m_menuRestartBtn, bEnable && m_NetBehavior == NetworkBehavior.None);
	}

	public virtual void OnMenuResume()
	{
		ShowMenu(false);
	}

	/// <summary>
	/// Closes the menu and resumes, on this peer.
	/// </summary>
	public void OnNetMenuResume()
	{
		ShowMenu(false);
		OnResume();
	}

	/// <summary>
	/// The menu gives way to the help of the human's side; its close resumes. A client asks the
	/// server, which shows it to both.
	/// </summary>
	public void OnMenuHelp()
	{
		ShowMenu(false);
		if (m_NetBehavior == NetworkBehavior.Client)
		{
			OnNetMenuTuto(true);
			return;
		}
		if (m_NetBehavior == NetworkBehavior.Server)
		{
			OnNetHideMenu();
		}
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		bool bNorth = IsHeroInNorthArmy();
		int nChar = bNorth ? (int)mapInfo.NorthDifficulty : 3 + (int)mapInfo.SouthDifficulty;
		ShowTuto(true, nChar, bNorth ? ARMY_SIDE.AS_North : ARMY_SIDE.AS_South);
	}

	/// <summary>
	/// Leaves for the map; a client asks the server, which takes both.
	/// </summary>
	public void OnMenuQuit()
	{
		if (m_NetBehavior == NetworkBehavior.Client)
		{
			OnNetMenuQuit();
			return;
		}
		ChangeState(GAME_STATE.GS_QUIT);
	}

	public virtual void OnNetMenuTuto(bool bByMenuPopup)
	{
	}

	public virtual void OnNetMenuQuit()
	{
	}

	public virtual void OnNetHideMenu()
	{
	}

	public virtual void ShowClientMenu(bool bShow, bool bIsMyOrder)
	{
	}

	private void OnMenuResumeButton(IUIObject obj)
	{
		OnMenuResume();
	}

	private void OnMenuHelpButton(IUIObject obj)
	{
		OnMenuHelp();
	}

	private void OnMenuQuitButton(IUIObject obj)
	{
		OnMenuQuit();
	}

	private void OnMenuRestartButton(IUIObject obj)
	{
		Restart();
	}

	public bool IsMenuShown()
	{
		return m_bMenuShown;
	}

	/// <summary>
	/// Escape or P opens the menu while playing and resumes from it.
	/// </summary>
	protected void UpdateKeyboardInput()
	{
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.P))
		{
			if (m_nState == GAME_STATE.GS_PLAYING)
			{
				OnPauseButton(null);
			}
			else if (m_nState == GAME_STATE.GS_PAUSE && m_bMenuShown && (m_bIsMyOrder || m_NetBehavior == NetworkBehavior.None))
			{
				OnMenuResume();
			}
		}
	}
	#endregion

	#region Sound and screen
	public void PlaySfx(int nId)
	{
		if (m_SoundArray != null && nId >= 0 && nId < m_SoundArray.Length)
		{
			GameSingleton.Instance.PlaySfx(m_SoundArray[nId], false);
		}
	}

	/// <summary>
	/// The tuning panel while it is open, and the cursor while playing: the hit one when a shot
	/// would tell.
	/// </summary>
	void OnGUI()
	{
		if (m_nState == GAME_STATE.GS_SETTINGS && m_gameTuning != null)
		{
			GUI.Label(new Rect(10, 10, 600, 100), GetExplicationText());
			for (int i = 0; i < m_gameTuning.GetCount(); ++i)
			{
				TuningVariable variable = m_gameTuning.GetVariable(i);
				float y = 110 + i * 30;
				GUI.Label(new Rect(10, y, 300, 30), i + " " + variable.m_sLabel + ": " + variable.GetValueText() + " (" + variable.m_fOriginal.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")");
				if (GUI.Button(new Rect(320, y, 30, 30), "-" + i))
					variable.SetValue(variable.m_fValue - variable.GetStep());
				if (GUI.Button(new Rect(360, y, 30, 30), "+" + i))
					variable.SetValue(variable.m_fValue + variable.GetStep());
			}
			if (GUI.Button(new Rect(10, 730, 100, 30), "Play"))
			{
				SaveGameTuning();
				ChangeState(GAME_STATE.GS_PLAYING);
			}
			if (GUI.Button(new Rect(120, 730, 100, 30), "Restart"))
			{
				SaveGameTuning();
				s_tunedParams = m_params;
				Restart();
			}
		}
		else if (m_nState == GAME_STATE.GS_PLAYING)
		{
			Texture2D cursor = m_bUseHitCursorOnGui ? m_cursorHitTexture : m_cursorNopTexture;
			if (cursor != null)
			{
				Vector3 v3Mouse = Input.mousePosition;
				GUI.DrawTexture(new Rect(v3Mouse.x - cursor.width * 0.5f, Screen.height - v3Mouse.y - cursor.height * 0.5f, cursor.width, cursor.height), cursor);
			}
		}
	}
	#endregion
}
