using UnityEngine;

/// <summary>
/// One key of an AnimatedSprite: over fDuration seconds the sprite moves from vStart to vEnd and
/// scales from fStartScale to fEndScale. At the key's start the sprite is shown or hidden as
/// bVisible says, plays its animation nAnimId and the sound mapAudio (none for Aud_Count).
/// A struct, so a key is copied when added and one AnimKey can be reused to build several.
/// </summary>
public struct AnimKey
{
	public Vector3 vStart;
	public Vector3 vEnd;
	public float fStartScale;
	public float fEndScale;
	public bool bVisible;
	public int nAnimId;
	public MapAudio mapAudio;
	public float fDuration;
}
