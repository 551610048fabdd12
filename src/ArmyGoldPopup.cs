using UnityEngine;

/// <summary>
/// The gold of each side and the bonuses that it holds (the protection against attacks and the
/// umbrella). It slides aside with the shop.
/// </summary>
public class ArmyGoldPopup : MonoBehaviour
{
	public static readonly Vector3 SHOP_OFFSET = new Vector3(0.0f, -100.0f, 0.0f);

	/// <summary>
	/// The gold of North and South.
	/// </summary>
	public SpriteText[] m_GoldTextArray = new SpriteText[2];

	/// <summary>
	/// The bonuses held, side * 2: the protection, side * 2 + 1: the umbrella.
	/// </summary>
	public SpriteText[] m_BonusTextArray = new SpriteText[4];

	private PopupOpenAnim m_PopupAnim = null;

	void Awake()
	{
		for (int i = 0; i < m_BonusTextArray.Length; ++i)
			m_BonusTextArray[i].gameObject.SetActiveRecursively(false);
	}

	void Update()
	{
		Vector3 vPos = gameObject.transform.localPosition;
		if (m_PopupAnim != null && m_PopupAnim.UpdatePosition(ref vPos))
			gameObject.transform.localPosition = vPos;
	}

	public void SetInfos(int nSide, int nMoney)
	{
		LangManager.GetInstance().SetText(m_GoldTextArray[nSide], nMoney.ToString());
	}

	public void AddBonus(int nSide, ShopItemList Si)
	{
		m_BonusTextArray[GetBonusIndex(nSide, Si)].gameObject.SetActiveRecursively(true);
	}

	public void UseBonus(int nSide, ShopItemList Si)
	{
		m_BonusTextArray[GetBonusIndex(nSide, Si)].gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Slides down while the shop opens, back when it closes.
	/// </summary>
	public void SetState(POPUP_ANIM_STATE state)
	{
		if (m_PopupAnim == null)
		{
			m_PopupAnim = new PopupOpenAnim();
			m_PopupAnim.SetClosePosition(gameObject.transform.localPosition);
			m_PopupAnim.SetOpenPosition(gameObject.transform.localPosition + SHOP_OFFSET);
		}
		m_PopupAnim.SetState(state);
	}

	private static int GetBonusIndex(int nSide, ShopItemList Si)
	{
		return nSide * 2 + ((Si == ShopItemList.SI_Umbrella) ? 1 : 0);
	}
}
