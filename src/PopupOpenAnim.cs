using UnityEngine;

/// <summary>
/// The slide of a popup between its closed and open positions, over ANIM_TIME seconds.
/// </summary>
public class PopupOpenAnim
{
	public const float ANIM_TIME = 0.3f;

	private POPUP_ANIM_STATE m_State = POPUP_ANIM_STATE.POPST_CLOSE;
	private Vector3 m_vOpen;
	private Vector3 m_vClose;
	private float m_fStartTime;

	public POPUP_ANIM_STATE GetState()
	{
		return m_State;
	}

	public void SetOpenPosition(Vector3 vOpen)
	{
		m_vOpen = vOpen;
	}

	public void SetClosePosition(Vector3 vPos)
	{
		m_vClose = vPos;
	}

	/// <summary>
	/// Enters the state and gives the position where the popup stands at its beginning: a slide
	/// starts from the other end, unless the popup already stands at the end it slides to.
	/// </summary>
	public Vector3 SetState(POPUP_ANIM_STATE nNewState)
	{
		if (nNewState == POPUP_ANIM_STATE.POPST_CLOSING && m_State == POPUP_ANIM_STATE.POPST_CLOSE)
			return m_vClose;
		if (nNewState == POPUP_ANIM_STATE.POPST_OPENING && m_State == POPUP_ANIM_STATE.POPST_OPEN)
			return m_vOpen;
		m_State = nNewState;
		m_fStartTime = Time.time;
		return (nNewState == POPUP_ANIM_STATE.POPST_OPEN || nNewState == POPUP_ANIM_STATE.POPST_CLOSING) ? m_vOpen : m_vClose;
	}

	/// <summary>
	/// During a slide, the position reached now, true; the slide ends in the open or closed state.
	/// False when nothing slides, vPos left as it is.
	/// </summary>
	public bool UpdatePosition(ref Vector3 vPos)
	{
		if (m_State != POPUP_ANIM_STATE.POPST_OPENING && m_State != POPUP_ANIM_STATE.POPST_CLOSING)
			return false;
		bool bOpening = (m_State == POPUP_ANIM_STATE.POPST_OPENING);
		float fCoeff = Mathf.Clamp01((Time.time - m_fStartTime) / ANIM_TIME);
		Vector3 vFrom = bOpening ? m_vClose : m_vOpen;
		Vector3 vTo = bOpening ? m_vOpen : m_vClose;
		vPos = vFrom + fCoeff * (vTo - vFrom);
		if (fCoeff >= 1.0f)
			m_State = bOpening ? POPUP_ANIM_STATE.POPST_OPEN : POPUP_ANIM_STATE.POPST_CLOSE;
		return true;
	}
}
