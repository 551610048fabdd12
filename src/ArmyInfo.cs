using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// One army on the campaign map: where it stands, its side, whether it has moved this turn, and its
/// troops counted in units (a standard army holds the units of one battle regiment of each type).
/// </summary>
[Serializable]
public class ArmyInfo
{
	public int nMapId;
	public ARMY_SIDE nSide;
	public bool bAlreadyPlay;
	public int nInf;
	public int nCav;
	public int nArt;

	/// <summary>
	/// Each type weighs in by its firepower per unit, so the three types of a standard army
	/// count alike: 6 infantry, 3 cavalry and 2 artillery give 6 + 6 + 6.
	/// </summary>
	public static int GetArmyStrength(int nInfantry, int nCavalry, int nArtillery)
	{
		return nInfantry + 2 * nCavalry + 3 * nArtillery;
	}

	public static int GetStandardArmyStrength()
	{
		GameConfig config = GameSingleton.Instance.gameConfig;
		return GetArmyStrength(config.BattleInfUnitsCount, config.BattleCavUnitsCount, config.BattleArtUnitsCount);
	}

	public int GetArmyStrength()
	{
		return GetArmyStrength(nInf, nCav, nArt);
	}

	public ArmyInfo GetClone()
	{
		return (ArmyInfo)MemberwiseClone();
	}

	public int GetSoldiersCount()
	{
		return nInf + nCav + nArt;
	}

	/// <summary>
	/// The troops that this army keeps when its strength falls to nStrength: each type in the
	/// same proportion, rounded down, and infantry for what rounding leaves.
	/// </summary>
	public ArmyRegimentInfo SetArmyStrength(int nStrength)
	{
		ArmyRegimentInfo info;
		float fRatio = (GetArmyStrength() > 0) ? (float)nStrength / GetArmyStrength() : 0.0f;
		info.nInf = (int)(nInf * fRatio);
		info.nCav = (int)(nCav * fRatio);
		info.nArt = (int)(nArt * fRatio);
		info.nInf += Math.Max(0, nStrength - GetArmyStrength(info.nInf, info.nCav, info.nArt));
		return info;
	}

	/// <summary>
	/// 2 for a big army, one that holds more of a type than a standard army (two merged armies);
	/// 0 for an army weaker than a standard one; 1 otherwise.
	/// </summary>
	public int GetArmySize()
	{
		GameConfig config = GameSingleton.Instance.gameConfig;
		if (nInf > config.BattleInfUnitsCount || nCav > config.BattleCavUnitsCount || nArt > config.BattleArtUnitsCount)
			return 2;
		return (GetArmyStrength() < GetStandardArmyStrength()) ? 0 : 1;
	}

	/// <summary>
	/// Takes in every unit of the other army.
	/// </summary>
	public void MergeArmy(ArmyInfo armyTo)
	{
		nInf += armyTo.nInf;
		nCav += armyTo.nCav;
		nArt += armyTo.nArt;
	}

	/// <summary>
	/// Reads an ARMY element: nMapId and nSide (a name or a number) are required; the troop counts
	/// default to a standard army and bAlreadyPlay to false.
	/// </summary>
	public void ReadDataFromXml(ref XmlReader xr)
	{
		nMapId = Int32.Parse(xr.GetAttribute("nMapId"));
		nSide = (ARMY_SIDE)Enum.Parse(typeof(ARMY_SIDE), xr.GetAttribute("nSide"));
		nInf = Tools.GetXmlIntAttribute(xr, "nInf", 6);
		nCav = Tools.GetXmlIntAttribute(xr, "nCav", 3);
		nArt = Tools.GetXmlIntAttribute(xr, "nArt", 2);
		bAlreadyPlay = Tools.ReadBool(xr.GetAttribute("bAlreadyPlay"), false);
	}

	public void DebugPrint()
	{
		Debug.Log("### Army on " + nMapId + " ## " + nSide + " ## Inf " + nInf + " Cav " + nCav + " Art " + nArt + " ## played " + bAlreadyPlay);
	}
}
