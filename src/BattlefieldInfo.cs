/*
 * Describes one battlefield (background and caustic names, river, bridge ids, prop placements and
 * caustic settings) and can fill itself from an XML file. loadFromFile walks the document once
 * with a forward-only XmlReader; for each recognised element it either reads attributes or runs an
 * inner loop that appends child entries. SetCausticValue later copies one parsed caustic entry
 * onto a CrumbleMesh component. The parameterless constructor supplies the empty arrays that the
 * append loops grow.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;

[Serializable]
public class BattlefieldInfo
{
	public string sBkgName;
	public string sCausticName;
	public int nPropsListId;
	public int nRiverId;
	public int[] nBridgeArrayId;
	public PropsMap[] PropsArray;
	public CausticInfo[ ] CausticArray;
		
	public BattlefieldInfo( string sBkg, int pList, int river, int[] bridgeArray)
	{
		sBkgName = sBkg;
		nPropsListId = pList;
		nRiverId = river;
		nBridgeArrayId = bridgeArray;
	}
	
	public BattlefieldInfo()
	{
		sBkgName = string.Empty;
		nPropsListId = -1;
		nRiverId = -1;
		
		// Parsing appends to nBridgeArrayId and PropsArray with Array.Resize, so they start empty
		// here rather than null.
		nBridgeArrayId = new int[0];
		PropsArray = new PropsMap[0];	
	}
	public void Destroy()
	{
		PropsArray = null;
		nBridgeArrayId = null;	
	}
	
	/// <summary>
	/// Returns true when the loaded text is non-empty, whatever the parse found, and false
	/// otherwise.
	/// </summary>
	public bool loadFromFile( string sFileName)
	{
		bool bResult = true;
		
		string xmlData = Tools.LoadTextFile(sFileName,".xml", ref bResult);
		
		if( xmlData != string.Empty)
		{
			StringReader sr = new StringReader(xmlData);
			XmlReader reader = XmlReader.Create( sr);
			
			while(reader.Read() )
			{
				if( reader.NodeType == XmlNodeType.Element)
				{
					// Upper-casing lets tag names match without regard to case, so "Scene" and
					// "SCENE" are handled alike.
					switch( reader.Name.ToUpper() )
					{
						case "SCENE":
							sBkgName = reader.GetAttribute("sBkgName");
							sCausticName = reader.GetAttribute("sCausticName");
							// GetAttribute gives null for a missing attribute and int.Parse then
							// throws, so a SCENE element must carry nRiverId.
							nRiverId = int.Parse( reader.GetAttribute("nRiverId") );
							break;
						case "BRIDGE":
							// Reading stops at the first end-element node, which with self-closing
							// ID children is the closing BRIDGE tag; the outer loop then resumes
							// after it.
							while( reader.Read() && reader.NodeType != XmlNodeType.EndElement && reader.Name.ToUpper() != "BRIDGE" )
							{
								if( reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "ID" )
								{
									int nId = int.Parse( reader.GetAttribute("nId") );
									// Each id grows the array by one: with two ids already held,
									// nLast is 2, the array becomes length 3 and the new id goes
									// into slot 2.
									int nLast = nBridgeArrayId.Length;
									
									Array.Resize(ref nBridgeArrayId, nLast + 1);
									
									nBridgeArrayId[nLast] = nId;	
								}
								
							}							
							break;
						case "CAUSTIC":
							// Unlike bridges and props, caustics are reset here, so only the
							// entries of the last CAUSTIC block remain.
							CausticArray = new CausticInfo[0];
							
							while( reader.Read() && reader.NodeType != XmlNodeType.EndElement && reader.Name.ToUpper() != "CAUSTIC" )
							{
								if( reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "INFO" )
								{
									

									int nLast = CausticArray.Length;
									
									Array.Resize(ref CausticArray, nLast + 1);
					
									CausticArray[nLast] = new CausticInfo();
									
									CausticArray[nLast].fSpeed = Tools.GetXmlFloatAttribute(reader, "Speed", 0.0f);	
									CausticArray[nLast].fScale = Tools.GetXmlFloatAttribute(reader, "Scale", 0.0f);	
									CausticArray[nLast].fScrollSpeedX = Tools.GetXmlFloatAttribute(reader, "ScrollSpeedX", 0.0f);	
									CausticArray[nLast].fScrollSpeedY = Tools.GetXmlFloatAttribute(reader, "ScrollSpeedY", 0.0f);	
									
								}
								
							}
							break;
						case "PROPS_LIST":
							while( reader.Read() && reader.NodeType != XmlNodeType.EndElement && reader.Name.ToUpper() != "PROPS_LIST" )
							{
								if( reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "PROP" )
								{
									PropsMap prop = new PropsMap();
									
									prop.nPropId = int.Parse( reader.GetAttribute("nId") );
									prop.vPos.x = int.Parse( reader.GetAttribute("nX") );
									prop.vPos.y = int.Parse( reader.GetAttribute("nY") );
									
									int nLast = PropsArray.Length;
									
									Array.Resize(ref PropsArray, nLast + 1);
									
									PropsArray[nLast] = prop;
									
								}
								
							}
							break;
						
					}	
					
				}
				
			}
			
			sr = null;
			
			return true;
		
		}
		
		return false;
	}
	
	public void SetCausticValue( GameObject obj, int nCausticId )
	{
		// Nothing happens for a null object, no parsed caustics, or an id at or beyond the array
		// length.
		if( obj == null || CausticArray == null || CausticArray.Length <= nCausticId ) return;
		
		CrumbleMesh cm = obj.GetComponent<CrumbleMesh>();
		if( cm != null )
		{
			cm.speed 			= CausticArray[nCausticId].fSpeed;
			cm.scale 			= CausticArray[nCausticId].fScale;
			cm.scrollSpeed_x 	= CausticArray[nCausticId].fScrollSpeedX;
			cm.scrollSpeed_y 	= CausticArray[nCausticId].fScrollSpeedY;
			
		}
		
	}
	
}
