/*
 * Builds the scenario selection screen from an XML list, with one ScenarioItem per SCE element,
 * placed at the matching entry of ScenarioPositionArray. Start loads the list, creates the items
 * and wires their help and start callbacks. In the freemium build, locked buttons still receive
 * presses through OnBtnInput. Item 0 unlocks through a social post confirmed in OnFbCbk, and the
 * rest unlock through OnInAppReturn. Choosing a scenario stores its index and info in the game
 * context, then LaunchGame opens the online game or the Map scene.
 */
using UnityEngine;
using System.IO;
using System.Xml;

public class ScenarioMng : MNU_Common
{
	public enum SOUNDS
	{
		S_OK=0,
		S_BACK
	}

	public ScenarioItem			ScenarioitemPrefab;
	public UIButton 			BackBtn;
	public Vector2[]			ScenarioPositionArray;

	private ScenarioObject[]	m_ScenarioInfoArray;

	private string URL_LINK = "http://www.facebook.com/gamestudio.page";
	private string URL_ICON = "http://images.example/FACEBOOK/Joystick_replay/NAS_FREE.png";

	private void Start ()
	{
		GameSingleton.Instance.ManageResolution(true);
		Init();
		Tools.SetBtnDelegate( BackBtn, OnBackPress, null );
	}

	private void Update ()
	{
	}
	
	private void Init()
	{
		LoadTextFile( "Settings/Scenario" );
		InitItems();
	}


	// -------------------------------------------------------------------
	// Load from a xml file
	// -------------------------------------------------------------------
	
	public bool LoadTextFile(string sFileName)
	{
		bool bFromResource = true;
		
		// An empty result returns false and leaves m_ScenarioInfoArray unset.
		string text = Tools.LoadTextFile( sFileName, ".xml", ref bFromResource );
		if( text != string.Empty )
		{
			StringReader strReader = new StringReader( text );
			XmlReader reader = XmlReader.Create( strReader );
			
			while( reader.Read() )
			{
				switch( reader.NodeType )
				{
				case XmlNodeType.Element:
					switch( reader.Name.ToUpper() ) 
					{
					// The array grows by one slot for each SCE element, so the items keep file
					// order. Missing attributes default to empty strings.
					case "SCE":
						// Create array dynamically
						int nCount = 0;
						if( m_ScenarioInfoArray == null ) 
						{
							m_ScenarioInfoArray = new ScenarioObject[1];
						}
						else 
						{
							nCount = m_ScenarioInfoArray.Length;
							System.Array.Resize( ref m_ScenarioInfoArray, nCount + 1 );
						}
						
						// Create new ScenarioObject
						m_ScenarioInfoArray[nCount] = new ScenarioObject();
						m_ScenarioInfoArray[nCount].info = new ScenarioInfo();
						m_ScenarioInfoArray[nCount].info.sTitleTxtId		= Tools.GetXmlAttribute(reader, "sTitle", string.Empty );
						m_ScenarioInfoArray[nCount].info.sDescTxtId			= Tools.GetXmlAttribute(reader, "sDesc", string.Empty );
						m_ScenarioInfoArray[nCount].info.sMapFile		= Tools.GetXmlAttribute(reader, "sMapFile", string.Empty );
						m_ScenarioInfoArray[nCount].info.sMapPrefab		= Tools.GetXmlAttribute(reader, "sMap", string.Empty );
						m_ScenarioInfoArray[nCount].info.sScenarioFile	= Tools.GetXmlAttribute(reader, "sSceFile", string.Empty );
						break;
					}
					break;
				}
			}
			return true;
		}
		return false;
	}

	public void InitItems()
	{
		bool bIsFreemiumVersion = GameSingleton.IsFreemiumVersion();
		bool bFBPosted = GameSingleton.Instance.saveData.m_OptionsInfo.bFBPost;

		// ScenarioPositionArray needs at least as many entries as there are scenarios, because it
		// is indexed by the same i.
		for (int i=0; i<m_ScenarioInfoArray.Length; i++)
		{
			// init items transform
			m_ScenarioInfoArray[i].item = Instantiate(ScenarioitemPrefab) as ScenarioItem;
			// The scale is saved before reparenting and restored afterwards, because assigning
			// transform.parent keeps the world transform and would otherwise change localScale.
			Vector3 scale = m_ScenarioInfoArray[i].item.transform.localScale;
			m_ScenarioInfoArray[i].item.transform.parent = transform;
			m_ScenarioInfoArray[i].item.transform.localScale = scale;
			
			// positions
			Vector3 av = m_ScenarioInfoArray[i].item.transform.localPosition;
			av.x = ScenarioPositionArray[i].x;
			av.y = ScenarioPositionArray[i].y;
			m_ScenarioInfoArray[i].item.transform.localPosition = av;
			
			// init field
			m_ScenarioInfoArray[i].item.SetTitle(m_ScenarioInfoArray[i].info.sTitleTxtId);
			m_ScenarioInfoArray[i].item.SetHelpBtnDel(OnHelpPress, m_ScenarioInfoArray[i].info.sDescTxtId);
			m_ScenarioInfoArray[i].item.SetSceBtnDel(OnScePress, i);

			// The freemium build locks every item except index 1, and it leaves item 0 open once
			// bFBPost is set. With no post yet, items 0, 2, 3 and so on are locked. After a post,
			// only 2 and later stay locked. The full build locks none.
			bool bDisableCondition = ( bIsFreemiumVersion && (i != 1) );
			bDisableCondition = ( bDisableCondition && ( (i!=0) || !bFBPosted ) );

			if( bDisableCondition )
			{
				m_ScenarioInfoArray[i].item.Disable( i==0 );
				// The locked button keeps delivering presses to OnBtnInput, so a tap can offer the
				// unlock path.
				m_ScenarioInfoArray[i].item.ScenarioBtn.AddInputDelegate( OnBtnInput );
				m_ScenarioInfoArray[i].item.ScenarioBtn.bCallbackWhenDisable = true;
			}

		}
	}
	
	// Callbacks
	
	public void OnHelpPress(IUIObject obj)
	{
		string id = (string)obj.Data;
		GameSingleton.Instance.ShowInfoText( true, GameSingleton.OnClosePopup, id, GameSingleton.POPUPMASK_TXTID );
	}

	public void OnScePress(IUIObject obj)
	{
		GameSingleton gameSg = GameSingleton.Instance;

		// The button data is the scenario's array index, as set through SetSceBtnDel in InitItems.
		int nID = ((int)obj.Data);
		GameContext gameCt = gameSg.gameContext;
		gameCt.m_nStartDate = nID;
		gameCt.m_StartScenarioInfo = m_ScenarioInfoArray[nID].info;
		PlaySfx( (int)SOUNDS.S_OK );

		// The freemium build waits through a 10-second popup before LaunchGame runs; the full
		// build launches at once.
		if( GameSingleton.IsFreemiumVersion() )
		{
			Lws_AdManager.createAlternateBanner(true);
			gameSg.ShowTempoPopup( "str_free_wait_01", 10f, LaunchGame );
		}
		else
		{
			LaunchGame();
		}
	}

	void LaunchGame()
	{
		Lws_AdManager.destroyBanner();

		GameSingleton gameSg = GameSingleton.Instance;
		
		MapInfo mapInfo = gameSg.GetMapInfo();
		
		// Testflight stats
		string gameOpt = "New Game : ";
		// Builds a readable summary of the map's environment flags and multi mode for
		// TestFlightBinding.PassCheckpoint.
		gameOpt += mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Automatic) ? "Automatic, " : "Arcade, ";
		gameOpt += mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Renfort) ? "Renfort, " : "no renfort, ";
		gameOpt += mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather) ? "Storm, " : "Sun, ";
		gameOpt += mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Attack) ? "Attack, " : "Peace, ";
		gameOpt += mapInfo.GetMultiMode();		
		TestFlightBinding.PassCheckpoint(gameOpt);
			
		if( mapInfo.GetMultiMode() == MultiMode.Online )
		{
			gameSg.StartOnlineGame( gameSg.saveData.m_OptionsInfo.nSelectedProfile, true );
		}
		else
		{
			gameSg.LoadScene("Map");
		}
	}
	
	// Click back
	private void OnBackPress( IUIObject obj )
	{
		PlaySfx( (int)SOUNDS.S_BACK );
		GameSingleton.Instance.LoadScene("Settings");
	}

	void OnBtnInput( ref POINTER_INFO ptr )
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			UIActionBtn btn = ((UIActionBtn)ptr.targetObj);
			if(btn != null)
			{
				GameSingleton gameSg = GameSingleton.Instance;

				int type = (int)btn.data;

				// Data 0 offers the social post that unlocks item 0. Any other value goes through
				// IsFreeAdmit, and OnInAppReturn follows.
				if(type == 0)
				{
					gameSg.ShowYesNoPopup( true, "str_fb_unlock", OnFb, GameSingleton.OnClosePopup, 1 );
				}
				else
				{
					gameSg.IsFreeAdmit( "str_free_optUna", OnInAppReturn );
				}
			}
		}
	}

	void OnInAppReturn()
	{
		GameSingleton.OnClosePopup();

		if(!GameSingleton.IsFreemiumVersion())
		{
			Lws_AdManager.end();
			
			// The loop starts at 1, so item 0 stays under the post unlock.
			for(int i=1; i<m_ScenarioInfoArray.Length; ++i)
			{
				m_ScenarioInfoArray[i].item.Enable();
				m_ScenarioInfoArray[i].item.ScenarioBtn.RemoveInputDelegate(OnBtnInput);
				m_ScenarioInfoArray[i].item.ScenarioBtn.bCallbackWhenDisable = false;
			}
		}
	}

	void OnFb()
	{
		Debug.Log("#### FB user Id : " + ASE_Facebook.GetUserId() );

		LangManager lang = LangManager.GetInstance ();

		// These strings match this class and the OnFbCbk method by name, so renaming either one
		// would cut off the result.
		ASE_Facebook.SetCallbackInformations ("ScenarioMng", "OnFbCbk");
		ASE_Facebook.Publish (lang.GetString("str_fb_PostSubject"), string.Empty, lang.GetString("str_fb_PostBody"), URL_LINK, URL_ICON);

		GameSingleton.OnClosePopup();
	}

	void OnFbCbk(string sMsg)
	{
		Debug.Log("##### On Fb Cbk : " + sMsg);
		
		int nResult = ASE_Tools.GetDataEvent( sMsg );
		
		// result == ok => unlock the first scenario
		if(nResult == 0)
		{
			GameSingleton gameSg = GameSingleton.Instance;
			gameSg.saveData.m_OptionsInfo.bFBPost = true;
			gameSg.Save(false);

			// unlock new games
			m_ScenarioInfoArray[0].item.Enable();
			m_ScenarioInfoArray[0].item.ScenarioBtn.RemoveInputDelegate(OnBtnInput);
			m_ScenarioInfoArray[0].item.ScenarioBtn.bCallbackWhenDisable = false;
		}
	}

}
