/*
 * Settles a fight between two armies at once, then plays a timed result animation on two info
 * popups. Init builds the popups, with index 0 for the attacker or north and index 1 for the
 * defender or south, and measures each army's strength. It then calls ResolveBattle, which fights
 * random rounds, stores the outcome and writes the surviving regiments back into the caller's
 * ArmyInfo array and into the popups. Update then runs a timeline from the start timer. IsEnded,
 * m_DefeatId, m_bIsRetreat and GetSurvivor report the result.
 */
using UnityEngine;

public class BattleSimulator : MonoBehaviour
{
	/// <summary>
	/// Timeline thresholds in seconds: the counters animate from 1 to 4, the result shows after 4,
	/// and the popups close after 5.
	/// </summary>
	public readonly float[] ANIM_TIME_ARRAY = { 1.0f, 4.0f, 5.0f };
	public ArmyInfoPopup PopupPrefab;
	public Vector3[] PopupPosArray = { Vector3.zero, Vector3.zero };
	public int m_DefeatId = -1;
	public bool m_bIsRetreat;

	private ArmyInfoPopup[] m_PopupArray = null;
	private bool m_bIsAnimation = false;
	private BattleResult m_result = BattleResult.BR_Draw;
	private ArmyInfo[] m_infoArray = null;
	/// <summary>
	/// -1 means no timeline is running; Init sets it and Update resets it when the popups close.
	/// </summary>
	private float m_fStartTimer = -1.0f;

	private enum
	AnimState
	{
		none,
		intro,
		anim,
		outro,
		ended
	};

	private AnimState m_animState = AnimState.none;


	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		if( m_fStartTimer != -1.0f &&
		    m_PopupArray != null )
		{
			float fDeltaTime = Time.time - m_fStartTimer;
			if( fDeltaTime > ANIM_TIME_ARRAY[2] )
			{
				m_animState = AnimState.ended;
				m_fStartTimer = -1.0f;
				for( int nId = 0; nId < 2; ++nId )
				{
					m_PopupArray[nId].ShowHide( false );
				}
			}
			else if( fDeltaTime > ANIM_TIME_ARRAY[1] )
			{
				// The state check makes the result animations and flags run once, not on every
				// frame of the outro.
				if( m_animState != AnimState.outro )
				{
					m_animState = AnimState.outro;
					for( int nId = 0; nId < 2; ++nId )
					{
						m_PopupArray[nId].UpdateInfos( 1.0f );
					}

					switch( m_result )
					{
						case	BattleResult.BR_Att_Defeat:
						{
							m_PopupArray[0].SetBattleResultAnim( ArmyInfoPopup.BattleResult.Defeat );
							m_PopupArray[1].SetBattleResultAnim( ArmyInfoPopup.BattleResult.Win );
							m_bIsRetreat = false;
							m_DefeatId = 0;
							break;
						}
						case	BattleResult.BR_Att_Retreat:
						{
							m_PopupArray[0].SetBattleResultAnim( ArmyInfoPopup.BattleResult.Retreat );
							m_PopupArray[1].SetBattleResultAnim( ArmyInfoPopup.BattleResult.Win );
							m_bIsRetreat = true;
							m_DefeatId = 0;
							break;
						}
						case	BattleResult.BR_Def_Defeat:
						{
							m_PopupArray[0].SetBattleResultAnim( ArmyInfoPopup.BattleResult.Win );
							m_PopupArray[1].SetBattleResultAnim( ArmyInfoPopup.BattleResult.Defeat );
							m_bIsRetreat = false;
							m_DefeatId = 1;
							break;
						}
						case	BattleResult.BR_Def_Retreat:
						{
							m_PopupArray[0].SetBattleResultAnim( ArmyInfoPopup.BattleResult.Win );
							m_PopupArray[1].SetBattleResultAnim( ArmyInfoPopup.BattleResult.Retreat );
							m_bIsRetreat = true;
							m_DefeatId = 1;
							break;
						}
						case	BattleResult.BR_Draw:
						{
							// A draw shows both sides as defeated and reports the attacker as the
							// defeated side.
							m_PopupArray[0].SetBattleResultAnim( ArmyInfoPopup.BattleResult.Defeat );
							m_PopupArray[1].SetBattleResultAnim( ArmyInfoPopup.BattleResult.Defeat );
							m_bIsRetreat = false;
							m_DefeatId = 0;
							break;
						}
					}
				}
			}
			else if( fDeltaTime > ANIM_TIME_ARRAY[0] )
			{
				// Progress runs from 0 to 1 across the counting span: at 2.5 s the ratio is (2.5 -
				// 1) / 3 = 0.5.
				float fRatio = ( fDeltaTime -  ANIM_TIME_ARRAY[0] ) / (ANIM_TIME_ARRAY[1]-ANIM_TIME_ARRAY[0]);
				for( int nId = 0; nId < 2; ++nId )
				{
					m_PopupArray[nId].UpdateInfos( fRatio  );
				}
			}
		}
	}

	public bool
	IsEnded()
	{
		return ( m_animState == AnimState.ended );
	}
	
	public ArmyRegimentInfo
	GetSurvivor( int nId )
	{
		ArmyRegimentInfo result = new ArmyRegimentInfo();
		result.nArt = 0;
		result.nInf = 0;
		result.nCav = 0;

		if( m_PopupArray != null )
		{
			// Read from each popup's end info, which ResolveBattle sets; before Init every count
			// stays zero.
			result.nArt = m_PopupArray[nId].m_EndInfo.nArt;
			result.nInf = m_PopupArray[nId].m_EndInfo.nInf;
			result.nCav = m_PopupArray[nId].m_EndInfo.nCav;
		}

		return result;
	}

	public void
	Init( ArmyInfo[] infoArray )
	{
		m_infoArray = infoArray;
		m_PopupArray = new ArmyInfoPopup[2];
		int[] anStrenghts = new int[2];

		for( int nId = 0; nId < 2; ++nId )
		{
			m_PopupArray[nId] = Instantiate( PopupPrefab ) as ArmyInfoPopup;
			Tools.SetParentCamera( m_PopupArray[nId].gameObject, Camera.mainCamera.gameObject );

			m_PopupArray[nId].transform.localPosition = PopupPosArray[nId];

			MapInfo pMapInfo = GameSingleton.Instance.GetMapInfo();
			int nDifficulty = 0;
			if( nId == 0 )
			{
				nDifficulty = (int)pMapInfo.NorthDifficulty;
			}
			else
			{
				// South values are offset by 3, so they sit above north's 0 to 2 range, which
				// matches ResolveBattle's three-entry table.
				nDifficulty = 3+(int)pMapInfo.SouthDifficulty;
			}
			m_PopupArray[nId].ShowHide( true );
			m_PopupArray[nId].SetInfo( infoArray[nId], null, nDifficulty);
			anStrenghts[nId] = ArmyInfo.GetArmyStrength( infoArray[nId].nInf, infoArray[nId].nCav, infoArray[nId].nArt );
		}

		ResolveBattle( anStrenghts[0], anStrenghts[1] );
		m_fStartTimer = Time.time;
	}

	public void
	ResolveBattle( int nAttStrenght, int nDefStrenght )
	{
        Debug.Log("#### ResolveBattle ");
		float minNum = 0.0f;
		float maxNum = 0.3f;
		float[] afDifficultyArray = { 0.9f, 1.0f, 1.1f };
		MapInfo pMapInfo = GameSingleton.Instance.GetMapInfo();

		int nNorthDifficulty = (int)pMapInfo.NorthDifficulty;
		int nSouthDifficulty = (int)pMapInfo.SouthDifficulty;

		float fRatio = (float)nAttStrenght / (float)nDefStrenght;
		float fCurRatio = fRatio;

		// Rounds continue until one side reaches zero or the ratio has halved or doubled from its
		// start. Each side deals a random share of 0 to 0.3 of its own strength, scaled by its
		// difficulty multiplier, and always at least 1. Example: 100 against 50 gives ratio 2 and
		// bounds 1 and 4; a roll of 0.2 at multiplier 1.0 leaves 90 against 30, ratio 3, so the
		// fight goes on.
		while( fCurRatio > fRatio/2.0f && fCurRatio < fRatio*2.0f && nAttStrenght > 0 && nDefStrenght > 0 )
		{
			int nAttDamage = Mathf.Max( 1, (int)(Random.Range( minNum, maxNum ) * nAttStrenght * afDifficultyArray[nNorthDifficulty]) );
			int nDefDamage = Mathf.Max( 1, (int)(Random.Range( minNum, maxNum ) * nDefStrenght * afDifficultyArray[nSouthDifficulty]) );

			nAttStrenght = Mathf.Max( 0, nAttStrenght - nDefDamage );
			nDefStrenght = Mathf.Max( 0, nDefStrenght - nAttDamage );

			// When a side reaches zero, float division yields infinity or NaN, and either one
			// fails the loop test.
			fCurRatio = (float)nAttStrenght / (float)nDefStrenght;
		}

		// A side at zero decides the result first; otherwise the loop stopped on a ratio bound,
		// where half or less means the attacker retreats and double or more means the defender
		// retreats.
		if( nAttStrenght == 0 && nDefStrenght == 0 )
		{
			m_result = BattleResult.BR_Draw;
		}
		else if( nAttStrenght == 0 )
		{
			m_result = BattleResult.BR_Att_Defeat;
		}
		else if( nDefStrenght == 0 )
		{
			m_result = BattleResult.BR_Def_Defeat;
		}
		else if( fCurRatio <= fRatio/2.0f )
		{
			m_result = BattleResult.BR_Att_Retreat;
		}
		else
		{
			m_result = BattleResult.BR_Def_Retreat;
		}
		for( int nId = 0; nId < 2; ++nId )
		{
			// Remaining strength is turned back into regiments and written into the caller's
			// array, so the caller sees the survivors too.
			ArmyRegimentInfo regimentInfo = m_infoArray[nId].SetArmyStrength( (nId==0)? nAttStrenght: nDefStrenght );
			m_infoArray[nId].nInf = regimentInfo.nInf;
			m_infoArray[nId].nCav = regimentInfo.nCav;
			m_infoArray[nId].nArt = regimentInfo.nArt;
			m_PopupArray[nId].SetEndInfo( m_infoArray[nId] );
		}
	}
}
