using UnityEngine;

/// <summary>
/// A hidden joke: tapping its button m_nTapCount times in a row, while it is active, triggers it.
/// </summary>
public class HiddenGagScript : MonoBehaviour
{
	public delegate void TriggerDelegate();

	public UIButton m_Button;
	public int m_nTapCount = 5;
	public bool Active = true;

	private int m_nTaps = 0;
	private TriggerDelegate m_Trigger;

	void Awake()
	{
		if (m_Button != null)
			m_Button.SetValueChangedDelegate(OnTap);
	}

	public void SetTriggerHiddenGag(TriggerDelegate OnHiddenGag)
	{
		m_Trigger = OnHiddenGag;
	}

	void OnTap(IUIObject obj)
	{
		if (!Active)
			return;
		m_nTaps++;
		if (m_nTaps >= m_nTapCount)
		{
			m_nTaps = 0;
			if (m_Trigger != null)
				m_Trigger();
		}
	}
}
