/// <summary>
/// One player of an online game (NetInfo holds the server's and the client's).
/// </summary>
public struct OnlinePlayerInfo
{
	public ARMY_SIDE Side;
	public GameDifficulty Difficulty;
	public bool bIsFreemiumPlayer;
	public int nNetVersion;
}
