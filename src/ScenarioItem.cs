using UnityEngine;

/// <summary>
/// One scenario on the scenario screen: its title, its start button and its help button. A locked
/// scenario shows the sign of what unlocks it: the post or the purchase.
/// </summary>
public class ScenarioItem : MonoBehaviour
{
	public SpriteText m_Title;
	public UIActionBtn ScenarioBtn;
	public UIButton m_HelpBtn;
	public PackedSprite m_PostLock;
	public PackedSprite m_BuyLock;

	void Awake()
	{
		ShowLocks(false, false);
	}

	private void ShowLocks(bool bPost, bool bBuy)
	{
		if (m_PostLock != null)
			m_PostLock.gameObject.SetActiveRecursively(bPost);
		if (m_BuyLock != null)
			m_BuyLock.gameObject.SetActiveRecursively(bBuy);
	}

	public void SetTitle(string sTxtId)
	{
		if (m_Title != null)
			LangManager.GetInstance().SetText(m_Title, LangManager.GetInstance().GetString(sTxtId));
	}

	public void SetHelpBtnDel(EZValueChangedDelegate OnHelpPress, string sDescTxtId)
	{
		Tools.SetBtnDelegate(m_HelpBtn, OnHelpPress, sDescTxtId);
	}

	public void SetSceBtnDel(EZValueChangedDelegate OnScePress, int nId)
	{
		Tools.SetBtnDelegate(ScenarioBtn, OnScePress, nId);
	}

	/// <summary>
	/// Locks the scenario; bIsPostUnlock tells that a post unlocks it, else the purchase does.
	/// </summary>
	public void Disable(bool bIsPostUnlock)
	{
		ScenarioBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		ShowLocks(bIsPostUnlock, !bIsPostUnlock);
	}

	public void Enable()
	{
		ScenarioBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		ShowLocks(false, false);
	}
}
