/// <summary>
/// The three kinds of regiment. The value indexes GameConfig.UnitInfoArray, the HUD icon's
/// animations and the computer's per-type tables; UType_Count stands for none.
/// </summary>
public enum UNIT_TYPE
{
	UType_Infantry = 0,
	UType_Cavalry = 1,
	UType_Artillry = 2,
	UType_Count = 3
}
