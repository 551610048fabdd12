/// <summary>
/// What a client of an online game keeps of the map: whether the map event sent by the server is
/// playing.
/// </summary>
public class ClientInfo
{
	public bool bPlayMapEvent;
}
