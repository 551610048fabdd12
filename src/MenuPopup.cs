using UnityEngine;

/// <summary>
/// The pause menu of the map: resume the game, see the help again, or save and quit to the title.
/// Only the player who opened it may press its buttons.
/// </summary>
public class MenuPopup : MonoBehaviour
{
	public UIActionBtn m_ResumeBtn;
	public UIActionBtn m_HelpBtn;
	public UIActionBtn m_QuitBtn;

	private MapSpec m_MapSpec;

	public void SetMapSpec(MapSpec map)
	{
		m_MapSpec = map;
	}

	public void InitForMapScene()
	{
		Tools.SetBtnDelegate(m_ResumeBtn, OnResume, null);
		Tools.SetBtnDelegate(m_HelpBtn, OnHelp, null);
		Tools.SetBtnDelegate(m_QuitBtn, OnQuit, null);
		ShowHide(false);
	}

	public void ShowHide(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
	}

	public void SetButtonAvailable(bool bIsMeTheOwner)
	{
		UIButton.CONTROL_STATE state = bIsMeTheOwner ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED;
		m_ResumeBtn.SetControlState(state);
		m_HelpBtn.SetControlState(state);
		m_QuitBtn.SetControlState(state);
	}

	void OnResume(IUIObject obj)
	{
		m_MapSpec.Resume();
	}

	void OnHelp(IUIObject obj)
	{
		m_MapSpec.OnTuto();
	}

	/// <summary>
	/// Gold still flying to the bank is paid before the game is saved.
	/// </summary>
	void OnQuit(IUIObject obj)
	{
		m_MapSpec.CheckSaveBeforeExit();
		GameSingleton game = GameSingleton.Instance;
		game.gameContext.m_FromScene = SceneFrom.From_Menu;
		game.Save(true);
		game.LoadScene("Title");
	}
}
