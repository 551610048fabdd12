/*
 * Plays one army side by simulating presses: IsActionPress reports when a press is due, and
 * GetInputPosition returns the country pivot that press targets. A timer paces presses. On each
 * due tick the controller either advances a shopping sequence through the shop popup or, depending
 * on the turn step, picks an army or a destination. Destinations come from per-difficulty tactics
 * that rank highlighted countries by pathfinding length to rail stations, treasures, opponents or
 * allies. m_nPathFlags is the shared pathfinding filter, and many steps overwrite it. SetMapSpec
 * must run before presses, since the decisions read m_MapSpec and m_IADiff.
 */
using UnityEngine;
using System.Collections.Generic;


public class MapControllerIA : MapController
{
	/// <summary>
	/// Seconds that must pass between arming the timer and a simulated press. Because a press also
	/// disarms the timer, the next press needs one call to re-arm and then more than this delay
	/// again.
	/// </summary>
	public const float PRESS_WAIT_TIME = 1.0f;
	
	private MapSpec m_MapSpec;
	private ARMY_SIDE m_As;
	private Vector2 m_PressPosition;
	/// <summary>
	/// Set once by ComputeNextShopping in the constructor, so the wanted item is always the
	/// new-unit item with its configured price.
	/// </summary>
	private ShopItemList m_WantedItem;
	private int m_nWantedItemPrice;
	/// <summary>
	/// True while a shopping sequence spans several ticks; map presses are suspended until it
	/// finishes.
	/// </summary>
	private bool m_bIsShoppingOpen;
	/// <summary>
	/// Marks that the wanted item has been set blinking, so the next eligible tick buys it and
	/// closes the popup.
	/// </summary>
	private bool m_bIsShoppingDone;
	/// <summary>
	/// CountryFlags bitmask handed to Pathfinding and IsDangerousCountry. Several searches swap it
	/// temporarily and restore the saved value.
	/// </summary>
	private int m_nPathFlags; 
	private GameDifficulty m_IADiff;
	/// <summary>
	/// -1 means the press timer is disarmed; any other value is the Time.time at which it was
	/// armed.
	/// </summary>
	private float m_fPressTimer = -1.0f;
	/// <summary>
	/// Starts at IA_Count and is only reassigned by ComputeTactic for easy and medium, so on hard
	/// it keeps its last value.
	/// </summary>
	private IA_Tactic m_Tactic = IA_Tactic.IA_Count;
	
	public MapControllerIA() : base()
	{
		m_CtrlMode = ControllerMode.Ctrl_IA;
		
		// Reads GameSingleton's gameConfig, so that singleton must already be available when this
		// controller is constructed.
		ComputeNextShopping();
	}
	
	public override Vector2 GetInputPosition ()
	{
		return m_PressPosition;
	}
	
	public override bool IsActionPress ()
	{
		float currentTime = Time.time;
		
		// First call after a press arms the timer; a call more than PRESS_WAIT_TIME later fires.
		// For example, armed at 10.0, a call at 10.5 returns false, and a call at 11.05 acts and
		// disarms.
		if (m_fPressTimer == -1)
		{
			m_fPressTimer = currentTime;
		}
		else
		if ((currentTime - m_fPressTimer) > PRESS_WAIT_TIME)
		{
			m_fPressTimer = -1;
			
			// Each tick performs at most one shop step: reopen the popup if it closed, set the
			// wanted item blinking, then buy and close. A tick where the item still blinks is
			// spent waiting.
			if (m_bIsShoppingOpen)
			{
				ShopPopup shopPopup = m_MapSpec.GetShopPopup();
				
				if (shopPopup.IsOpen())
				{
					if (!shopPopup.IsItemBlinking(m_WantedItem))
					{
						if (m_bIsShoppingDone)
						{
							shopPopup.BuyItem(m_WantedItem);
							shopPopup.ShowHide(false, false, false, -1, m_As);
							m_bIsShoppingOpen = false;
							m_bIsShoppingDone = false;
						}
						else
						{
							shopPopup.SetItemBlinking(m_WantedItem);
							m_bIsShoppingDone = true;
						}
					}
				}
				else
				{
					GameSingleton gs = GameSingleton.Instance;
					int nArmyMoney = gs.GetArmyMoney(m_As);

					shopPopup.ShowHide(true, false, false, nArmyMoney, m_As);
					shopPopup.SetBtnAnim();
				}
			}
			else
			{
				// Shopping is skipped while the map reports a new unit. When shopping starts, this
				// tick returns false and map presses resume after the purchase.
				m_bIsShoppingOpen = !m_MapSpec.IsNewUnit() && CheckIfShop();
				
				if (!m_bIsShoppingOpen && ComputePressPosition())
				{
					return true;
				}
			}
		}

		return false;
	}
	
	public void SetMapSpec (MapSpec ms, ARMY_SIDE As)
	{
		m_MapSpec = ms;
		m_As = As;
		
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		
		m_IADiff = mapInfo.GetDifficulty(m_As);
	}
	
	/// <summary>
	/// Only the army-selection and move-selection steps produce a press; any other step returns
	/// false, so no press is reported.
	/// </summary>
	private bool ComputePressPosition ()
	{
		switch (m_MapSpec.GetTurnStep())
		{
			case MapTurnStep.Step_SelectArmy:
				return ComputeSelectArmyPos();
				
			case MapTurnStep.Step_SelectMove:
				return ComputeSelectMove();
		}

		return false;
	}
	
	/// <summary>
	/// Easy and medium tap a random highlighted country, while hard ranks them with
	/// ComputeBestArmyToChoose. With no list or highlighting disabled, the turn is skipped through
	/// the map's skip handler; an empty enabled list returns false.
	/// </summary>
	private bool ComputeSelectArmyPos ()
	{
		HighLightCountry hlc = m_MapSpec.GetHighLightCountry();
		
		if (hlc.CtryList != null && hlc.bIsEnable)
		{
			Country[] highLightCountryArray = hlc.CtryList.ToArray();
			
			if (highLightCountryArray.Length > 0)
			{
				if (m_IADiff != GameDifficulty.GDiff_Hard)
				{
					int nRandomPos = Random.Range(0, highLightCountryArray.Length);

					m_PressPosition = highLightCountryArray[nRandomPos].m_Infos.m_vPivot;
					
					return true;
				}
				
				int nPos = ComputeBestArmyToChoose(highLightCountryArray);
				
				m_PressPosition = highLightCountryArray[nPos].m_Infos.m_vPivot;

				return true;
			}
		}
		else
		{
			m_MapSpec.OnSkipButtonPress(null);

			return true;

		}
		return false;
	}

	/// <summary>
	/// Measures each candidate's path to the nearest opponent army. When this side has more armies
	/// it picks the shortest path, otherwise the longest, and ties keep the earlier index. Example:
	/// lengths [3, -1, 5] give index 0 when outnumbering and index 2 otherwise. An unreachable (-1)
	/// candidate is kept only until a reachable one appears.
	/// </summary>
	private int ComputeBestArmyToChoose(Country[] countryArray)
	{
		ARMY_SIDE As = (m_As == ARMY_SIDE.AS_Ally) ? ARMY_SIDE.AS_Ennemy : ARMY_SIDE.AS_Ally;
        int nMyArmyCount = m_MapSpec.GetArmyCount(m_As);
        int nOpArmyCount = m_MapSpec.GetArmyCount(As);
		int[] nOppositeArray = m_MapSpec.GetOpponentArray(m_As);
		int nTarget = -1;
		int nPathLength = -1;
		int nPosToConsider = -1;
		// Equal army counts select the longest path, the same as being outnumbered.
		bool bSelectMin = (nMyArmyCount > nOpArmyCount);
        // Reused one-element array so ComputePath scores each country on its own; its side effects
        // on m_PressPosition are overwritten by the caller.
        Country[] singleCountryArray = new Country[1];
		for(int i = 0; i < countryArray.Length; i++)
		{
			singleCountryArray[0] = countryArray[i];
			int nCurrentLength = ComputePath(singleCountryArray, nOppositeArray, ref nTarget);
			
			if (bSelectMin)
			{
				if ((nCurrentLength != -1 && (nCurrentLength < nPathLength || nPathLength == -1)) || (nPosToConsider == -1))
				{
					nPathLength = nCurrentLength;
					nPosToConsider = i;
				}
			}
			else
			{
				if (!bSelectMin)
				{
					if ((nCurrentLength > nPathLength) || (nPosToConsider == -1))
					{
						nPathLength = nCurrentLength;
						nPosToConsider = i;
					}
				}
			}
		}
		return nPosToConsider;
	}
	
	/// <summary>
	/// An army below standard strength first gets flags that route around danger and armies.
	/// ComputeTactic runs for every difficulty and can replace those flags; on easy it always
	/// clears them.
	/// </summary>
	private bool ComputeSelectMove ()
	{
		HighLightCountry hlc = m_MapSpec.GetHighLightCountry();
		int nArmyStrength = m_MapSpec.GetSelectedArmyStrength();
		
		m_nPathFlags = 0;
		if (nArmyStrength < ArmyInfo.GetStandardArmyStrength())
		{
			Debug.Log("#### i'm weak ");
            m_nPathFlags |= (int)(CountryFlags.CF_Danger | CountryFlags.CF_AllyArmy | CountryFlags.CF_OppArmy);
		}
		if (hlc.CtryList != null && hlc.bIsEnable)
		{
			Country[] highLightCountryArray = hlc.CtryList.ToArray();
			IA_Tactic tactic = ComputeTactic();
			int nPosToConsider = -1;
			
			// On easy, ComputeTactic always yields IA_RailStation, so the chain runs rail station,
			// then opponent army, then opponent country, then a random highlighted country. Each
			// successful search has already set m_PressPosition inside ComputePath.
			if (m_IADiff == GameDifficulty.GDiff_Easy)
			{
				switch (tactic)
				{
				case IA_Tactic.IA_Random:
					int nRandomPos = Random.Range(0, highLightCountryArray.Length);
					m_PressPosition = highLightCountryArray[nRandomPos].m_Infos.m_vPivot;
					return true;
					
				case IA_Tactic.IA_RailStation:
					if (ComputeSelectRailStation(highLightCountryArray, ref nPosToConsider) != -1)
						return true;
					goto case IA_Tactic.IA_Fight;
					
				case IA_Tactic.IA_Fight:
					if (ComputeSelectEnnemy(highLightCountryArray, ref nPosToConsider) != -1)
						return true;
					if (ComputeSelectCountryEnnemy(highLightCountryArray, ref nPosToConsider) != -1)
						return true;
					goto case IA_Tactic.IA_Random;
					
				case IA_Tactic.IA_Coward:
					// Replaces the flags outright so the rail and safe-passage searches avoid
					// countries holding any army.
					m_nPathFlags = (int)(CountryFlags.CF_AllyArmy | CountryFlags.CF_OppArmy);
					if (ComputeSelectRailStation(highLightCountryArray, ref nPosToConsider) != -1)
						return true;
					if (ComputeSafePassage(ref highLightCountryArray, ref nPosToConsider))
						return true;
					goto case IA_Tactic.IA_Random;

				default:
					return false;
				}
			}
			else
			{
				return ComputeEvoTactic(highLightCountryArray);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Medium starts from IA_RailStation and switches to IA_Fight when GetRailStationCount returns
	/// exactly 5. Otherwise a lone army turns IA_Coward, and the opponent-army flag is set only
	/// when this side does not outnumber the other. Hard changes nothing.
	/// </summary>
	public IA_Tactic ComputeTactic()
	{
		switch(m_IADiff)
		{
			case GameDifficulty.GDiff_Easy:
				m_nPathFlags = 0;
				m_Tactic = IA_Tactic.IA_RailStation;
				break;

			case GameDifficulty.GDiff_Medium:
				m_Tactic = IA_Tactic.IA_RailStation;
			
				if (m_MapSpec.GetRailStationCount(m_As) == 5)
				{
					m_Tactic = IA_Tactic.IA_Fight;
				}
				else
				{
					ARMY_SIDE As = (m_As == ARMY_SIDE.AS_Ally) ? ARMY_SIDE.AS_Ennemy : ARMY_SIDE.AS_Ally;
					int nMyArmyCount = m_MapSpec.GetArmyCount(m_As);
					int nOpArmyCount = m_MapSpec.GetArmyCount(As);
					if (nMyArmyCount == 1)
					{
						m_Tactic = IA_Tactic.IA_Coward;
						
					}
					else
						m_nPathFlags = (nMyArmyCount <= nOpArmyCount) ? (int)CountryFlags.CF_OppArmy : 0;
				}
				break;

			case GameDifficulty.GDiff_Hard:
				break;
		}	
		return m_Tactic; 
	}

	/// <summary>
	/// Runs the rail, opponent and treasure searches under the flags the caller left. The treasure
	/// wins only if it is reachable, no farther than the opponent and strictly closer than the
	/// rail. Example: treasure 3, opponent 4, rail 5 picks the treasure. A -1 opponent or rail
	/// distance can never be beaten, so the treasure is then skipped.
	/// </summary>
	public bool ComputeEvoTactic(Country[] countryArray)
	{
		ARMY_SIDE As = (m_As == ARMY_SIDE.AS_Ally) ? ARMY_SIDE.AS_Ennemy : ARMY_SIDE.AS_Ally;
		int nMyArmyCount = m_MapSpec.GetArmyCount(m_As);
		int nOpArmyCount = m_MapSpec.GetArmyCount(As);
		int nMyRailStationCount = m_MapSpec.GetRailStationCount(m_As);
		int nRailDistance = -1;
		int nRailPosToConsider = -1;
		int nOpDistance = -1;
		int nOpPosToConsider = -1;
		int nTreasurePosToConsider = -1;
		int nTreasureDistance = -1;
		nRailDistance = ComputeSelectRailStation(countryArray, ref nRailPosToConsider);
		nOpDistance = ComputeSelectEnnemy(countryArray, ref nOpPosToConsider);
		nTreasureDistance = ComputeSelectTreasure(countryArray, ref nTreasurePosToConsider);
		
		if (nTreasureDistance != -1 && 
			nTreasureDistance <= nOpDistance && nTreasureDistance < nRailDistance)
		{
			SetPressPosition(nTreasurePosToConsider);
			return true;
		}
		
		// From here the flags are 0, so nSaveFlags below restores 0. The earlier distances keep
		// the flags they were computed with.
		m_nPathFlags = 0;
		int nArmyStrength = m_MapSpec.GetSelectedArmyStrength();
		// A weak army looks for a rail station or a friendly army along routes avoiding danger and
		// opponents. nSwitch bit 1 means a rail path was found and bit 2 means an ally path was
		// found. With both, the nearer one wins and ties go to the rail. With neither, the
		// difficulty logic below runs.
		if (nArmyStrength < ArmyInfo.GetStandardArmyStrength())
		{
			int nRailDistanceLimit = -1;
			int nRailPosToConsiderLimit = -1;
			int nAllyDistance = -1;
			int nAllyPosToConsider = -1;
			int nSaveFlags = m_nPathFlags;
			
			m_nPathFlags = (int)(CountryFlags.CF_Danger | CountryFlags.CF_OppArmy);
			nRailDistanceLimit = ComputeSelectRailStation(countryArray, ref nRailPosToConsiderLimit);
			nAllyDistance = ComputeSelectAllyArmy(countryArray, ref nAllyPosToConsider);
			m_nPathFlags = nSaveFlags;
			int nSwitch = (nRailDistanceLimit != -1 ? 1 : 0) | (nAllyDistance != -1 ? 2 : 0);
			
			switch (nSwitch)
			{
			case 1:
				SetPressPosition(nRailPosToConsiderLimit);
				return true;
			case 2:
				SetPressPosition(nAllyPosToConsider);
				return true;
			case 3:
				SetPressPosition(nRailDistanceLimit <= nAllyDistance ? nRailPosToConsiderLimit : nAllyPosToConsider);
				return true;
			}
		}

		// Medium prefers the rail when it is strictly closer than the opponent or no opponent is
		// reachable, then the opponent, then a random highlighted country.
		switch (m_IADiff)
		{
			case GameDifficulty.GDiff_Medium:
				if (nRailDistance != -1 && (nRailDistance < nOpDistance || nOpDistance == -1) && nRailPosToConsider != -1)
				{ 
					SetPressPosition(nRailPosToConsider);
				} 
				else if (nOpPosToConsider != -1)
				{
					SetPressPosition(nOpPosToConsider);
				}
				else
				{
					int nRandomPos = Random.Range(0, countryArray.Length);

					m_PressPosition = countryArray[nRandomPos].m_Infos.m_vPivot;
				}

				return true;
				
			case GameDifficulty.GDiff_Hard:
			// Hard with more armies seeks combat. If neither a rail nor an opponent target is
			// reachable, it retries opponent armies and then opponent countries with only the
			// danger flag, finally tapping at random. The final else branch is only reached with a
			// reachable rail, because a -1 rail with a found opponent takes the opponent branch.
			if (nMyArmyCount > nOpArmyCount)
			{ // JE RECHERCHE LES AFFRONTEMENT
				if (nOpDistance == -1)
				{
					// PLUS D'AFFRONTEMENT => DONC RECHERCHE D'AFFRONTEMENT
					nOpDistance = ComputeSelectCountryEnnemy(countryArray, ref nOpPosToConsider);
				}
				if (nRailDistance == -1 && nOpDistance == -1)
				    {
					// JE SUIS TELLEMENT PROCHE DE MA CAPITALE QUE JE NE PEUX RIEN DEPLACER
					int nSaveFlags = m_nPathFlags;
					m_nPathFlags = (int)(CountryFlags.CF_Danger);
					nOpDistance = ComputeSelectEnnemy(countryArray, ref nOpPosToConsider);
					m_nPathFlags = nSaveFlags;
					if (nOpDistance != -1)
						SetPressPosition(nOpPosToConsider);
					else
					{
						nSaveFlags = m_nPathFlags;
						m_nPathFlags = (int)(CountryFlags.CF_Danger);
						nOpDistance = ComputeSelectCountryEnnemy(countryArray, ref nOpPosToConsider);
						m_nPathFlags = nSaveFlags;
						if (nOpDistance != -1)
							SetPressPosition(nOpPosToConsider);
						else
							m_PressPosition = countryArray[Random.Range(0, countryArray.Length)].m_Infos.m_vPivot;
					}
				}
				else
				if (nOpDistance != -1 && (nOpDistance < nRailDistance || nRailDistance == -1))
				{
					SetPressPosition(nOpPosToConsider);
				}
				else
					SetPressPosition(nRailPosToConsider);
			} // JE RECHERCHE UN CHEMIN SURE
			else
			{
				// Without an army advantage, it heads for a rail station unless a lone army
				// already holds two or more stations. The fallback uses army-avoiding flags for
				// rail, then a safe passage, then a random country from the array, which
				// ComputeSafePassage may have reduced.
				bool bGoToCapital = true;

				if (nMyArmyCount == 1 && nMyRailStationCount >= 2)
				{
					// J'ai qu'une unité et j'occupe plusieurs Pays et n'ai pas besoin d'aller à la capiatle ...
					bGoToCapital = false;
				}
				if (bGoToCapital && nRailPosToConsider != -1)
				{
					SetPressPosition(nRailPosToConsider);
				}
				else
				{
					// Selection d'un passage SURE 
					m_nPathFlags = (int)(CountryFlags.CF_AllyArmy | CountryFlags.CF_OppArmy);
					if (ComputeSelectRailStation(countryArray, ref nRailPosToConsider) != -1)
					{
						SetPressPosition(nRailPosToConsider);
					}
					else
					if (ComputeSafePassage(ref countryArray, ref nRailPosToConsider))
					{
						SetPressPosition(nRailPosToConsider);
					}
					else
					{
						int nRandomPos = Random.Range(0, countryArray.Length);

						m_PressPosition = countryArray[nRandomPos].m_Infos.m_vPivot;
					}
				}
			}
			return true;
			default:
			break;
		}
		return false;
	}
	
	/// <summary>
	/// Each helper builds a list of target map ids and delegates to ComputePath. The return value
	/// is a path length or -1; on success nNextPosId and m_PressPosition are also set.
	/// </summary>
	private int ComputeSelectRailStation(Country[] countryArray, ref int nNextPosId)
	{
		int[] railArray = m_MapSpec.GetNotOwnRailStation(m_As);
		
		return ComputePath(countryArray, railArray, ref nNextPosId);
	}
	private int ComputeSelectTreasure(Country[] countryArray, ref int nNextPosId)
	{
		int[] treasureArray = m_MapSpec.GetTreasuresCountry();
		
		return ComputePath(countryArray, treasureArray, ref nNextPosId);
	}
	private int ComputeSelectAllyArmy(Country[] countryArray, ref int nNextPosId)
	{
		// Takes the other side's opponent array with the selected army's own map id left out, so
		// the army cannot pick its own position as the target.
		int[] allyArray = m_MapSpec.GetOpponentArrayWithoutCountry((m_As == ARMY_SIDE.AS_Ally) ? ARMY_SIDE.AS_Ennemy : ARMY_SIDE.AS_Ally
																  , m_MapSpec.GetSelectedArmyMapId());
		
		return ComputePath(countryArray, allyArray, ref nNextPosId);
	}

	/// <summary>
	/// Keeps only the danger bit during the search so army-occupancy flags do not block paths whose
	/// goal is an army, then restores the caller's flags.
	/// </summary>
	private int ComputeSelectEnnemy(Country[] countryArray, ref int nNextPosId)
	{
		int[] nEnnemyArray = m_MapSpec.GetOpponentArray(m_As);
		int nSaveFlags = m_nPathFlags;
		
		m_nPathFlags = m_nPathFlags & (int)(CountryFlags.CF_Danger);
		
		int nDistance = ComputePath(countryArray, nEnnemyArray, ref nNextPosId);
		
		m_nPathFlags = nSaveFlags;
		return nDistance;
	}
	private int ComputeSelectCountryEnnemy(Country[] countryArray, ref int nNextPosId)
	{
		int[] nEnnemyArray = m_MapSpec.GetOpponentCountryArray(m_As);
		int nSaveFlags = m_nPathFlags;

		m_nPathFlags = m_nPathFlags & (int)(CountryFlags.CF_Danger);
		
		int nDistance = ComputePath(countryArray, nEnnemyArray, ref nNextPosId);
		
		m_nPathFlags = nSaveFlags;
		return nDistance;
	}
	
	/// <summary>
	/// Picks a random highlighted country that IsDangerousCountry rejects under the current flags.
	/// If none qualifies, the caller's array is replaced through the ref parameter by
	/// RemoveEnnemyCountry's result before returning false, and both callers' random fallbacks then
	/// draw from that replaced array.
	/// </summary>
	private bool ComputeSafePassage(ref Country[] countryArray, ref int nNextPosId)
	{
		List<int> safepassage_list = new List<int>();
		
		foreach (Country ctry in countryArray)
		{
			if (!m_MapSpec.IsDangerousCountry(ctry.m_Infos.m_nId, m_As, m_nPathFlags))
				safepassage_list.Add(ctry.m_Infos.m_nId);
		}
		int[] safePassageArray = safepassage_list.ToArray();
		if (safePassageArray.Length > 0)
		{
			
			int nRandomPos = Random.Range(0, safePassageArray.Length);
			nNextPosId = safePassageArray[nRandomPos];
			SetPressPosition(nNextPosId);
			return true;
		}
		else
		{
			countryArray = m_MapSpec.RemoveEnnemyCountry(m_As, countryArray);
		}
		return false;
	}
	
	/// <summary>
	/// Runs Pathfinding for every candidate and target pair, which costs candidates times targets
	/// calls, and keeps the shortest path. A tie replaces the current pick on a coin flip, because
	/// Random.Range(0, 2) yields 0 or 1. Example: paths of 4 then 2 keep the second candidate. With
	/// no targets or no path it returns -1 and leaves nNextPosId and m_PressPosition unchanged.
	/// </summary>
	private int ComputePath (Country[] countryArray, int[] nTargetArray, ref int nNextPosId)
	{
		if (nTargetArray.Length > 0)
		{
			int nPosToConsider = -1;
			int nPathLength = -1;

			for (int i = 0; i < countryArray.Length; i++)
			{
				for (int j = 0; j < nTargetArray.Length; j++)
				{
					int[] nPathArray = m_MapSpec.Pathfinding(countryArray[i].m_Infos.m_nId,
															 nTargetArray[j],
															 m_As,
															 m_nPathFlags);
					if (nPathArray != null)
					{
						int nEvenLength = Random.Range(0, 2);
						
						if (nPathLength == -1 || 
							nPathArray.Length < nPathLength || 
							(nPathArray.Length == nPathLength && 
							 nEvenLength == 1))
						{
							nPathLength = nPathArray.Length;
							nPosToConsider = i;
						}
					}
				}
			}
			if (nPosToConsider != -1)
			{
				nNextPosId = countryArray[nPosToConsider].m_Infos.m_nId;
				m_PressPosition = countryArray[nPosToConsider].m_Infos.m_vPivot;
				return nPathLength;
			}
		}
		return -1;
	}
	
	private void SetPressPosition(int nMapId)
	{
		Country ctry = m_MapSpec.GetCountry(nMapId);
		m_PressPosition = ctry.m_Infos.m_vPivot;
	}
	
	/// <summary>
	/// The item's enum value indexes MapBonusInfoArray, so that array must follow ShopItemList
	/// order.
	/// </summary>
	private void ComputeNextShopping ()
	{
		GameConfig gameConfig = GameSingleton.Instance.gameConfig;
		
		m_WantedItem = ShopItemList.SI_NewUnit;
		m_nWantedItemPrice = gameConfig.MapBonusInfoArray[(int)m_WantedItem].nPrice;
	}
	
	/// <summary>
	/// A new unit needs a free country; any other item needs the bonus to be available. When the
	/// item is affordable, the popup opens immediately and the shopping sequence begins.
	/// </summary>
	private bool CheckIfShop ()
	{
		GameSingleton gs = GameSingleton.Instance;
		int nArmyMoney = gs.GetArmyMoney(m_As);
		bool bIsCountryFree = (m_WantedItem == ShopItemList.SI_NewUnit) ? gs.IsFreeCountry(m_As) : gs.IsBonusAvailable(m_As, m_WantedItem);
		
		if (m_nWantedItemPrice <= nArmyMoney && bIsCountryFree)
		{
			ShopPopup shopPopup = m_MapSpec.GetShopPopup();
			
			shopPopup.ShowHide(true, false, false, nArmyMoney, m_As);
			shopPopup.SetBtnAnim();
			
			return true;
		}

		return false;
	}
	
}
