/// <summary>
/// How the game is played; two bits of MapInfo.nEnvironmentMask, so a fresh profile is Solo.
/// </summary>
public enum MultiMode
{
	Solo = 0,
	Local = 1,
	Online = 2
}
