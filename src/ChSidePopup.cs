using UnityEngine;

/// <summary>
/// The portrait of the side on turn: its side and its difficulty.
/// </summary>
public class ChSidePopup : MonoBehaviour
{
	public static readonly string[] DIFFICULTY_TEXTS = { "str_set_weak", "str_set_normal", "str_set_strong" };

	public SpriteText m_Text;

	/// <summary>
	/// nFrame is side * 3 + difficulty.
	/// </summary>
	public void SetTurn(int nFrame)
	{
		LangManager.GetInstance().SetText(m_Text, GetSideText(nFrame));
	}

	/// <summary>
	/// "The North - Strong army" for a frame side * 3 + difficulty.
	/// </summary>
	public static string GetSideText(int nFrame)
	{
		LangManager lang = LangManager.GetInstance();
		return lang.GetString(GetSideTextId((ARMY_SIDE)(nFrame / 3))) + " - " + lang.GetString(DIFFICULTY_TEXTS[nFrame % 3]);
	}

	/// <summary>
	/// The text id of a side's name.
	/// </summary>
	public static string GetSideTextId(ARMY_SIDE side)
	{
		return (side == ARMY_SIDE.AS_North) ? "str_nordistes" : "str_sudistes";
	}
}
