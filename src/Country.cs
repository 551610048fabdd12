using UnityEngine;

/// <summary>
/// A country of the board: its infos, the sprite of its region (a rectangle of the board file's
/// size, child of the background map, tinted with the colour of the side that holds it) and its
/// flag.
/// </summary>
public class Country
{
	/// <summary>
	/// The colour of each side, indexed by (int)ARMY_SIDE: North, South, Neutral. MapBoard.ReadColors
	/// replaces them with the board file's colours.
	/// </summary>
	public static Color[] COUNTRYCOLORARRAY = new Color[]
	{
		new Color(0.2f, 0.3f, 0.8f),
		new Color(0.7f, 0.2f, 0.2f),
		new Color(0.6f, 0.6f, 0.6f)
	};

	public CountryInfos m_Infos;

	/// <summary>
	/// The region, centred on m_Infos.m_vPosition.
	/// </summary>
	public PackedSprite m_Sprite;

	/// <summary>
	/// The flag, child of the region at m_Infos.m_vFlagPos; null without a flag prefab.
	/// </summary>
	public PackedSprite m_PsFlag;

	public Country(CountryInfos cIn, PackedSprite ArmyflagPrefab, Transform parent)
	{
		m_Infos = cIn;

		GameObject go = new GameObject(cIn.m_sName);
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = cIn.m_vPosition;
		m_Sprite = go.AddComponent<PackedSprite>();
		m_Sprite.SetSize(cIn.m_fWidth, cIn.m_fHeight);
		UpdateCountrySide();

		if (ArmyflagPrefab != null)
		{
			m_PsFlag = Object.Instantiate(ArmyflagPrefab) as PackedSprite;
			m_PsFlag.transform.parent = go.transform;
			m_PsFlag.transform.localScale = Vector3.one;
			m_PsFlag.transform.localPosition = cIn.m_vFlagPos - cIn.m_vPosition;
		}
	}

	/// <summary>
	/// Whether a point of the region's rectangle, from its lower-left corner, belongs to the
	/// country: the region has no art, so the whole rectangle does.
	/// </summary>
	public bool IsInTexture(Vector2 vInTextPos)
	{
		return vInTextPos.x >= 0.0f && vInTextPos.x < m_Sprite.width && vInTextPos.y >= 0.0f && vInTextPos.y < m_Sprite.height;
	}

	public void SetColor(Color col)
	{
		m_Sprite.SetColor(col);
	}

	/// <summary>
	/// Shows or hides the region; the flag keeps its own state (ShowFlag).
	/// </summary>
	public void ShowHide(bool bShow)
	{
		m_Sprite.Hide(!bShow);
	}

	public void ShowFlag(bool bShow)
	{
		if (m_PsFlag != null)
			m_PsFlag.gameObject.SetActiveRecursively(bShow);
	}

	/// <summary>
	/// Tints the region with the colour of the side that holds it, keeping its alpha.
	/// </summary>
	public void UpdateCountrySide()
	{
		Color col = COUNTRYCOLORARRAY[(int)m_Infos.m_ArmySide];
		m_Sprite.SetColor(new Color(col.r, col.g, col.b, m_Sprite.color.a));
	}
}
