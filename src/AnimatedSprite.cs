using UnityEngine;

/// <summary>
/// Plays a list of AnimKey, in order, on a PackedSprite (m_Ps) or a SuperSprite (m_Ss), once or in a
/// loop. Not a component: its owner calls UpdateAnim each frame.
/// </summary>
public class AnimatedSprite
{
	public PackedSprite m_Ps;
	public SuperSprite m_Ss;

	/// <summary>
	/// The keys in play order. An array of structs, so a key can be changed in place after it is added.
	/// </summary>
	public AnimKey[] m_KeyArray = new AnimKey[0];

	bool m_bPlaying;
	bool m_bLoop;
	int m_nCurKey;
	float m_fKeyTime;

	/// <summary>
	/// Adds a copy of ak after the last key.
	/// </summary>
	public void AddKeyFrame(AnimKey ak)
	{
		System.Array.Resize(ref m_KeyArray, m_KeyArray.Length + 1);
		m_KeyArray[m_KeyArray.Length - 1] = ak;
	}

	/// <summary>
	/// Starts from the first key. With bLoop the first key follows the last one, else the sprite
	/// stops on the last key's end.
	/// </summary>
	public void PlayAnim(bool bLoop)
	{
		m_bLoop = bLoop;
		m_bPlaying = true;
		StartKey(0);
	}

	/// <summary>
	/// Advances the current key by the frame's time and moves on to the next key once it is over.
	/// </summary>
	public void UpdateAnim()
	{
		if(!m_bPlaying)
		{
			return;
		}

		m_fKeyTime += Time.deltaTime;

		float fDuration = m_KeyArray[m_nCurKey].fDuration;
		if(m_fKeyTime < fDuration)
		{
			SetPosAndScale(m_fKeyTime / fDuration);
			return;
		}

		SetPosAndScale(1.0f);

		// The time past the key's end is carried into the next key.
		float fTimeLeft = m_fKeyTime - fDuration;
		if(m_nCurKey + 1 < m_KeyArray.Length)
		{
			StartKey(m_nCurKey + 1);
		}
		else if(m_bLoop)
		{
			StartKey(0);
		}
		else
		{
			m_bPlaying = false;
			return;
		}
		m_fKeyTime = fTimeLeft;
	}

	/// <summary>
	/// Shows or hides the sprite, plays the key's animation and sound and puts the sprite at the key's
	/// start.
	/// </summary>
	void StartKey(int nKey)
	{
		m_nCurKey = nKey;
		m_fKeyTime = 0.0f;
		AnimKey ak = m_KeyArray[nKey];

		if(m_Ps != null)
		{
			m_Ps.gameObject.SetActiveRecursively(ak.bVisible);
			m_Ps.PlayAnim(ak.nAnimId);
		}
		if(m_Ss != null)
		{
			m_Ss.gameObject.SetActiveRecursively(ak.bVisible);
			m_Ss.PlayAnim(m_Ss.animations[ak.nAnimId].name);
		}

		if(ak.mapAudio != MapAudio.Aud_Count)
		{
			MapSpec.PlaySfx(ak.mapAudio, false);
		}

		SetPosAndScale(0.0f);
	}

	/// <summary>
	/// Puts the sprite at fRatio (0 to 1) of the way from the current key's start to its end.
	/// </summary>
	void SetPosAndScale(float fRatio)
	{
		AnimKey ak = m_KeyArray[m_nCurKey];
		Vector3 vPos = ak.vStart + fRatio * (ak.vEnd - ak.vStart);
		Vector3 vScale = Mathf.Lerp(ak.fStartScale, ak.fEndScale, fRatio) * Vector3.one;

		if(m_Ps != null)
		{
			m_Ps.transform.position = vPos;
			m_Ps.transform.localScale = vScale;
		}
		if(m_Ss != null)
		{
			m_Ss.transform.position = vPos;
			m_Ss.transform.localScale = vScale;
		}
	}
}
