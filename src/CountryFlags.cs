/// <summary>
/// What the computer player keeps away from when it asks for a path: the same bits as PathFind.
/// </summary>
[System.Flags]
public enum CountryFlags
{
	CF_OppArmy = PathFind.BIT_AVOID_ENEMIES,
	CF_AllyArmy = PathFind.BIT_AVOID_ALLIES,
	CF_Danger = PathFind.BIT_AVOID_DANGEROUS
}
