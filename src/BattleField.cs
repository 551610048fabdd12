using UnityEngine;

/// <summary>
/// The ground of a battle, built from a BattlefieldInfo with the prefabs of the Battle scene: the
/// river (a vertical band across the field, as wide as its sprite), its bridges and the props. The
/// water kills what stands in it off a bridge deck, and a cannonball that lands on a bridge breaks
/// it a step further.
/// </summary>
public class BattleField
{
	public Bridge[] m_BridgeArray = new Bridge[0];
	public PackedSprite m_PsRiver;
	public PackedSprite[] m_PropsArray = new PackedSprite[0];

	private BattlefieldInfo m_Info;
	/// <summary>
	/// The water, in field coordinates; empty when the field has no river.
	/// </summary>
	private Rect m_RiverRect;

	/// <summary>
	/// Ids of -1 (river) and missing lists (bridges, props) mean none. Each object keeps the place
	/// its prefab has, the props take theirs from the file.
	/// </summary>
	public BattleField(BattlefieldInfo info, Battle battle)
	{
		m_Info = info;

		if (info.nRiverId >= 0)
		{
			m_PsRiver = Object.Instantiate(battle.m_RiverPrefabArray[info.nRiverId]) as PackedSprite;
			Vector3 vPos = m_PsRiver.transform.localPosition;
			m_RiverRect = new Rect(vPos.x - m_PsRiver.width / 2.0f, vPos.y - m_PsRiver.height / 2.0f, m_PsRiver.width, m_PsRiver.height);
		}

		m_BridgeArray = new Bridge[info.nBridgeArrayId.Length];
		for (int i = 0; i < info.nBridgeArrayId.Length; i++)
		{
			m_BridgeArray[i] = Object.Instantiate(battle.m_BridgePrefabArray[info.nBridgeArrayId[i]]) as Bridge;
		}

		m_PropsArray = new PackedSprite[info.PropsArray.Length];
		for (int i = 0; i < info.PropsArray.Length; i++)
		{
			PropsMap prop = info.PropsArray[i];
			m_PropsArray[i] = Object.Instantiate(battle.m_PropsPrefabArray[prop.nPropId]) as PackedSprite;
			Vector3 vPos = m_PropsArray[i].transform.localPosition;
			vPos.x = prop.vPos.x;
			vPos.y = prop.vPos.y;
			m_PropsArray[i].transform.localPosition = vPos;
		}
	}

	public void Destroy()
	{
		for (int i = 0; i < m_BridgeArray.Length; i++)
		{
			m_BridgeArray[i].Destroy();
		}
		m_BridgeArray = new Bridge[0];

		if (m_PsRiver != null)
		{
			Object.Destroy(m_PsRiver.gameObject);
			m_PsRiver = null;
		}

		for (int i = 0; i < m_PropsArray.Length; i++)
		{
			Object.Destroy(m_PropsArray[i].gameObject);
		}
		m_PropsArray = new PackedSprite[0];

		m_Info.Destroy();
	}

	/// <summary>
	/// True when the point is in the water, bridge or not.
	/// </summary>
	public bool IsInRiver(Vector2 vPos)
	{
		return m_PsRiver != null && m_RiverRect.Contains(vPos);
	}

	/// <summary>
	/// The point, when it stands in the water or within fMargin of it, moved onto the bank on the
	/// side of fSideX, fMargin from the water; else the point itself.
	/// </summary>
	public Vector2 GetBankPoint(Vector2 vPos, float fSideX, float fMargin)
	{
		if (m_PsRiver == null || vPos.y < m_RiverRect.y || vPos.y > m_RiverRect.y + m_RiverRect.height)
			return vPos;
		if (vPos.x > m_RiverRect.x - fMargin && vPos.x < m_RiverRect.x + m_RiverRect.width + fMargin)
			vPos.x = (fSideX > m_RiverRect.x + m_RiverRect.width / 2.0f) ? m_RiverRect.x + m_RiverRect.width + fMargin : m_RiverRect.x - fMargin;
		return vPos;
	}

	/// <summary>
	/// MapR_Dead when the point is in the water and on no bridge deck. A point over a bridge but
	/// off its deck is moved onto the nearest deck row when the bridge has one there (a broken
	/// bridge has none over its gap). bIsHorse changes nothing here.
	/// </summary>
	public MapReactor ResolveTheRiver(ref Vector2 pos2d, bool bIsHorse)
	{
		if (!IsInRiver(pos2d))
		{
			return MapReactor.MapR_None;
		}

		for (int i = 0; i < m_BridgeArray.Length; i++)
		{
			OnBridgeState state = m_BridgeArray[i].IsOnBridge(pos2d);
			if (state == OnBridgeState.Bri_IsOn)
			{
				return MapReactor.MapR_None;
			}
			if (state == OnBridgeState.Bri_IsBehind && m_BridgeArray[i].GetSafeNearestPoint(ref pos2d))
			{
				return MapReactor.MapR_None;
			}
		}
		return MapReactor.MapR_Dead;
	}

	/// <summary>
	/// Each cannonball (Damage_End) that has just landed hits the bridges under its landing point.
	/// </summary>
	public void ResolveShots(ShotContainer Sc)
	{
		foreach (BattleShot shot in Sc.m_ShotList)
		{
			if (shot.m_bIsEnded && shot.m_Infos.damageType == ShotDamageType.Damage_End)
			{
				Vector2 vLanding = (shot.m_Infos.fSpeed * shot.m_Infos.fDuration) * shot.m_Infos.vDir + shot.m_Infos.vStartPos;
				for (int i = 0; i < m_BridgeArray.Length; i++)
				{
					if (m_BridgeArray[i].IsOnBridge(vLanding) != OnBridgeState.Bri_NotOn)
					{
						m_BridgeArray[i].Hit();
					}
				}
			}
		}
	}
}
