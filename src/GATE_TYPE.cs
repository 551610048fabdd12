/// <summary>
/// The two ends of a bridge.
/// </summary>
public enum GATE_TYPE
{
	GateLeft,
	GateRight
}
