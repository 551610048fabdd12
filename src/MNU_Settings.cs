/*
 * Runs the pre-game settings screen. It covers which side each player controls, a difficulty per
 * side, and advanced options for attacks, weather, treasure, reinforcements, automatic battles and
 * the start year. It then starts the game. The live values sit in the shared MapInfo and
 * GameContext reached through GameSingleton, and button handlers write into them at once. The
 * Update* methods redraw the widgets from that state after each change. UpdateAdvancedSettings
 * also snapshots the advanced values into private fields, which OnCancelButton writes back. The
 * back-key handler is swapped between OnBackButton and OnCancelButton as the main and advanced
 * panels trade places.
 */
using System;
using System.Text;
using UnityEngine;

public class MNU_Settings : MNU_Common
{
	/// <summary>
	/// Side and level buttons carry an int in their data that packs the side index in bit 0 and a
	/// flag in bit 1. OnLevelButton and OnSelectSideButton decode it with the literals 0x1 and 0x2.
	/// </summary>
	public const int SIDE_MASK = 0x01;
	public const int ONLINE_SHIFT = 0x01;
	
	public PackedSprite m_titleSprites = null;
	public UIPanel m_mainPanel = null;
	public UIPanel m_advancedPanel = null;
	public SpriteText m_startDateLabel = null;
	/// <summary>
	/// Index i is used both as an ARMY_SIDE, through a cast, and as the army index for IsIAArmy.
	/// Only one bit of button data holds it, so the decoding handles two entries.
	/// </summary>
	public SettingsSideInfo[] m_SideInfoArray = new SettingsSideInfo[2];
	public HiddenGagScript m_hiddenGagScript = null;
	public SpriteText m_helpLabel = null; 
	public UIButton m_AutimaticOn = null;
	public UIActionBtn m_MultiBtn = null;
	public UIActionBtn m_AdvancedBtn = null;	
	
	/// <summary>
	/// Only used to enlarge the help buttons on low-resolution screens. An empty array just skips
	/// that loop.
	/// </summary>
	public UIButton[] m_HelpButton = new UIButton[0];

	public ToggleButtons m_attacksToggle = null;
	public ToggleButtons m_weatherToggle = null;
	public ToggleButtons m_reinforcementToggle = null;
	public ToggleButtons m_automaticToggle = null;
	public ToggleButtons m_treasureToggle = null;

	/// <summary>
	/// Snapshot of the advanced options, taken by UpdateAdvancedSettings. OnCancelButton writes
	/// these back into MapInfo and GameContext to undo the edits made on the advanced panel.
	/// </summary>
	private bool m_bIsAttacksActivated = false;
	private bool m_bIsWeatherActivated = false;
	private bool m_bIsTreasureActivated = false;
	private bool m_bIsReinforcementActivated = false;
	private bool m_bAreBattlesAutomatic = false;
	private int m_nStartDate = 0;

	public UIActionBtn m_DateBtn = null;

	/// <summary>
	/// Created in Start with the player on the north side. InitMultiInfos reads PlayerSide to
	/// assign controllers in online mode.
	/// </summary>
	private SoloInfo m_SoloInfo;

	/// <summary>
	/// Sound indices, cast to int and passed to PlaySfx.
	/// </summary>
	public enum SOUNDS : int
	{
		S_OK = 0,
		S_BACK = 1,
		S_PREV = 2,
		S_NEXT = 3,
		S_ADVANCED = 4,
		S_GO = 5,
		S_SELECT = 6,
		S_CHOICE = 7,
		S_GAG = 8,
	}
	
	/// <summary>
	/// Sets up the screen. It reads MapInfo to set toggle states, wires each button delegate,
	/// applies low-resolution scaling, then assigns controllers for the current multi mode.
	/// </summary>
	private void Start()
	{
		GameSingleton game = GameSingleton.Instance;
		game.ManageResolution(true);

		if (m_titleSprites != null)
		{
			m_titleSprites.gameObject.SetActiveRecursively(false);
			// The title sprite plays its "FR" animation when the language is French and "EN" for
			// every other language.
			m_titleSprites.PlayAnim((LangManager.GetInstance().GetCurrentLanguageName() == "FR")?"FR":"EN");
		}

		MapInfo _mapInfo = game.GetMapInfo();
		
		UpdateDifficultyText();
		UpdateDifficultySprites();
		UpdateDifficultyPrevNextButtons();

		// Resets the controllers to human north and computer south. The side toggles below read
		// these through IsIAArmy, and InitMultiInfos may reassign them at the end of Start.
		_mapInfo.NorthCtrl = ControllerMode.Ctrl_P1;
		_mapInfo.SouthCtrl = ControllerMode.Ctrl_IA;

		m_SoloInfo = new SoloInfo();
		m_SoloInfo.bTacticMode = false;
		m_SoloInfo.PlayerSide = ARMY_SIDE.AS_North;

		for (int i = 0; i < m_SideInfoArray.Length; i++)
		{
			bool bIsIAArmy = _mapInfo.IsIAArmy(i);
			if (m_SideInfoArray[i].m_selectToggle != null)
			{
				m_SideInfoArray[i].m_selectToggle.SetButtonWithDataValidateDelegate(OnSelectSideButton);
				// Offline toggles carry i, with bit 1 clear, so OnSelectSideButton treats the
				// press as offline.
				m_SideInfoArray[i].m_selectToggle.data = i;
				m_SideInfoArray[i].m_selectToggle.SetButtonState(bIsIAArmy == false ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
			}

			if (m_SideInfoArray[i].m_selectToggleOnline != null)
			{
				m_SideInfoArray[i].m_selectToggleOnline.SetButtonWithDataValidateDelegate(OnSelectSideButton);
				// Online toggles carry i + 2, which sets bit 1. For example, the south online
				// toggle carries 3, which decodes to side 1, online.
				m_SideInfoArray[i].m_selectToggleOnline.data = i + 2;
				m_SideInfoArray[i].m_selectToggleOnline.SetButtonState(bIsIAArmy == false ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
			}

			// Next buttons carry i + 2 and previous buttons carry i. So north next is 2 (side 0,
			// next) and south previous is 1 (side 1, previous).
			Tools.SetBtnDelegate(m_SideInfoArray[i].m_levelNext, OnLevelButton, i + 2);
			Tools.SetBtnDelegate(m_SideInfoArray[i].m_levelPrev, OnLevelButton, i);
		}

		UpdateAdvancedSettings();

		GameContext gameContext = game.gameContext;
		gameContext.PlayAmbiance(AmbScene.Settings);

		game.SetInfoPopupZ(50);
		GameSingleton.OnClosePopup();

		if (m_hiddenGagScript != null)
			m_hiddenGagScript.SetTriggerHiddenGag(OnHiddenGag);

		// On low-resolution screens the difficulty arrows and help buttons are enlarged by 1.2.
		if (Tools.IsLowResolution() == true)
		{
			Vector3 _scale = new Vector3(1.2f, 1.2f, 1f);
			for (int i = 0; i < m_SideInfoArray.Length; i++)
			{
				if (m_SideInfoArray[i].m_levelNext != null)
					m_SideInfoArray[i].m_levelNext.transform.localScale = _scale;

				if (m_SideInfoArray[i].m_levelPrev != null)
					m_SideInfoArray[i].m_levelPrev.transform.localScale = _scale;
			}

			for (int i = 0; i < m_HelpButton.Length; i++)
				m_HelpButton[i].transform.localScale = _scale;

			if (m_AdvancedBtn != null)
			{
				// The advanced button is widened by 1.25 and its child text narrowed by 0.72.
				// Child scales multiply, so the text ends up about 0.9 of its original width while
				// the button grows.
				_scale = new Vector3(1.25f, 1, 1f);
				m_AdvancedBtn.transform.localScale = _scale;
				_scale = new Vector3(0.72f, 1, 1f);

				SpriteText txt = m_AdvancedBtn.GetComponentInChildren<SpriteText>();
				if (txt != null)
					txt.transform.localScale = _scale;
			}
		}

		if (m_MultiBtn != null)
			m_MultiBtn.gameObject.SetActiveRecursively(false);

		// Shows the toggle set for the current mode, writes the player labels, then sets the
		// controllers for that mode.
		UpdateMultiToggleButton();
		UpdatePseudos();
		InitMultiInfos();

		// On the main panel the back key leaves for the title scene. OnAdvancedButton replaces
		// this while the advanced panel is shown.
		game.OnBackPressed = OnBackButton;
	}
	
	/// <summary>
	/// Calls the base cleanup first, then drops every inspector reference, clearing array entries
	/// before the arrays themselves.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();

		m_titleSprites = null;
		m_mainPanel = null;
		m_advancedPanel = null;
		m_startDateLabel = null;

		if (m_SideInfoArray != null)
		{
			for (int i = 0; i < m_SideInfoArray.Length; i++)
				m_SideInfoArray[i] = null;
			m_SideInfoArray = null;
		}

		m_hiddenGagScript = null;
		m_helpLabel = null; 
		m_AutimaticOn = null;
		m_MultiBtn = null;
		m_AdvancedBtn = null;

		if (m_HelpButton != null)
		{
			for (int i = 0; i < m_HelpButton.Length; i++)
				m_HelpButton[i] = null;
			m_HelpButton = null;
		}

		m_attacksToggle = null;
		m_weatherToggle = null;
		m_reinforcementToggle = null;
		m_automaticToggle = null;
		m_treasureToggle = null;
	}

	private void Update()
	{
	}

	private void OnHiddenGag()
	{
		PlaySfx((int)SOUNDS.S_GAG);
	}

	/// <summary>
	/// Writes each side's localized difficulty into its label. The text is uppercased in
	/// Latin-script languages.
	/// </summary>
	private void UpdateDifficultyText()
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		LangManager langManager = LangManager.GetInstance();

		for (int i = 0; i < m_SideInfoArray.Length; i++)
		{
			int diff = (int)_mapInfo.GetDifficulty((ARMY_SIDE)i);
			bool isPlayer = !_mapInfo.IsIAArmy(i);

			if (m_SideInfoArray[i].m_DifficultyLabel != null)
			{
				string str = GetTextDifficulty(diff, true, isPlayer);
                if (langManager.IsInLatinLangue() == true)
                    str = str.ToUpperInvariant();
                langManager.SetText(m_SideInfoArray[i].m_DifficultyLabel, str);
			}
		}
	}

	/// <summary>
	/// Labels each side by the current multi mode. Solo numbers human sides from 1 and marks the
	/// rest as the computer. Local uses i + 1. Online gives human sides "1" and numbers the other
	/// sides from 2 upward. For example, online with north human and south computer gives north "1"
	/// and south "2".
	/// </summary>
	private void UpdatePseudos()
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		LangManager langManager = LangManager.GetInstance();
		MultiMode multiMode = _mapInfo.GetMultiMode();

		int nPlayerIndex = 1;

		for (int i = 0; i < m_SideInfoArray.Length; i++)
		{
			// True when the side is human-controlled; player numbering follows from that.
			bool bIsPlayerArmy = !_mapInfo.IsIAArmy(i);

			if (m_SideInfoArray[i].m_PseudoLabel != null)
			{
				string str = string.Empty;
				switch (multiMode)
				{
				case MultiMode.Solo:
					{
						if (bIsPlayerArmy)
						{
							str = langManager.GetString("str_set_pseudoPlayer");
							str = str.Replace("%ID%", nPlayerIndex.ToString());
							nPlayerIndex++;
						}
						else
						{
							str = langManager.GetString("str_set_pseudoIA");
						}
					}
					break;
					
				case MultiMode.Local:
					{
						str = langManager.GetString("str_set_pseudoPlayer");
						str = str.Replace("%ID%", (i + 1).ToString());
					}
					break;
					
				case MultiMode.Online:
					{
						if (bIsPlayerArmy)
						{
							str = langManager.GetString("str_set_pseudoPlayer");
							str = str.Replace("%ID%", "1");
						}
						else
						{
							str = langManager.GetString("str_set_pseudoPlayer");
							str = str.Replace("%ID%", (nPlayerIndex + 1).ToString());
							nPlayerIndex++;
						}
					}
					break;
				}
				
				langManager.SetText(m_SideInfoArray[i].m_PseudoLabel, str);
			}
		}
	}
	
	/// <summary>
	/// Plays "Easy", "Normal" or "Hard" on each side's difficulty sprite, from GetTextDifficulty
	/// with localization off.
	/// </summary>
	private void UpdateDifficultySprites()
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();

		for (int i = 0; i < m_SideInfoArray.Length; i++)
		{
			int diff = (int)_mapInfo.GetDifficulty((ARMY_SIDE)i);
			if (m_SideInfoArray[i].m_DifficultySprite != null)
				m_SideInfoArray[i].m_DifficultySprite.PlayAnim(GetTextDifficulty(diff, false, true));
		}
	}

	/// <summary>
	/// Difficulty runs from 0 to 2. Previous is enabled above 0 and next below 2, so at 0 only next
	/// works and at 2 only previous works.
	/// </summary>
	private void UpdateDifficultyPrevNextButtons()
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
	
		for (int i = 0; i < m_SideInfoArray.Length; i++)
		{
			int diff = (int)_mapInfo.GetDifficulty((ARMY_SIDE)i);
			if (m_SideInfoArray[i].m_levelPrev != null)
				m_SideInfoArray[i].m_levelPrev.controlIsEnabled = (diff > 0);

			if (m_SideInfoArray[i].m_levelNext != null)
				m_SideInfoArray[i].m_levelNext.controlIsEnabled = (diff < 2);
		}
	}

	/// <summary>
	/// Reads each option from MapInfo into its cache field, re-registers the toggle delegate and
	/// sets the toggle state. Because it overwrites the cache, calling it marks the point that a
	/// later Cancel returns to.
	/// </summary>
	private void UpdateAdvancedSettings()
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		
		if (m_attacksToggle != null)
		{
			m_bIsAttacksActivated = _mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Attack);
			m_attacksToggle.SetButtonValidateDelegate(OnEventAttackButton);
			m_attacksToggle.SetButtonState(m_bIsAttacksActivated ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
		}
		
		if (m_weatherToggle != null)
		{
			m_bIsWeatherActivated = _mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather);
			m_weatherToggle.SetButtonValidateDelegate(OnEventWeatherButton);
			m_weatherToggle.SetButtonState(m_bIsWeatherActivated ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
		}

		if (m_treasureToggle != null)
		{
			m_bIsTreasureActivated = _mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_treasure);
			m_treasureToggle.SetButtonValidateDelegate(OnEventTreasureButton);
			m_treasureToggle.SetButtonState(m_bIsTreasureActivated ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
		}

		if (m_reinforcementToggle != null)
		{
			m_bIsReinforcementActivated = _mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Renfort);
			m_reinforcementToggle.SetButtonValidateDelegate(OnEventReinforcementButton);
			m_reinforcementToggle.SetButtonState(m_bIsReinforcementActivated ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
		}

		// Skipped in Local mode, where InitMultiInfos forces automatic battles on and disables the
		// control.
		if ((_mapInfo.GetMultiMode() != MultiMode.Local) && (m_automaticToggle != null))
		{
			m_bAreBattlesAutomatic = _mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Automatic);
			m_automaticToggle.SetButtonValidateDelegate(OnAutomaticButton);
			m_automaticToggle.SetButtonState(m_bAreBattlesAutomatic ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
		}

		if (m_startDateLabel != null)
		{
			m_nStartDate = gameContext.m_nStartDate;
			// The stored start date is an offset from 1861. For example, 2 shows as 1863.
			LangManager.GetInstance().SetText(m_startDateLabel, (1861 + m_nStartDate).ToString());
		}

		// With the EXT_SCENARIO option the year button is hidden.
		if (GameSingleton.Instance.m_GameSetting.IsOptions("EXT_SCENARIO") == true)
		{
			if (m_DateBtn != null)
				m_DateBtn.gameObject.SetActiveRecursively(false);
		}
	}

	private void OnGoButton()
	{
		StartGame();
	}

	/// <summary>
	/// EXT_SCENARIO loads the Scenario scene. Otherwise online mode starts an online game with the
	/// selected profile, and every other mode loads the Map scene.
	/// </summary>
	public void StartGame()
	{
		GameSingleton game = GameSingleton.Instance;
		MapInfo _mapInfo = game.GetMapInfo();

		PlaySfx((int)SOUNDS.S_GO);
		
		if (game.m_GameSetting.IsOptions("EXT_SCENARIO") == true)
		{
			game.LoadScene("Scenario");
		}
		else
		{
			if (_mapInfo.GetMultiMode() == MultiMode.Online)
			{
				game.StartOnlineGame(game.saveData.m_OptionsInfo.nSelectedProfile, true);
			}
			else
				game.LoadScene("Map");
		}
	}

	private void OnAdvancedButton()
	{
		PlaySfx((int)SOUNDS.S_ADVANCED);
		MoveToAdvancedPanel();
		// While the advanced panel is up, the back key acts as Cancel, so it reverts the edits.
		GameSingleton.Instance.OnBackPressed = OnCancelButton;
	}

	private void OnBackButton()
	{
		PlaySfx((int)SOUNDS.S_BACK);
		GameSingleton.Instance.LoadScene("Title");
	}

	/// <summary>
	/// The toggle handlers have already written into MapInfo, so Cancel puts back the cached
	/// values. This write-back has to come before UpdateAdvancedSettings, which reloads the cache
	/// from MapInfo and would otherwise store the edited values instead.
	/// </summary>
	private void OnCancelButton()
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
	
		_mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Attack, m_bIsAttacksActivated);
		_mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Weather, m_bIsWeatherActivated);
		_mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Renfort, m_bIsReinforcementActivated);
		
		// Same Local-mode exclusion as in UpdateAdvancedSettings, leaving the forced automatic
		// setting alone.
		if (_mapInfo.GetMultiMode() != MultiMode.Local)
		{
			_mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Automatic, m_bAreBattlesAutomatic);
		}
		
		gameContext.m_nStartDate = m_nStartDate;
		
		UpdateAdvancedSettings();
		PlaySfx((int)SOUNDS.S_BACK);
		MoveToMainPanel();
		GameSingleton.Instance.OnBackPressed = OnBackButton;
	}

	/// <summary>
	/// Validate keeps the current toggle values and refreshes the cache, so a later Cancel reverts
	/// only to this point; the back key goes back to leaving the settings, as after Cancel.
	/// </summary>
	private void OnValidateButton()
	{
		UpdateAdvancedSettings();
		PlaySfx((int)SOUNDS.S_OK);
		MoveToMainPanel();
		GameSingleton.Instance.OnBackPressed = OnBackButton;
	}
	
	/// <summary>
	/// The hidden gag is switched off while the advanced panel is shown and back on by
	/// MoveToMainPanel.
	/// </summary>
	private void MoveToAdvancedPanel()
	{ 
		if (m_mainPanel != null)
			m_mainPanel.Dismiss();
		
		if (m_advancedPanel != null)
			m_advancedPanel.BringIn();

		if (m_hiddenGagScript != null)
			m_hiddenGagScript.Active = false;
	}
	
	private void MoveToMainPanel()
	{
		if (m_mainPanel != null)
			m_mainPanel.BringIn();
		
		if (m_advancedPanel != null)
			m_advancedPanel.Dismiss();

		if (m_hiddenGagScript != null)
			m_hiddenGagScript.Active = true;
	}

	/// <summary>
	/// Decodes the button data. For example, 3 gives side 1 (south) with bit 1 set, meaning next.
	/// </summary>
	private void OnLevelButton(IUIObject obj)
	{
		int intVal = (int) (obj.Data);
		int nSideId = intVal & 0x1;
		bool bIsNext = ((intVal & 0x2) != 0x0);
		
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		ARMY_SIDE nSide = (ARMY_SIDE)nSideId;
		GameDifficulty nPrevDifficulty = _mapInfo.GetDifficulty(nSide);
		
		// UpdateDifficulty wraps around modulo 3. Without these checks, a step past either end
		// would land on the other end.
		if (bIsNext)
		{
			if (nPrevDifficulty != GameDifficulty.GDiff_Hard)
				UpdateDifficulty(nSide, 1);
		}
		else
		{
			if (nPrevDifficulty != GameDifficulty.GDiff_Easy)
				UpdateDifficulty(nSide, -1);
		}
	}
	
	private void UpdateDifficulty(ARMY_SIDE As, int nDirection)
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();

		if (nDirection == 1)
			PlaySfx((int)SOUNDS.S_NEXT);
		else
			PlaySfx((int)SOUNDS.S_PREV);
	
		int diff = (int)_mapInfo.GetDifficulty(As);
		// Adding 3 keeps the left operand non-negative, since C#'s % keeps the dividend's sign.
		// For example, 0 - 1 + 3 = 2 and 2 % 3 = 2, while 2 + 1 + 3 = 6 and 6 % 3 = 0.
		diff = (diff + nDirection + 3) % 3;

		_mapInfo.SetDifficulty(As, (GameDifficulty)diff);

		// All three refreshes are needed, because labels, sprites and arrow enabling each read the
		// new difficulty separately.
		UpdateDifficultyText();
		UpdateDifficultySprites();
		UpdateDifficultyPrevNextButtons();

		// The help text gets the force text id for the new difficulty. Passing true makes
		// SetHelpText localize that id before substituting it.
		if (As == ARMY_SIDE.AS_North)
			SetHelpText("str_settings_difficulty_north", "%NDIFFICULTY%", GetForceIdFromDifficulty(diff), true);
		else
			SetHelpText("str_settings_difficulty_south", "%SDIFFICULTY%", GetForceIdFromDifficulty(diff), true);
	}
	
	/// <summary>
	/// Each advanced toggle writes straight into MapInfo when pressed. Only the cache taken by
	/// UpdateAdvancedSettings lets Cancel undo it.
	/// </summary>
	private void OnEventAttackButton(int nState)
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		
		PlaySfx((int)SOUNDS.S_CHOICE);
		_mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Attack, (nState == ToggleButtons.STATE_ON));

		SetSimpleHelpText((nState == ToggleButtons.STATE_ON) ? "str_settings_indian_on" : "str_settings_indian_off");
	}

	private void OnEventWeatherButton(int nState)
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		
		PlaySfx((int)SOUNDS.S_CHOICE);
		_mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Weather, (nState == ToggleButtons.STATE_ON));
		
		SetSimpleHelpText((nState == ToggleButtons.STATE_ON) ? "str_settings_storm_on" : "str_settings_storm_off");
	}

	private void OnEventTreasureButton(int nState)
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		
		PlaySfx((int)SOUNDS.S_CHOICE);
		_mapInfo.SetEnvironmentInfo(MapEventInfo.Me_treasure, (nState == ToggleButtons.STATE_ON));
		
		SetSimpleHelpText((nState == ToggleButtons.STATE_ON) ? "str_settings_treasure_on" : "str_settings_treasure_off");
	}

	private void OnEventReinforcementButton(int nState)
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		
		PlaySfx((int)SOUNDS.S_CHOICE);
		_mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Renfort, (nState == ToggleButtons.STATE_ON));
		
		SetSimpleHelpText((nState == ToggleButtons.STATE_ON) ? "str_settings_reinforcements_on" : "str_settings_reinforcements_off");
	}

	private void OnAutomaticButton(int nState)
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		
		PlaySfx((int)SOUNDS.S_CHOICE);
		_mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Automatic, (nState == ToggleButtons.STATE_ON));
		
		SetSimpleHelpText((nState == ToggleButtons.STATE_ON) ? "str_settings_resolution_off" : "str_settings_resolution_on");
	}

	private void OnStartDateButton()
	{
		PlaySfx((int)SOUNDS.S_CHOICE);
		GameContext gameContext = GameSingleton.Instance.gameContext;
		
		// Cycles the offset through 0 to 3, so the years are 1861 to 1864. For example, 3 becomes
		// 0, which shows 1861. It writes GameContext directly, and Cancel restores the cached
		// m_nStartDate.
		gameContext.m_nStartDate = (gameContext.m_nStartDate + 1) % 4;
		string dateStr = (gameContext.m_nStartDate + 1861).ToString();
		
		if (m_startDateLabel != null)
			LangManager.GetInstance().SetText(m_startDateLabel, dateStr);
		
		// The year is passed as a literal value, not a text id, so the flag is false.
		SetHelpText("str_settings_year", "%YEAR%", dateStr, false);
	}
	
	private void OnAttacksHelpButton()
	{
		ShowInfoText("str_settings_indian_help");
	}
	
	private void OnAutomaticHelpButton()
	{
		ShowInfoText("str_settings_resolution_help");
	}
	
	private void OnReinforcementHelpButton()
	{
		ShowInfoText("str_settings_reinforcements_help");
	}
	
	private void OnWeatherHelpButton()
	{
		ShowInfoText("str_settings_storm_help");
	}
	
	private void OnTreasureHelpButton()
	{
		ShowInfoText("str_settings_treasure_help");
	}

	private void OnStartDateHelpButton()
	{
		ShowInfoText("str_settings_year_help");
	}
	
	/// <summary>
	/// Opens the shared info popup with the given text id, closed through
	/// GameSingleton.OnClosePopup.
	/// </summary>
	private void ShowInfoText(string sTextId)
	{
		GameSingleton.Instance.ShowInfoText(true, new DelegateOnInfoBtnPress(GameSingleton.OnClosePopup), sTextId, GameSingleton.POPUPMASK_TXTID);
	}
	
	private void OnSelectSideButton(int nState, object data)
	{
		PlaySfx((int)SOUNDS.S_SELECT);
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		
		// Calls ToogleControl on both sides, then reads the result back through IsIAArmy below.
		_mapInfo.ToogleControl(ARMY_SIDE.AS_North);
		_mapInfo.ToogleControl(ARMY_SIDE.AS_South);

		int intVal = (int) (data);
		int nSideId = intVal & 0x1;
		bool isOnline = ((intVal & 0x2) != 0x0);
		
		for (int i = 0; i < m_SideInfoArray.Length; i++)
		{
			// Only the other side's toggle of the same kind, online or offline, is refreshed from
			// MapInfo. The pressed toggle is left in the state the press gave it.
			if (i != nSideId)
			{
				if (isOnline == true)
				{
					if (m_SideInfoArray[i].m_selectToggleOnline != null)
						m_SideInfoArray[i].m_selectToggleOnline.SetButtonState(_mapInfo.IsIAArmy(i) == false ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
				}
				else
				{
					if (m_SideInfoArray[i].m_selectToggle != null)
						m_SideInfoArray[i].m_selectToggle.SetButtonState(_mapInfo.IsIAArmy(i) == false ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
				}
			}
		}
		
		// The help names the north side when its controller is not the computer, and the south
		// side otherwise.
		SetHelpText("str_settings_side", "%PCAMP%", (_mapInfo.NorthCtrl != ControllerMode.Ctrl_IA) ? "str_nordistes" : "str_sudistes", true);
		UpdateDifficultyText();
		UpdateDifficultyPrevNextButtons();
		UpdatePseudos();
	}

	/// <summary>
	/// Builds an animation name from side, controller and difficulty. For example, north, player
	/// and 1 gives "N_PLA_Normal".
	/// </summary>
	private string GetAnimWithParams(bool bIsNorthSide, bool bIsPlayerCtrl, int nDifficulty)
	{
		string sAnim = bIsNorthSide ? "N_" : "S_";
		
		sAnim += bIsPlayerCtrl ? "PLA_" : "CPU_";
		sAnim += GetTextDifficulty(nDifficulty, false, true);
		return sAnim;
	}

	/// <summary>
	/// With localization on, it asks Tools for the force text. Otherwise it returns the fixed
	/// animation names. A difficulty outside 0 to 2 gives an empty string.
	/// </summary>
	private string GetTextDifficulty(int nDifficulty, bool bLocalize, bool bIsPlayer)
	{
		string sText = string.Empty;
		
		if  (bLocalize)
		{
			GameDifficulty GameDiff = (GameDifficulty)nDifficulty;
			sText = Tools.GetForceTextFromDifficulty(GameDiff);
		}
		else
		{
			switch (nDifficulty)
			{
			case 0:
				sText = "Easy";
				break;
				
			case 1:
				sText = "Normal";
				break;
				
			case 2:
				sText = "Hard";
				break;
			}
		}
		
		return sText;
	}
	
	/// <summary>
	/// Maps 0 to 2 to the weak, normal and strong text ids, and anything else to an empty string.
	/// </summary>
	private string GetForceIdFromDifficulty(int nDifficulty)
	{
		string sTextId = string.Empty;
		
		switch (nDifficulty)
		{
		case 0:
			sTextId = "str_settings_weaks";
			break;
			
		case 1:
			sTextId = "str_settings_normals";
			break;
			
		case 2:
			sTextId = "str_settings_strongs";
			break;
		}
		
		return sTextId;
	}

	public void SetSimpleHelpText(string sTextId)
	{
		if (m_helpLabel != null)
		{
			LangManager langManager = LangManager.GetInstance();
			LangManager.GetInstance().SetText(m_helpLabel, langManager.GetString(sTextId));
		}
	}

	// supprimer en russe en cas de strong
	public void SetHelpText(string sTextId, string sReplaceTag, string sReplaceValue, bool bIsReplaceValueId)
	{
		// Loads the template for sTextId and replaces sReplaceTag with the value. The value is
		// localized first when bIsReplaceValueId is true and used as-is when it is false.
		if (m_helpLabel != null)
		{
			LangManager langManager = LangManager.GetInstance();
			string strHelpText = langManager.GetString(sTextId);
			
			if ((sReplaceValue == "str_settings_weaks")
			    ||(sReplaceValue == "str_settings_normals")
			    ||(sReplaceValue == "str_settings_strongs"))
			{
				// In Russian a difficulty id is resolved here and cut one character before '('.
				// For example, "Strong (x)" has '(' at 7, and Substring(0, 6) gives "Strong". The
				// flag is then cleared so the text is not looked up a second time.
				if (langManager.GetCurrentLanguageName() == "RU")
				{
                	sReplaceValue = langManager.GetString(sReplaceValue);
                	bIsReplaceValueId = false;
					
                	int nIndexStartID = sReplaceValue.IndexOf('(');

                	if (nIndexStartID != -1)
						sReplaceValue = sReplaceValue.Substring(0, nIndexStartID-1);
				}
			}
			

			LangManager.GetInstance().SetText(m_helpLabel, strHelpText.Replace(sReplaceTag, bIsReplaceValueId ? langManager.GetString(sReplaceValue) : sReplaceValue));
		}
	}

	/// <summary>
	/// Offline side toggles are visible only in Solo and online ones only in Online, so Local shows
	/// neither. Visible toggles are synced to IsIAArmy.
	/// </summary>
	public void UpdateMultiToggleButton()
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		MultiMode multiMode = _mapInfo.GetMultiMode();

		bool bIsSolo = (multiMode == MultiMode.Solo);
		bool bIsOnline = (multiMode == MultiMode.Online);

		for (int i = 0; i < m_SideInfoArray.Length; i++)
		{
			if (m_SideInfoArray[i].m_selectToggle != null)
			{
				m_SideInfoArray[i].m_selectToggle.gameObject.SetActiveRecursively(bIsSolo);
				if (bIsSolo)
				{
					m_SideInfoArray[i].m_selectToggle.SetButtonState(_mapInfo.IsIAArmy(i) == false ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
				}
			}
			
			if (m_SideInfoArray[i].m_selectToggleOnline != null)
			{
				m_SideInfoArray[i].m_selectToggleOnline.gameObject.SetActiveRecursively(bIsOnline);
				if (bIsOnline)
				{
					m_SideInfoArray[i].m_selectToggleOnline.SetButtonState(_mapInfo.IsIAArmy(i) == false ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
				}
			}
		}
	}
	
	/// <summary>
	/// Assigns controllers by mode. Local also forces automatic battles on, sets that toggle on and
	/// disables m_AutimaticOn, which the Local guards elsewhere depend on.
	/// </summary>
	public void InitMultiInfos()
	{
		MapInfo _mapInfo = GameSingleton.Instance.GetMapInfo();
		
		MultiMode multiMode = _mapInfo.GetMultiMode();

		switch (multiMode)
		{
		case MultiMode.Solo:
			
			_mapInfo.NorthCtrl = ControllerMode.Ctrl_P1;
			_mapInfo.SouthCtrl = ControllerMode.Ctrl_IA;
			break;

		case MultiMode.Local:
			
			_mapInfo.NorthCtrl = ControllerMode.Ctrl_P1;
			_mapInfo.SouthCtrl = ControllerMode.Ctrl_P2;
			
			_mapInfo.SetEnvironmentInfo (MapEventInfo.Me_Automatic, true );
			
			if(m_automaticToggle != null)
				m_automaticToggle.SetButtonState(ToggleButtons.STATE_ON);
			
			if(m_AutimaticOn != null)
				m_AutimaticOn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			
			break;

		case MultiMode.Online:
			
			// Uses the side chosen in m_SoloInfo. With the PlayerSide that Start sets (north),
			// this gives north P1 and south computer.
			_mapInfo.NorthCtrl = m_SoloInfo.PlayerSide == ARMY_SIDE.AS_North ? ControllerMode.Ctrl_P1 : ControllerMode.Ctrl_IA;
			_mapInfo.SouthCtrl = m_SoloInfo.PlayerSide == ARMY_SIDE.AS_South ? ControllerMode.Ctrl_P2 : ControllerMode.Ctrl_IA;
			
			break;
		}
	}
}
