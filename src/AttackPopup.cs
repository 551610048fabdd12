using UnityEngine;

/// <summary>
/// A fort assault or train ambush settled on the map: the attacker's chance of success and the
/// die that rolls up to its value.
/// </summary>
public class AttackPopup : MonoBehaviour
{
	public SpriteText m_SideText;
	public SpriteText m_ChanceText;
	public SpriteText m_RollText;

	private float m_fChance;
	private float m_fValue;

	public void ShowHide(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
	}

	/// <summary>
	/// The attack of side As succeeds when the roll fValue (0 to 1) is below fChance.
	/// </summary>
	public void Init(ARMY_SIDE As, float fChance, float fValue)
	{
		m_fChance = fChance;
		m_fValue = fValue;
		ShowHide(true);
		LangManager lang = LangManager.GetInstance();
		lang.SetText(m_SideText, lang.GetString(ChSidePopup.GetSideTextId(As)));
		lang.SetText(m_ChanceText, lang.GetString("str_map_chance").Replace("%VALUE%", Mathf.RoundToInt(fChance * 100.0f).ToString()));
		SetAnimTime(0.0f);
	}

	public bool IsSuccess()
	{
		return m_fChance > m_fValue;
	}

	/// <summary>
	/// The roll shown, fCoeff of the way to its value.
	/// </summary>
	public void SetAnimTime(float fCoeff)
	{
		LangManager lang = LangManager.GetInstance();
		lang.SetText(m_RollText, lang.GetString("str_map_roll").Replace("%VALUE%", Mathf.RoundToInt(fCoeff * m_fValue * 100.0f).ToString()));
	}
}
