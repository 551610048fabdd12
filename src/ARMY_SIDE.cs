/// <summary>
/// North and South index the per-side arrays (0 and 1); Neutral is the third value. The other
/// spellings that the game's files use for North and South are aliases of their values.
/// </summary>
public enum ARMY_SIDE
{
	AS_North = 0,
	AS_South = 1,
	AS_Neutral = 2,

	AS_Nordist = AS_North,
	AS_NORTH = AS_North,
	SIDE_NORTH = AS_North,
	AS_Top = AS_North,
	HISTORIC_ARMY = AS_North,
	ARMY_SELF = AS_North,
	AS_Ally = AS_North,
	AS_Secessionist = AS_South,
	AS_SOUTH = AS_South,
	AS_Ennemy = AS_South
}
