using UnityEngine;

/// <summary>
/// The touch pad of one player when two share the screen: its retreat and pause buttons carry the
/// player's prefix ("P1_", "P2_"; none for a single player), and with a prefix the player's touches
/// are those on his army's half of the screen.
/// </summary>
public class BattleControllerTouchPadMulti : BattleControllerTouchPad
{
	public string m_sPrefix;

	public BattleControllerTouchPadMulti(GameObject Tp, string sPrefix) : base(Tp)
	{
		m_sPrefix = sPrefix;
		InitObject();
	}

	/// <summary>
	/// Binds the player's buttons; the base constructor's call, before the prefix is known, binds
	/// nothing.
	/// </summary>
	public override void InitObject()
	{
		if (m_sPrefix == null || m_TouchPadObject == null)
			return;

		m_TouchPadObject.SetActiveRecursively(true);
		m_RetreatButton = GameObject.Find(m_sPrefix + "Tact_RetreatButton").GetComponent<UIActionBtn>();
		m_RetreatButton.SetValueChangedDelegate(OnRetreatPress);
		m_PauseButton = GameObject.Find(m_sPrefix + "PauseButton").GetComponent<UIActionBtn>();
		m_bRetreatPress = false;
	}

	public override void Update(Army pArmy, Army pOpponent, BattleField map)
	{
		if (m_bRetreatPress == true)
		{
			m_bRetreatPress = false;
			pArmy.Retreat();
			return;
		}

		bool bLeft = (pArmy.GetBattleSide() == BATTLE_SIDE.BS_Left);
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			foreach (Touch t in Input.touches)
			{
				Vector2 vPos = Tools.GetTouchPosition(t.position, true);
				if (IsOnMyHalf(vPos, bLeft))
					ManageTouchAtPosition(vPos, pArmy, pOpponent, t.phase == TouchPhase.Began);
			}
		}
		else if (Input.GetMouseButton(0))
		{
			Vector2 vPos = Tools.GetTouchPosition((Vector2)(Input.mousePosition), true);
			if (IsOnMyHalf(vPos, bLeft))
				ManageTouchAtPosition(vPos, pArmy, pOpponent, Input.GetMouseButtonDown(0));
		}

		for (int i = 0; i < m_RegStratInfos.Length; ++i)
		{
			UpdateForType(pArmy, pOpponent, m_RegStratInfos[i].m_ThisTroup, map);
		}
	}

	private bool IsOnMyHalf(Vector2 vPos, bool bLeft)
	{
		return m_sPrefix.Length == 0 || (bLeft ? vPos.x < 0.0f : vPos.x >= 0.0f);
	}
}
