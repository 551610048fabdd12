/// <summary>
/// A map sound that mutes the ambiance while it plays, and the channel that it plays on.
/// </summary>
public class SpecialSound
{
	public bool bIsPlaying;
	public int nChannel;

	public SpecialSound(int nChannel)
	{
		this.nChannel = nChannel;
	}
}
