/*
 * Runs the end-of-war screen. Start calls InitEndScene, which copies the result from the game
 * context's end info and runs InitEndSceneWithParameter: it logs a checkpoint, counts
 * achievements, disconnects an online game, plays the win or loss ambiance, sets the background
 * and result text, and builds the animated sprites. Only after that is the save erased, when the
 * erase rule allows it. SetParameters runs the same setup from values passed by the caller. The
 * Init* builders fill m_ASArray, Update advances each sprite in it every frame, and the skip
 * button returns to the Title scene.
 */
using UnityEngine;

public class MNU_End : MonoBehaviour 
{
	public Sprite BkgSprite;
	public Sprite FgSprite;

	public PackedSprite BirdSprite;
	public SuperSprite NorthLoser;
	public SuperSprite SouthLoser;

	//On les utilise 2 par 2 pour n'afficher que l'armée vainqueur
	public PackedSprite NorthCav;
	public PackedSprite NorthInfFg;
	public PackedSprite NorthInfBkg;
	public PackedSprite SouthCav;
	public PackedSprite SouthInfFg;
	public PackedSprite SouthInfBkg;
	
	public EndPopup EndPopupPrefab;
	public UIActionBtn SkipButton;
	public SpriteText ST_Title;
	public Camera MainCamera;
	
	public bool PiratesEnding = false;
	
	bool m_bIsWin;
	ARMY_SIDE m_As;
	int m_nMonths;
	EndPopup m_endPopup;
	/// <summary>
	/// Stays null until one of the four Init* builders fills it. Update skips both a null array and
	/// null entries.
	/// </summary>
	AnimatedSprite[] m_ASArray;
	
	/// <summary>
	/// SetBkg indexes this as (win ? 0 : 2) + (int)side, so the win pair must come first and the
	/// loss pair second, each ordered by the side's enum value.
	/// </summary>
	public string[] sBkgArray = {"BKG_Win_N_Back","BKG_Win_S_Back","BKG_Lose_N","BKG_Lose_S" };
	
	void Awake()
	{
        // Runs in Awake, so the resolution is handled before Start builds any sprites.
        GameSingleton.Instance.ManageResolution(true);
	}
	
	// Use this for initialization
	void Start () 
	{
		InitEndScene();

		// The interstitial is requested only after the scene is fully set up.
		if( GameSingleton.IsFreemiumVersion() )
		{
			Debug.Log("##### Show Intersticial");
			Lorledor_AdManager.showIntersticial(string.Empty);
		}
		
	}

	public void InitEndScene()
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		m_bIsWin = gameContext.m_EndInfo.bIsWin;
		m_As = gameContext.m_EndInfo.ArmySide;
		m_nMonths = gameContext.m_EndInfo.nMonths;
		
		GameSingleton gameSingleton = GameSingleton.Instance;
		// The save is erased in offline games and on the hosting side of online games; an online
		// client keeps its save. The achievements are counted first, from the war as it was played.
		bool bErase = !gameSingleton.m_bIsOnlineGame || !gameSingleton.m_bClientGame;
		
		InitEndSceneWithParameter();
		
		if(bErase)
		{
			// Save(false) stores the state that EraseGame just cleared.
			EraseGame();
			gameSingleton.Save(false);
		}
	}

	/// <summary>
	/// Sets up the scene without erasing any save. CheckAchievement still reads its side and months
	/// from the game context's end info, not from these arguments.
	/// </summary>
	public void SetParameters(bool IsWin, ARMY_SIDE As, GameDifficulty Diff, int nMonths)
	{
		m_bIsWin = IsWin;
		m_As = As;
		m_nMonths = nMonths;
		
		InitEndSceneWithParameter();
	}
	
	public void InitEndSceneWithParameter()
	{
		string link = "End Game : ";
		// Builds labels such as "End Game : Loose, South".
		link += m_bIsWin ? "Win, " : "Loose, ";
		link += (m_As == ARMY_SIDE.HISTORIC_ARMY) ? "North" : "South";
		TestFlightBinding.PassCheckpoint(link);

		GameContext gameContext = GameSingleton.Instance.gameContext;
		
		// CheckAchievement reads m_bIsOnlineGame, so it runs before Disconnect.
		CheckAchievement(m_bIsWin);
				
		GameSingleton gameSingleton = GameSingleton.Instance;
		if(gameSingleton.m_bIsOnlineGame)
		{
			gameSingleton.Disconnect();
		}
		
		if(m_bIsWin)
		{
			gameContext.PlayAmbiance(AmbScene.Win);
		}
		else
		{
			gameContext.PlayAmbiance(AmbScene.Loose);
		}
		
		SetBkg();
		InitAnimatedSpriteArray();
		
		// Tools.SetBtnDelegate connects the skip button to OnSkipPress, which loads the Title
		// scene.
		Tools.SetBtnDelegate(SkipButton, OnSkipPress, null);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(m_ASArray != null)
		{
			foreach(AnimatedSprite anim in m_ASArray)
			{
				if(anim != null)
				{
					anim.UpdateAnim();
				}
			}
		}
	}
	
	void SetBkg()
	{
		string SideString = (m_As == ARMY_SIDE.HISTORIC_ARMY) ? "N" : "S"; 
		LangManager Lm = LangManager.GetInstance();
		string s = string.Empty;

		// Example: a loss with a side whose enum value is 1 gives 2 + 1 = 3, the fourth name in
		// sBkgArray.
		int BkgIndex = ( ((m_bIsWin)?0:2) + (int) m_As );
		
		if(BkgSprite != null )
		{
			Tools.SetSpriteLoadedTexture(BkgSprite, sBkgArray[BkgIndex]);
		}
		
		if(m_bIsWin)	
		{
			if(FgSprite != null )
			{
   				string FgName = "BKG_Win_" + SideString + "_Front";
				Tools.SetSpriteLoadedTexture(FgSprite, FgName);
			}

			if(m_As == ARMY_SIDE.HISTORIC_ARMY)
			{
				s = Lm.GetString("str_end_north_win");
			}
			else
			{
				s = Lm.GetString("str_end_south_win");
			}
		}
		else
		{
			if(FgSprite != null )
			{
				// A loss has no foreground layer, so the foreground sprite's object is switched
				// off.
				FgSprite.gameObject.SetActiveRecursively(false);
			}
			
			if(m_As == ARMY_SIDE.HISTORIC_ARMY)
			{
				s = Lm.GetString("str_end_north_lose");
			}
			else
			{
				s = Lm.GetString("str_end_south_lose");
			}
		}
		
		// The localized text carries a %MONTHS% token, so 7 months turns it into "7".
		s = s.Replace("%MONTHS%", m_nMonths.ToString());

		if(ST_Title != null)
		{
			ST_Title.gameObject.SetActiveRecursively(false);
		}

		// The result text is shown in the shared info popup, and the scene title is hidden just
		// before.
		GameSingleton.Instance.ShowInfoText(true, GameSingleton.OnClosePopup, s, 0 );
	}
	
	/// <summary>
	/// Picks one of four sprite builders from two choices: win or loss, pirates or not.
	/// </summary>
	void InitAnimatedSpriteArray()
	{
		if(m_bIsWin)
		{
			if(	PiratesEnding )
			{
				InitPirateWin();
			}
			else
			{
				InitNasWin();
			}
		}
		else
		{
			if(	PiratesEnding )
			{
				InitPirateLoose();
			}
			else
			{
				InitNasLoose();
			}
		}
	}
	
	void OnSkipPress(IUIObject obj)
	{
		GameSingleton gs = GameSingleton.Instance;
		gs.LoadScene("Title");
	}
	
	void EraseGame()
    {
		GameSingleton gs = GameSingleton.Instance;
		gs.EraseGame();
	}

	void CheckAchievement(bool bWin)
	{
		GameSingleton gs = GameSingleton.Instance;
		GameContext gc = gs.gameContext;
		
		MapInfo mapInfo = gs.GetMapInfo();
		
		// Despite its name, this is the player's side from the end info. It is also used when bWin
		// is false.
		ARMY_SIDE winningSide = gc.m_EndInfo.ArmySide;
		// Difficulty is read from the opposing side: a north player is rated on the south's
		// difficulty.
		bool bIsHardGame = (((winningSide == ARMY_SIDE.HISTORIC_ARMY) ? mapInfo.SouthDifficulty : mapInfo.NorthDifficulty) == GameDifficulty.GDiff_Hard);
		
		MultiMode multiMode = MultiMode.Solo;
		
		// An online game counts as played, and as won on a win. An offline game takes its mode
		// from the map info and counts hotseat games.
		if( gs.m_bIsOnlineGame )
		{
			multiMode = MultiMode.Online;
			
			gs.AddAchievement(GameCenterAchievement.GC_LocalPlayed, 1);
			
			if( bWin )
			{
				gs.AddAchievement(GameCenterAchievement.GC_LocalWon, 1);
			}
		}
		else
		{
			multiMode = mapInfo.GetMultiMode();
			
			if( multiMode == MultiMode.Local )
			{
				gs.AddAchievement(GameCenterAchievement.GC_HotseatPlayed, 1);
			}
		}
		
		if( bWin )
		{
			// Hotseat wins are left out of the generic win count, while solo and online wins
			// count.
			if( multiMode != MultiMode.Local )
			{
				gs.AddAchievement(GameCenterAchievement.GC_GameWon, 1);
			}
			
			if( bIsHardGame && multiMode == MultiMode.Solo )
			{
				gs.AddAchievement(GameCenterAchievement.GC_HardGameWon, 1);
			}
			
			if( winningSide == ARMY_SIDE.HISTORIC_ARMY )
			{
				gs.AddAchievement(GameCenterAchievement.GC_NorthGameWon, 1);
			}
			else
			{
				gs.AddAchievement(GameCenterAchievement.GC_SoutGameWon, 1);
			}
			
			if( multiMode == MultiMode.Solo )
			{
				// Solo difficulty index: north uses 0, south 3, plus the opposing side's difficulty
				// as for bIsHardGame, so each side has three slots assuming three difficulty values.
				int suboffset = (winningSide == ARMY_SIDE.HISTORIC_ARMY) ? 0 : 3;
				
				suboffset += (int)((winningSide == ARMY_SIDE.HISTORIC_ARMY) ? mapInfo.SouthDifficulty : mapInfo.NorthDifficulty);
				
				gs.AddAchievement(GameCenterAchievement.GC_DifficultyWon, suboffset);
			}
			
			// A non-pirate win within 5 months also counts as a speed win.
			if( !PiratesEnding && gc.m_EndInfo.nMonths <= 5 )
			{
				gs.AddAchievement(GameCenterAchievement.GC_SpeedWin, 1);
			}
		}

		if( multiMode == MultiMode.Solo )
		{
			// In solo this adds 1 for a hard win and -1 for any other result, wins on lower
			// difficulty included.
			gs.AddAchievement(GameCenterAchievement.GC_HardGameWonRow, (bWin && bIsHardGame) ? 1 : -1);
		}
	}
	
	/// <summary>
	/// Builds 12 marching sprites. Index i % 3 picks cavalry, foreground infantry or background
	/// infantry of the player's side, with durations of about 20, 40 and 50 seconds (±5).
	/// </summary>
	void InitNasWin()
	{
		AnimKey ak = new AnimKey();
		ak.bVisible = true;
		ak.fStartScale = 1.0f;
		ak.fEndScale = 1.0f;
		ak.mapAudio = MapAudio.Aud_Count;
		
		int ASANb = 12;
		m_ASArray = new AnimatedSprite[ASANb];
		for(int i = 0; i < ASANb; ++i)
		{
			m_ASArray[i] = new AnimatedSprite();
			switch(i%3)
			{
			case 0 : 
				m_ASArray[i].m_Ps = Instantiate(m_As == ARMY_SIDE.HISTORIC_ARMY ? NorthCav : SouthCav) as PackedSprite;
				ak.fDuration = 20.0f + Random.Range(-5.0f, 5.0f);
				
				break;
			case 1 :
				m_ASArray[i].m_Ps = Instantiate(m_As == ARMY_SIDE.HISTORIC_ARMY ? NorthInfFg : SouthInfFg) as PackedSprite;
				ak.fDuration = 40.0f + Random.Range(-5.0f, 5.0f);
				
				break;
			case 2 :
				m_ASArray[i].m_Ps = Instantiate(m_As == ARMY_SIDE.HISTORIC_ARMY ? NorthInfBkg : SouthInfBkg) as PackedSprite;
				ak.fDuration = 50.0f + Random.Range(-5.0f, 5.0f);
				
				break;
			}
			
			if( MainCamera != null )
			{
				m_ASArray[i].m_Ps.transform.parent = MainCamera.transform;
			}
			
			ak.nAnimId = 0;
			// Both ends start at the prefab's position, so y and z stay the same and only x is
			// randomized below.
			ak.vEnd = ak.vStart = m_ASArray[i].m_Ps.transform.position;
			// Each sprite walks from x in [-1400, -800] to x in [800, 1400]. Random offsets spread
			// the units apart.
			ak.vStart.x = -800.0f + Random.Range(-600.0f, 0.0f);
			ak.vEnd.x = 800.0f + Random.Range(0.0f, 600.0f);
			
			m_ASArray[i].AddKeyFrame(ak);
			m_ASArray[i].PlayAnim(true);
		}
	}
	
	/// <summary>
	/// Slot 0 is the losing side's figure, held on one still key for 10 seconds. Slots 1 to 10 are
	/// birds, each with 5 random moves inside x [-512, 0], y [0, 384].
	/// </summary>
	void InitNasLoose()
	{
		AnimKey ak = new AnimKey();
		ak.bVisible = true;
		ak.fStartScale = 1.0f;
		ak.fEndScale = 1.0f;
		ak.mapAudio = MapAudio.Aud_Count;
		

		int BirdsNb = 10; 
		
		int ASANb = 1 + BirdsNb; //1 Sup + 10 birds 
		m_ASArray = new AnimatedSprite[ASANb]; 
		{
			m_ASArray[0] = new AnimatedSprite();
			m_ASArray[0].m_Ss = Instantiate(m_As == ARMY_SIDE.HISTORIC_ARMY ? NorthLoser : SouthLoser) as SuperSprite;
			
			if( MainCamera != null )
			{
				m_ASArray[0].m_Ss.transform.parent = MainCamera.transform;
			}
			
			ak.fDuration = 10.0f;
			
			ak.nAnimId = 0;
			ak.vEnd = ak.vStart = m_ASArray[0].m_Ss.transform.position;
			
			m_ASArray[0].AddKeyFrame(ak);
			m_ASArray[0].PlayAnim(true);
		}
		
		for(int i = 0; i < BirdsNb; ++i)
		{
			m_ASArray[1 + i] = new AnimatedSprite();
			m_ASArray[1 + i].m_Ps = Instantiate(BirdSprite) as PackedSprite;
			if( MainCamera != null )
			{
				m_ASArray[1 + i].m_Ps.transform.parent = MainCamera.transform;
			}
			
			Vector3 v = m_ASArray[1 + i].m_Ps.transform.position;
			v.x = Random.Range(-512.0f, 0.0f);
			v.y = Random.Range(0.0f, 384.0f);
			
			
			// Each key starts where the previous one ended, so the flight path is continuous.
			for(int j = 0; j < 5; ++j)
			{
				ak.vStart = v;
				v.x = Random.Range(-512.0f, 0.0f);
				v.y = Random.Range(0.0f, 384.0f);
				ak.vEnd = v;
				
				//bird pointing top or bottom direction
				ak.nAnimId = (ak.vEnd.y > ak.vStart.y) ? 0 : 1;
				
				
				Vector2 VectDiff = ak.vEnd - ak.vStart;
				// The speed is 100 units per second: a 300-unit hop lasts 3 seconds. The
				// conversion to Vector2 ignores z.
				ak.fDuration = VectDiff.magnitude/100.0f;
				
				m_ASArray[1 + i].AddKeyFrame(ak);
			}
			// After the loop, v is the last key's end, so this closes the path back into the first
			// key.
			m_ASArray[1 + i].m_KeyArray[0].vStart = v;
			
			m_ASArray[1 + i].PlayAnim(true);
		}
	}
	
	/// <summary>
	/// Same loser figure as InitNasLoose, but only 3 birds. Each bird gets 5 pairs of keys: visible
	/// at a random whole-number point for 0.25 to 1.5 seconds, then hidden there for 1 to 2
	/// seconds.
	/// </summary>
	void InitPirateLoose()
	{
		AnimKey ak = new AnimKey();
		ak.bVisible = true;
		ak.fStartScale = 1.0f;
		ak.fEndScale = 1.0f;
		ak.mapAudio = MapAudio.Aud_Count;
		

		int BirdsNb = 3; 
		
		int ASANb = 1 + BirdsNb; //1 Sup + 3 birds 
		m_ASArray = new AnimatedSprite[ASANb]; 
		{
			m_ASArray[0] = new AnimatedSprite();
			m_ASArray[0].m_Ss = Instantiate(m_As == ARMY_SIDE.HISTORIC_ARMY ? NorthLoser : SouthLoser) as SuperSprite;
			
			if( MainCamera != null )
			{
				m_ASArray[0].m_Ss.transform.parent = MainCamera.transform;
			}
			
			ak.fDuration = 10.0f;
			
			ak.nAnimId = 0;
			ak.vEnd = ak.vStart = m_ASArray[0].m_Ss.transform.position;
			
			m_ASArray[0].AddKeyFrame(ak);
			m_ASArray[0].PlayAnim(true);
		}
		
		for(int i = 0; i < BirdsNb; ++i)
		{
			m_ASArray[1 + i] = new AnimatedSprite();
			m_ASArray[1 + i].m_Ps = Instantiate(BirdSprite) as PackedSprite;
			if( MainCamera != null )
			{
				m_ASArray[1 + i].m_Ps.transform.parent = MainCamera.transform;
			}
			
			Vector3 v = m_ASArray[1 + i].m_Ps.transform.position;
			v.x = Random.Range(-512.0f, 0.0f);
			v.y = Random.Range(0.0f, 384.0f);
			
			
			for(int j = 0; j < 5; ++j)
			{
				// The cast truncates toward zero, so the points land on whole units along a band
				// near y 187 to 230.
				v.x = (int)Random.Range(-512.0f, 512.0f);
				v.y = (int)Random.Range(187.0f, 230.0f);
				
				ak.vStart = v;
				ak.vEnd = v;
				ak.nAnimId = 0;
				ak.fDuration = Random.Range(0.25f, 1.5f);
				ak.bVisible = true;
				m_ASArray[1 + i].AddKeyFrame(ak);

				ak.fDuration = Random.Range(1.0f, 2.0f);
				ak.bVisible = false;
				m_ASArray[1 + i].AddKeyFrame(ak);
			}
			
			m_ASArray[1 + i].PlayAnim(true);
		}
	}
	
	void InitPirateWin()
	{
		// Loads the resource "Pre_PWinner" for the historic side and "Pre_CWinner" otherwise.
		string PrefabName = "Pre_" + ((m_As == ARMY_SIDE.HISTORIC_ARMY) ? "P" : "C" ) + "Winner";
		
		GameObject gameObject = Instantiate( Resources.Load(PrefabName) ) as GameObject;
		
		AnimKey ak = new AnimKey();
		ak.bVisible = true;
		ak.fStartScale = 1.0f;
		ak.fEndScale = 1.0f;
		ak.mapAudio = MapAudio.Aud_Count;
		
		if( MainCamera != null )
		{
			// Reparenting under the camera changes the local values, so the prefab's own scale and
			// position are saved and put back afterwards.
			Vector3 scale = gameObject.transform.localScale;
			Vector3 pos = gameObject.transform.localPosition;
			
			gameObject.transform.parent = MainCamera.transform;
			
			gameObject.transform.localScale = scale;
			gameObject.transform.localPosition = pos;
		}
		

		// Five flickering sprites, all made from NorthCav whichever side won, each with 10 visible
		// and hidden key pairs.
		int ASANb = 5; 
		m_ASArray = new AnimatedSprite[ASANb]; 
		for(int i = 0; i < ASANb; ++i)
		{
			m_ASArray[i] = new AnimatedSprite();
			m_ASArray[i].m_Ps = Instantiate(NorthCav) as PackedSprite;
			if( MainCamera != null )
			{
				m_ASArray[i].m_Ps.transform.parent = MainCamera.transform;
			}
			
			Vector3 v = m_ASArray[i].m_Ps.transform.position;
			

			
			for(int j = 0; j < 10; ++j)
			{
				// Draws again while the point falls inside x [-70, 130], y [-322, -226]. For
				// example, (0, -300) is redrawn and (200, -300) is kept.
				do
				{
					v.x = (int)Random.Range(-502.0f, 325.0f);
					v.y = (int)Random.Range(-363.0f, -226.0f);
				}
				while(v.x >= -70
					&& v.x <= 130
					&& v.y >= -322
					&& v.y <= -226
					);
				
				ak.vStart = v;
				ak.vEnd = v;
				ak.nAnimId = 0;
				ak.fDuration = Random.Range(0.25f, 1.5f);
				ak.bVisible = true;
				m_ASArray[i].AddKeyFrame(ak);

				ak.fDuration = Random.Range(1.0f, 2.0f);
				ak.bVisible = false;
				m_ASArray[i].AddKeyFrame(ak);
			}
			
			m_ASArray[i].PlayAnim(true);
		}
	}
}
