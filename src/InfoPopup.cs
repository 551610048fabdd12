using UnityEngine;

/// <summary>
/// The shared message box: a text with one button (an information) or two (a question). Button 0
/// confirms and runs OnInfoPopDlg, button 1 refuses and runs OnCancelInfoPopDlg; in an online
/// game a press is first agreed with the other player through GameSingleton.
/// </summary>
public class InfoPopup : MonoBehaviour
{
	public SpriteText m_Text;
	public UIActionBtn m_YesBtn;
	public UIActionBtn m_NoBtn;

	public DelegateOnInfoBtnPress OnInfoPopDlg;
	public DelegateOnInfoBtnPress OnCancelInfoPopDlg;

	void Awake()
	{
		Tools.SetBtnDelegate(m_YesBtn, OnYesPress, null);
		Tools.SetBtnDelegate(m_NoBtn, OnNoPress, null);
	}

	public void ShowHide(bool bIsShow)
	{
		gameObject.SetActiveRecursively(bIsShow);
		if (bIsShow)
			activateButton(true);
	}

	private void SetMessage(string sText, bool bQuestion)
	{
		LangManager.GetInstance().SetText(m_Text, sText);
		m_NoBtn.gameObject.SetActiveRecursively(bQuestion);
	}

	/// <summary>
	/// An information given as a text id, which may carry "#TOKEN;ID" replacements; a text that is
	/// no id (the map passes some already translated) shows as it is.
	/// </summary>
	public void SetTextId(string sTxtId)
	{
		SetMessage(DecodeText(sTxtId), false);
	}

	private static string DecodeText(string sTxtId)
	{
		string sText = Tools.DecodeText(sTxtId);
		return (sText == string.Empty) ? sTxtId : sText;
	}

	public void SetText(string sText)
	{
		SetMessage(sText, false);
	}

	public void OpenYesNoPopupWithTxtId(string sTxtId)
	{
		SetMessage(DecodeText(sTxtId), true);
	}

	public void OpenYesNoPopup(string sText)
	{
		SetMessage(sText, true);
	}

	public void SetTextAlignement(SpriteText.Alignment_Type Alignment)
	{
		m_Text.SetAlignment(Alignment);
	}

	public void ChangeBtnText(string sTxtId, int nBtnId)
	{
		UIActionBtn btn = nBtnId == 0 ? m_YesBtn : m_NoBtn;
		if (btn.spriteText == null)
			return;
		// A translated label keeps the new id for the next change of language.
		TranslationScript label = btn.spriteText.GetComponent<TranslationScript>();
		if (label != null)
			label.m_sTextID = sTxtId;
		LangManager.GetInstance().SetText(btn.spriteText, LangManager.GetInstance().GetString(sTxtId));
	}

	public void activateButton(bool bActive)
	{
		m_YesBtn.SetControlState(bActive ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		m_NoBtn.SetControlState(bActive ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
	}

	/// <summary>
	/// The buttons answer only after fTime seconds.
	/// </summary>
	public void WaitBeforeActive(float fTime)
	{
		activateButton(false);
		Invoke("ActivateButtons", fTime);
	}

	void ActivateButtons()
	{
		activateButton(true);
	}

	void OnYesPress(IUIObject obj)
	{
		OnPress(true);
	}

	void OnNoPress(IUIObject obj)
	{
		OnPress(false);
	}

	private void OnPress(bool bConfirm)
	{
		GameSingleton gs = GameSingleton.Instance;
		if (gs.m_bIsOnlineGame)
			gs.CheckOnePressOnInfoPopup(bConfirm);
		else
			PlayPressAction(bConfirm);
	}

	public void PlayPressAction(bool bConfirm)
	{
		DelegateOnInfoBtnPress dlg = bConfirm ? OnInfoPopDlg : OnCancelInfoPopDlg;
		if (dlg != null)
			dlg();
	}
}
