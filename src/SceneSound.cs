/// <summary>
/// A sound of a cut-scene: which clip, when it starts, whether it loops, and once played, the
/// channel it plays on. A struct, as ScenePlayer fills fresh arrays of them in place.
/// </summary>
public struct SceneSound
{
	public int nSndId;
	public bool bPlayed;
	public bool bLoop;
	public float fStartTime;
	public int nChannel;
}
