/// <summary>
/// Bit numbers in MapInfo.nEnvironmentMask. Bits 4 and 5 hold the MultiMode; the default mask 71
/// turns on the events at bits 0, 1, 2 and 6.
/// </summary>
public enum MapEventInfo
{
	Me_Attack = 0,
	Me_Weather = 1,
	Me_Renfort = 2,
	Me_treasure = 3,
	Me_Multi_0 = 4,
	Me_Multi_1 = 5,
	Me_Automatic = 6
}
