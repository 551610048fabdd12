/*
 * Runs the options menu: it loads saved volumes into sliders, cycles the language through known
 * codes with a flag or a text label, toggles in-game help for all maps, and swaps between the main
 * and credits panels. Start must call CheckFlagOrTexts before UpdateFlag, because UpdateFlag reads
 * the text-or-flag mode it sets. In an online game each side must press back before the Map scene
 * loads. The client sends a ready message every frame until InitNetInfos runs, and InitNetInfos
 * also re-enables the back button. Only the local player or the server can change help; the client
 * just shows the state it receives.
 */
using System;
using UnityEngine;

[Serializable]
public class SettingsSideInfo {
	public SpriteText m_PseudoLabel;
	public ToggleButtons m_selectToggle, m_selectToggleOnline;

	public SpriteText m_DifficultyLabel;
	public PackedSprite m_DifficultySprite;
	public UIButton m_levelPrev, m_levelNext;
}

public class MNU_Options : MNU_Common {

    /// <summary>
    /// Cast to int and passed to PlaySfx and PlayOnlySfx as sound indexes.
    /// </summary>
    public enum SOUNDS {
	    S_OK		= 0,
	    S_BACK		= 1,
	    S_PREV      = 2,
	    S_NEXT      = 3,
	    S_GAUGE     = 4
    }

	/// <summary>
	/// CheckFlagOrTexts switches to text labels when any available language's flag index is above
	/// this.
	/// </summary>
	const int FLAGANIM_MAXID	= 5;

	public PackedSprite		m_titleSprites;
	public PackedSprite		m_flagSprites;

	public UISlider m_bgmSlider;  
	public UISlider m_sfxSlider;
	
	public CreditsScript m_creditsScript;
	public UIPanel m_creditsPanel;
	public UIPanel m_mainPanel;
	
	public ToggleButtons m_showHelpBtn;
	public ToggleButtons m_windowedBtn;

	public GameObject    m_langGroup;
	public SpriteText	 m_langLabel;
	public SpriteText m_ShowHelpLabel;
	
	//extern texts
	public UIActionBtn m_BackBtn;
	public UIActionBtn m_WaitBtn;
	public UIActionBtn m_CreditBtn;
	public UIActionBtn m_ContactBtn;

	/// <summary>
	/// Index into both m_flagAnimArray and m_LangTxtArray, which are parallel by position.
	/// </summary>
	int	m_nCurrentFlagIdx;

	AudioListener m_audioListener;
	
	string[] m_flagAnimArray = { "FR", "EN", "GE", "SP", "IT", "NL", "PO", "SW", "PL", "RU", "CN", "JP", "KR" };
	string[] m_LangTxtArray = { "LANGUAGE_FR", "LANGUAGE_EN", "LANGUAGE_GE", "LANGUAGE_SP", "LANGUAGE_IT", "LANGUAGE_NL", "LANGUAGE_PO", "LANGUAGE_SW", "LANGUAGE_PL", "LANGUAGE_RU", "LANGUAGE_CN", "LANGUAGE_JP", "LANGUAGE_KR" };

	/// <summary>
	/// Counts sfx slider updates so the first two play no gauge sound.
	/// </summary>
	int m_nSfxSliderUpdateCount = 0;
	bool m_bUseTextNoFlags;

	//************
	//NETWORK
	NetworkOptInterface m_NetInterface;
	NetworkBehavior m_NetBehavior;
	public bool m_bNetInitialized;
	/// <summary>
	/// Back presses counted in online mode; the second one loads the network Map scene.
	/// </summary>
	int m_nEndPress;
	public MultiClickInfo m_MultiClickInfo;
	//************

	// Use this for initialization
	void Awake () 
	{
  		GameSingleton gs = GameSingleton.Instance;
		gs.ManageResolution (true);
		//*******************
		//NETWORK
		if (gs.m_bIsOnlineGame)
		{
			// The back button stays disabled until InitNetInfos turns it back on.
			m_NetBehavior = gs.m_bClientGame ? NetworkBehavior.Client : NetworkBehavior.Server;
	        m_NetInterface = gameObject.AddComponent<NetworkOptInterface>();
			m_NetInterface.m_MnuOpt = this;
			m_nEndPress = 0;

			if (m_BackBtn != null)
				m_BackBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);

			if (m_NetBehavior == NetworkBehavior.Client)
			{
				// Dims the help label and swaps its text ID, because the client cannot change
				// help.
				if (m_ShowHelpLabel != null)
				{
					m_ShowHelpLabel.SetColor(new Color(1,1,1,0.5f));
					TranslationScript tls = m_ShowHelpLabel.gameObject.GetComponent<TranslationScript>();
					tls.m_sTextID = "str_options_multi_show_help";
				}
				
				if (m_showHelpBtn != null)
					m_showHelpBtn.SetButtonEnable(false);
			}
		}
		//*******************
		if (m_WaitBtn != null)
			m_WaitBtn.gameObject.SetActiveRecursively( false );
		//*******************

		if (m_MultiClickInfo.BoxGroup != null)
			m_MultiClickInfo.BoxGroup.SetActiveRecursively( false );

		// The contact button gets its delegate but is then hidden.
		Tools.SetBtnDelegate (m_ContactBtn, TallariaGroup.OnContact, null);
		if (m_ContactBtn != null)
			m_ContactBtn.gameObject.SetActiveRecursively(false);

		gs.OnBackPressed = OnBackButton;
	}

	void Start () 
	{
		LangManager langmanager = LangManager.GetInstance();

		CheckFlagOrTexts();

		string curLang = langmanager.GetCurrentLanguageName();
		// There is no break, so the last matching code wins; if none matches, the index keeps its
		// default of 0.
		for (int i=0; i<m_flagAnimArray.Length; i++) {
			if (m_flagAnimArray[i] == curLang) {
				m_nCurrentFlagIdx = i;
			}
		}
		UpdateFlag();

		m_audioListener = (AudioListener)FindObjectOfType(typeof(AudioListener));

		OptionsInfo optinfo = GameSingleton.Instance.saveData.m_OptionsInfo;
		if (m_bgmSlider != null)
		{
			m_bgmSlider.Value = optinfo.fMusicVolume;
			m_bgmSlider.defaultValue = optinfo.fMusicVolume;
		}

		if (m_sfxSlider != null)
		{
			m_sfxSlider.Value = optinfo.fSfxVolume;
			m_sfxSlider.defaultValue = optinfo.fSfxVolume;
		}
		
		//*********************************
		if (m_NetBehavior != NetworkBehavior.Client)
		{
			// The client never registers the toggle handler; its help state comes only through
			// UpdateShowHelp(bool).
			if (m_showHelpBtn != null)
				m_showHelpBtn.SetButtonValidateDelegate( OnShowHelpButton );
			UpdateShowHelp();
		}
		//*********************************

		if (m_windowedBtn != null)
			m_windowedBtn.transform.parent.gameObject.SetActiveRecursively(false);
		// Once this is null, UpdateWindowed and CheckWindowed do nothing for the rest of the
		// scene.
		m_windowedBtn = null;
		
		//move back music volume down
		if (m_bgmSlider != null && m_bgmSlider.transform.parent != null && m_bgmSlider.transform.parent.parent != null)
		{
			// The music group is moved 50 units down, into the space left by the hidden windowed
			// toggle.
			Transform musicGroup = m_bgmSlider.transform.parent.parent.transform;
			Vector3 pos = musicGroup.position;
			pos.y -= 50;
			musicGroup.position = pos;
		}

		GameSingleton.Instance.gameContext.PlayAmbiance(AmbScene.Options);

		// Credits ending by themselves return to the main panel the same way the back button does.
		if (m_creditsScript != null)
			m_creditsScript.SetEndDelegate (OnEndCredits);
	}

	public override void OnDestroy()
	{
		// References are cleared only after the base class has finished its own teardown.
		base.OnDestroy();

		Debug.Log("son onDestroy");

		m_titleSprites = null;
		m_flagSprites = null;

		m_bgmSlider = null;  
		m_sfxSlider = null;
		
		m_creditsScript = null;
		m_creditsPanel = null;
		m_mainPanel = null;
		
		m_showHelpBtn = null;
		m_windowedBtn = null;

		m_langGroup = null;
		m_langLabel = null;
		m_ShowHelpLabel = null;

		//extern texts
		m_BackBtn = null;
		m_WaitBtn = null;
		m_ContactBtn = null;
	}

	//*******************************************
	// Network
	public void InitNetInfos()
	{
		m_bNetInitialized = true;

		if (m_NetBehavior == NetworkBehavior.Server)
		{
			// The server pushes its current help state to the client as soon as the link is up.
			MapInfo mi = GameSingleton.Instance.GetMapInfo();
	        bool bNewShowHelp = mi.nShowHelpMask != 0 ? true : false;

			m_NetInterface.ShowHelp(bNewShowHelp);
		}

		if (m_BackBtn != null)
		{
			m_BackBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}
	//*******************************************
	
	// Update is called once per frame
	void Update () 
	{
		// Repeats every frame until m_bNetInitialized is set, so a lost ready message is sent
		// again.
		if (m_NetBehavior == NetworkBehavior.Client && !m_bNetInitialized)
				m_NetInterface.SendServeurImReady();
		
		CheckWindowed();
	}

	void OnBackButton() 
	{
		PlaySfx((int)SOUNDS.S_BACK);

		GameSingleton gs = GameSingleton.Instance;
		
		gs.Save(false);

		// A local game opened from the title goes back to Title. A local game from anywhere else
		// goes to Map. Any online game waits until both sides press back.
		if (gs.gameContext.m_FromScene != SceneFrom.From_Title || m_NetBehavior != NetworkBehavior.Local)
		{
			gs.gameContext.m_FromScene = SceneFrom.From_Options;

			if (m_NetBehavior == NetworkBehavior.Local)
				gs.LoadScene("Map");
			else
			{
				if (m_BackBtn != null)
				{
					ShowMultiInfo(true);
					
					m_BackBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
					
					if (m_WaitBtn != null)
						m_WaitBtn.gameObject.SetActiveRecursively(true);
					
					if (m_NetBehavior == NetworkBehavior.Client)
					{
						m_NetInterface.SendBackPress();
					}
					else
					{
						// The server counts its own press here, while a client's press is counted
						// through the network interface.
						AddBackPress(true);
						m_NetInterface.TellClientIPress();
					}
				}
			}
		}
		else
			gs.LoadScene("Title");
	}

	/// <summary>
	/// Two presses, one from each side, load the network Map scene. A single press passed with
	/// bIsServer false shows the info box as the other player's.
	/// </summary>
	public void AddBackPress(bool bIsServer)
	{
		m_nEndPress++;
		if (m_nEndPress == 2)
		{
			GameSingleton gs = GameSingleton.Instance;
			gs.LoadNetworkScene("Map");
		}
		else if (bIsServer == false)
			ShowMultiInfo(false);
	}

	void OnLangPrevButton() 
	{
		int nFlagMax = m_flagAnimArray.Length;
		if (LangManager.GetLanguageCount() > 0)
		{
			// Steps back with wraparound: with 13 codes, index 0 becomes (0+12)%13 = 12.
			m_nCurrentFlagIdx = ( (m_nCurrentFlagIdx + nFlagMax-1) % nFlagMax);

			// Skips codes that LangManager does not know, and ends only when it reaches one it
			// does know.
			while (LangManager.GetLanguageIndex(m_flagAnimArray[ m_nCurrentFlagIdx ]) == -1)
				m_nCurrentFlagIdx = ( (m_nCurrentFlagIdx + nFlagMax-1) % nFlagMax);

			UpdateFlag();

			PlaySfx((int)SOUNDS.S_PREV);
		}
	}

	void OnLangNextButton() 
	{
		int nFlagMax = m_flagAnimArray.Length;
		if (LangManager.GetLanguageCount() > 0)
		{
			// Steps forward with wraparound: index 12 becomes 13%13 = 0.
			m_nCurrentFlagIdx = (m_nCurrentFlagIdx + 1) % nFlagMax;

			while (LangManager.GetLanguageIndex(m_flagAnimArray[ m_nCurrentFlagIdx ]) == -1)
				m_nCurrentFlagIdx = (m_nCurrentFlagIdx + 1) % nFlagMax;

			UpdateFlag();

			PlaySfx((int)SOUNDS.S_NEXT);
		}
	}

	void UpdateFlag()
	{
		// With one language or none, the whole language group is hidden and nothing is switched.
		if (LangManager.GetLanguageCount() > 1)
		{
			LangManager langmanager = LangManager.GetInstance();
			
			// Text mode sets the label's translation ID and hides the flags, while flag mode plays
			// the flag animation and hides the label.
			if (m_bUseTextNoFlags)
			{
				if (m_langLabel != null)
				{
					TranslationScript tls = m_langLabel.gameObject.GetComponent<TranslationScript>();
					if (tls != null)
					{
						tls.m_sTextID = m_LangTxtArray[ m_nCurrentFlagIdx ];
					}
				}
				
				if (m_flagSprites != null)
					m_flagSprites.gameObject.SetActiveRecursively(false);
			}
			else
			{
				if (m_flagSprites != null)
				{
						m_flagSprites.PlayAnim( m_flagAnimArray[ m_nCurrentFlagIdx ] );
				}
				
				if (m_langLabel != null)
					m_langLabel.gameObject.SetActiveRecursively(false);
			}
			
			langmanager.ChangeCurrentLanguage( m_flagAnimArray[ m_nCurrentFlagIdx ] );

			if (m_titleSprites != null)
				m_titleSprites.PlayAnim( LangManager.GetInstance().GetCurrentLanguageName() == "FR" ? "FR" : "EN" );
		}
		else if (m_langGroup != null)
			m_langGroup.SetActiveRecursively(false);

	}

	void OnMusicSlider() 
	{
		if (m_bgmSlider != null)
		{
			UpdateMusicVolume( m_bgmSlider.Value );
		}
	}

	void OnMusicPrevButton() 
	{
		if (m_bgmSlider != null)
		{
			// Steps by 0.1; the volume changes through OnMusicSlider, not here.
			m_bgmSlider.Value = m_bgmSlider.Value - 0.1f;
		}
		
		PlaySfx((int)SOUNDS.S_PREV);
	}

	void OnMusicNextButton() 
	{
		if (m_bgmSlider != null)
		{
			m_bgmSlider.Value = m_bgmSlider.Value + 0.1f;
		}
		
		PlaySfx((int)SOUNDS.S_NEXT);
	}

	void OnSfxSlider() 
	{
		if (m_sfxSlider != null)
		{
			UpdateSfxVolume( m_sfxSlider.Value );
		}
	}

	void OnSfxPrevButton() 
	{
		if (m_sfxSlider != null)
		{
			m_sfxSlider.Value = m_sfxSlider.Value - 0.1f;
		}

		PlaySfx((int)SOUNDS.S_PREV);
	}

	void OnSfxNextButton() 
	{
		if (m_sfxSlider != null)
		{
			m_sfxSlider.Value = m_sfxSlider.Value + 0.1f;
		}

		PlaySfx((int)SOUNDS.S_NEXT);
	}
		
	void UpdateMusicVolume(float fVolume) 
	{
		// Sets the volume on the listener's audio source, if there is one, and also stores it in
		// the game singleton.
		if (m_audioListener != null && m_audioListener.audio != null)
		{
			m_audioListener.audio.volume = fVolume;
		}
		GameSingleton.Instance.SetMusicVolume(fVolume);
	}
	
	void UpdateSfxVolume(float fVolume) 
	{
		// The new value goes straight into the saved options.
		GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume = fVolume;
		m_nSfxSliderUpdateCount++;
		
		// From the third update on, the gauge sound plays only when no sound effect is playing, so
		// dragging does not stack sounds.
		if (m_nSfxSliderUpdateCount > 2 && !IsPlayingSfx())
		{
			PlayOnlySfx((int)SOUNDS.S_GAUGE);
		}
	}

	void OnShowHelpButton(int nState)
	{
		if (m_NetBehavior == NetworkBehavior.Client)
			return;

		// When IsFreeAdmit returns false the masks stay as they were, and UpdateShowHelp below
		// resets the toggle to match them.
		if (GameSingleton.Instance.IsFreeAdmit("str_free_optUna", GameSingleton.OnClosePopup ))
		{
			// Sets the mask of each of the six maps to the toggle's new state; 63 turns every help
			// bit on.
			for (int i=0; i<6; i++)
			{
				MapInfo mi = GameSingleton.Instance.GetMapInfo(i);
				if (nState != ToggleButtons.STATE_ON)
				{
					mi.nShowHelpMask = 0;
				}
				else
				{
					mi.nShowHelpMask = 63;
				}
			}
		}

		UpdateShowHelp();
	}
	
	/// <summary>
	/// Any nonzero help mask on the map returned by GetMapInfo() counts as help on. The server
	/// sends the state to the client only after InitNetInfos.
	/// </summary>
	void UpdateShowHelp()
	{
		if (m_showHelpBtn != null)
		{
			MapInfo mi = GameSingleton.Instance.GetMapInfo();
	        bool bNewShowHelp = mi.nShowHelpMask != 0 ? true : false;

			m_showHelpBtn.SetButtonState(bNewShowHelp ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);

			if (m_NetBehavior == NetworkBehavior.Server && m_bNetInitialized)
				m_NetInterface.ShowHelp(bNewShowHelp);			
		}
	}

	/// <summary>
	/// Sets only the toggle, leaving the masks unchanged; this is the path for help state from the
	/// network.
	/// </summary>
	public void UpdateShowHelp(bool bIsHelp)
	{
		if (m_showHelpBtn != null)
			m_showHelpBtn.SetButtonState(bIsHelp ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);			
	}
	
	/// <summary>
	/// nState is ignored; the stored fullscreen flag is simply flipped.
	/// </summary>
	void OnWindowedButton(int nState) 
	{
		OptionsInfo optinfo = GameSingleton.Instance.saveData.m_OptionsInfo;

		optinfo.bFullScreen = !optinfo.bFullScreen;

		SuperCamera.CheckResolution( optinfo.bFullScreen );

		UpdateWindowed();
	}
	
	void UpdateWindowed()
	{
		if (m_windowedBtn != null)
		{
			OptionsInfo optinfo = GameSingleton.Instance.saveData.m_OptionsInfo;

			bool bIsWindowed = !optinfo.bFullScreen;
			m_windowedBtn.SetButtonState(bIsWindowed ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
		}
	}
	
	/// <summary>
	/// Each frame, if the toggle no longer matches the stored windowed state, the toggle is reset
	/// to that state.
	/// </summary>
	void CheckWindowed()
	{
		if (m_windowedBtn != null)
		{
			int nState = m_windowedBtn.GetState();
			
			bool bIsWindowed = !GameSingleton.Instance.saveData.m_OptionsInfo.bFullScreen;
			
			if ((nState == ToggleButtons.STATE_ON && bIsWindowed == false) || (nState != ToggleButtons.STATE_ON && bIsWindowed == true))
				m_windowedBtn.SetButtonState(bIsWindowed ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
		}
	}

	void OnCreditsButton()
	{
		if (m_mainPanel != null)
			m_mainPanel.Dismiss ();

		if (m_creditsPanel != null)
			m_creditsPanel.BringIn ();

		if (m_creditsScript != null)
			m_creditsScript.StartScrolling();

		PlaySfx ((int)SOUNDS.S_OK);

		// While the credits are shown, the back button ends the credits instead of leaving the
		// menu.
		GameSingleton.Instance.OnBackPressed = OnEndCredits;
	}

	void OnEndCredits()
	{
		if (m_creditsPanel != null)
			m_creditsPanel.Dismiss ();

		if (m_mainPanel != null)
			m_mainPanel.BringIn ();

		if (m_creditsScript != null)
			m_creditsScript.StopScrolling ();

		PlaySfx ((int)SOUNDS.S_BACK);

		// Puts back the menu-level back handler that OnCreditsButton replaced.
		GameSingleton.Instance.OnBackPressed = OnBackButton;
	}

	/// <summary>
	/// Picks text labels when any available language sits past FLAGANIM_MAXID in m_flagAnimArray.
	/// For example, "PL" at index 8 is greater than 5, so text mode is used.
	/// </summary>
	void CheckFlagOrTexts()
	{
		int languageCount = LangManager.GetLanguageCount();

		m_bUseTextNoFlags = false;
		for (int i=0; i<languageCount; i++)
		{
			string curLang = LangManager.GetLanguageName(i);

			int nFlagIdx;
			// The loop leaves nFlagIdx at m_flagAnimArray.Length when the language has no entry, which
			// also exceeds FLAGANIM_MAXID and selects text mode.
			for (nFlagIdx = 0 ; nFlagIdx < m_flagAnimArray.Length && m_flagAnimArray[nFlagIdx] != curLang ; nFlagIdx ++);

			if (nFlagIdx > FLAGANIM_MAXID) {
				m_bUseTextNoFlags = true;
				break;
			}
		}
	}

	//***********************
	// NETWORK
	public void ManageMultiInfoClick()
	{
		// Shows the box as this player's own press, then clears the pending multi-click flag.
		ShowMultiInfo( true );
		GameSingleton gs = GameSingleton.Instance;
		gs.m_NetLvlLoad.SetInfoMultiClick( false );
	}

	public void ShowMultiInfo( bool bIsMe )
	{
		if (m_MultiClickInfo.BoxGroup != null)
		{
			m_MultiClickInfo.BoxGroup.SetActiveRecursively( true );
			if (m_MultiClickInfo.TooglePs != null)
			{
				GameSingleton gs = GameSingleton.Instance;
				// XOR of "is this player the client" and "is the server North" picks the
				// animation. For a server pressing back with the server North:
				// (true==false)=false, which differs from true, so the result is 0.
				int nPlayAnim	= (((bIsMe == gs.m_bClientGame) != (gs.gameContext.m_NetInfo.GetServerSide() == ARMY_SIDE.AS_North)) ? 0 : 1);
				m_MultiClickInfo.TooglePs.PlayAnim( nPlayAnim );
			}
		}
	}
}
