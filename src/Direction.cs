/// <summary>
/// The arrow bits of a regiment's move mask (GameConfig.ARROWMASK_*): Left is +x, the way that the
/// left side advances.
/// </summary>
public enum Direction
{
	Left = 1,
	Right = 2,
	Top = 4,
	Bottom = 8
}
