using UnityEngine;

/// <summary>
/// The help page of a scene (text "str_help_" and the scene, such as str_help_map). It shows the
/// page of m_SceneFrom when it appears; its button closes it and runs m_OnHelpDlg, agreed with the
/// other player in an online game.
/// </summary>
public class HelpPopup : MonoBehaviour
{
	public SpriteText m_Text;
	public UIActionBtn m_OkBtn;
	public UIActionBtn m_QuitBtn;

	public SceneFrom m_SceneFrom = SceneFrom.From_Map;
	public DelegateOnHelpPress m_OnHelpDlg;

	void Awake()
	{
		Tools.SetBtnDelegate(m_OkBtn, OnOkPress, null);
		Tools.SetBtnDelegate(m_QuitBtn, OnQuitPress, null);
	}

	void Start()
	{
		ShowPage();
	}

	private void ShowPage()
	{
		string sScene = m_SceneFrom.ToString().Substring("From_".Length).ToLowerInvariant();
		LangManager.GetInstance().SetText(m_Text, LangManager.GetInstance().GetString("str_help_" + sScene));
	}

	public void ShowHide(bool bIsShow, SceneFrom Sce)
	{
		m_SceneFrom = Sce;
		gameObject.SetActiveRecursively(bIsShow);
		if (bIsShow)
			ShowPage();
	}

	public void EnableQuitButton(bool bQuitEnable)
	{
		m_QuitBtn.gameObject.SetActiveRecursively(bQuitEnable && gameObject.active);
	}

	void OnOkPress(IUIObject obj)
	{
		OnPress(true);
	}

	void OnQuitPress(IUIObject obj)
	{
		OnPress(false);
	}

	private void OnPress(bool bConfirm)
	{
		GameSingleton gs = GameSingleton.Instance;
		if (gs.m_bIsOnlineGame)
			gs.CheckOnePressOnHelpPopup(bConfirm);
		else
			PlayPressAction(bConfirm);
	}

	/// <summary>
	/// Closes the page; the delegate runs when the press confirmed it.
	/// </summary>
	public void PlayPressAction(bool bConfirm)
	{
		ShowHide(false, m_SceneFrom);
		if (bConfirm && m_OnHelpDlg != null)
			m_OnHelpDlg();
	}
}
