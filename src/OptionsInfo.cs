using System;

/// <summary>
/// The player's options, saved with the profiles: the selected profile, the volumes, the screen
/// mode and whether the social post was made.
/// </summary>
[Serializable]
public class OptionsInfo
{
	public int nSelectedProfile = 0;
	public float fMusicVolume = 1.0f;
	public float fSfxVolume = 1.0f;
	public bool bFullScreen = true;
	public bool bFBPost = false;
}
