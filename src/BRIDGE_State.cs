/// <summary>
/// A bridge's state, its animation and its deck mask: whole, broken once, broken twice.
/// </summary>
public enum BRIDGE_State
{
	BRI_NORMAL = 0,
	BRI_BROKEN = 1,
	BRI_BROKEN2 = 2
}
