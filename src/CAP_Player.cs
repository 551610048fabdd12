using UnityEngine;

/// <summary>
/// The fort's shooter: his sprite (an animation a CapPlayerAction, such as "Hit"), his hearts and his
/// shop bonus of shooting speed. The server mirrors his animations on the client.
/// </summary>
public class CAP_Player : MonoBehaviour
{
	private PackedSprite m_sprite = null;
	private CapPlayerAction m_action = CapPlayerAction.Idle;
	private int m_nHeartLifeCount = 0;
	private int m_nShootBonusCount = 0;
	private bool m_bWasAnimating = false;

	/// <summary>
	/// Stands at the screen point (x, y), origin bottom left, with nHeartLifeCount hearts.
	/// </summary>
	public void Init(float fPosX, float fPosY, int nHeartLifeCount)
	{
		m_sprite = GetComponent<PackedSprite>();
		Vector3 v3Pos = transform.localPosition;
		v3Pos.x = fPosX - SuperCamera.ScreenSize.width * 0.5f;
		v3Pos.y = fPosY - SuperCamera.ScreenSize.height * 0.5f;
		transform.localPosition = v3Pos;
		m_nHeartLifeCount = nHeartLifeCount;
		PlayAction(CapPlayerAction.Idle, true);
	}

	public void SetHeartLifeCount(int nCount)
	{
		m_nHeartLifeCount = nCount;
	}

	public int GetHeartLifeCount()
	{
		return m_nHeartLifeCount;
	}

	public void SetShootBonusCount(int nCount)
	{
		m_nShootBonusCount = nCount;
	}

	public int GetShootBonusCount()
	{
		return m_nShootBonusCount;
	}

	/// <summary>
	/// One heart less, never below 0; returns the hearts left.
	/// </summary>
	public int LoseHeartLife()
	{
		if (m_nHeartLifeCount > 0)
			--m_nHeartLifeCount;
		return m_nHeartLifeCount;
	}

	/// <summary>
	/// Down behind the cover: sitting, or at the end of his hide animation.
	/// </summary>
	public bool IsHideAsHeCan()
	{
		return m_action == CapPlayerAction.HideSit || (m_action == CapPlayerAction.Hide && !IsAnimating());
	}

	/// <summary>
	/// The animation playing, empty when none plays.
	/// </summary>
	public string GetAnimationName()
	{
		return IsAnimating() ? m_action.ToString() : string.Empty;
	}

	public CapPlayerAction GetAction()
	{
		return m_action;
	}

	public bool IsAnimating()
	{
		return m_sprite != null && m_sprite.IsAnimating();
	}

	/// <summary>
	/// Plays the action's animation; the server sends it to the client.
	/// </summary>
	public void PlayAction(CapPlayerAction action, bool bForceAnim)
	{
		SetClientAction(action, bForceAnim);
		CAP_Engine cap = CAP_Engine.Instance;
		if (cap != null && cap.m_NetBehavior == NetworkBehavior.Server)
		{
			cap.m_NetInterface.SetClientPlayerAction((int)action, bForceAnim);
		}
	}

	/// <summary>
	/// Plays the action's animation, unless another one plays and bForceAnim is off.
	/// </summary>
	public void SetClientAction(CapPlayerAction action, bool bForceAnim)
	{
		if (bForceAnim || !IsAnimating())
		{
			m_action = action;
			if (m_sprite != null)
				m_sprite.PlayAnim(action.ToString());
		}
	}

	public void OnPause()
	{
		m_bWasAnimating = IsAnimating();
		if (m_bWasAnimating)
			m_sprite.PauseAnim();
	}

	public void OnResume()
	{
		if (m_bWasAnimating)
			m_sprite.UnpauseAnim();
		m_bWasAnimating = false;
	}
}
