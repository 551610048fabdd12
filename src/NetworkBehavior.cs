/// <summary>
/// The part a machine plays in a game. Offline is None, also spelled Local, OfflineMode and Single.
/// </summary>
public enum NetworkBehavior
{
	None = 0,
	Server = 1,
	Client = 2,

	Local = None,
	OfflineMode = None,
	Single = None
}
