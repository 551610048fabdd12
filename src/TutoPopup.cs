using UnityEngine;

/// <summary>
/// A tutorial page told by a character: 0 to 2 are the North's by difficulty, 3 to 5 the South's.
/// Its text is "str_tuto_" and the scene (such as str_tuto_fort); its button closes it and runs the
/// delegate, agreed with the other player in an online game.
/// </summary>
public class TutoPopup : MonoBehaviour
{
	public SpriteText m_Text;
	public PackedSprite m_CharSprite;
	public UIActionBtn m_OkBtn;

	private DelegateOnHelpPress m_OnPressDlg;

	void Awake()
	{
		Tools.SetBtnDelegate(m_OkBtn, OnOkPress, null);
	}

	public void ShowHide(bool bIsShow)
	{
		gameObject.SetActiveRecursively(bIsShow);
	}

	public void ShowHide(bool bIsShow, SceneFrom Sce, int nChar, ARMY_SIDE As, DelegateOnHelpPress Dlg, int nWar)
	{
		m_OnPressDlg = Dlg;
		ShowHide(bIsShow);
		if (!bIsShow)
			return;
		m_CharSprite.PlayAnim(nChar);
		string sScene = Sce.ToString().Substring("From_".Length).ToLowerInvariant();
		LangManager.GetInstance().SetText(m_Text, LangManager.GetInstance().GetString("str_tuto_" + sScene));
	}

	void OnOkPress(IUIObject obj)
	{
		GameSingleton gs = GameSingleton.Instance;
		if (gs.m_bIsOnlineGame)
			gs.CheckOnePressOnHelpPopup(true);
		else
			PlayPressAction();
	}

	public void PlayPressAction()
	{
		ShowHide(false);
		if (m_OnPressDlg != null)
			m_OnPressDlg();
	}
}
