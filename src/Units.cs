using UnityEngine;

/// <summary>
/// One soldier, rider or gun of a regiment: an instance of its side's unit sprite, child of the
/// regiment's root. Positions are in the battlefield's space (the sprite's local position plus the
/// root's), the sprite's centre; the feet are GetLegY.
/// </summary>
public class Units
{
	/// <summary>
	/// A unit's life points, the four life squares that an online client shows for it
	/// (ClientUnits.Init); each shot that hits takes its ShotInfos.fDamage from them.
	/// </summary>
	public const float LIFE_MAX = 4.0f;
	/// <summary>
	/// Seconds that a unit which has just stopped waits before it walks again a gap under
	/// m_fTestAntiRebond (the artillery divides them by the battle speed).
	/// </summary>
	public const float ANTI_REBOND_TIME = 0.2f;
	/// <summary>
	/// Depth: z is 500 + feet y / 2, Bridge's rule for its sprite, so a unit on a deck stands in
	/// front of the bridge and units further up the field stand behind the ones below.
	/// </summary>
	public const float DEPTH_Z = 500.0f;

	public PackedSprite m_unit;
	public GameObject m_Obj;
	/// <summary>
	/// Bits (1 &lt;&lt; UNIT_ANIM) of the animations that the unit plays by itself: idle and run.
	/// </summary>
	public int m_AnimAvailableMask;
	/// <summary>
	/// Whether a braking unit reins in (a charge driven by the player, Cavalry.Update).
	/// </summary>
	public bool m_bBrakeAvailable;
	/// <summary>
	/// Whether the unit turns to face the way it walks; the cavalry does not (its Retreat turns it).
	/// </summary>
	public bool m_bCanTurnBack;
	public bool m_bBrake;
	public bool m_bIsCharge;
	public bool m_bCanMoveWhenFire;
	/// <summary>
	/// Anti-bounce: a gap to its place under this distance does not start a unit that stopped less
	/// than m_fAntiRebondMagn seconds ago. 0: off.
	/// </summary>
	public float m_fTestAntiRebond;
	/// <summary>
	/// Distance from the sprite's centre down to its feet; 0: half the sprite's height.
	/// </summary>
	public float m_fForceUnitLegBottom;
	public float m_fAntiRebondMagn;
	/// <summary>
	/// The unit's move over the last frame, per second; zero when it stood still.
	/// </summary>
	public Vector2 m_LastMove;

	public float m_fLife;
	/// <summary>
	/// Its place in the formation, from the regiment's place.
	/// </summary>
	public Vector2 m_vSlot;
	/// <summary>
	/// Stands where it is instead of walking to its place (a stopped regiment).
	/// </summary>
	public bool m_bHold;
	public bool m_bMoving;
	public float m_fStopTime;
	public PackedSprite m_Proto;
	public PackedSprite m_PsSelection;
	private BATTLE_SIDE m_Side;

	/// <summary>
	/// Instantiates the prototype (over the network online), puts it under the root and turns it
	/// toward the enemy: sprites face +x, so the right side's are mirrored.
	/// </summary>
	public Units(PackedSprite protoSprite, GameObject Root, BATTLE_SIDE bSide, Battle battle, UNIT_TYPE uType)
	{
		m_Proto = protoSprite;
		m_Side = bSide;
		m_unit = GameSingleton.Instance.InstantiatePackedSprite(protoSprite);
		m_Obj = m_unit.gameObject;
		m_Obj.transform.parent = Root.transform;
		m_Obj.transform.localPosition = Vector3.zero;
		SetFacing(1);

		m_AnimAvailableMask = 0;
		m_bBrakeAvailable = false;
		m_bCanTurnBack = true;
		m_bBrake = false;
		m_bIsCharge = false;
		m_bCanMoveWhenFire = true;
		m_fTestAntiRebond = 0.0f;
		m_fForceUnitLegBottom = 0.0f;
		m_fAntiRebondMagn = ANTI_REBOND_TIME;
		m_LastMove = Vector2.zero;
		m_fLife = LIFE_MAX;
		m_fStopTime = -1.0f;

		// The sprite's selection marker, a child named "Selection" as on the online client, hidden
		// until its regiment is selected.
		Transform selection = m_Obj.transform.Find("Selection");
		if (selection != null)
		{
			m_PsSelection = selection.GetComponent<PackedSprite>();
			selection.gameObject.SetActiveRecursively(false);
		}
	}

	public void SetAnimFrameDelegate(SpriteBase.AnimFrameDelegate del)
	{
		m_unit.SetAnimFrameDelegate(del);
	}

	public void PlayAnim(UNIT_ANIM anim)
	{
		PlayAnim((int)anim);
	}

	public void PlayAnim(int nAnim)
	{
		m_unit.PlayAnim(nAnim);
	}

	/// <summary>
	/// True while the fire or running-fire animation plays.
	/// </summary>
	public bool IsFiring()
	{
		int nAnim = m_unit.CurAnimIndex;
		return (nAnim == (int)UNIT_ANIM.Anim_Fire || nAnim == (int)UNIT_ANIM.Anim_RunFight) && m_unit.IsAnimating();
	}

	/// <summary>
	/// Idle or run, as the unit moves, charges or reins in, when it has that animation and is not
	/// firing; replayed when it ends.
	/// </summary>
	public void UpdateAnim()
	{
		if (IsFiring())
			return;

		bool bRun = (m_bMoving || m_bIsCharge) && !(m_bBrake && m_bBrakeAvailable);
		UNIT_ANIM anim = bRun ? UNIT_ANIM.Anim_Run : UNIT_ANIM.Anim_Idle;
		if ((m_AnimAvailableMask & (1 << (int)anim)) != 0 && (m_unit.CurAnimIndex != (int)anim || !m_unit.IsAnimating()))
		{
			PlayAnim(anim);
		}
	}

	/// <summary>
	/// 1 turns the unit toward the enemy, -1 toward its own side.
	/// </summary>
	public void SetFacing(int nWay)
	{
		int nForward = (m_Side == BATTLE_SIDE.BS_Left) ? 1 : -1;
		Vector3 vScale = m_Obj.transform.localScale;
		vScale.x = Mathf.Abs(vScale.x) * nForward * nWay;
		m_Obj.transform.localScale = vScale;
	}

	public void SetSelected(bool bSelected)
	{
		if (m_PsSelection != null)
		{
			m_PsSelection.SetColor(Color.white);
			m_PsSelection.gameObject.SetActiveRecursively(bSelected);
		}
	}

	public float GetPosX()
	{
		return m_Obj.transform.localPosition.x + m_Obj.transform.parent.localPosition.x;
	}

	public float GetPosY()
	{
		return m_Obj.transform.localPosition.y + m_Obj.transform.parent.localPosition.y;
	}

	public Vector2 GetPos()
	{
		return new Vector2(GetPosX(), GetPosY());
	}

	/// <summary>
	/// Places the unit at a battlefield point, its depth following its feet.
	/// </summary>
	public void SetPos(Vector2 vPos)
	{
		Vector3 vRoot = m_Obj.transform.parent.localPosition;
		float fLegY = vPos.y - GetLegOffset();
		m_Obj.transform.localPosition = new Vector3(vPos.x - vRoot.x, vPos.y - vRoot.y, Regiment.UNIT_Z + DEPTH_Z + fLegY / 2.0f - vRoot.z);
	}

	public float GetWidth()
	{
		return m_unit.width * Mathf.Abs(m_Obj.transform.localScale.x);
	}

	public float GetHeight()
	{
		return m_unit.height * Mathf.Abs(m_Obj.transform.localScale.y);
	}

	public float GetLegOffset()
	{
		return (m_fForceUnitLegBottom != 0.0f) ? m_fForceUnitLegBottom : GetHeight() / 2.0f;
	}

	public float GetLegY()
	{
		return GetPosY() - GetLegOffset();
	}

	/// <summary>
	/// Top left corner of the hit box, from the unit's position: the sprite down to its feet.
	/// </summary>
	public Vector2 GetHitTopLeft()
	{
		return new Vector2(-GetWidth() / 2.0f, GetHeight() / 2.0f);
	}

	public Vector2 GetHitBottomRight()
	{
		return new Vector2(GetWidth() / 2.0f, -GetLegOffset());
	}

	/// <summary>
	/// The unit falls: it leaves the regiment's root for the root's parent, where it stays as a
	/// corpse, pushed back in depth by its height (as ClientUnits.KillUnit does).
	/// </summary>
	public void Kill(Transform field)
	{
		m_bMoving = false;
		m_LastMove = Vector2.zero;
		Vector3 vPos = new Vector3(GetPosX(), GetPosY(), m_Obj.transform.localPosition.z + m_Obj.transform.parent.localPosition.z + GetHeight());
		m_Obj.transform.parent = field;
		m_Obj.transform.localPosition = vPos;
		if (m_PsSelection != null)
		{
			Object.Destroy(m_PsSelection.gameObject);
			m_PsSelection = null;
		}
	}

	public void Destroy()
	{
		if (m_Obj != null)
		{
			GameSingleton.DestroyNetworkObject(m_Obj);
		}
		m_Obj = null;
		m_unit = null;
		m_PsSelection = null;
	}
}
