/// <summary>
/// The scenes that have their own music: each value indexes GameConfig.MusicIdByScene.
/// </summary>
public enum AmbScene
{
	Settings = 1,
	Options = 2,
	Map = 3,
	Fort = 5,
	Win = 7,
	Loose = 8
}
