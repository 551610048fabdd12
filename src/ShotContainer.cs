using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shots of a battle (bullets, cavalry volleys, cannonballs). The regiments add them; Battle
/// moves them each frame, the armies take their hits, then the ended ones are destroyed. Battle sets
/// Instance.
/// </summary>
public class ShotContainer
{
	/// <summary>
	/// Where MoveCannonShootOutside puts the cannonballs: above the screen.
	/// </summary>
	public static readonly Vector3 OUTSIDE_POSITION = new Vector3(0.0f, 2000.0f, 0.0f);

	public static ShotContainer Instance;

	public List<BattleShot> m_ShotList = new List<BattleShot>();

	/// <summary>
	/// The cannonballs taken out of the fight, kept until the container is destroyed.
	/// </summary>
	private List<BattleShot> m_OutsideShotList = new List<BattleShot>();
	private GameObject m_Outside;

	public void AddShot(BattleShot newShot)
	{
		m_ShotList.Add(newShot);
	}

	/// <summary>
	/// Moves every shot along its flight.
	/// </summary>
	public void Update()
	{
		for (int i = 0; i < m_ShotList.Count; i++)
		{
			m_ShotList[i].Update();
		}
	}

	public void DestroyEndedShots()
	{
		for (int i = m_ShotList.Count - 1; i >= 0; i--)
		{
			if (m_ShotList[i].m_bIsEnded)
			{
				m_ShotList[i].Destroy();
				m_ShotList.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Moves the start of every shot on by fDelta seconds (the time spent in pause), so that each
	/// goes on from where it stopped.
	/// </summary>
	public void UpdateStartTime(float fDelta)
	{
		for (int i = 0; i < m_ShotList.Count; i++)
		{
			m_ShotList[i].UpdateStartTime(fDelta);
		}
	}

	/// <summary>
	/// When an army retreats, the cannonballs in flight leave the fight: they hit nobody and their
	/// sprites (ball and impact) go out of sight under an object above the screen.
	/// </summary>
	public void MoveCannonShootOutside()
	{
		if (m_Outside == null)
		{
			m_Outside = new GameObject("ShotOutside");
			m_Outside.transform.position = OUTSIDE_POSITION;
		}

		for (int i = m_ShotList.Count - 1; i >= 0; i--)
		{
			if (m_ShotList[i].m_Infos.damageType == ShotDamageType.Damage_End)
			{
				m_ShotList[i].SetParent(m_Outside);
				m_OutsideShotList.Add(m_ShotList[i]);
				m_ShotList.RemoveAt(i);
			}
		}
	}

	public void Destroy()
	{
		foreach (BattleShot shot in m_ShotList)
		{
			shot.Destroy();
		}
		m_ShotList.Clear();

		foreach (BattleShot shot in m_OutsideShotList)
		{
			shot.Destroy();
		}
		m_OutsideShotList.Clear();

		if (m_Outside != null)
		{
			Object.Destroy(m_Outside);
			m_Outside = null;
		}
	}
}
