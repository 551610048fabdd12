/// <summary>
/// The animation of a fort enemy, as the server sends it to the client.
/// </summary>
public enum CapEnemyAction
{
	Idle,
	Watch,
	Shoot,
	Hide,
	Show,
	Hit
}
