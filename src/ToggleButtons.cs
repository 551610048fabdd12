using UnityEngine;

/// <summary>
/// An on/off switch made of two buttons, one for each state; the button of the current state is
/// shown active. Pressing the other one switches the state and then calls the delegate with the
/// new state; setting the state from code only redraws.
/// </summary>
public class ToggleButtons : MonoBehaviour
{
	public const int STATE_OFF = 0;
	public const int STATE_ON = 1;

	public delegate void ButtonValidateDelegate(int nState);
	public delegate void ButtonWithDataValidateDelegate(int nState, object data);

	public UIButton m_OnBtn;
	public UIButton m_OffBtn;
	public object data;

	private int m_nState = STATE_OFF;
	private bool m_bEnable = true;
	private ButtonValidateDelegate m_ValidateDlg;
	private ButtonWithDataValidateDelegate m_ValidateWithDataDlg;

	void Awake()
	{
		if (m_OnBtn != null)
			m_OnBtn.SetValueChangedDelegate(OnOnPress);
		if (m_OffBtn != null)
			m_OffBtn.SetValueChangedDelegate(OnOffPress);
		Redraw();
	}

	void OnOnPress(IUIObject obj)
	{
		OnPress(STATE_ON);
	}

	void OnOffPress(IUIObject obj)
	{
		OnPress(STATE_OFF);
	}

	private void OnPress(int nState)
	{
		if (!m_bEnable || nState == m_nState)
			return;
		SetButtonState(nState);
		if (m_ValidateDlg != null)
			m_ValidateDlg(m_nState);
		if (m_ValidateWithDataDlg != null)
			m_ValidateWithDataDlg(m_nState, data);
	}

	private void Redraw()
	{
		UIButton.CONTROL_STATE offState = m_bEnable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED;
		if (m_OnBtn != null)
			m_OnBtn.SetControlState(m_nState == STATE_ON ? UIButton.CONTROL_STATE.ACTIVE : offState);
		if (m_OffBtn != null)
			m_OffBtn.SetControlState(m_nState == STATE_OFF ? UIButton.CONTROL_STATE.ACTIVE : offState);
	}

	public int GetState()
	{
		return m_nState;
	}

	public void SetButtonState(int nState)
	{
		m_nState = nState;
		Redraw();
	}

	public void SetButtonEnable(bool bEnable)
	{
		m_bEnable = bEnable;
		Redraw();
	}

	public void SetButtonValidateDelegate(ButtonValidateDelegate del)
	{
		m_ValidateDlg = del;
	}

	public void SetButtonWithDataValidateDelegate(ButtonWithDataValidateDelegate del)
	{
		m_ValidateWithDataDlg = del;
	}
}
