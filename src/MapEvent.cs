using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;


// This class associated Map Ctrl events is used to manage Map Ctrl events of the game environment
// In a single player game, only 1 players can play independent.
// In a multiplayer game, 2 players can play independently or in competition
[Serializable]
public class MapInfo : ISerializable
{
    public const float fDefaultBattleSpeed = 0.6f;
    
    /// <summary>
    /// nMultiMask is two bits wide and nMultiShift places it at bits 4 and 5 of nEnvironmentMask.
    /// Those two bits hold the MultiMode value and not single map events.
    /// </summary>
    public const    int  nMultiMask      = 3; //Bit 4 and 5
    public const    int  nMultiShift     = 4;

    // ArmyArray = List of units Armies
    public ArmyInfo [] ArmyArray;

    // nArmyCount = Armies count of armies
    public int    nArmyCount = 2;

	// nDate = integer who presents time in day from the first day in war.
    [XmlAttribute]
    public int    nDate;
    
    [XmlAttribute]
    public int    nStartDate; //Store date start, for computing days of war
   
    [XmlAttribute]
    public ARMY_SIDE nSideTurn;

    // nEnvironmentMask = Map events activated
    [XmlAttribute]
    public int    nEnvironmentMask;
    
    // nMeteoMapId = Current meteo map identifier
    [XmlAttribute]
    public int    nMeteoMapId;

    // nNorthBonusMask = North player bonus brought
    [XmlAttribute]
    public int    nNorthBonusMask;
    
    // nSouthBonusMask = South player bonus brought
    [XmlAttribute]
    public int    nSouthBonusMask;

    // nNorthGold = North player gold
    [XmlAttribute]
    public int    nNorthGold;
    
    // nSouthGold = South player gold
    [XmlAttribute]
    public int    nSouthGold;

    // NorthCtrl = North player controller type.
    [XmlAttribute]
    public ControllerMode NorthCtrl;
    
    // SouthCtrl = South player controller type.
    [XmlAttribute]
    public ControllerMode SouthCtrl;
    
    // PlayerCtrl = Identify IA party controlling
    [XmlAttribute]
    public ControllerMode PlayerCtrl;

    // NorthDifficulty = North player difficulty level
    [XmlAttribute]
    public GameDifficulty NorthDifficulty;
    
    // SouthDifficulty = South player difficulty level.
    [XmlAttribute]
    public GameDifficulty SouthDifficulty;

    //OccupiedCountryList = List of occupied countries
    public List<OccupiedCountry> OccupiedCountryList = new List<OccupiedCountry>();
    
    //nShowHelpMask = List for help pages availables.
    //			One bit only in this mask indicats will be available.
    [XmlAttribute]
    public int    nShowHelpMask;
    
    //bIsTrainMove = Indicate if armies are in movement for Train mission.
    //		Case Map Event "EATrain" is activated.
    [XmlAttribute]
    public bool   bIsTrainMove;
    
    [XmlAttribute]
    public string sSaveDate;
    
    // playerInfoArray = Array of player information
    public PlayerInfo[]  playerInfoArray;
    
    // TreasureInfoArray = Array of Treasure pattern us on current map
    public TreasureInfo[] TreasureInfoArray;
    
    // fBattleSpeed = Value in [0, 1] scope
    [XmlAttribute]
    public float fBattleSpeed;
    
    // UnitMoveArray = Number of tiles units moved - Index 0 is North and 1 is South
    [XmlAttribute]
    public int[] UnitMoveArray;

    // Array for treasure counties
    public struct TreasurePool
    {
        public int[]       nGoldArray;
        public int[]       nCtryArray;
    };


    // MapInfo creation constructor
    public MapInfo( ) 
    {
        playerInfoArray = new PlayerInfo[2];
        UnitMoveArray = new int[2];
        // Reset loops over UnitMoveArray and fills playerInfoArray, so both arrays have to be
        // created before this call.
        Reset( );
        // 63 sets the six lowest bits, so each help page indexed 0 to 5 starts out shown.
        nShowHelpMask = 63;
    }

    // MapInfo serialization methods
    public MapInfo(SerializationInfo info, StreamingContext ctxt) : this()
    {
        // Any missing key stops reading at that point. The fields that follow keep the values of a
        // new map and no error is raised.
        try
        {
            ArmyArray           = (ArmyInfo[]) info.GetValue("ArmyArray",           typeof(ArmyInfo[]));
            nDate               = (int)        info.GetValue("Date",                typeof(int));
            nStartDate          = (int)        info.GetValue("StartDate",           typeof(int));
            nSideTurn           = (ARMY_SIDE)(int)  info.GetValue("SideTurn",       typeof(ARMY_SIDE));
            nEnvironmentMask    = (int)        info.GetValue("EnvironmentMask",     typeof(int));
            nMeteoMapId         = (int)        info.GetValue("MeteoMap",            typeof(int));
            nNorthBonusMask     = (int)        info.GetValue("NorthBonus",          typeof(int));
            nSouthBonusMask     = (int)        info.GetValue("SouthBonus",          typeof(int));
            nNorthGold          = (int)        info.GetValue("NorthGold",           typeof(int));
            nSouthGold          = (int)        info.GetValue("SouthGold",           typeof(int));
            NorthCtrl           = (ControllerMode)(int) info.GetValue("NorthCtrl",       typeof(ControllerMode));
            SouthCtrl           = (ControllerMode)(int) info.GetValue("SouthCtrl",       typeof(ControllerMode));
            PlayerCtrl          = (ControllerMode)(int) info.GetValue("PlayerCtrl",      typeof(ControllerMode));
            NorthDifficulty     = (GameDifficulty)(int) info.GetValue("NorthDifficulty", typeof(GameDifficulty));
            SouthDifficulty     = (GameDifficulty)(int) info.GetValue("SouthDifficulty", typeof(GameDifficulty));
            OccupiedCountryList = (List<OccupiedCountry>)info.GetValue("OccupiedList",   typeof(List<OccupiedCountry>));
            nShowHelpMask       = (int)        info.GetValue("ShowHelpMask",            typeof(int));
            bIsTrainMove        = (bool)       info.GetValue("TrainMove",               typeof(bool));
            sSaveDate           = (string)     info.GetValue("SaveDate",                typeof(string));
            playerInfoArray     = (PlayerInfo[])info.GetValue("PlayerInfoArray",        typeof(PlayerInfo[]));
            UnitMoveArray       = (int[])       info.GetValue("UnitMoveArray",          typeof(int[]));
            TreasureInfoArray   = (TreasureInfo[])info.GetValue("TreasureInfoArray",    typeof(TreasureInfo[]));
            fBattleSpeed        = (float)      info.GetValue("BattleSpeed",             typeof(float));
        }
        catch (SerializationException)
        {
        }
    }

    /// <summary>
    /// The string is ';'-separated: host flag, event mask, difficulty of the side not controlled by
    /// IA, difficulty of the other side, days of war, and a constant "false". The text begins with
    /// ';', so splitting it gives an empty first element.
    /// </summary>
    public string GetEncodedString()
    {
        string host = this.NorthCtrl != ControllerMode.Ctrl_IA ? "true" : "false";
        string retval = ";" + host + ";" + this.nEnvironmentMask;
        // When North is human, this writes NorthDifficulty first and then SouthDifficulty;
        // otherwise the order is reversed.
        retval += ";" + (this.NorthCtrl != ControllerMode.Ctrl_IA ? (int)this.NorthDifficulty : (int)this.SouthDifficulty);
        retval += ";" + (this.NorthCtrl == ControllerMode.Ctrl_IA ? (int)this.NorthDifficulty : (int)this.SouthDifficulty);
        retval += ";" + this.GetWarTime ();
        retval += ";" + "false";
        return retval;
    }

    //Apply server information on Map object
    public void ApplyServerInfo( ServerInfo info)
    {
        NorthCtrl = info.bJoinNordist ? ControllerMode.Ctrl_IA : ControllerMode.Ctrl_P1;
        SouthCtrl = info.bJoinNordist ? ControllerMode.Ctrl_P1 : ControllerMode.Ctrl_IA;
        nEnvironmentMask = info.nEventMask;

        // The start date goes to the game context and not to nStartDate, so GetWarTime on this
        // object does not reflect it.
        GameSingleton.Instance.gameContext.m_nStartDate = info.nDate;

        // The server's difficulty goes to the side chosen by bJoinNordist and the client's
        // difficulty goes to the other side.
        NorthDifficulty = info.bJoinNordist ? (GameDifficulty)info.nServerDiff : (GameDifficulty)info.nClientDiff;
        SouthDifficulty = !info.bJoinNordist ? (GameDifficulty)info.nServerDiff : (GameDifficulty)info.nClientDiff;
    }
    
    //Set random Map events
    public static int GetRandomEnvironmentMask() 
    {
        int    nMask = 0;

        // The loop covers event indices 0 to 6. The two multiplayer event bits are never drawn, so
        // random events leave the multi-mode field at zero, and each remaining event is enabled
        // with a 1 in 2 chance.
        for(int i=0; i<7; i++)
        {
            MapEventInfo Mei = (MapEventInfo)i;
            if (Mei != MapEventInfo.Me_Multi_0 && Mei != MapEventInfo.Me_Multi_1 && UnityEngine.Random.Range(0,2) == 1)
                nMask |= 1<<(i & 31);
        }                
        return nMask;	
    }

    // Reset map info
    public void Reset(  ) 
    {
        NorthCtrl = ControllerMode.Ctrl_P1;
        SouthCtrl = ControllerMode.Ctrl_IA;
        PlayerCtrl = ControllerMode.Ctrl_Touch;
        // 71 is binary 1000111, which enables event bits 0, 1, 2 and 6 and leaves the multi-mode
        // bits 4 and 5 at zero.
        nEnvironmentMask = 71;
        NorthDifficulty = GameDifficulty.GDiff_Medium;
        SouthDifficulty = GameDifficulty.GDiff_Medium;
        bIsTrainMove = false;
        nMeteoMapId = -1;
        ResetPlayerInfo();
        TreasureInfoArray = null;
        fBattleSpeed = MapInfo.fDefaultBattleSpeed;
        for(int i=0 ; i<UnitMoveArray.Length ; ++i)
        {
            UnitMoveArray[i] = 0;
        }
    }

    // Reset Player information array
    public void ResetPlayerInfo()
    {
        if (playerInfoArray != null)
        {
            for (int i = 0; i < playerInfoArray.Length; ++i )
            {
                if( playerInfoArray[i] != null )
                    playerInfoArray[i].Reset();
                else
                    playerInfoArray[i] = new PlayerInfo();
            }
        }
    }

    // Method for serialization call
    public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("ArmyArray"       , ArmyArray);
        info.AddValue("Date"            , nDate);
        info.AddValue("StartDate"       , nStartDate);
        info.AddValue("SideTurn"        , nSideTurn);
        info.AddValue("EnvironmentMask" , nEnvironmentMask);
        info.AddValue("MeteoMap"        , nMeteoMapId);
        info.AddValue("NorthBonus"      , nNorthBonusMask);
        info.AddValue("SouthBonus"      , nSouthBonusMask);
        info.AddValue("NorthGold"       , nNorthGold);
        info.AddValue("SouthGold"       , nSouthGold);
        info.AddValue("NorthCtrl"       , NorthCtrl);
        info.AddValue("SouthCtrl"       , SouthCtrl);
        info.AddValue("PlayerCtrl"      , PlayerCtrl);
        info.AddValue("NorthDifficulty" , NorthDifficulty);
        info.AddValue("SouthDifficulty" , SouthDifficulty);
        info.AddValue("OccupiedList"    , OccupiedCountryList);
        info.AddValue("ShowHelpMask"    , nShowHelpMask);
        info.AddValue("TrainMove"       , bIsTrainMove);
        info.AddValue("SaveDate"        , sSaveDate);
        info.AddValue("PlayerInfoArray" , playerInfoArray);
        info.AddValue("TreasureInfoArray",TreasureInfoArray);
        info.AddValue("BattleSpeed"     , fBattleSpeed);
        info.AddValue("UnitMoveArray"   , UnitMoveArray);
    }

    // Method for serialization call
    public void PrintXml( ) 
    {
        XmlSerializer Serializer = new XmlSerializer(typeof(MapInfo));
        StringWriter writer = new StringWriter();
        Serializer.Serialize(writer, this);
        string serializedXML = writer.ToString();

        Debug.Log("##### serializedXML : " + serializedXML);
    }       

    // Debug print method
    public void DebugPrint( ) 
    {
        Debug.Log("### ArmyArray"           );
        if (ArmyArray!=null)
        {
            for (int i = 0; i < ArmyArray.Length; ++i)
                ArmyArray[i].DebugPrint();
        }

        Debug.Log("### Date : "             + nDate             );
        Debug.Log("### SideTurn : "         + nSideTurn         );
        Debug.Log("### EnvironmentMask : "  + nEnvironmentMask  );
        Debug.Log("### MeteoMap : "         + nMeteoMapId       );
        Debug.Log("### NorthCtrl : "        + NorthCtrl         );
        Debug.Log("### SouthCtrl : "        + SouthCtrl         );
        Debug.Log("### NorthDifficulty : "  + NorthDifficulty   );
        Debug.Log("### SouthDifficulty : "  + SouthDifficulty   );
        
        Debug.Log("### OccupiedList "       );
        foreach ( OccupiedCountry oc in OccupiedCountryList )
        {
            Debug.Log("### Oc " + oc.nId + " ## " + oc.nSide);
        }                
    }
    
    // Debug print method
    public void DebugArmyPrint()
    {
        Debug.Log("### ArmyArray");
        if(ArmyArray!=null)
        {
            for(int i=0 ; i<ArmyArray.Length; ++i)
            {
                ArmyArray[i].DebugPrint();
            }
        }
    }

    public bool LoadFile ( string sFileName )
    {
       bool bFileExist = true;
       string sDataText = Tools.LoadTextFile(sFileName, ".xml", ref bFileExist);
       if(sDataText != string.Empty)
       {               
           StringReader theReader = new StringReader(sDataText);                       
           XmlReader xr = XmlReader.Create(theReader);
           while (xr.Read())
           {
               if (xr.NodeType == XmlNodeType.Element) 
               {                   
                    switch (xr.Name.ToUpper())
                    {
                         case "SAVE" : ReadDataFromXml(ref xr); break;
                    }
               }
           }
           theReader = null;

           return true;
        }
        return false;
    }

    // Read data from XML file
    public void ReadDataFromXml(ref XmlReader xr)
    {
        // Read attributes.
        nDate            = Int32.Parse( xr.GetAttribute ( "nDate"      ) );
        // A freshly loaded scenario begins with zero days of war, because GetWarTime returns nDate
        // - nStartDate.
        nStartDate       = nDate;
        nSideTurn        = ( (ARMY_SIDE) Enum.Parse(typeof(ARMY_SIDE), xr.GetAttribute( "nSideTurn"))  );
        nEnvironmentMask = Tools.GetXmlIntAttribute ( xr, "nEnvironment", nEnvironmentMask );
        nMeteoMapId      = Tools.GetXmlIntAttribute ( xr, "nMeteoMap"   , nMeteoMapId      );

        // Read North and South datas
        if( Tools.FindStartElement("NORTH", ref xr) )
        {
            nNorthBonusMask = Int32.Parse( xr.GetAttribute ( "nBonusMask" ) );
            nNorthGold      = Int32.Parse( xr.GetAttribute ( "nGold"      ) );
        }
        if( Tools.FindStartElement("SOUTH", ref xr) )
        {
            nSouthBonusMask = Int32.Parse( xr.GetAttribute ( "nBonusMask" ) );
            nSouthGold      = Int32.Parse( xr.GetAttribute ( "nGold"      ) );        
        }
        
        // Read Army Array
        if( Tools.FindStartElement ( "ARMYARRAY", ref xr) )
        {
            // The army array is grown by one entry for each ARMY element; reading stops at the
            // closing ARMYARRAY tag.
            ArmyArray = new ArmyInfo[0];
            
            while( xr.Read() )
            {
                if (xr.NodeType == XmlNodeType.Element)
                {
                    if( xr.Name.ToUpper() == "ARMY" )
                    {
                        int nPos = ArmyArray.Length;
                        Array.Resize ( ref ArmyArray, nPos + 1);
                        ArmyArray[nPos] = new ArmyInfo();
                        ArmyArray[nPos].ReadDataFromXml( ref xr );
                    }
                }
                else if (xr.NodeType == XmlNodeType.EndElement)
                {
                    if( xr.Name.ToUpper() == "ARMYARRAY" )
                    {
                        break;
                    }
                }
            }
        }
        
        // Read occupied countries
        if( Tools.FindStartElement ( "COUNTRYLIST", ref xr) )
        {
            OccupiedCountryList = new List<OccupiedCountry>();
            
            while( xr.Read() )
            {
                if (xr.NodeType == XmlNodeType.Element)
                {
                    if( xr.Name.ToUpper() == "COUNTRY" )
                    {
                        OccupiedCountry Oc = new OccupiedCountry();
                        Oc.nId   = Int32.Parse( xr.GetAttribute ( "nId"   ) );
                        Oc.nSide = ( (ARMY_SIDE) Enum.Parse(typeof(ARMY_SIDE), xr.GetAttribute( "nSide"))  );                        
                        OccupiedCountryList.Add( Oc );
                    }
                }
                else if (xr.NodeType == XmlNodeType.EndElement)
                {
                    if( xr.Name.ToUpper() == "COUNTRYLIST" )
                    {
                        break;
                    }
                }
            }
        }
        
        // Read Treasure Pool
        TreasurePool[] treasurePool = new TreasurePool[0];
        int nPoolId    = -1;
        int nTresureId = -1;
        int nCtryId    = -1;
        // Everything up to </SAVE> is scanned for pools. A TREASURE or CTRY element that comes
        // before any POOL element would index treasurePool[-1] and throw.
        while( xr.Read() )
        {
            if( xr.Name.ToUpper() == "SAVE" && xr.NodeType == XmlNodeType.EndElement)
            {
                break;
            }
            else if (xr.NodeType == XmlNodeType.Element)
            {
                switch (xr.Name.ToUpper())
                {
                    case "POOL" :
                        nPoolId++;
                        Array.Resize ( ref treasurePool, nPoolId + 1 );
                        treasurePool[nPoolId] = new TreasurePool(); 
                        treasurePool[nPoolId].nCtryArray = new int[0];
                        treasurePool[nPoolId].nGoldArray = new int[0];
                        // Treasure and country counters restart for every pool, so each pool's
                        // arrays are indexed from 0.
                        nTresureId = -1;
                        nCtryId    = -1;
                        break;
                    case "TREASURE" :
                        nTresureId++;
                        Array.Resize ( ref treasurePool[nPoolId].nGoldArray, nTresureId + 1 );
                        treasurePool[nPoolId].nGoldArray[nTresureId] = Tools.GetXmlIntAttribute ( xr, "value", 0 );
                        break;
                    case "CTRY" :
                        nCtryId++;
                        Array.Resize ( ref treasurePool[nPoolId].nCtryArray, nCtryId + 1 );
                        treasurePool[nPoolId].nCtryArray[nCtryId] = Tools.GetXmlIntAttribute ( xr, "value", 0 );
                        break;
                }
            }
        }
        
        // Assign random treasures
        if (treasurePool != null && IsEnvironmentInfoEnable(MapEventInfo.Me_treasure) )
        {
            for (int nPool=0; nPool < treasurePool.Length; ++nPool)
            {
                for(int i=0 ; i < treasurePool[nPool].nGoldArray.Length ; i++)
                {
                    int nMaxCtry = treasurePool[nPool].nCtryArray.Length;
                    // If a pool has more treasures than countries, the extra treasures are dropped
                    // without being placed.
                    if (nMaxCtry > 0)
                    {                
                        // A random country is taken without replacement: the last entry is swapped
                        // into the picked slot and the array shrinks by one. Example: with
                        // countries [4, 7, 9] and nRnd = 0, the treasure goes to 4 and the list
                        // becomes [9, 7].
                        int nRnd = UnityEngine.Random.Range(0, nMaxCtry);
                        int nPos = treasurePool[nPool].nCtryArray[ nRnd ];
                        
                        treasurePool[nPool].nCtryArray[ nRnd ] = treasurePool[nPool].nCtryArray[ nMaxCtry -1 ];
                        Array.Resize ( ref treasurePool[nPool].nCtryArray, nMaxCtry -1);
                        
                        int nTreasureInfosCount = 0;
                        // The treasure array is only ever appended to here. Treasures from an
                        // earlier load stay in place unless Reset has set the array to null.
                        if(TreasureInfoArray == null )
                        {
                            TreasureInfoArray = new TreasureInfo[ 1 ];
                        }
                        else
                        {
                            nTreasureInfosCount = TreasureInfoArray.Length;
                            Array.Resize(ref TreasureInfoArray, nTreasureInfosCount +1);
                        }
                        TreasureInfoArray[ nTreasureInfosCount ] = new TreasureInfo( treasurePool[nPool].nGoldArray[i], nPos);
                    }           
                }
                treasurePool[nPool].nCtryArray = null;
                treasurePool[nPool].nGoldArray = null;   
            }             
            treasurePool = null;
        }
    }

    // Set or Unset Map event information
    public void SetEnvironmentInfo(MapEventInfo Me, bool bIsEnable )
    {
        if (bIsEnable)
            nEnvironmentMask |=     1<<( ((int)Me) & 31 );
        else
            nEnvironmentMask &= ~(  1<<( ((int)Me) & 31 ) );
    }

    // Set operation mode  ( Multi player manual / auto )
    public void SetMultiMode( MultiMode mul )
    {
        // Wipe bit 4 and 5
        nEnvironmentMask &= ~(nMultiMask << nMultiShift);

        // Set bit 4 and 5 in operational mode
        nEnvironmentMask |=  ( (int)mul << nMultiShift);
    }

    // Get operation mode  ( Multi player manual / auto )
    public MultiMode GetMultiMode( )
    {
        // retrieve bit 4 and 5 in operational mode
        int nMul = (nEnvironmentMask & (nMultiMask << nMultiShift)) >> nMultiShift;
        // For example, a mask of 0x27 gives (0x27 & 0x30) >> 4 = 2.
        return (MultiMode) nMul;
    }

    public bool ToogleEnvironmentInfo(MapEventInfo Me)
    {
        bool retval = !IsEnvironmentInfoEnable(Me);

        if (retval)
            nEnvironmentMask |=     1<<( ((int)Me) & 31 );
        else
            nEnvironmentMask &= ~(  1<<( ((int)Me) & 31 ) );
            
        return retval;
    }
    
    public bool IsEnvironmentInfoEnable(MapEventInfo Me)
    {
        // Unlike the setters, this shifts without masking to 31. A MapEventInfo value of 32 or
        // more would wrap around to a low bit here.
        return ( (nEnvironmentMask & ( 1<<(int) Me ) ) != 0 );
    }
    
    public void SetControl(ARMY_SIDE As, ControllerMode CMode)
    {
        switch(As)
        {
            case ARMY_SIDE.AS_North : NorthCtrl = CMode; break;
            case ARMY_SIDE.AS_South : SouthCtrl = CMode; break;
            case ARMY_SIDE.AS_Neutral : PlayerCtrl = CMode; break;
        }
    }
    
    public ControllerMode ToogleControl(ARMY_SIDE As)
    {
        switch(As)
        {
            case ARMY_SIDE.AS_North : switch (NorthCtrl)
                                      {
                                          case ControllerMode.Ctrl_IA : NorthCtrl = ControllerMode.Ctrl_P1; break;
                                          case ControllerMode.Ctrl_P1 : NorthCtrl = ControllerMode.Ctrl_IA; break;
                                      } return NorthCtrl;
                                      
            case ARMY_SIDE.AS_South : switch (SouthCtrl)
                                      {
                                          case ControllerMode.Ctrl_IA : SouthCtrl = ControllerMode.Ctrl_P2; break;
                                          case ControllerMode.Ctrl_P2 : SouthCtrl = ControllerMode.Ctrl_IA; break;
                                      } return SouthCtrl;
            default:
                // Ctrl_Count is returned for Neutral or any other side. Controllers other than IA
                // and the matching player are returned unchanged.
                return ControllerMode.Ctrl_Count;
        }
    }
    
    public void SetDifficulty(ARMY_SIDE As, GameDifficulty Diff)
    {
        switch(As)
        {
            case ARMY_SIDE.AS_North : NorthDifficulty = Diff; break;
            case ARMY_SIDE.AS_South : SouthDifficulty = Diff; break;   
        }    
    }
    
    public GameDifficulty GetDifficulty(ARMY_SIDE As)
    {
        switch(As)
        {
            case ARMY_SIDE.AS_North : return NorthDifficulty; 
            case ARMY_SIDE.AS_South : return SouthDifficulty;   
        }        
        // GDiff_Count is returned when the side is neither North nor South.
        return GameDifficulty.GDiff_Count;
    }
    
    // A mini game is played only if ennemy is in Local or IA with manual
    public bool IsMiniGamesPlay()
    {
        return (! IsEnvironmentInfoEnable(MapEventInfo.Me_Automatic) );
    }
    
    public bool SetCountrySide(int nId, ARMY_SIDE As)
    {
        foreach ( OccupiedCountry oc in OccupiedCountryList )
        {
            if(oc.nId == nId)
            {
                // Returns false when the country already belongs to As, and true when the owner
                // changes or a new entry is added.
                if( oc.nSide == As)
                    return false;
                    
                oc.nSide = As; 
                return true;
            }
        }
        OccupiedCountry ocNew = new OccupiedCountry();
        ocNew.nId = nId;
        ocNew.nSide = As;                    
        OccupiedCountryList.Add(ocNew);
        return true;
    }
    
    public ARMY_SIDE  GetCountrySide(int nId)
    {
        foreach ( OccupiedCountry oc in OccupiedCountryList )
        {
            if(oc.nId == nId)
                return oc.nSide;
        }
        // A country not listed counts as neutral.
        return ARMY_SIDE.AS_Neutral;
    }

    // Test if a countryList is under a side control
    public bool HasArmyAcountry(ARMY_SIDE As)
    {
        foreach ( OccupiedCountry oc in OccupiedCountryList )
        {
            if(oc.nSide == As)
                return true;
        }
        return false;
    }
    
    public void SetWeatherMapId(int nId)
    {
        nMeteoMapId = nId;    
    }
    
    public int GetWeatherMapId()
    {
        return nMeteoMapId;    
    }
    
    /// <summary>
    /// The first army found on that map wins; nArmyId is left unchanged when no army is found.
    /// </summary>
    public ARMY_SIDE GetArmyOnMapId(int nMapId, ref int nArmyId)
    {
        for (int i=0; i<ArmyArray.Length; ++i)
        {
            if (ArmyArray[i].nMapId == nMapId)
            {
                nArmyId = i;
                return ArmyArray[i].nSide;
            }
        }
        return ARMY_SIDE.AS_Neutral;
    }
    
    public ARMY_SIDE GetArmyOnMapId(int nMapId)
    {
        for (int i=0; i<ArmyArray.Length; ++i)
        {
            if (ArmyArray[i].nMapId == nMapId)
            {
                return ArmyArray[i].nSide;
            }
        }
        return ARMY_SIDE.AS_Neutral;
    }
    
    public int GetOtherArmyOnMapId(int nMapId, int nId)
    {
        for (int i=0; i<ArmyArray.Length; ++i)
        {
            // nId is excluded so that an army is never matched with itself when a merge is
            // checked.
            if (ArmyArray[i].nMapId == nMapId && i != nId)
            {
                return i;
            }
        }
        return -1;
    }
    
    // Merge army in array, remove second army. 
    // If delete before first army, index of first army must be updated 
    public void MergeArmy(ref int nFirstId, int nMergedId)
    {
        // The army at nMergedId is folded into the army at nFirstId and then removed without
        // counting it as a death.
        ArmyInfo armyFrom = ArmyArray[nFirstId];
        ArmyInfo armyTo   = ArmyArray[nMergedId];

        armyFrom.MergeArmy( armyTo );
        DeleteArmy( nMergedId, false );  // False because it's not a death, all wths moved to remaing army.
        // Deleting an entry below nFirstId shifts it down by one. Example: nFirstId = 3 and
        // nMergedId = 1 leaves the kept army at index 2.
        if(nMergedId < nFirstId)
            nFirstId--;
    }

    // The army is dead, remove it from array
    public void DeleteArmy(int nId)
    {
        DeleteArmy( nId, true );
    }

    // Remove army in array, move all element after in array
    public void DeleteArmy(int nId, bool bDeath)
    {
        // Only a real death adds to the side's DeathArmy count, with nSide used as the index into
        // playerInfoArray.
        if (bDeath)
        {
            // Add kill count for this player
            AddPlayerInfo( (int) ArmyArray[nId].nSide, PlayerInfo.InfoType.DeathArmy, 1 );
        }

        // Every later army moves down one slot, so the army indices held by callers shift after
        // this point.
        for (int i = nId; i < ArmyArray.Length - 1; ++i)
        {
            ArmyArray[i] = ArmyArray[i + 1];
        }
        Array.Resize(ref ArmyArray, ArmyArray.Length - 1);
    }

    // Remove treasure in array
    public void DeleteTreasure(int nMapId)
    {
        if (TreasureInfoArray != null)
        {
            for (int i = 0; i < TreasureInfoArray.Length; ++i)
            { 
                if(TreasureInfoArray[i].nMapId == nMapId)
                {
                    // Removal swaps the last entry into slot i, so the order of treasures is not
                    // kept.
                    TreasureInfoArray[i] = TreasureInfoArray [ TreasureInfoArray.Length - 1 ];
                    Array.Resize(ref TreasureInfoArray, TreasureInfoArray.Length - 1);
                }
            }
        }
    }

    // Test if a treasure lies on the given map
    public bool IsTreasureCtry(int nMapId)
    {
        if (TreasureInfoArray != null)
        {
            for (int i = 0; i < TreasureInfoArray.Length; ++i)
            {
                if(TreasureInfoArray[i].nMapId == nMapId)
                {
                    return true;
                }
            }
        }
        return false;
    }


    // Get army ID
    public int GetArmyId(int nMapId)
    {
        for (int i=0; i<ArmyArray.Length; ++i)
        {
            if (ArmyArray[i].nMapId == nMapId)
            {
                return i;
            }
        }
        return -1;    
    }
    
    // Add army in array
    public void AddArmy(int nMapId, ARMY_SIDE As)
    {
        int nPos = ArmyArray.Length;
        Array.Resize ( ref ArmyArray, nPos + 1);
        ArmyArray[nPos]            = new ArmyInfo();
        ArmyArray[nPos].bAlreadyPlay = false;
        ArmyArray[nPos].nArt       = 2;
        ArmyArray[nPos].nInf       = 6;
        ArmyArray[nPos].nCav       = 3;
        ArmyArray[nPos].nMapId     = nMapId;
        ArmyArray[nPos].nSide      = As;
    }
    
    // Update Army reinforcement values
    public void UpdateArmy(int nArmyId, ArmyRegimentInfo RegInfo)
    {
        ArmyInfo ai = ArmyArray[nArmyId];
        ai.nArt = RegInfo.nArt;
        ai.nCav = RegInfo.nCav;
        ai.nInf = RegInfo.nInf;
    }
    
    // Add bonus for multiplayer only
    public bool AddBonus(ARMY_SIDE AS, ShopItemList Si, int nIncr)
    {
        // Each bonus occupies a bit field in the side's bonus mask: items 1 to 3 take two bits at
        // offsets 0, 3 and 6 with counts 0 to 3, items 4 and 5 take one bit at offsets 9 and 10
        // with count 0 or 1. ShopItemList values are 1-based, so nId = Si - 1 indexes these
        // tables; a value of 0 or above 5 goes out of range.
        int[] mask   = { 3, 3, 3, 1, 1 };
        int[] offset = { 0, 3, 6, 9, 10 };
        int   nCnt   = 0;
        int   nId = (int)Si - 1;
    
        if(AS == ARMY_SIDE.AS_North)
            nCnt = ( nNorthBonusMask & (  mask[ nId ] << offset[ nId ] ) ) >> offset[ nId ];
        else
            nCnt = ( nSouthBonusMask & (  mask[ nId ] << offset[ nId ] ) ) >> offset[ nId ];
    
        // A count changes only while it stays inside its field: raising needs nCnt below the field
        // maximum, lowering needs nCnt above zero. Example: item 1 at count 3 with nIncr = +1
        // returns false and leaves the mask as it is.
        if((nCnt < mask[nId]  && nIncr > 0) || (nCnt > 0 && nIncr < 0))
        {
            nCnt += nIncr;    
            if(AS == ARMY_SIDE.AS_North)
            {
                // The old field is cleared before the new count is ORed in, so the neighbouring
                // fields keep their bits. Example: count 2 for item 2 is written as 2 << 3 = 16.
                nNorthBonusMask &= ~(  mask[ nId ] << (offset[ nId ] & 31 ) );
                nNorthBonusMask |=     nCnt        << ( offset[ nId ] & 31 );
            }
            else
            {
                nSouthBonusMask &= ~(  mask[ nId ] << ( offset[ nId ] & 31 ) );
                nSouthBonusMask |=     nCnt        << ( offset[ nId ] & 31 );
            }
            return true;
        }
        return false;
    }
    
    // retrieve Bonus counter
    public int GetBonusCount(ARMY_SIDE AS, ShopItemList Si)
    {
        // These tables must match the ones in AddBonus and IsBonusAvailable, or the counts would
        // be read from the wrong bits.
        int[] mask   = { 3, 3, 3, 1, 1 };
        int[] offset = { 0, 3, 6, 9, 10 };
        int   nCnt   = 0;
        int   nId = (int)Si - 1;
    
        if(AS == ARMY_SIDE.AS_North)
            nCnt = ( nNorthBonusMask & (  mask[ nId ] << offset[ nId ] ) ) >> offset[ nId ];
        else
            nCnt = ( nSouthBonusMask & (  mask[ nId ] << offset[ nId ] ) ) >> offset[ nId ];

        mask   = null;
        offset = null;    
        return nCnt;
    }
    
    // retrieve Bonus counter
    public bool IsBonusAvailable(ARMY_SIDE AS, ShopItemList Si)
    {
        int[] mask   = { 3, 3, 3, 1, 1 };
        int[] offset = { 0, 3, 6, 9, 10 };
        int   nCnt   = 0;
        int   nId    = (int)Si - 1;
    
        if(AS == ARMY_SIDE.AS_North)
            nCnt = ( nNorthBonusMask & (  mask[ nId ] << offset[ nId ] ) ) >> offset[ nId ];
        else
            nCnt = ( nSouthBonusMask & (  mask[ nId ] << offset[ nId ] ) ) >> offset[ nId ];
    
        // A bonus can still be bought while its count is below the field maximum: 3 for items 1 to
        // 3, 1 for items 4 and 5.
        if(nCnt < mask[nId] )
            return true;
        return false;    
    }
    
    public bool IsFreeCountry (ARMY_SIDE As)
    {
        foreach ( OccupiedCountry oc in OccupiedCountryList )
        {
            // Only occupied country by North or South.
            if(oc.nSide == As )
            {
                // Free country to attack without player.
                ARMY_SIDE ArmySide = this.GetArmyOnMapId(oc.nId);
                if (ArmySide == ARMY_SIDE.AS_Neutral)
                    return true;
            }
        }
        return false;
    }

    public void SetArmyPlayed(int nArmyId)
    {
        ArmyInfo ai = ArmyArray[ nArmyId ];
        if (ai != null)
            ai.bAlreadyPlay = true;
    }

    public void ResetArmyPlayed(int nArmyId)
    {
        ArmyInfo ai = ArmyArray[ nArmyId ];
        if (ai != null)
            ai.bAlreadyPlay = false;
    }

    public int GetWarTime()
    {
        return nDate - nStartDate;    
    }
    
    public bool IsHelpShow(SceneFrom SFr)
    {
        return ((nShowHelpMask & ( 1 << (int) SFr )) != 0 );
    }
    
    public void SetHelpMask(int nMask)
    {
        nShowHelpMask = nMask;        
    }
    
    public bool IsTransitionShow()
    {
        return (nShowHelpMask != 0);    
    }
    
    public int GetBigArmyCount(ARMY_SIDE As)
    {
        int nCount = 0;
        for (int i=0; i<ArmyArray.Length; ++i)
        {
            // Only armies of size 2 or more are counted.
            if (ArmyArray[i].nSide == As && ArmyArray[i].GetArmySize() >= 2)
            {
                nCount += 1;
            }
        }
        return nCount;
    }
    
    // Test if given army is IA controlled
    public bool IsIAArmy(int i)
    {
        // Index 0 is North and index 1 is South; any other index counts as not IA.
        switch(i)
        {
            case 0 : return NorthCtrl == ControllerMode.Ctrl_IA;
            case 1 : return SouthCtrl == ControllerMode.Ctrl_IA;
            default: return false;
        }
    }

    // Add player information
    public void AddPlayerInfo(int nArmySide, PlayerInfo.InfoType type, int nAdd)
    {
        // Sides outside playerInfoArray are ignored. The counter always goes up by 1 whatever nAdd
        // is.
        if( nArmySide < playerInfoArray.Length && playerInfoArray[nArmySide] != null)
        {
            switch( type )
            {
                case PlayerInfo.InfoType.DeathArmy: playerInfoArray[nArmySide].nDeathArmy++; break;
                case PlayerInfo.InfoType.FortWin  : playerInfoArray[nArmySide].nFortWin++;  break;
                case PlayerInfo.InfoType.TrainWin : playerInfoArray[nArmySide].nTrainWin++; break;
            }
        }
    }
    
    // Retrieve fBattleSpeed value, or 1 when the battle speed option is off
    public float GetBattleSpeed()
    {
        // When the BATTLESPEED option is off, battles run at full speed 1.0 whatever fBattleSpeed
        // holds.
        if(GameSingleton.Instance.m_GameSetting.IsOptions("BATTLESPEED"))
            return fBattleSpeed;
        return 1.0f;    
    }
}


[Serializable]
public class SaveData : ISerializable
{
	/// <summary>
	/// Six save slots, one MapInfo for each player profile.
	/// </summary>
	public const int 		PROFIL_COUNT = 6; //Don't modify => Also define in import_general_data.pl
    public MapInfo [] m_MapInfoArray;
    public AchievementInfo m_AchievementInfo;
    public OptionsInfo m_OptionsInfo;

    // SaveData creation constructor
    public SaveData( ) 
    {
        InitData();
    }    
    
    // SaveData serialization methods
    public SaveData(SerializationInfo info, StreamingContext ctxt)
    {
        try
        {
            m_MapInfoArray =  (MapInfo [])info.GetValue("MapInfos", typeof(MapInfo[]));
            m_AchievementInfo =  (AchievementInfo)info.GetValue("AchInfos", typeof(AchievementInfo));
            m_OptionsInfo =  (OptionsInfo)info.GetValue("OptionInfos", typeof(OptionsInfo));
        }
        catch (SerializationException)
        {
            // A save that cannot be read is replaced by fresh defaults for every profile,
            // achievements and options included.
            InitData();
        }
        
    }

    // init all data
    public void InitData()
    {
        m_MapInfoArray = new MapInfo[PROFIL_COUNT];
        for (int i = 0; i < m_MapInfoArray.Length ; i++)
        {
            m_MapInfoArray[i] = new MapInfo();
        }
        m_AchievementInfo = new AchievementInfo();
        m_OptionsInfo = new OptionsInfo();
    }
    

    // Method for serialization call
    public void GetObjectData ( SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("MapInfos"       , m_MapInfoArray);
        info.AddValue("AchInfos"       , m_AchievementInfo);
        info.AddValue("OptionInfos"       , m_OptionsInfo);
    }

    // Update current player's map army information. Delete merged player's army from data too.
    // Check if army move can provoque a merge. 
    public int UpdateMapArmy(ref int nArmyId, int nMapId, bool bIsMerge)
    {
        int nMergeArmyId = -1;
        // Each operation here acts on the map of the currently selected profile.
        int nPlayerId = this.m_OptionsInfo.nSelectedProfile;
        
        // Update map army information.
        ArmyInfo ai = m_MapInfoArray[nPlayerId].ArmyArray[nArmyId ];
		if(ai != null)
        {
	        ai.nMapId = nMapId;
	        ai.bAlreadyPlay = true;
		}                
        
        // Army can only move on north, south or neutral map. Check if there's no already army on this map
        if(bIsMerge)
        {
            // The moved army keeps the index nArmyId; MergeArmy may lower that index, and the
            // caller sees the change through ref.
            nMergeArmyId = m_MapInfoArray[nPlayerId].GetOtherArmyOnMapId(nMapId, nArmyId);
            if( nMergeArmyId != -1 )
            {
                // Merge movement
                m_MapInfoArray[nPlayerId].MergeArmy(ref nArmyId, nMergeArmyId);
                // delete merged army from data too
                return nMergeArmyId;
            }
        }
        // -1 means no merge took place; any other value is the index the absorbed army had before
        // it was deleted.
        return nMergeArmyId;
    }

    // Force new turn side
    public void SetTurnSide(ARMY_SIDE As)
    {
        int nPlayerId = this.m_OptionsInfo.nSelectedProfile;
        m_MapInfoArray [nPlayerId].nSideTurn = As;
        for(  int j= 0; j < m_MapInfoArray[nPlayerId].ArmyArray.Length; ++j)
        {
            // Only the armies of the side whose turn starts become able to move again.
            if(m_MapInfoArray[nPlayerId].ArmyArray[j].nSide == As )
            {
                m_MapInfoArray[nPlayerId].ArmyArray[j].bAlreadyPlay = false;
            }
        }
    }
    
    // All tutorial panels available
    public void SetHelpAvailable( bool bAvailable )
    {
        int nHelpMask = bAvailable ?  63 : 0;
        
        for (int i = 0; i < PROFIL_COUNT; ++i)
        {
            if( this.m_MapInfoArray[i] != null )
            {
                this.m_MapInfoArray[i].nShowHelpMask = nHelpMask;
            }
        }
    }
}

// A map event of the board file (MapBoard.LoadFile), one element from <MapEvent> to its </MapEvent>:
//
//    <MapEvent bSingular="false" sSound="Aud_IndianDance">
//        <Ctry nId="0"/>		one per candidate country
//    </MapEvent>
//
// The board holds three, in this order (MapSpec.PlayEvent): 0 the Indian attack, 1 the Mexican
// attack, 2 the reinforcement. bSingular (default false) tells the transition text that one
// attacker comes rather than several; sSound names the MapAudio played when the event starts
// (default none).

/// <summary>
/// A map event played after South's turn: an attack on an army of the side on turn standing in one
/// of its candidate countries (events 0 and 1), or reinforcements for the side on turn in one of
/// its countries (event 2). It shows a blank sprite over the country for EVENT_TIME seconds, then
/// has MapSpec resolve it.
/// </summary>
public class MapEvent
{
    /// <summary>
    /// Seconds of game time from Play to the event's resolution.
    /// </summary>
    public const float EVENT_TIME = 3.0f;

    /// <summary>
    /// Depth of the event's sprite: in front of the armies, behind the weather.
    /// </summary>
    public const float MAP_EVENT_Z = -1500.0f;

    /// <summary>
    /// The background map, parent of the event's sprite.
    /// </summary>
    public GameObject m_ParentGameObject;

    /// <summary>
    /// The countries where the event may happen.
    /// </summary>
    public int[] CountryIdArray = new int[0];

    public bool m_bIsSingular;

    private MapAudio m_Sound = MapAudio.Aud_Count;
    private bool m_bIsEnable = true;
    private PackedSprite m_Sprite;
    private ARMY_SIDE m_Side = ARMY_SIDE.AS_Neutral;
    private bool m_bLoop;
    private float m_fStartTime = -1.0f;
    private bool m_bIsSoundPlayed;
    private bool m_bIsResolved;

    /// <summary>
    /// Reads a MapEvent element, the reader standing on its start; reads on up to its own end
    /// element.
    /// </summary>
    public void ReadMapEventFromXml(ref XmlReader xr)
    {
        m_bIsSingular = Tools.GetXmlBoolAttribute(xr, "bSingular", false);
        string sSound = xr.GetAttribute("sSound");
        if (sSound != null)
            m_Sound = (MapAudio)Enum.Parse(typeof(MapAudio), sSound);

        if (xr.IsEmptyElement)
            return;

        List<int> countryList = new List<int>();
        while (xr.Read())
        {
            if (xr.NodeType == XmlNodeType.Element)
            {
                if (xr.Name.ToUpper() == "CTRY")
                    countryList.Add(int.Parse(xr.GetAttribute("nId")));
            }
            else if (xr.NodeType == XmlNodeType.EndElement && xr.Name.ToUpper() == "MAPEVENT")
            {
                break;
            }
        }
        CountryIdArray = countryList.ToArray();
    }

    /// <summary>
    /// Writes the MapEvent element that ReadMapEventFromXml reads.
    /// </summary>
    public void WriteMapEventToXml(XmlWriter xw)
    {
        xw.WriteStartElement("MapEvent");
        xw.WriteAttributeString("bSingular", m_bIsSingular ? "true" : "false");
        if (m_Sound != MapAudio.Aud_Count)
            xw.WriteAttributeString("sSound", m_Sound.ToString());
        foreach (int nId in CountryIdArray)
        {
            xw.WriteStartElement("Ctry");
            xw.WriteAttributeString("nId", XmlConvert.ToString(nId));
            xw.WriteEndElement();
        }
        xw.WriteEndElement();
    }

    /// <summary>
    /// Switches the event off for the game: ComputeMapEvent then finds no country.
    /// </summary>
    public void DisableMapEvent()
    {
        m_bIsEnable = false;
    }

    /// <summary>
    /// Picks at random the country where the event happens, or -1 for none. An attack needs a
    /// candidate country holding an army, of either side; reinforcements need a candidate country
    /// held by a side, with no army but its own.
    /// </summary>
    public int ComputeMapEvent(MapSpec mapSpec)
    {
        if (!m_bIsEnable)
            return -1;

        MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
        // MapSpec takes event 2 for the reinforcement and the others for attacks.
        bool bIsRenfort = (mapSpec.GetActualEvent() == 2);
        List<int> targetList = new List<int>();

        foreach (int nId in CountryIdArray)
        {
            MapArmyInfo army = mapSpec.GetArmyByCountry(nId);
            ARMY_SIDE owner = mapInfo.GetCountrySide(nId);
            if (bIsRenfort)
            {
                if (owner != ARMY_SIDE.AS_Neutral && (army.nId == -1 || army.AInfo.nSide == owner))
                    targetList.Add(nId);
            }
            else if (army.nId != -1)
            {
                targetList.Add(nId);
            }
        }

        if (targetList.Count == 0)
            return -1;

        return targetList[UnityEngine.Random.Range(0, targetList.Count)];
    }

    /// <summary>
    /// Sets up the coming event over a country (MapSpec keeps its id): the sprite, tinted with
    /// the colour of the side that holds the country, waits hidden at the country's pivot for Play.
    /// </summary>
    public void SetMapEventMapId(ARMY_SIDE side, int nEventMapId, Vector2 vPos)
    {
        m_Side = side;
        m_fStartTime = -1.0f;
        m_bIsSoundPlayed = false;
        m_bIsResolved = false;

        if (m_Sprite == null)
        {
            GameObject go = new GameObject("MapEvent");
            go.transform.parent = m_ParentGameObject.transform;
            go.transform.localScale = Vector3.one;
            m_Sprite = go.AddComponent<PackedSprite>();
        }

        m_Sprite.transform.localPosition = new Vector3(vPos.x, vPos.y, MAP_EVENT_Z);
        Color col = Country.COUNTRYCOLORARRAY[(int)m_Side];
        m_Sprite.SetColor(new Color(col.r, col.g, col.b, 0.0f));
        m_Sprite.gameObject.active = false;
    }

    /// <summary>
    /// Shows the event's sprite and starts its animation and its time; bLoop repeats the
    /// animation until the event ends.
    /// </summary>
    public void Play(bool bLoop)
    {
        m_bLoop = bLoop;
        m_fStartTime = Time.time;
        m_Sprite.gameObject.active = true;
        m_Sprite.PlayAnim(0);
    }

    /// <summary>
    /// Runs the event's animation: the sprite fades in and out over EVENT_TIME. The server or an
    /// offline game plays the event's sound at the start and, at the end, has MapSpec resolve the
    /// event once (ResolveRenfort for event 2, ResolveEventAttack otherwise); a client only shows
    /// it. True once the event is over.
    /// </summary>
    public bool UpdateMapEvent(MapSpec mapSpec, bool bIsClient)
    {
        if (!bIsClient && !m_bIsSoundPlayed)
        {
            m_bIsSoundPlayed = true;
            if (m_Sound != MapAudio.Aud_Count)
                MapSpec.PlaySfx(m_Sound, false);
        }

        float fTime = Time.time - m_fStartTime;
        if (fTime < EVENT_TIME)
        {
            if (m_bLoop && !m_Sprite.IsAnimating())
                m_Sprite.PlayAnim(0);

            Color col = m_Sprite.color;
            m_Sprite.SetColor(new Color(col.r, col.g, col.b, 1.0f - Mathf.Abs(2.0f * fTime / EVENT_TIME - 1.0f)));
            return false;
        }

        m_Sprite.gameObject.active = false;

        if (!bIsClient && !m_bIsResolved)
        {
            m_bIsResolved = true;
            if (mapSpec.GetActualEvent() == 2)
                mapSpec.ResolveRenfort();
            else
                mapSpec.ResolveEventAttack();
        }
        return true;
    }
}
