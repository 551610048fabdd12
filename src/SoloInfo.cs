/// <summary>
/// The solo player's choices on the settings screen.
/// </summary>
public class SoloInfo
{
	public ARMY_SIDE PlayerSide;
	public bool bTacticMode;
}
