/// <summary>
/// When a shot hurts: at once, at the end of its flight (the cannonball), or all along it.
/// </summary>
public enum ShotDamageType
{
	Damage_Instant,
	Damage_End,
	Damage_Continue
}
