using UnityEngine;

/// <summary>
/// The banner of the turn: the side playing and the month.
/// </summary>
public class DatePopup : MonoBehaviour
{
	public SpriteText m_TurnText;
	public SpriteText m_DateText;
	public PackedSprite m_DateAnim;

	public void SetTurn(ARMY_SIDE side)
	{
		LangManager lang = LangManager.GetInstance();
		lang.SetText(m_TurnText, lang.GetString(ChSidePopup.GetSideTextId(side)));
	}

	/// <summary>
	/// nDate counts the months from January 1861.
	/// </summary>
	public void SetDate(int nDate)
	{
		string[] sDate = Tools.GetMonthYearTextOfDate(nDate);
		LangManager.GetInstance().SetText(m_DateText, sDate[0] + " " + sDate[1]);
	}

	/// <summary>
	/// The page of the calendar turns.
	/// </summary>
	public void SetDateAnim()
	{
		m_DateAnim.PlayAnim(0);
	}
}
