using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

public class MapBoard : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// Stores the map filename.
	/// </summary>
	public string m_sLoadFile = string.Empty;

	/// <summary>
	/// Stores the starting configs.
	/// </summary>
	public string m_sConfigFilePrefix = string.Empty;

	/// <summary>
	/// Stores the m_ bIs intro.
	/// </summary>
	public bool m_bIsIntro = true;

	/// <summary>
	/// Stores the border color of northern half of the map
	/// </summary>
	public static Color COLORNORTHRAIL = new Color(40.0f/255.0f,160.0f/255.0f,195.0f/255.0f,0.5f);

	/// <summary>
	/// Stores the armyflag prefab.
	/// </summary>
	public PackedSprite ArmyflagPrefab;

	/// <summary>
	/// Stores the m_ army color.
	/// </summary>
	public Color[] m_ArmyColor;

	/// <summary>
	/// Stores the back ground map.
	/// </summary>
	public GameObject BackGroundMap;

	/// <summary>
	/// Stores the m_ RW spline array.
	/// </summary>
	public SplineController[] m_RWSplineArray;

	/// <summary>
	/// Stores the high light rail array.
	/// </summary>
	public PackedSprite[] HighLightRailArray;

	/// <summary>
	/// Stores whether the rails not owned by a side are shown in the neutral color.
	/// </summary>
	public bool m_bColorNeutralRail = false;

	/// <summary>
	/// List of <see cref="Country" /> stores all the available countries.
	/// </summary>
	public List<Country> m_CountryList = new List<Country>();

	/// <summary>
	/// Stores the list of <see cref="RailWay" />.
	/// </summary>
	private List<RailWay> m_RailWayList = new List<RailWay>();

	/// <summary>
	/// Stores the list of the map event contained in the selected map.
	/// </summary>
	private List<MapEvent> m_MapEvent = new List<MapEvent>();

	/// <summary>
	/// Stores the rail station count.
	/// </summary>
	private int m_nRailStationCount = 5;
	#endregion




	/// <summary>
	/// RailWay Descriptor
	/// </summary>
	public struct RailWay
	{
		public MapBoard.RailWayCountry [] CountryArray;
		public float fRailTime;
	}

	public struct RailWayCountry
	{
		public int nId;
		public float fTime;
	}
	#region Method


	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		if (m_RWSplineArray != null)
		{
			for (int i=0; i<m_RWSplineArray.Length;++i)
			{
				m_RWSplineArray[i].Init();
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{

	}

	/// <summary>
	/// Inits the specified file name.
	/// </summary>
	/// <param name="sFileName">Name of the file.</param>
	public void Init(string sFileName)
	{
		if (sFileName == string.Empty)
		{
			sFileName = m_sLoadFile;
		}
		LoadFile(sFileName);
		ComputeRailStationCount();
	}

	/// <summary>
	/// Gets the name of the config file.
	/// </summary>
	/// <returns>The config file name.</returns>
	/// <param name="nStartConfig">N start config.</param>
	public string GetConfigFileName( int nStartConfig )
	{
		string sFileName=string.Empty;

		if (m_sConfigFilePrefix==string.Empty)
		{
			// With no prefix the start config is offset from 1861, so config 0 loads
			// "Map/MapSave_1861" and config 2 loads "Map/MapSave_1863".
			sFileName = "Map/MapSave_" + (1861+nStartConfig);
		}
		else
		{
			sFileName = m_sConfigFilePrefix + nStartConfig;
		}
		return sFileName;
	}
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		// clear memory
		if (m_CountryList != null)
		{
			m_CountryList.Clear();
			m_CountryList = null;
		}

		if (m_RailWayList != null)
		{
			m_RailWayList.Clear();
			m_RailWayList = null;
		}

		if (m_MapEvent != null)
		{
			m_MapEvent.Clear();
			m_MapEvent = null;
		}


		if (HighLightRailArray != null)
		{
			for (int i=0;i<HighLightRailArray.Length;++i)
			{
				HighLightRailArray[i] = null;
			}
			HighLightRailArray = null;
		}
	}

	/// <summary>
	/// Loads the file.
	/// </summary>
	/// <returns><c>true</c>, if file was loaded, <c>false</c> otherwise.</returns>
	/// <param name="sFileName">Name of the file.</param>
	public bool LoadFile(string sFileName)
	{
		bool bSucess = true;
		string sFileContent = Tools.LoadTextFile(sFileName,".xml",ref bSucess);
		// An empty or unreadable file returns false and leaves the lists as they were; sections
		// are matched by element name without regard to case.
		if (sFileContent != string.Empty)
		{
			StringReader srr = new StringReader (sFileContent);
			XmlReader xr = XmlReader.Create(srr);
			// set customNode 
			while (xr.Read())
			{
				// only react on nodes
				if (xr.NodeType != XmlNodeType.Element)
					continue;
				// find our custom node
				switch (xr.Name.ToUpper())
				{
				case "COLORS" : 
					ReadColors(ref xr);
					break;
				case "COUNTRY":
					CountryInfos cIn = new CountryInfos();
					cIn.ReadFromXml(ref xr);
					Country c = new Country(cIn,ArmyflagPrefab,BackGroundMap.transform);
					// init the Z coordinates for flag
					Vector3 vLocalPosition = c.m_Sprite.gameObject.transform.localPosition;
					// Flags are moved to z -10 so they draw in front of the background map.
					vLocalPosition.z = -10.0f;
					c.m_Sprite.gameObject.transform.localPosition = vLocalPosition;
					m_CountryList.Add(c);
					break;
				
				case "RAILWAY":
					RailWay r = ReadRailWayFromXml(ref xr);
					m_RailWayList.Add(r);
					break;
				case "MAPEVENT":
					MapEvent me = new MapEvent();
					me.m_ParentGameObject = BackGroundMap;
					me.ReadMapEventFromXml(ref xr);
					m_MapEvent.Add(me);
					break;
				}
			}
			return true;
		}
		return false;
	}

	public void ReadColors(ref XmlReader xr)
	{
		int nIndex = 0;
		while (xr.Read())
		{
			// only react on nodes
			if (xr.NodeType == XmlNodeType.Element)
			{
				// find our custom node
				if (xr.Name.ToUpper() == "COLOR")
				{
					float r = Tools.GetXmlFloatAttribute(xr,"r",0.0f);
					float g = Tools.GetXmlFloatAttribute(xr,"g",0.0f);
					float b = Tools.GetXmlFloatAttribute(xr,"b",0.0f);
					bool bNorthRail = Tools.GetXmlBoolAttribute(xr,"NorthRail",false);
					if (bNorthRail == true)
					{
						COLORNORTHRAIL = new Color(r,g,b);
					}
					else
					{
						// Colours that are not NorthRail fill COUNTRYCOLORARRAY in file order,
						// growing the array as needed, so the order of COLOR elements sets each
						// index.
						if(Country.COUNTRYCOLORARRAY.Length<=nIndex)
						{
							Array.Resize(ref Country.COUNTRYCOLORARRAY,nIndex+1);
						}
						Country.COUNTRYCOLORARRAY[nIndex] = new Color(r,g,b);
						nIndex++;
					}
				}
			}
			else if (xr.NodeType == XmlNodeType.EndElement)
			{
				// break when reaching the end of  the Colors node
				if (xr.Name.ToUpper() == "COLORS")
					break;
			}
		}
	}
	/// <summary>
	/// Saves the file.
	/// </summary>
	/// <returns><c>true</c>, if file was saved, <c>false</c> otherwise.</returns>
	/// <param name="sFileName">Name of the file.</param>
	public bool SaveFile(string sFileName)
	{
		// Beside Assets/, where LoadFile finds a board file before the one in Resources.
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		settings.IndentChars = "\t";
		settings.Encoding = new System.Text.UTF8Encoding(false);
		string sPath = Application.dataPath + "/../" + sFileName + ".xml";
		Directory.CreateDirectory(Path.GetDirectoryName(sPath));
		using (XmlWriter xw = XmlWriter.Create(sPath, settings))
		{
			xw.WriteStartElement("Map");
			xw.WriteStartElement("Colors");
			WriteColor(xw, COLORNORTHRAIL, true);
			foreach (Color color in Country.COUNTRYCOLORARRAY)
				WriteColor(xw, color, false);
			xw.WriteEndElement();
			foreach (Country c in m_CountryList)
				c.m_Infos.WriteToXml(xw);
			foreach (RailWay rw in m_RailWayList)
			{
				xw.WriteStartElement("RailWay");
				xw.WriteAttributeString("stepCount", XmlConvert.ToString(rw.CountryArray.Length));
				xw.WriteAttributeString("RailTime", XmlConvert.ToString(rw.fRailTime));
				xw.WriteStartElement("RWSTEP_ARRAY");
				foreach (RailWayCountry step in rw.CountryArray)
				{
					xw.WriteStartElement("STP");
					xw.WriteAttributeString("nId", XmlConvert.ToString(step.nId));
					xw.WriteAttributeString("fTime", XmlConvert.ToString(step.fTime));
					xw.WriteEndElement();
				}
				xw.WriteEndElement();
				xw.WriteEndElement();
			}
			foreach (MapEvent me in m_MapEvent)
				me.WriteMapEventToXml(xw);
			xw.WriteEndElement();
		}
		return true;
	}

	private static void WriteColor(XmlWriter xw, Color color, bool bNorthRail)
	{
		xw.WriteStartElement("Color");
		xw.WriteAttributeString("r", XmlConvert.ToString(color.r));
		xw.WriteAttributeString("g", XmlConvert.ToString(color.g));
		xw.WriteAttributeString("b", XmlConvert.ToString(color.b));
		if (bNorthRail)
			xw.WriteAttributeString("NorthRail", "true");
		xw.WriteEndElement();
	}

	/// <summary>
	/// Reads the rail way from xml.
	/// </summary>
	/// <returns>The rail way from xml.</returns>
	/// <param name="xr">Xr.</param>
	public RailWay ReadRailWayFromXml(ref XmlReader xr)
	{
		// now we found a RailWay
		RailWay oTempRailWay = new RailWay();
		// stepCount is required and sizes the step array; if fewer STP elements follow, the rest
		// of the array keeps default entries with nId 0 and fTime 0.
		int nNodesInRailWay = int.Parse(xr.GetAttribute("stepCount"));
		oTempRailWay.fRailTime  = Tools.GetXmlFloatAttribute(xr,"RailTime",-1.0f);
		// read all RailWay countries
		if(Tools.FindStartElement("RWSTEP_ARRAY",ref xr))
		{
			// CountryArray stays null when RWSTEP_ARRAY is missing, and the station code below
			// would then fail on it.
			oTempRailWay.CountryArray = new RailWayCountry[nNodesInRailWay];
			for (int nIndex = 0; nIndex < nNodesInRailWay ; nIndex++)
			{
				oTempRailWay.CountryArray[nIndex] =new RailWayCountry();
				if(!Tools.FindStartElement("STP",ref xr))
				{
					Debug.LogError ("Error in XML File, can't find expected STP");
					break;
				}
				// read country id
				oTempRailWay.CountryArray[nIndex].nId = int.Parse(xr.GetAttribute("nId"));
				oTempRailWay.CountryArray[nIndex].fTime  = Tools.GetXmlFloatAttribute(xr,"fTime",-1.0f);

			}
		}
			
		// Find next EndElement
		while (xr.Read())
		{
			if((xr.Name.ToUpper() == "RAILWAY")&&(xr.NodeType == XmlNodeType.EndElement))
			{
				break;
			}
		}
		return oTempRailWay;

	}
	/// <summary>
	/// Gets the country.
	/// </summary>
	/// <returns>The country.</returns>
	/// <param name="nId">N identifier.</param>
	public Country GetCountry( int nId)
	{
		foreach (Country C in m_CountryList)
		{
			if (C.m_Infos.m_nId == nId)
			{
				return C;
			}
		}
		return null;
	}

	public Country GetCountryByPos(Vector2 vPos)
	{
		foreach (Country C in m_CountryList)
		{
			Rect rFlat = new Rect(C.m_Sprite.transform.localPosition.x - C.m_Sprite.width/2.0f,
			                  	( C.m_Sprite.transform.localPosition.y - C.m_Sprite.height/2.0f),
			                  	C.m_Sprite.width,
			                  	C.m_Sprite.height);
			if (rFlat.Contains(vPos))
			{
				// The position is made relative to the sprite's lower-left corner before the
				// per-pixel check, so overlapping rectangles are resolved by texture.
				Vector2 vInTextPos = vPos - new Vector2(rFlat.x,rFlat.y);
				if (C.IsInTexture(vInTextPos))
					return C;
			}
		}
		return null;
	}

	public void ComputeRailStationCount()
	{
		m_nRailStationCount = 0;

		List<int> cntryStationId = new List<int>();

		foreach (RailWay rw in m_RailWayList)
		{
			// Only the first and last steps of a railway are stations; each country is counted
			// once even when several railways end there.
			Country Source = GetCountry(rw.CountryArray[0].nId);
			Country FinalDest = GetCountry(rw.CountryArray[rw.CountryArray.Length-1].nId);
			Source.m_Infos.m_bIsRailStation = true;
			FinalDest.m_Infos.m_bIsRailStation = true;

			if (cntryStationId.IndexOf(Source.m_Infos.m_nId)==-1)
			{
				cntryStationId.Add(Source.m_Infos.m_nId);
				m_nRailStationCount ++;
			}
			if (cntryStationId.IndexOf(FinalDest.m_Infos.m_nId)==-1)
			{
				cntryStationId.Add(FinalDest.m_Infos.m_nId);
				m_nRailStationCount ++;
			}
		}
	}

	public void ShowHideAllCountry(bool bShow,bool bUpdateFlags)
	{
		foreach (Country C in m_CountryList)
		{
			C.ShowHide(bShow);
			if (bUpdateFlags) C.ShowFlag(bShow);	
		}
	}

	/// <summary>
	/// Gets the rail ways.
	/// </summary>
	/// <returns>The rail ways.</returns>
	public List<RailWay> GetRailWays()
	{
		return m_RailWayList;
	}
	/// <summary>
	/// Gets the rail way.
	/// </summary>
	/// <returns>The rail way.</returns>
	/// <param name="nId">N identifier.</param>
    public RailWay GetRailWay(int nId)
    {
        return m_RailWayList[nId];
    }
	/// <summary>
	/// Hides the rail way.
	/// </summary>
	public void HideRailWay()
	{
		if (HighLightRailArray == null)
			return;
		
		for (int i=0;i<HighLightRailArray.Length;++i)
		{
			if (HighLightRailArray[i] != null)
			{
				if(m_bColorNeutralRail == true)
				{
					HighLightRailArray[i].SetColor(m_ArmyColor[(int) ARMY_SIDE.AS_Neutral]);
					HighLightRailArray[i].gameObject.SetActiveRecursively(true);
				}
				else
				{
					HighLightRailArray[i].gameObject.SetActiveRecursively(false);
				}
			}
		}
	}

    public void DisableMapEvent(int nMask)
    {
        MapEvent[] MEvtArrayCopy = m_MapEvent.ToArray();
        // Only the first three events can be disabled; bit n of nMask selects event n, and the
        // loop stops early once every set bit has been cleared.
        for (int nIndex = 0; (nMask != 0) && (nIndex < 3); nMask=(nMask & (~(1 << (nIndex & 31)))), nIndex++)
        {
            if ((nMask & (1 << (nIndex))) != 0)
                MEvtArrayCopy[nIndex].DisableMapEvent();
        }
    }

	public void FlagMapEventCountry(int nEvent)
	{
		MapEvent[] MEvtArrayCopy = m_MapEvent.ToArray();
		
		// flagged all country
		for (int nCountryIndex = 0;nCountryIndex < MEvtArrayCopy[nEvent].CountryIdArray.Length; nCountryIndex++)
		{
			GetCountry(MEvtArrayCopy[nEvent].CountryIdArray[nCountryIndex]).m_Infos.m_bIsRailStation = true;
		}
	}

    public MapEvent[] GetEventArray()
    {
        return m_MapEvent.ToArray();
    }
	/// <summary>
	/// Determines whether this instance has train the specified As.
	/// </summary>
	/// <returns><c>true</c> if this instance has train the specified As; otherwise, <c>false</c>.</returns>
	/// <param name="As">As.</param>
	public bool HasTrain(ARMY_SIDE As)
	{		
		foreach (RailWay rw in m_RailWayList)
		{
			Country Source        = GetCountry(rw.CountryArray[0].nId);
			Country FinalDest     = GetCountry(rw.CountryArray[rw.CountryArray.Length-1].nId);
			
			if ((Source.m_Infos.m_ArmySide == As) && (FinalDest.m_Infos.m_ArmySide == As))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Gets the rail stationCount.
	/// </summary>
	/// <returns>The rail station count.</returns>
	/// <param name="As">As.</param>
	public int GetRailStationCount( ARMY_SIDE As )
	{		
		int cntryStationCount = 0;
		List<int> cntryStationId = new List<int>();
		
		foreach (RailWay rw in m_RailWayList)
		{
			Country Source        = GetCountry(rw.CountryArray[0].nId);
			Country FinalDest     = GetCountry(rw.CountryArray[rw.CountryArray.Length-1].nId);
			
			if ((Source.m_Infos.m_ArmySide == As) && (FinalDest.m_Infos.m_ArmySide == As))
			{
				if (cntryStationId.IndexOf(Source.m_Infos.m_nId)==-1)
				{
					cntryStationId.Add(Source.m_Infos.m_nId);
					cntryStationCount ++;
				}
				
				if (cntryStationId.IndexOf(FinalDest.m_Infos.m_nId)==-1)
				{
					cntryStationId.Add(FinalDest.m_Infos.m_nId);
					cntryStationCount ++; 
				}
			}
		}
		
		return cntryStationCount;
 	}
	

	public int GetRailStationCountAbs ( ARMY_SIDE As )
	{		
		int cntryStationCount = 0;
		List<int> cntryStationId = new List<int>();
		
		foreach (RailWay rw in m_RailWayList)
		{
			Country Source        = GetCountry(rw.CountryArray[0].nId);
			Country FinalDest     = GetCountry(rw.CountryArray[rw.CountryArray.Length-1].nId);
			
			// Unlike GetRailStationCount, each end is counted by its own side, with no need for
			// the whole line to belong to As.
			if ((Source.m_Infos.m_ArmySide == As) && (cntryStationId.IndexOf(Source.m_Infos.m_nId)==-1))
			{
				cntryStationId.Add(Source.m_Infos.m_nId);
				cntryStationCount ++;
			}
			if ((FinalDest.m_Infos.m_ArmySide == As) && (cntryStationId.IndexOf(FinalDest.m_Infos.m_nId)==-1))
			{
				cntryStationId.Add(FinalDest.m_Infos.m_nId);
				cntryStationCount ++; 
			}
		}
		
		return cntryStationCount;
	}
	/// <summary>
	/// Determines whether this instance is rail station the specified nMapId As.
	/// </summary>
	/// <returns><c>true</c> if this instance is rail station the specified nMapId As; otherwise, <c>false</c>.</returns>
	/// <param name="nMapId">N map identifier.</param>
	/// <param name="As">As.</param>
	public bool IsRailStation(int nMapId, ARMY_SIDE As)
	{		
		Country C = GetCountry(nMapId);
			
		// For a non-neutral side, only stations held by the opposing side count; passing neutral
		// checks for any station.
		if (As != ARMY_SIDE.AS_Neutral)
		{
			if ((C.m_Infos.m_ArmySide == ARMY_SIDE.AS_Neutral)|| (C.m_Infos.m_ArmySide == As))
			{
				return false;
			}
		}
		
		foreach (RailWay rw in m_RailWayList)
		{
			if ((nMapId == rw.CountryArray[0].nId)
			    ||(nMapId == rw.CountryArray[rw.CountryArray.Length-1].nId))
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Gets the not own rail station.
	/// </summary>
	/// <returns>The not own rail station.</returns>
	/// <param name="As">As.</param>
	public int[] GetNotOwnRailStation(ARMY_SIDE As)
	{	
		MapInfo MapData = GameSingleton.Instance.GetMapInfo();
		List<int> nRailStationArray = new List<int>();
		
		List<int> cntryStationId = new List<int>();
		foreach (RailWay rw in m_RailWayList)
		{
			Country C1 = GetCountry(rw.CountryArray[0].nId);
			Country C2 = GetCountry(rw.CountryArray[rw.CountryArray.Length-1].nId);
			
			if (cntryStationId.IndexOf(C1.m_Infos.m_nId)==-1)
			{
				cntryStationId.Add(C1.m_Infos.m_nId);
				if (MapData.GetCountrySide(C1.m_Infos.m_nId) != As)
				{
					nRailStationArray.Add(C1.m_Infos.m_nId);
				}
			}
			
			if (cntryStationId.IndexOf(C2.m_Infos.m_nId)==-1)
			{
				cntryStationId.Add(C2.m_Infos.m_nId);
				if (MapData.GetCountrySide(C2.m_Infos.m_nId) != As)
				{
					nRailStationArray.Add(C2.m_Infos.m_nId);
				}					
			}
		}
		
		return nRailStationArray.ToArray();
	}
	
	public String CheckRailStationOwner()
	{
		int nTrainId=0;
		String sTrainWay=String.Empty;

		foreach (RailWay rw in m_RailWayList)
		{
				// Builds entries joined by '#', each "id;owned;side", for example "0;1;1#1;0;0".
				// An entry holds only the id when there is no highlight sprite for it.
				sTrainWay += (nTrainId != 0 ? "#" : string.Empty)+nTrainId+";";
                if ((HighLightRailArray != null) && (HighLightRailArray.Length > nTrainId) && (HighLightRailArray[nTrainId] != null))
                {
                    Country Source = GetCountry(rw.CountryArray[0].nId);
                    Country FinalDest = GetCountry(rw.CountryArray[rw.CountryArray.Length - 1].nId);
                    if ((Source.m_Infos.m_ArmySide == FinalDest.m_Infos.m_ArmySide)&&(FinalDest.m_Infos.m_ArmySide != ARMY_SIDE.AS_Neutral))
                    {
						HighLightRailArray[nTrainId].SetColor (( Source.m_Infos.m_ArmySide == ARMY_SIDE.AS_North) ? COLORNORTHRAIL:Country.COUNTRYCOLORARRAY[(int) ARMY_SIDE.AS_South]);
                        HighLightRailArray[nTrainId].gameObject.SetActiveRecursively(true);
						sTrainWay += "1;"+((int) Source.m_Infos.m_ArmySide).ToString();
                    }
                    else
                    {
						if(m_bColorNeutralRail == true)
						{
							HighLightRailArray[nTrainId].SetColor(m_ArmyColor[(int) ARMY_SIDE.AS_Neutral]);
							HighLightRailArray[nTrainId].gameObject.SetActiveRecursively(true);
						}
						else
						{
							HighLightRailArray[nTrainId].gameObject.SetActiveRecursively(false);
						}
						sTrainWay += "0;"+((int) ARMY_SIDE.AS_Neutral).ToString();
                    }
                }
				nTrainId++;
		}

		return sTrainWay;
	}
	
	public void ShowHideRailway(int nRailWayId, bool bShow, int nSide)
	{
		if (bShow)
		{
			HighLightRailArray[nRailWayId].gameObject.SetActiveRecursively(true);
			HighLightRailArray[nRailWayId].SetColor ( nSide == (int) ARMY_SIDE.AS_North ? COLORNORTHRAIL:Country.COUNTRYCOLORARRAY[(int) ARMY_SIDE.AS_South]);
		}
		else
		{
			if(m_bColorNeutralRail == true)
			{
				HighLightRailArray[nRailWayId].SetColor(m_ArmyColor[(int) ARMY_SIDE.AS_Neutral]);
				HighLightRailArray[nRailWayId].gameObject.SetActiveRecursively(true);
			}
			else
			{
				HighLightRailArray[nRailWayId].gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	public void UpdateCountryHiding()
	{
		foreach (Country C in m_CountryList)
		{
			if (C.m_Infos.m_ArmySide == ARMY_SIDE.AS_Neutral)
			{
				C.ShowHide(false);
			}
			else
			{
				Color Col=C.m_Sprite.color;
				// Keeps the current colour but sets alpha to 0.8 for regions owned by a side,
				// while neutral regions are hidden.
				C.m_Sprite.SetColor(new Color(Col.r,Col.g,Col.b,0.8f));
			}
		}
	}
			
	public int[] Pathfinding( int nStart, int nEnd, ARMY_SIDE As, int PathPreference )
	{
		if(nStart == nEnd)
		{
			// Start equal to end gives an empty path, while an unreachable end or invalid start
			// gives null; callers have to tell the two apart.
			return (new int[0]);			
		}

		if (!IsValidCountry(nStart, As, PathPreference, 0.0f))
		{
			return null;
		}

		int i, j;
		
		Country[]	CountryArray	= m_CountryList.ToArray();
		int			nCountryCount	= CountryArray.Length;
		
		PathNode[]		pPathArray			= new PathNode[nCountryCount];
		List<int>	pOpenPathArray		= new List<int>();
		
		// Sets all nodes to the Minimum distance (no path)
		for (i = 0; i < nCountryCount; ++i)
		{
			// Index i is treated as a map id here and below, so this relies on country ids running
			// 0..count-1 in list order; -1 marks a node not reached yet.
			pPathArray[i].fDistance = (i==nStart)? 0 : -1;
			pPathArray[i].nPrevious = -1;
		}
		
		// We'll go through the open node list starting at the passed MapId
		pOpenPathArray.Add(nStart);
		
		bool bDone = false;
		
		while (!bDone)
		{
			// Copy the Path array into a temp array so we can iterate through and change the main one at the same time
			int[] PathArray = pOpenPathArray.ToArray();
			
			if (PathArray.Length == 0) break;
			
			// Clear out the open node list so it can be filled with new entries
			pOpenPathArray.Clear();
			
			// We're going to visit each node that is stored in the Path array
			for (i = 0; i < PathArray.Length; ++i)
			{
				// Get the country of this node so it is easier to work with
				Country	Cntry		= GetCountry(PathArray[i]);
				int nId = Cntry.m_Infos.m_nId;
				// CurrentDistance is how far away from the start this node is
				float fCurrentDistance			= pPathArray[nId].fDistance+1;
				// Each country has neighbourgs at which we can travel to
				for (j = 0; j < Cntry.m_Infos.m_nNeighbourgArray.Length; ++j)
				{
					// nCountry holds the Neighbourg country Id in question
					int nCountry = Cntry.m_Infos.m_nNeighbourgArray[j];
					// Drawn per neighbour so that equal-cost routes are picked at random, keeping
					// the route from always being the same.
					int FavorRandom = UnityEngine.Random.Range(0,2);
					// Is the country accessible so we can go there??
					bool IsValidCntry=  IsValidCountry(nCountry, As, PathPreference, fCurrentDistance);

					// .. If the country is accessible..
					if ( IsValidCntry)
					{
						// ComputeCost function
						float ExtraCost = 0;
						if (IsDangerousCountry(nCountry,As,PathPreference))
						{
							// A dangerous region counts as 1.1 steps and a treasure region as 0.9,
							// so with equal hop counts the safer or richer route wins.
							ExtraCost = 0.1f;
						}
						else if (IsTreasureCountry(nCountry))
						{
							ExtraCost = -0.1f;   
						}
						
						// If this neighbour hasn't been visited yet, or we can visit it faster
						// OR we can tell between two path
						if ((pPathArray[nCountry].fDistance == -1) ||
						    (pPathArray[nCountry].fDistance > (fCurrentDistance + ExtraCost)) ||
						   	((pPathArray[nCountry].fDistance == fCurrentDistance) && (FavorRandom == 1))
						    )
						{
							pPathArray[nCountry].fDistance	= fCurrentDistance + ExtraCost;
							pPathArray[nCountry].nPrevious = nId;
							pOpenPathArray.Add(nCountry);
							
							
							
							// The search stops as soon as the end is first reached or improved, so
							// the path found is not always the cheapest one once costs are
							// adjusted.
							if (nCountry == nEnd)
							{
								bDone = true;
								break;
							}
						}
					}
				}
				
				// If we're done, stop going through this list of nodes
				if (bDone)
				{
					break;
				}
			}
		}
		
		if (bDone)
		{
			
			List<int>		pMapIdPath  = new List<int>();
			int				nPathCountry = nEnd;
			
			// Walks back through nPrevious from the end; start has nPrevious -1 but the loop stops
			// on reaching it first. Example: start 3, end 7 via 5 gives [3,5,7].
			while (nPathCountry != nStart)
			{
				pMapIdPath.Add(nPathCountry);
				nPathCountry = pPathArray[nPathCountry].nPrevious;
			}
			
			pMapIdPath.Add(nStart);
			pMapIdPath.Reverse();
			
			return (pMapIdPath.ToArray());
		}
		
		return null;
	}
	/// <summary>
	/// Determines whether this instance is dangerous country the specified nId As PathPreference.
	/// </summary>
	/// <returns><c>true</c> if this instance is dangerous country the specified nId As PathPreference; otherwise, <c>false</c>.</returns>
	/// <param name="nId">N identifier.</param>
	/// <param name="As">As.</param>
	/// <param name="PathPreference">Path preference.</param>
	public bool IsDangerousCountry(int nId, ARMY_SIDE As, int PathPreference)
	{
		if((PathPreference & ((int) PathFind.BIT_AVOID_ENEMIES|(int) PathFind.BIT_AVOID_ALLIES)) != 0)
		{
			MapInfo MapData 		= GameSingleton.Instance.GetMapInfo();
			Country Cntry			= GetCountry(nId);
			int nArmyIndex = -1;
			// A region is dangerous when any neighbour holds an army of a side other than neutral
			// and other than As; it is only checked when one of the avoid bits is set.
			foreach (int nCountry in Cntry.m_Infos.m_nNeighbourgArray)
			{
				ARMY_SIDE NeighbourgArmySide;
				NeighbourgArmySide = MapData.GetArmyOnMapId(nCountry,ref nArmyIndex);
				if ((NeighbourgArmySide != ARMY_SIDE.AS_Neutral)&&(NeighbourgArmySide != As))
				{
				    return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Determines whether this instance is valid country the specified nMapId As PathPreference fDist.
	/// </summary>
	/// <returns><c>true</c> if this instance is valid country the specified nMapId As PathPreference fDist; otherwise, <c>false</c>.</returns>
	/// <param name="nMapId">N map identifier.</param>
	/// <param name="As">As.</param>
	/// <param name="PathPreference">Path preference.</param>
	/// <param name="fDist">F distance.</param>
	public bool IsValidCountry(int nMapId, ARMY_SIDE As, int PathPreference, float fDist)
	{
		MapInfo MapData 	= GameSingleton.Instance.GetMapInfo();
		int nArmyIndex = -1;
		ARMY_SIDE ArmySide = MapData.GetArmyOnMapId(nMapId,ref nArmyIndex);
		
		if (ArmySide != ARMY_SIDE.AS_Neutral)
		{
			int nArmySize = MapData.ArmyArray[nArmyIndex].GetArmySize();
			
			// Contains Enemy
			if ((ArmySide != As) && ((PathPreference & ((int) PathFind.BIT_AVOID_ENEMIES)) != 0))
			{
				return false;
			}
			
			// Contains Friend
			if (ArmySide == As)
			{
				// A friendly region can only be entered when BIT_FRIENDLY_IF_LOCAL is set and the
				// army there is not of size 2.
				if ( ((PathPreference & ((int) PathFind.BIT_FRIENDLY_IF_LOCAL)) == 0) || (nArmySize == 2) )
				{
					return false;
				}
			}
		}
		
		// Contains Dangerous Neighbourg
		if (((PathPreference & ((int) PathFind.BIT_AVOID_DANGEROUS)) != 0) && ((fDist == 0) && (IsDangerousCountry(nMapId,As,PathPreference))))
		{
			return false;
		}		

		return true;
	}

	public float GetCountryRailTime (int nId, RailWay Rw)
	{
		// An fTime of -1 means the step gives no time of its own, so the country's default rail
		// time is used.
		if (Rw.CountryArray[nId].fTime != -1)
		{
			return Rw.CountryArray[nId].fTime;
		}
		else
		{
			Country Source = GetCountry(Rw.CountryArray[nId].nId);
			return Source.m_Infos.m_fRailWayTime;
		}
	}

	public bool IsTreasureCountry(int nId)
	{
		MapInfo MapData 		= GameSingleton.Instance.GetMapInfo();
		return MapData.IsTreasureCtry(nId);
	}
	#endregion
}
