/// <summary>
/// Where a point stands against a bridge, from left to right.
/// </summary>
public enum RiverSide
{
	RS_Left,
	RS_GateLeft,
	RS_OnBridge,
	RS_GateRight,
	RS_Right
}
