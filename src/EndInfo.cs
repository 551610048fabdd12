/// <summary>
/// How the game ended, for the ending screen.
/// </summary>
public struct EndInfo
{
	public bool bIsWin;
	public ARMY_SIDE ArmySide;
	public GameDifficulty Diff;
	public int nMonths;
	public int[] nRailStationcount;
}
