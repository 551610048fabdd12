using UnityEngine;

/// <summary>
/// The free edition's wait: a text and the seconds left; at the end it closes and calls back. When
/// a map move waits, its button offers the full game and the wait stops while the offer is open;
/// once the full game is bought the wait closes and the move goes on at its normal speed.
/// </summary>
public class FreePopupTempo : MonoBehaviour
{
	public delegate void DelegateOnEndTimer();

	/// <summary>
	/// Where the popup stands: the corner away from the move (MapSpec.GetPositionVariante: bit 0
	/// for a move on the left, bit 1 for a move at the top).
	/// </summary>
	public enum PopupAlign
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	public static readonly Vector3[] ALIGN_POSITIONS = { new Vector3(-300f, 250f, 0f), new Vector3(300f, 250f, 0f), new Vector3(-300f, -250f, 0f), new Vector3(300f, -250f, 0f) };

	public SpriteText m_Text;
	public SpriteText m_TimeText;
	public UIActionBtn m_BuyBtn;

	public DelegateOnInfoBtnPress m_OnBtn;
	public DelegateOnInfoBtnPress m_OnBack;

	private DelegateOnEndTimer m_OnEnd;
	private float m_fEndTime;
	private float m_fPauseTime = -1.0f;

	void Awake()
	{
		Tools.SetBtnDelegate(m_BuyBtn, OnBuyPress, null);
	}

	public void Show(string sTxtId, float fTime, DelegateOnEndTimer Dlg)
	{
		m_OnEnd = Dlg;
		m_fEndTime = Time.time + fTime;
		m_fPauseTime = -1.0f;
		gameObject.SetActiveRecursively(true);
		LangManager.GetInstance().SetText(m_Text, LangManager.GetInstance().GetString(sTxtId));
		UpdateTime();
	}

	public void SetAlign(PopupAlign Align)
	{
		transform.localPosition = ALIGN_POSITIONS[(int)Align];
	}

	public void SetBtnDlg(DelegateOnInfoBtnPress OnBtn, DelegateOnInfoBtnPress OnBack)
	{
		m_OnBtn = OnBtn;
		m_OnBack = OnBack;
		m_BuyBtn.gameObject.SetActiveRecursively(OnBtn != null);
	}

	private void UpdateTime()
	{
		LangManager.GetInstance().SetText(m_TimeText, Mathf.Max(0, (int)System.Math.Ceiling(m_fEndTime - Time.time)).ToString());
	}

	void Update()
	{
		if (m_fPauseTime >= 0.0f)
			return;
		UpdateTime();
		if (Time.time >= m_fEndTime)
		{
			gameObject.SetActiveRecursively(false);
			if (m_OnEnd != null)
				m_OnEnd();
		}
	}

	void OnBuyPress(IUIObject obj)
	{
		m_fPauseTime = Time.time;
		m_OnBtn();
		GameSingleton.Instance.m_FreeManager.ShowInAppPopup(false, OnInAppClosed);
	}

	void OnInAppClosed()
	{
		m_fEndTime += Time.time - m_fPauseTime;
		m_fPauseTime = -1.0f;
		if (!GameSingleton.IsFreemiumVersion())
			gameObject.SetActiveRecursively(false);
		m_OnBack();
	}
}
