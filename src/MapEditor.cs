/*
 * Loads a map prefab by resource name, sets it up from a spec file, and lets a user edit
 * per-country data with the mouse, the arrow keys and an immediate-mode GUI panel. Start builds
 * the map, one army sprite per country and the pinch manager. Update acts on input according to
 * m_EditMode, and OnGUI switches that mode through buttons. Both share m_EditMode,
 * m_SelectedCountry, m_nEditRw and the army array. Edited values are written into each country's
 * m_Infos and copied onto its sprites; W saves the map, A toggles the armies and F toggles the
 * flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapEditor : MonoBehaviour
{
	/// <summary>
	/// All highlight colours use alpha 0.8. Selected and railway share green, and neighbour and
	/// railway start share red, so the meaning depends on the current mode.
	/// </summary>
	public static Color COLORDEFAULT = new Color(1.0f, 1.0f, 1.0f, 0.8f);
	public static Color COLORSELECTED = new Color(0.0f, 1.0f, 0.0f, 0.8f);
	public static Color COLORNEIGHBOURG = new Color(1.0f, 0.0f, 0.0f, 0.8f);
	public static Color COLORRW = new Color(0.0f, 1.0f, 0.0f, 0.8f);
	public static Color COLORRWSTART = new Color(1.0f, 0.0f, 0.0f, 0.8f);
	public static Color COLORRWEND = new Color(0.0f, 0.0f, 1.0f, 0.8f);

	/// <summary>
	/// OnGUI sets the mode through its buttons and Update reads it each frame to decide what input
	/// does.
	/// </summary>
	public enum EditMode
	{
		SelectCountry,
		EditNeighbourg,
		EditPosition,
		EditFlagPosition,
		EditArmyPosition,
		EditTrains,
		EditRw,
		EditRwStationStart,
		EditRwStationEnd,
		EditRwPassage,
    }

	public	PackedSprite	ArmyPrefab;

	private MapBoard m_map = null;
	private Country	m_SelectedCountry = null;
	EditMode m_EditMode = EditMode.SelectCountry;
	/// <summary>
	/// Filled in m_CountryList order in Start. EditArmyPosition indexes it by the country's m_nId,
	/// so it relies on ids matching list positions.
	/// </summary>
	PackedSprite[]	m_ArmyArray = null;
	/// <summary>
	/// Index into the GetRailWays list, -1 until a rail button is pressed in OnGUI; SelectRw reads
	/// it.
	/// </summary>
	int m_nEditRw = -1;

	public	MapPinchManager	m_PinchManager = null;

	public string sMapName = string.Empty;
	public string sSpecFile = string.Empty;
	public string sMapSaveName = string.Empty;
	// Use this for initialization
	void Start ()
	{
		Debug.Log("sMapName : " + sMapName);
		if(sMapName != string.Empty)
		{
			GameObject MapPrefab = Object.Instantiate(Resources.Load(sMapName)) as GameObject;
			if(MapPrefab != null)
			{
				m_map = MapPrefab.GetComponent<MapBoard>();
				// The army sprites and the pinch manager are only created once a MapBoard was
				// found and initialised; otherwise both stay null.
				if(m_map != null && sSpecFile != null)
				{
					m_map.Init(sSpecFile);
					m_map.ShowHideAllCountry(true, true);


					if(ArmyPrefab != null)
					{
						int iCount = m_map.m_CountryList.Count;
						m_ArmyArray = new PackedSprite[iCount];
						int iArmy = 0;
						foreach (var item in m_map.m_CountryList)
						{
							m_ArmyArray[iArmy] = Object.Instantiate(ArmyPrefab) as PackedSprite;
							NetworkView netView = m_ArmyArray[iArmy].gameObject.GetComponent<NetworkView>();
							// Strips the NetworkView from each editor copy of the army prefab.
							GameObject.Destroy(netView);
							
							m_ArmyArray[iArmy].transform.parent = m_map.BackGroundMap.transform;
							Vector3 vPivot = item.m_Infos.m_vPivot;
							// The same depth is used when an army is moved in Update, so the
							// sprite keeps its depth after an edit.
							vPivot.z = -1100f;
							m_ArmyArray[iArmy].gameObject.transform.localPosition = vPivot;
							iArmy++;
						}
					}


					m_PinchManager = new MapPinchManager(m_map.BackGroundMap, 1);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector2 vInputPos = GetMapInputPos(Tools.GetTouchPosition(Input.mousePosition, true));

		switch(m_EditMode)
		{
		case EditMode.SelectCountry:
			if(Input.GetMouseButtonDown(0))
			{
				// Mouse y counts from the bottom, so only clicks inside the 200x200 top-left
				// square where OnGUI draws its panel are ignored. On a 1080-high screen a click at
				// (150, 950) is skipped; (250, 950) selects.
				if(Input.mousePosition.x > 200 || Input.mousePosition.y < Screen.height - 200)
				{
					// Clears the old highlight before the new pick, which may be null and so
					// leaves nothing selected.
					SelectCountry(false);
					m_SelectedCountry = m_map.GetCountryByPos(vInputPos);
					SelectCountry(true);
				}
			}
			break;
		case EditMode.EditNeighbourg:
			if(Input.GetMouseButtonDown(0))
			{
				Country selected = m_map.GetCountryByPos(vInputPos);
				if(selected != null && m_SelectedCountry != null)
				{
					CountryInfos Infos = m_SelectedCountry.m_Infos;
					// A click toggles membership: if the id cannot be added, it is removed
					// instead, and the colour follows whichever call succeeded.
					if(Infos.AddNeighbourg(selected.m_Infos.m_nId))
					{
						selected.SetColor(COLORNEIGHBOURG);
					}
					else if(Infos.DeleteNeighbourg(selected.m_Infos.m_nId))
					{
						selected.SetColor(COLORDEFAULT);
					}
				}
			}
			break;
		case EditMode.EditPosition:
			if(m_SelectedCountry != null && MoveVector3(ref m_SelectedCountry.m_Infos.m_vPosition))
			{
				Vector3 vPos = m_SelectedCountry.m_Infos.m_vPosition;
				vPos.z = -10f;
				// The sprite is always placed at z -10, whatever z the stored position holds.
				m_SelectedCountry.m_Sprite.transform.localPosition= vPos;
			}
			break;
		case EditMode.EditFlagPosition:
			if(m_SelectedCountry != null && MoveVector3(ref m_SelectedCountry.m_Infos.m_vFlagPos))
			{
				Vector3 vFlag = m_SelectedCountry.m_Infos.m_vFlagPos;
				// The flag position is stored in map space and turned into coordinates local to
				// the country sprite. For flag (100,50,0), parent z -5 and sprite (80,40,-10): z
				// becomes 5, then (20,10,15).
				vFlag.z -= m_SelectedCountry.m_Sprite.transform.parent.transform.localPosition.z;
				vFlag -= m_SelectedCountry.m_Sprite.transform.localPosition;
				m_SelectedCountry.m_PsFlag.transform.localPosition = vFlag;
			}
			break;
		case EditMode.EditArmyPosition:
			if(m_SelectedCountry != null && MoveVector3(ref m_SelectedCountry.m_Infos.m_vPivot))
			{
				Vector3 vPivot = m_SelectedCountry.m_Infos.m_vPivot;
				vPivot.z = -1100f;
				m_ArmyArray[m_SelectedCountry.m_Infos.m_nId].gameObject.transform.localPosition = vPivot;
			}
			break;
		case EditMode.EditTrains:
			break;
		}

		// Saves only when a map is loaded and a save name is set.
		if(Input.GetKeyDown(KeyCode.W) && m_map != null && sMapSaveName != string.Empty)
        {
			m_map.SaveFile(sMapSaveName);
        }

		if(Input.GetKeyDown(KeyCode.A))
		{
			ToogleArmy();
		}

		if(Input.GetKeyDown(KeyCode.F))
		{
			ToogleFlags();
		}

		if(m_PinchManager != null)
		{
			Vector2 vCenter = Vector2.zero;
			float	fPinch = 1;
			// The pinch is only applied when the helper reports input this frame.
			if(MapControllerPlayer.ComputePinchValueForStandAlone(ref vCenter, ref fPinch))
			{
				m_PinchManager.UpdatePinchWithAddValue(vCenter, fPinch, 0);
			}
		}
	}

	/// <summary>
	/// Moves the vector by 1 unit per frame while an arrow is held, or by 10 with right Control.
	/// Left wins over Right and Up over Down, but one axis of each pair can move together. The
	/// result lets callers refresh sprites only on change.
	/// </summary>
	bool MoveVector3(ref Vector3 vPos)
	{
		bool bMoved = false;
		float fAdd = 1;
		if(Input.GetKey(KeyCode.RightControl))
		{
			fAdd *= 10;
		}
		if(Input.GetKey(KeyCode.LeftArrow))
		{
			vPos.x -= fAdd;
			bMoved = true;
		}
		else if(Input.GetKey(KeyCode.RightArrow))
		{
			vPos.x += fAdd;
			bMoved = true;
		}

		if(Input.GetKey(KeyCode.UpArrow))
		{
			vPos.y += fAdd;
			bMoved = true;
		}
		else if(Input.GetKey(KeyCode.DownArrow))
		{
			vPos.y -= fAdd;
			bMoved = true;
		}
		return bMoved;
	}

	void ToogleArmy()
	{
		if(m_ArmyArray != null && m_ArmyArray.Length > 0)
		{
			// Visibility is taken from the first army only, so mixed states become uniform after
			// one toggle.
			bool bActive = !m_ArmyArray[0].gameObject.active;
			ShowHideArmy(bActive);
		}
	}

	void ShowHideArmy(bool bVisible)
	{
		if(m_ArmyArray != null)
		{
			for (int i = 0; i < m_ArmyArray.Length; i++)
			{
				m_ArmyArray[i].gameObject.SetActiveRecursively(bVisible);	
			}
		}
	}
	void ToogleFlags()
	{
		if(m_map != null)
		{
			foreach (var item in m_map.m_CountryList)
			{
				// Each flag is flipped on its own, so flags with mixed visibility stay mixed,
				// unlike the armies.
				item.m_PsFlag.gameObject.SetActiveRecursively(!item.m_PsFlag.gameObject.active);
			}
		}
	}

	void ShowHideFlags(bool bVisible)
	{
		if(m_map != null)
		{
			foreach (var item in m_map.m_CountryList)
			{
				item.m_PsFlag.gameObject.SetActiveRecursively(bVisible);
			}
		}
	}

	void SelectCountry(bool bSelected)
	{
		if(m_SelectedCountry != null)
		{
			m_SelectedCountry.SetColor(bSelected ? COLORSELECTED : COLORDEFAULT);
			for (int i = 0; i < m_SelectedCountry.m_Infos.m_nNeighbourgArray.Length; i++)
			{
				// Neighbour ids are passed straight to GetCountry and the result is used without a
				// null check.
				m_map.GetCountry(m_SelectedCountry.m_Infos.m_nNeighbourgArray[i]).SetColor(bSelected ? COLORNEIGHBOURG : COLORDEFAULT);
			}
		}
	}

	/// <summary>
	/// Colours the countries of railway m_nEditRw: the first red, the last blue, and the others
	/// green. A one-country railway gets only the start colour. It then reapplies or clears the
	/// selected-country highlight.
	/// </summary>
	void SelectRw(bool bSelected)
	{
		if(m_map != null)
		{
			List<MapBoard.RailWay> RwList = m_map.GetRailWays();
			MapBoard.RailWay[] RwArray = RwList.ToArray();

			int iRwCount = RwArray[m_nEditRw].CountryArray.Length;
			for (int i = 0; i < iRwCount; i++)
			{
				Country country = m_map.GetCountry(RwArray[m_nEditRw].CountryArray[i].nId);
				if(bSelected)
				{
					if(i == 0)
					{
						country.SetColor(COLORRWSTART);
					}
					else if(i == iRwCount-1)
					{
						country.SetColor(COLORRWEND);
					}
					else
					{
						country.SetColor(COLORRW);
					}
				}
				else
				{
					country.SetColor(COLORDEFAULT);
				}
			}

		}
		if(m_SelectedCountry != null)
		{
			m_SelectedCountry.SetColor(bSelected ? COLORSELECTED : COLORDEFAULT);
			for (int i = 0; i < m_SelectedCountry.m_Infos.m_nNeighbourgArray.Length; i++)
			{
				m_map.GetCountry(m_SelectedCountry.m_Infos.m_nNeighbourgArray[i]).SetColor(bSelected ? COLORNEIGHBOURG : COLORDEFAULT);
			}
		}
	}

	void OnGUI()
	{
		switch(m_EditMode)
		{
		case EditMode.SelectCountry:
			if(m_SelectedCountry != null)
			{
				// Shows the id plus one, so id 0 appears as MapId 1.
				GUI.Label(new Rect(10,210,180,50), "MapId : " + (m_SelectedCountry.m_Infos.m_nId + 1)); 
				GUI.Box(new Rect(0,0,200,200), string.Empty);
				if(GUI.Button(new Rect(10,10,180,40), "Voisins"))
				{
					m_EditMode = EditMode.EditNeighbourg;
				}
				if(GUI.Button(new Rect(10,60,180,40), "Position"))
				{
					m_EditMode = EditMode.EditPosition;
				}
				if(GUI.Button(new Rect(10,110,180,40), "Flag Position"))
				{
					m_EditMode = EditMode.EditFlagPosition;
					ShowHideFlags(true);
				}
				if(GUI.Button(new Rect(10,160,180,40), "Army Position"))
				{
					m_EditMode = EditMode.EditArmyPosition;
					ShowHideArmy(true);
				}
			}
			else
			{
				if(GUI.Button(new Rect(10,10,180,40), "Trains"))
				{
					m_EditMode = EditMode.EditTrains;
				}
			}
			
			break;
		case EditMode.EditNeighbourg:
		case EditMode.EditPosition:
		case EditMode.EditFlagPosition:
		case EditMode.EditArmyPosition:
			GUI.Box(new Rect(0,0,200,200), string.Empty);
			if(GUI.Button(new Rect(10,10,180,40), "Fini"))
			{
				m_EditMode = EditMode.SelectCountry;
			}
			break;
		case EditMode.EditTrains:
			List<MapBoard.RailWay> RwList = m_map.GetRailWays();
			// The box is 60 pixels tall per rail, plus one slot for the Fini button.
			GUI.Box(new Rect(0,0,200,(RwList.Count + 1)*60), string.Empty);
			if(GUI.Button(new Rect(10,10,180,40), "Fini"))
			{
				m_EditMode = EditMode.SelectCountry;
			}
			for (int i = 0; i < RwList.Count; i++)
			{
				// Rail buttons are stacked 50 pixels apart below Fini: Rail 1 at y 60, Rail 2 at y
				// 110.
				if(GUI.Button(new Rect(10,10+50*(i+1),180,40), "Rail " + (i + 1)))
				{
					m_nEditRw = i;
					m_EditMode = EditMode.EditRw;
					SelectRw(true);
				}	
			}

			break;
		case EditMode.EditRw:
			GUI.Box(new Rect(0,0,200,400), string.Empty);
			if(GUI.Button(new Rect(10,10,180,40), "Fini"))
			{
				// The railway colours are cleared before leaving, because SelectRw reads
				// m_nEditRw, which still points at this rail.
				SelectRw(false);
				m_EditMode = EditMode.EditTrains;
			}
			if(GUI.Button(new Rect(10,60,180,40), "Gare Depart"))
			{
				m_EditMode = EditMode.EditRwStationStart;
			}
			if(GUI.Button(new Rect(10,110,180,40), "Gare Fin"))
			{
				m_EditMode = EditMode.EditRwStationEnd;
			}
			if(GUI.Button(new Rect(10,160,180,40), "Traverse"))
			{
				m_EditMode = EditMode.EditRwPassage;
			}
			GUI.Label(new Rect(10,210,180,180), "En rouge le depart, en bleu l'arrivÃ©e et en vert les pays traversÃ© (sens important pour enchainement des troncons)");
			break;
		}
	}

	/// <summary>
	/// Converts a screen position to map coordinates through the pinch manager when it exists;
	/// otherwise the position is returned unchanged.
	/// </summary>
	public Vector2 GetMapInputPos(Vector2 input)
	{
		if(m_PinchManager != null)
		{
			return m_PinchManager.GetMapInputPos(input);
		}
		return input;
	}
}
