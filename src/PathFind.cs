/// <summary>
/// Bits of the PathPreference that MapBoard.Pathfinding, IsValidCountry and IsDangerousCountry
/// test. CountryFlags names the same bits for the computer player.
/// </summary>
[System.Flags]
public enum PathFind
{
	BIT_AVOID_ENEMIES = 1,
	BIT_AVOID_ALLIES = 2,
	BIT_AVOID_DANGEROUS = 4,
	BIT_FRIENDLY_IF_LOCAL = 8
}
