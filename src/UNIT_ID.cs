/// <summary>
/// The index of a unit kind in GameConfig.UnitInfoArray: the same values as UNIT_TYPE.
/// </summary>
public enum UNIT_ID
{
	Unit_Inf = UNIT_TYPE.UType_Infantry,
	Unit_Cav = UNIT_TYPE.UType_Cavalry,
	Unit_Art = UNIT_TYPE.UType_Artillry
}
