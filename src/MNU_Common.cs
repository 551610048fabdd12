using UnityEngine;

/// <summary>
/// Base of the menu screens: plays the screen's sounds, indexed by its own SOUNDS enum, and when
/// the screen goes, drops the back key handler that it set.
/// </summary>
public class MNU_Common : MonoBehaviour
{
	public AudioClip[] m_SoundArray = new AudioClip[0];

	// The channel of the last sound this screen started, -1 for none.
	private int m_nSfxChannel = -1;

	private AudioClip GetSound(int nId)
	{
		if (m_SoundArray != null && nId >= 0 && nId < m_SoundArray.Length)
			return m_SoundArray[nId];
		return null;
	}

	public void PlaySfx(int nId)
	{
		AudioClip clip = GetSound(nId);
		if (clip != null)
			m_nSfxChannel = GameSingleton.Instance.PlaySfx(clip, false);
	}

	/// <summary>
	/// Plays the sound in place of the last one this screen started, so that it does not stack.
	/// </summary>
	public void PlayOnlySfx(int nId)
	{
		AudioClip clip = GetSound(nId);
		if (clip == null)
			return;
		if (m_nSfxChannel >= 0)
			m_nSfxChannel = GameSingleton.Instance.PlaySfxInChannel(clip, false, m_nSfxChannel);
		else
			m_nSfxChannel = GameSingleton.Instance.PlaySfx(clip, false);
	}

	public bool IsPlayingSfx()
	{
		return m_nSfxChannel >= 0 && GameSingleton.Instance.IsChannelPlaying(m_nSfxChannel);
	}

	public virtual void OnDestroy()
	{
		GameSingleton gs = GameSingleton.Instance;
		if (gs.OnBackPressed != null && (object)gs.OnBackPressed.Target == this)
			gs.OnBackPressed = null;
		m_SoundArray = null;
	}
}
