/// <summary>
/// A player's standing order for a regiment type: none, toward an enemy regiment, or to a point.
/// </summary>
public enum RegStrategieMove
{
	RSMove_None,
	RSMove_Unit,
	RSMove_Pos
}
