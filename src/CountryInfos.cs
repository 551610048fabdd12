using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// A country of the board file (MapBoard.LoadFile), one element from <Country> to its </Country>:
//
//	<Country nId="0" sName="Kansas" fWidth="170" fHeight="150" fRailWayTime="0.5" fPlain="0.6" fCanyon="0.1" fRiver="0.3">
//		<Position><X>-400</X><Y>270</Y><Z>0</Z></Position>		centre of the region's rectangle, in map coordinates
//		<Pivot><X>-390</X><Y>255</Y><Z>0</Z></Pivot>			where an army stands, inside the rectangle
//		<FlagPos><X>-450</X><Y>310</Y><Z>0</Z></FlagPos>		where the flag stands, in map coordinates
//		<Neighbourg nId="5"/>									one per neighbour
//	</Country>
//
// nId counts from 0 in file order. fWidth and fHeight size the rectangle. fRailWayTime is the
// country's place (0..1) along a railway whose step gives no fTime of its own. fPlain, fCanyon and
// fRiver (adding to 1) weigh the terrain of a battle fought there (MapSpec.ComputeBattleMapId).
// Vectors are written with X, Y and Z, all three, as Tools.ReadVector3FromXml reads them.

/// <summary>
/// What the board file says of one country: its id and name, its neighbours, its rectangle, army
/// pivot and flag on the map, its rail time and battlefield odds, and the side that holds it.
/// </summary>
public class CountryInfos
{
	public int m_nId;
	public string m_sName = string.Empty;
	public ARMY_SIDE m_ArmySide = ARMY_SIDE.AS_Neutral;
	public int[] m_nNeighbourgArray = new int[0];
	public Vector3 m_vPosition;
	public Vector3 m_vPivot;
	public Vector3 m_vFlagPos;
	public float m_fWidth;
	public float m_fHeight;
	public float m_fRailWayTime;
	public float m_fPlainPercent;
	public float m_fCanyonPercent;
	public float m_fRiverPercent;

	/// <summary>
	/// Set by MapBoard on the ends of the railways (and on the reinforcement event's countries).
	/// </summary>
	public bool m_bIsRailStation;

	/// <summary>
	/// Reads a Country element, the reader standing on its start; reads on up to its own end
	/// element.
	/// </summary>
	public void ReadFromXml(ref XmlReader xr)
	{
		m_nId = int.Parse(xr.GetAttribute("nId"));
		string sName = xr.GetAttribute("sName");
		m_sName = (sName != null) ? sName : string.Empty;
		m_fWidth = Tools.GetXmlFloatAttribute(xr, "fWidth", 0.0f);
		m_fHeight = Tools.GetXmlFloatAttribute(xr, "fHeight", 0.0f);
		m_fRailWayTime = Tools.GetXmlFloatAttribute(xr, "fRailWayTime", 0.0f);
		m_fPlainPercent = Tools.GetXmlFloatAttribute(xr, "fPlain", 0.0f);
		m_fCanyonPercent = Tools.GetXmlFloatAttribute(xr, "fCanyon", 0.0f);
		m_fRiverPercent = Tools.GetXmlFloatAttribute(xr, "fRiver", 0.0f);

		if (xr.IsEmptyElement)
			return;

		List<int> neighbourgList = new List<int>();
		while (xr.Read())
		{
			if (xr.NodeType == XmlNodeType.Element)
			{
				switch (xr.Name.ToUpper())
				{
				case "POSITION":
					m_vPosition = Tools.ReadVector3FromXml(ref xr);
					break;
				case "PIVOT":
					m_vPivot = Tools.ReadVector3FromXml(ref xr);
					break;
				case "FLAGPOS":
					m_vFlagPos = Tools.ReadVector3FromXml(ref xr);
					break;
				case "NEIGHBOURG":
					neighbourgList.Add(int.Parse(xr.GetAttribute("nId")));
					break;
				}
			}
			else if (xr.NodeType == XmlNodeType.EndElement && xr.Name.ToUpper() == "COUNTRY")
			{
				break;
			}
		}
		m_nNeighbourgArray = neighbourgList.ToArray();
	}

	/// <summary>
	/// Writes the Country element that ReadFromXml reads.
	/// </summary>
	public void WriteToXml(XmlWriter xw)
	{
		xw.WriteStartElement("Country");
		xw.WriteAttributeString("nId", XmlConvert.ToString(m_nId));
		xw.WriteAttributeString("sName", m_sName);
		xw.WriteAttributeString("fWidth", XmlConvert.ToString(m_fWidth));
		xw.WriteAttributeString("fHeight", XmlConvert.ToString(m_fHeight));
		xw.WriteAttributeString("fRailWayTime", XmlConvert.ToString(m_fRailWayTime));
		xw.WriteAttributeString("fPlain", XmlConvert.ToString(m_fPlainPercent));
		xw.WriteAttributeString("fCanyon", XmlConvert.ToString(m_fCanyonPercent));
		xw.WriteAttributeString("fRiver", XmlConvert.ToString(m_fRiverPercent));
		WriteVector3(xw, "Position", m_vPosition);
		WriteVector3(xw, "Pivot", m_vPivot);
		WriteVector3(xw, "FlagPos", m_vFlagPos);
		foreach (int nNeighbourg in m_nNeighbourgArray)
		{
			xw.WriteStartElement("Neighbourg");
			xw.WriteAttributeString("nId", XmlConvert.ToString(nNeighbourg));
			xw.WriteEndElement();
		}
		xw.WriteEndElement();
	}

	private static void WriteVector3(XmlWriter xw, string sName, Vector3 v)
	{
		xw.WriteStartElement(sName);
		xw.WriteElementString("X", XmlConvert.ToString(v.x));
		xw.WriteElementString("Y", XmlConvert.ToString(v.y));
		xw.WriteElementString("Z", XmlConvert.ToString(v.z));
		xw.WriteEndElement();
	}

	/// <summary>
	/// Adds the country to the neighbours; false when it is one already.
	/// </summary>
	public bool AddNeighbourg(int nId)
	{
		if (Tools.IsArrayContains(m_nNeighbourgArray, nId))
			return false;

		System.Array.Resize(ref m_nNeighbourgArray, m_nNeighbourgArray.Length + 1);
		m_nNeighbourgArray[m_nNeighbourgArray.Length - 1] = nId;
		return true;
	}

	/// <summary>
	/// Takes the country out of the neighbours; false when it was not one.
	/// </summary>
	public bool DeleteNeighbourg(int nId)
	{
		if (!Tools.IsArrayContains(m_nNeighbourgArray, nId))
			return false;

		List<int> neighbourgList = new List<int>(m_nNeighbourgArray);
		neighbourgList.Remove(nId);
		m_nNeighbourgArray = neighbourgList.ToArray();
		return true;
	}
}
