/// <summary>
/// Carries no state or behaviour; its only member is an empty constructor.
/// </summary>
public class DeathZone 
{
	public DeathZone()
	{
	}
}
