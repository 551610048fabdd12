/// <summary>
/// The animation of the fort's shooter, as the server sends it to the client; each name is also the
/// name of the player sprite's animation.
/// </summary>
public enum CapPlayerAction
{
	Idle,
	Shoot,
	Hide,
	HideSit,
	Show,
	ReloadEnd,
	Hit,
	Win
}
