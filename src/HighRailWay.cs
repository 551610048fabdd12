/// <summary>
/// The railways that a train runs along in turn, which one it is on, and its direction.
/// </summary>
public struct HighRailWay
{
	public int[] RwId;
	public int nActual;
	public bool bReverse;
}
