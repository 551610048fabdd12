using UnityEngine;

/// <summary>
/// The free edition's prompts: the offer to buy the full game through the store (InAppPurchase),
/// and the waits before a game. A purchase or a restore that the store confirms turns the free
/// edition off; closing the offer calls back whatever came of it.
/// </summary>
public class FreeManager : MonoBehaviour
{
	/// <summary>
	/// The owner bit that GameSingleton.ShowFreePopup adds to its popup mask: Forbidden when the
	/// side refused is the server's.
	/// </summary>
	public static class ColorInfo
	{
		public const int None = 0;
		public const int Forbidden = GameSingleton.POPUPMASK_SERVEROWNER;
	}

	public GameObject m_InAppPopup;
	public SpriteText m_InAppText;
	public UIActionBtn m_BuyBtn;
	public UIActionBtn m_RestoreBtn;
	public UIActionBtn m_CloseBtn;
	public FreePopupTempo m_TempoPopup;
	public string m_sProductId = "full_version";

	/// <summary>
	/// The seconds that the free edition adds to each move of a side on the map.
	/// </summary>
	public float m_fTempoAddTime = 5.0f;

	private DelegateOnInfoBtnPress m_OnInAppDone;
	private bool m_bWaitingStore = false;

	void Awake()
	{
		Tools.SetBtnDelegate(m_BuyBtn, OnBuyPress, null);
		Tools.SetBtnDelegate(m_RestoreBtn, OnRestorePress, null);
		Tools.SetBtnDelegate(m_CloseBtn, OnClosePress, null);
		m_InAppPopup.SetActiveRecursively(false);
		m_TempoPopup.gameObject.SetActiveRecursively(false);
		InAppPurchase.Init();
	}

	private void SetInAppText(string sTxtId)
	{
		LangManager.GetInstance().SetText(m_InAppText, LangManager.GetInstance().GetString(sTxtId));
	}

	/// <summary>
	/// Offers the full game: at the opening of the game (bOpening) or when a locked part is asked
	/// for.
	/// </summary>
	public void ShowInAppPopup(bool bOpening, DelegateOnInfoBtnPress InAppPopupDlg)
	{
		m_OnInAppDone = InAppPopupDlg;
		m_bWaitingStore = false;
		m_InAppPopup.SetActiveRecursively(true);
		SetInAppText(bOpening ? "str_free_start" : "str_free_inapp");
	}

	public void ShowTempoPopup(string sTxtId, float fTime, FreePopupTempo.DelegateOnEndTimer Dlg)
	{
		m_TempoPopup.Show(sTxtId, fTime, Dlg);
		m_TempoPopup.SetBtnDlg(null, null);
	}

	/// <summary>
	/// The wait of a move on the map: the text names the side (%CAMP%) and the popup stands where
	/// Align says, away from the move.
	/// </summary>
	public void ShowTempoPopup(string sTxtId, float fTime, FreePopupTempo.DelegateOnEndTimer Dlg, ARMY_SIDE side, FreePopupTempo.PopupAlign Align)
	{
		ShowTempoPopup(sTxtId, fTime, Dlg);
		LangManager lang = LangManager.GetInstance();
		lang.SetText(m_TempoPopup.m_Text, m_TempoPopup.m_Text.Text.Replace("%CAMP%", lang.GetString(ChSidePopup.GetSideTextId(side))));
		m_TempoPopup.SetAlign(Align);
	}

	public float GetAddTime(int nSide)
	{
		return m_fTempoAddTime;
	}

	/// <summary>
	/// The wait's button offers the full game: Dlg runs when it is pressed.
	/// </summary>
	public void SetTempoBtnDlg(DelegateOnInfoBtnPress Dlg)
	{
		m_TempoPopup.SetBtnDlg(Dlg, m_TempoPopup.m_OnBack);
	}

	/// <summary>
	/// Dlg runs when the offer that the wait's button opened is closed.
	/// </summary>
	public void SetTempoBackDlg(DelegateOnInfoBtnPress Dlg)
	{
		m_TempoPopup.SetBtnDlg(m_TempoPopup.m_OnBtn, Dlg);
	}

	void OnBuyPress(IUIObject obj)
	{
		if (StoreAvailable())
			InAppPurchase.Buy(m_sProductId);
	}

	void OnRestorePress(IUIObject obj)
	{
		if (StoreAvailable())
			InAppPurchase.RestoreCompletedTransactions();
	}

	private bool StoreAvailable()
	{
		if (!InAppPurchase.IsAvailable())
		{
			SetInAppText("str_free_store_off");
			return false;
		}
		m_bWaitingStore = true;
		SetInAppText("str_free_store_wait");
		return true;
	}

	void Update()
	{
		if (!m_bWaitingStore)
			return;
		InAppPurchase.IAPResult result = InAppPurchase.GetTransactionResult();
		if (result == InAppPurchase.IAPResult.IAP_WIP)
			return;
		m_bWaitingStore = false;
		if (result == InAppPurchase.IAPResult.IAP_OK)
		{
			GameSingleton.SetFremiumVersion(false);
			OnClosePress(null);
		}
		else
			SetInAppText("str_free_store_fail");
	}

	void OnClosePress(IUIObject obj)
	{
		m_bWaitingStore = false;
		m_InAppPopup.SetActiveRecursively(false);
		if (m_OnInAppDone != null)
		{
			DelegateOnInfoBtnPress dlg = m_OnInAppDone;
			m_OnInAppDone = null;
			dlg();
		}
	}
}
