/// <summary>
/// North and South index the per-side arrays (0 and 1); Neutral is the third value. The other
/// spellings that the game's files use for a side are aliases of its value.
/// </summary>
public enum ARMY_SIDE
{
	AS_North = 0,
	AS_South = 1,
	AS_Neutral = 2,

	AS_Nordist = AS_North,
	AS_Secessionist = AS_South
}
