/// <summary>
/// Easy, Medium and Hard are 0, 1 and 2: they are stepped through and sent as ints.
/// </summary>
public enum GameDifficulty
{
	GDiff_Easy = 0,
	GDiff_Medium = 1,
	GDiff_Hard = 2,
	GDiff_Count = 3
}
