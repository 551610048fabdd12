/// <summary>
/// What the attacker runs into. An enemy that lands on it passes OT_COUNT, the count of the types,
/// as it is no obstacle of the track.
/// </summary>
public class ATT_Obstacle
{
	public enum OBSTACLE_TYPE
	{
		OT_COUNT
	}
}
