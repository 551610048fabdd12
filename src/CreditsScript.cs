using UnityEngine;

/// <summary>
/// Rolls the credits text up at m_fSpeed units a second; once it has rolled m_fLength units it
/// stops and calls the end delegate.
/// </summary>
public class CreditsScript : MonoBehaviour
{
	public delegate void EndDelegate();

	public SpriteText m_Text;
	public float m_fSpeed = 40f;
	public float m_fLength = 1200f;

	private EndDelegate m_OnEnd;
	private bool m_bScrolling = false;
	private float m_fRolled = 0f;
	private Vector3 m_vStart;

	public void SetEndDelegate(EndDelegate OnEndCredits)
	{
		m_OnEnd = OnEndCredits;
	}

	public void StartScrolling()
	{
		if (m_Text == null)
			return;
		m_vStart = m_Text.transform.localPosition;
		m_fRolled = 0f;
		m_bScrolling = true;
	}

	public void StopScrolling()
	{
		if (m_bScrolling && m_Text != null)
			m_Text.transform.localPosition = m_vStart;
		m_bScrolling = false;
	}

	void Update()
	{
		if (!m_bScrolling)
			return;
		m_fRolled += m_fSpeed * Time.deltaTime;
		Vector3 v = m_vStart;
		v.y += m_fRolled;
		m_Text.transform.localPosition = v;
		if (m_fRolled >= m_fLength)
		{
			StopScrolling();
			if (m_OnEnd != null)
				m_OnEnd();
		}
	}
}
