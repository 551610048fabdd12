/*
 * Holds the game's tunable data as inspector-editable fields: bit masks for arrows and bonuses,
 * regiment counts and formations, per-unit combat stats, battlefield definitions, map bonus
 * prices, starting gold, achievement thresholds and a scene-to-music mapping. The small
 * serializable classes above it are the element types of these arrays. OnDestroy drops its
 * references to the larger arrays when the component goes away.
 */
using UnityEngine;
using System;

/// <summary>
/// Pairs an achievement label with a numeric value; 29 of these fill AchInfoArray.
/// </summary>
[Serializable]
public class AchInfo {
	public string	Label;
	public int 		Value;
	
	public AchInfo( string sLabel, int nValue) {
		Label = sLabel;
		Value = nValue;
	}
};


/// <summary>
/// Grid layout of a regiment: row and column counts plus the spacing between rows and between
/// columns.
/// </summary>
[Serializable]
public class RegFormation {
	public int 	nRows;
	public int  nCols;
	public int 	nRowSpace;
	public int 	nColSpace;
	

	public RegFormation( int row, int col, int rspace, int cspace)
	{
		nRows		= row;
		nCols 		= col;
		nRowSpace	= rspace;
		nColSpace	= cspace;
	}
};


[Serializable]
public  class UnitInfo {
	public float 		fFireRate;
	public float 		fFireRange;
	public float 		fUnitSpeed;
	public float		fFireDamage;
	public Vector2 		vFireOffset;
	public Vector2 		vFireOffset2;
	public float 		fFireSpeed;
	public int			nAmmunition;
	
	/// <summary>
	/// Leaves fFireDamage and vFireOffset2 at their defaults of 0 and Vector2.zero; only the copy
	/// constructor carries them over.
	/// </summary>
	public UnitInfo( float fRate, float fRange, float fSpeed, Vector2 vOff, float fFSpeed, int Ammunition)
	{
		fFireRate 	= fRate;
		fFireRange 	= fRange;
		fUnitSpeed 	= fSpeed;
		vFireOffset	= vOff;
		fFireSpeed	= fFSpeed;
		nAmmunition	= Ammunition;
	}
	/// <summary>
	/// Copies all eight fields, so changing the copy leaves the source untouched.
	/// </summary>
	public UnitInfo( UnitInfo copy)
	{
		fFireRate 		= copy.fFireRate;
		fFireRange 		= copy.fFireRange;
		fUnitSpeed 		= copy.fUnitSpeed;
		vFireOffset		= copy.vFireOffset;
		fFireSpeed		= copy.fFireSpeed;
		nAmmunition		= copy.nAmmunition;
		fFireDamage		= copy.fFireDamage;
		vFireOffset2 	= copy.vFireOffset2;
	}
};

[Serializable]
public class MapBonusInfo {
	
	public int nMaskId;
	public int nPrice;	
	
	public MapBonusInfo(int nId, int nCost) {
		nMaskId =  nId;
		nPrice	=  nCost;
	}	
}

public class GameConfig : MonoBehaviour 
{

	// Const fields	
	public const int ARROWMASK_LEFT		= 1 << 0;
	/// <summary>
	/// Each arrow mask is a distinct single bit (1, 2, 4, 8, 16), so several can be OR-ed into one
	/// int and tested with &amp;.
	/// </summary>
	public const int ARROWMASK_RIGHT	= 1 << 1;
	public const int ARROWMASK_UP		= 1 << 2;
	public const int ARROWMASK_DOWN		= 1 << 3;
	public const int ARROWMASK_FIGHT	= 1 << 4;
	
	/// <summary>
	/// Each BONUS mask gives a field's width and the matching SHIFT gives its bit offset in a
	/// packed int: the three two-bit fields sit at bits 0-1, 3-4 and 6-7, and the one-bit fields at
	/// bits 9 and 10.
	/// </summary>
	public const int BONUS_ARTAMMNU_MASK 		= 0x3;
	public const int BONUS_HORSESPEED_MASK 		= 0x3;
	public const int BONUS_FORTLIFE_MASK 		= 0x3;
	public const int BONUS_METEO_MASK 			= 0x1;
	public const int BONUS_MAPATTACK_MASK 		= 0x1;
	
	/// <summary>
	/// Shifting right by SHIFT and masking with MASK isolates a field: for a packed value of 0x80,
	/// (0x80 &gt;&gt; 6) &amp; 0x3 gives 2 in the fort-life field.
	/// </summary>
	public const int BONUS_ARTAMMNU_SHIFT 		= 0;
	public const int BONUS_HORSESPEED_SHIFT 	= 3;
	public const int BONUS_FORTLIFE_SHIFT 		= 6;
	public const int BONUS_METEO_SHIFT 			= 9;
	public const int BONUS_MAPATTACK_SHIFT 		= 10;

	// Definition fields	
	
	//-----------------global
	public int 		BattleInfRegCount = 1;
	/// <summary>
	/// The cavalry and artillery regiment counts and AmmunitionSpeedMax have no initialiser and
	/// start at 0 unless set in the inspector, unlike the infantry count of 1.
	/// </summary>
	public int BattleCavRegCount;
	public int BattleArtRegCount;
	public float 	AmmunitionSpeedMax;
	public int 		BattleInfUnitsCount = 6;
	public int 		BattleCavUnitsCount = 3;
	public  int 	BattleArtUnitsCount = 2;
	public float	BattleScale = 0.5f;
	public float	PropsPercentColisionable = 80f;
	
	//------------------cannon ball
	public int 		CannonBallAdd = 1;
	public int	CannonBallMax=13;
	
	//-------------------fort
	public int		LifeMax = 10;
	
	//-------------------format
	public RegFormation[] InfantryFormation = new RegFormation[2] { new RegFormation(2,3,10,10),new RegFormation(3,2,10,10) };
	/// <summary>
	/// Each formation array holds two layouts, with rows and columns swapped or, for artillery, the
	/// column spacing changed; 2x3 infantry, 1x3 cavalry and 2x1 artillery give 6, 3 and 2 units,
	/// matching the per-regiment unit counts above.
	/// </summary>
	public RegFormation[] CavalryFormation = new RegFormation[2] { new RegFormation(1,3,20,20),new RegFormation(3,1,20,20) };
	public RegFormation[] ArtilleryFormation = new RegFormation[2] { new RegFormation(2, 1, 20,40),new RegFormation(2,1,20,100) };
	
	//------------------unit
	public  UnitInfo[] 	UnitInfoArray =  new UnitInfo[3] {	new UnitInfo( 1.0f, 1.0f, 2.0f  ,Vector2.zero ,10, -1),
															new UnitInfo( 1.0f, 1.0f, 2.0f ,Vector2.zero, 10, -1),
															new UnitInfo( 1.0f, 1.0f, 2.0f ,Vector2.zero, 10, 5)};
	
	//----------------Battlefield													   
	public BattlefieldInfo[] BattleFieldArray = new BattlefieldInfo[2] { 	new BattlefieldInfo("BKG_Battle_02", -1, 0, new int[2]{ 0,1}),
 															new BattlefieldInfo("BKG_Battle_02", 1, -1, null )};
	
	//----------------Map mask
	public MapBonusInfo[] MapBonusInfoArray = new MapBonusInfo[4] {new MapBonusInfo(0,3),new MapBonusInfo(1,4),new MapBonusInfo(2,2),new MapBonusInfo(3,5)  }; 
	//----------------------- Gold
	public int[] StartGoldArray = new int[3]{3,1,0};
	
	//---------------------- Achievements
	public AchInfo[] AchInfoArray = new AchInfo[29] {	new AchInfo("success_nas_01",1),
														new AchInfo("success_nas_02",10),
														new AchInfo("success_nas_03",25),
														
														new AchInfo("success_nas_04",10),
														new AchInfo("success_nas_05",10),
														new AchInfo("success_nas_06",10),
														new AchInfo("success_nas_07",63),
														
														new AchInfo("success_nas_08",3),
														new AchInfo("success_nas_09",25),
														new AchInfo("success_nas_10",100),
														new AchInfo("success_nas_11",250),
														
														new AchInfo("success_nas_12",1),
														new AchInfo("success_nas_13",15),
														new AchInfo("success_nas_14",50),
														
														new AchInfo("success_nas_15",1),
														new AchInfo("success_nas_16",15),
														new AchInfo("success_nas_17",50),
														
														new AchInfo("success_nas_18",1),
														new AchInfo("success_nas_19",15),
														new AchInfo("success_nas_20",50),
														
														new AchInfo("success_nas_21",1),
														new AchInfo("success_nas_22",10),
														new AchInfo("success_nas_23",25),
														
														new AchInfo("success_nas_24",1),
														new AchInfo("success_nas_25",10),
														new AchInfo("success_nas_26",25),
														
														new AchInfo("success_nas_27",1),
														new AchInfo("success_nas_28",1),
														new AchInfo("success_nas_29",1)}; 
	//-------------------Sounds
	public int[] MusicIdByScene = new int[9]{4,4,4,3,0,1,1,2,4};
	public int[] AchNotInWebVersion = new int[6]{21,22,23,24,25,26};

    /// <summary>
    /// Drops the formation, unit, battlefield and map bonus arrays; the gold, achievement and music
    /// arrays keep their references.
    /// </summary>
    private void OnDestroy()
	{
		InfantryFormation = null;
		CavalryFormation = null;
		ArtilleryFormation = null; 
		UnitInfoArray = null;
		BattleFieldArray = null;
		MapBonusInfoArray = null;
	}
}
