using UnityEngine;

/// <summary>
/// The free edition's wait: a text and the seconds left; at the end it closes and calls back.
/// </summary>
public class FreePopupTempo : MonoBehaviour
{
	public delegate void DelegateOnEndTimer();

	public SpriteText m_Text;
	public SpriteText m_TimeText;

	private DelegateOnEndTimer m_OnEnd;
	private float m_fEndTime;

	public void Show(string sTxtId, float fTime, DelegateOnEndTimer Dlg)
	{
		m_OnEnd = Dlg;
		m_fEndTime = Time.time + fTime;
		gameObject.SetActiveRecursively(true);
		LangManager.GetInstance().SetText(m_Text, LangManager.GetInstance().GetString(sTxtId));
		UpdateTime();
	}

	private void UpdateTime()
	{
		LangManager.GetInstance().SetText(m_TimeText, Mathf.Max(0, (int)System.Math.Ceiling(m_fEndTime - Time.time)).ToString());
	}

	void Update()
	{
		UpdateTime();
		if (Time.time >= m_fEndTime)
		{
			gameObject.SetActiveRecursively(false);
			if (m_OnEnd != null)
				m_OnEnd();
		}
	}
}
