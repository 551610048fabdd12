using UnityEngine;

/// <summary>
/// Base of the infantry, cavalry and artillery regiments. A regiment is a root GameObject holding
/// its Units, set out in a formation of rows and columns around the regiment's place (m_vPosition).
/// The root stays where InitRoot put it (BattleSingleton.IsMoveWithoutRoot): the units walk to their
/// places themselves. Moves, orders, shots taken and the river are handled here; the fire of each
/// kind is in the subclasses.
/// </summary>
public abstract class Regiment
{
	/// <summary>
	/// The battle's sounds are Battle.m_SoundArray by index: 0 the cannon, 1 the infantry's volley,
	/// 2 the cavalry's pistols, 3 a regiment selected, 7 the retreat, 9 a formation change.
	/// </summary>
	public enum INF_SOUND { INF_SOUND_GUN = 1 }
	public enum CAV_SOUND { CAV_SOUND_GUN = 2 }
	private const int SOUND_SELECT = 3;

	public const float UNIT_Z = 0.0f;
	/// <summary>
	/// The battlefield: the whole screen's width, and its height under the control panel.
	/// </summary>
	private const float MAP_MIN_X = -512.0f;
	private const float MAP_MAX_X = 512.0f;
	private const float MAP_MIN_Y = -384.0f;
	private const float MAP_MAX_Y = 320.0f;
	/// <summary>
	/// A regiment's start place: a fifth of the field's width from its own edge.
	/// </summary>
	private const float START_X_RATIO = 0.2f;
	/// <summary>
	/// A unit closer than this to its place stands on it.
	/// </summary>
	private const float ARRIVE_DIST = 0.5f;

	public UNIT_TYPE m_UType;
	public int m_nYPosition;
	protected Army m_Army;
	protected UnitInfo m_UnitInfo;
	/// <summary>
	/// Arrow bits that the regiment may take: 1 +x, 2 -x, 4 +y, 8 -y.
	/// </summary>
	protected int m_nMoveMask;
	protected int m_nLastMoveMask;
	protected int m_nFormationId;
	protected int m_nForceUnitCount;
	protected int m_nAmmunition;
	protected Vector3 m_vPosition;
	protected GameObject m_Root;
	protected Units[] m_UnitArray;
	protected RegMoveMode m_MoveMode;
	protected float m_fLastFireTime;
	protected bool m_bforceHalte;
	/// <summary>
	/// The target marker: where the regiment is ordered, or the enemy it is set on. It stands in the
	/// battlefield's space (a sibling of the root), shown while the regiment is selected.
	/// </summary>
	protected PackedSprite m_PsTarget;

	protected Battle m_Battle;
	private Vector3 m_vPendingMove;
	private bool m_bHasTarget;
	private Vector2 m_vTargetPos;
	private Regiment m_TargetReg;
	private bool m_bSelected;

	public Regiment()
	{
		m_nMoveMask = 15;
		m_MoveMode = RegMoveMode.Move_Normal;
		m_fLastFireTime = -1.0f;
		m_vPendingMove = Vector3.zero;
	}

	public abstract void Initialize(int nUnitCount, int nYPos, Battle battle);

	/// <summary>
	/// The frame's walk: the arrow move asked this frame (Move) shifts the regiment's place, then
	/// each unit walks to its place, or out by its own edge when retiring, within the field and the
	/// river's rules. False once the regiment has no unit, or has retired off the field.
	/// </summary>
	public virtual bool Update(BattleField map)
	{
		if (GetSurvivorCount() == 0)
			return false;

		float fDeltaTime = Time.deltaTime;
		float fStep = m_UnitInfo.fUnitSpeed * fDeltaTime;
		Vector2 vMove = fStep * new Vector2(m_vPendingMove.x, m_vPendingMove.y);
		m_vPendingMove = Vector3.zero;
		m_vPosition.x += vMove.x;
		m_vPosition.y += vMove.y;
		float fMaxStep = Mathf.Max(fStep, vMove.magnitude);

		bool bAllArrived = true;
		bool bAllOut = true;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			Units unit = m_UnitArray[i];
			if (unit == null)
				continue;

			Vector2 vPos = unit.GetPos();
			Vector2 vDest = GetUnitDestination(unit, vMove);
			Vector2 vDelta = vDest - vPos;
			float fDist = vDelta.magnitude;
			Vector2 vDone = Vector2.zero;
			if (fDist > ARRIVE_DIST && CanUnitWalk(unit, fDist))
			{
				if (fDist > fMaxStep)
					vDelta = (fMaxStep / fDist) * vDelta;
				// Across the river the unit looks for a bridge; a place in the water is not sought.
				bool bAcross = !map.IsInRiver(new Vector2(vDest.x, vDest.y - unit.GetLegOffset()));
				vDone = StepUnit(unit, vPos, vDelta, bAcross, map);
				unit.SetPos(vPos + vDone);
			}

			bool bMoving = (vDone != Vector2.zero);
			unit.m_LastMove = (fDeltaTime > 0.0f) ? (1.0f / fDeltaTime) * vDone : Vector2.zero;
			if (!bMoving && unit.m_bMoving)
				unit.m_fStopTime = Time.time;
			unit.m_bMoving = bMoving;

			if (unit.m_bCanTurnBack)
			{
				if (vDone.x != 0.0f)
					unit.SetFacing((vDone.x > 0.0f) == (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? 1 : -1);
				else if (m_MoveMode != RegMoveMode.Move_Retire)
					unit.SetFacing(1);
			}
			unit.UpdateAnim();

			if ((vDest - unit.GetPos()).magnitude > ARRIVE_DIST)
				bAllArrived = false;
			if (!IsOutOfField(unit))
				bAllOut = false;
		}

		if (m_MoveMode == RegMoveMode.Move_Intro && bAllArrived)
			m_MoveMode = RegMoveMode.Move_Normal;

		if (m_bHasTarget && IsUnitsArriveToDestination())
			m_bHasTarget = false;
		ShowTarget();

		if (m_MoveMode == RegMoveMode.Move_Retire && bAllOut)
			return false;

		return true;
	}

	/// <summary>
	/// Sets the units in the current formation again.
	/// </summary>
	public virtual void Reorganize(bool bInit)
	{
		ReorganizeByFormation(GetFormation(), bInit);
	}

	/// <summary>
	/// Takes formation nFormationId where the regiment stands.
	/// </summary>
	public virtual void Reorganize(int nFormationId)
	{
		if (m_nFormationId != nFormationId)
		{
			m_nFormationId = nFormationId;
			RecomputeRoot();
			ReorganizeByFormation(GetFormation(), false);
		}
	}

	/// <summary>
	/// Re-forms the ranks where the regiment stands, in the formation it holds.
	/// </summary>
	public void Reorganize()
	{
		RecomputeRoot();
		ReorganizeByFormation(GetFormation(), false);
	}

	/// <summary>
	/// One row of every unit; the regiments hold their formations in GameConfig.
	/// </summary>
	public virtual RegFormation GetFormation()
	{
		return new RegFormation(1, m_UnitArray.Length, 0, 0);
	}

	/// <summary>
	/// A regiment has no fire of its own.
	/// </summary>
	public virtual void Fire()
	{
	}

	/// <summary>
	/// Fire goes off on the press; the release does nothing.
	/// </summary>
	public virtual void EndFire()
	{
	}

	/// <summary>
	/// Stops the fire under way: the units leave their fire animations (and can walk again).
	/// </summary>
	public virtual void StopFire()
	{
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null && m_UnitArray[i].IsFiring())
				m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_Idle);
		}
	}

	public virtual void ClearMoveMask()
	{
		m_nLastMoveMask = 0;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
				m_UnitArray[i].m_bBrake = false;
		}
	}

	/// <summary>
	/// Only the artillery aims; the others have nothing to do.
	/// </summary>
	public virtual RegimentAction ComputeFire(Vector2 vTgt, float fHitPrecision, float fSpeed)
	{
		return RegimentAction.ActR_None;
	}

	/// <summary>
	/// The boxes that the enemy fires at: one per unit, its hit box.
	/// </summary>
	public virtual Rect[] GetZoneOfFire()
	{
		Rect[] aZone = new Rect[0];
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				System.Array.Resize(ref aZone, aZone.Length + 1);
				aZone[aZone.Length - 1] = GetUnitRect(m_UnitArray[i]);
			}
		}
		return aZone;
	}

	public virtual float GetUnitX()
	{
		return ComputeRegCenter().x;
	}

	public virtual float GetUnitY()
	{
		return ComputeRegCenter().y;
	}

	/// <summary>
	/// The regiment's speed along x, of the opposite sign to its move (as the subclasses give it).
	/// </summary>
	public virtual float GetUnitSpeed()
	{
		float fSum = 0.0f;
		int nCount = 0;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				fSum += m_UnitArray[i].m_LastMove.x;
				nCount++;
			}
		}
		return (nCount > 0) ? -fSum / nCount : 0.0f;
	}

	/// <summary>
	/// Leaves the field by its own edge. The regiment stops taking orders.
	/// </summary>
	public virtual void Retreat()
	{
		m_MoveMode = RegMoveMode.Move_Retire;
		m_bHasTarget = false;
		m_TargetReg = null;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				m_UnitArray[i].m_bHold = false;
				m_UnitArray[i].m_bIsCharge = false;
			}
		}
		ShowTarget();
	}

	/// <summary>
	/// Scales the unit's pace by the map's battle speed: walk and shot speeds, and the time between
	/// two volleys. It runs before the units exist in some regiments, so it leaves them alone.
	/// </summary>
	public virtual void ApplyBattleSpeed()
	{
		float fTimeSpeed = GameSingleton.Instance.GetMapInfo().GetBattleSpeed();
		m_UnitInfo.fUnitSpeed *= fTimeSpeed;
		m_UnitInfo.fFireSpeed *= fTimeSpeed;
		m_UnitInfo.fFireRate /= fTimeSpeed;
	}

	/// <summary>
	/// The arrows as a move direction, each one only if the regiment may go that way (CanMove);
	/// a diagonal is normalized.
	/// </summary>
	public virtual Vector3 GetDirVector(int nArrowMask)
	{
		int nMask = nArrowMask & CanMove();
		Vector3 vMove = Vector3.zero;
		if ((nMask & 1) != 0)
			vMove.x = 1.0f;
		if ((nMask & 2) != 0)
			vMove.x = -1.0f;
		if ((nMask & 4) != 0)
			vMove.y = 1.0f;
		if ((nMask & 8) != 0)
			vMove.y = -1.0f;
		if (vMove != Vector3.zero)
			vMove.Normalize();
		return vMove;
	}

	/// <summary>
	/// True when every unit stands on its place.
	/// </summary>
	public virtual bool IsUnitsArriveToDestination()
	{
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null && (GetUnitDestination(m_UnitArray[i], Vector2.zero) - m_UnitArray[i].GetPos()).magnitude > ARRIVE_DIST)
				return false;
		}
		return true;
	}

	public virtual float GetfireOffsetX()
	{
		return m_UnitInfo.vFireOffset.x;
	}

	public virtual float GetfireOffsetY()
	{
		return m_UnitInfo.vFireOffset.y;
	}

	public virtual float GetfireOffsetX(int nUnit)
	{
		return m_UnitInfo.vFireOffset.x;
	}

	public virtual float GetfireOffsetY(int nUnit)
	{
		return m_UnitInfo.vFireOffset.y;
	}

	public void SetArmyInfos(Army army)
	{
		m_Army = army;
	}

	/// <summary>
	/// Shows or hides the selection (the units' markers and the target marker); a selection may
	/// play its sound.
	/// </summary>
	public void SetSelected(bool bSelected, bool bPlaySound)
	{
		m_bSelected = bSelected;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
				m_UnitArray[i].SetSelected(bSelected);
		}
		ShowTarget();

		if (bSelected && bPlaySound)
			PlaySound(SOUND_SELECT);
	}

	public RegMoveMode GetMoveMode()
	{
		return m_MoveMode;
	}

	/// <summary>
	/// Plays the battle's sound nSound (see INF_SOUND) through the game's sound channels, if the
	/// battle holds that clip.
	/// </summary>
	public void PlaySound(int nSound)
	{
		if (nSound < m_Battle.m_SoundArray.Length)
			GameSingleton.Instance.PlaySfx(m_Battle.m_SoundArray[nSound], false);
	}

	/// <summary>
	/// Moves this frame along the arrows (GetDirVector) at the unit speed. Ignored while retiring or
	/// halted; it ends the arrival from the edge.
	/// </summary>
	public void Move(int nMask)
	{
		if (m_bforceHalte || m_MoveMode == RegMoveMode.Move_Retire)
			return;

		m_nLastMoveMask = nMask;
		m_vPendingMove = GetDirVector(nMask);
		if (m_vPendingMove != Vector3.zero && m_MoveMode == RegMoveMode.Move_Intro)
			m_MoveMode = RegMoveMode.Move_Normal;
	}

	public void MoveTo(Vector2 vPos)
	{
		SetTargetPosition(vPos);
	}

	/// <summary>
	/// Stops where the units stand; a charge ends. An arrival or a retreat goes on.
	/// </summary>
	public void StopMove()
	{
		if (m_MoveMode == RegMoveMode.Move_Retire || m_MoveMode == RegMoveMode.Move_Intro)
			return;

		DisableTargetPosition(true);
		m_MoveMode = RegMoveMode.Move_Normal;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
				m_UnitArray[i].m_bIsCharge = false;
		}
	}

	/// <summary>
	/// The shots of the other side (a neutral one hits both) hit the units whose hit box they
	/// overlap: a bullet or a pistol zone (Damage_Continue) as it flies, a cannonball
	/// (Damage_End) where it lands, a Damage_Instant shot at once. A hit takes the shot's damage from
	/// the unit's life, and the shot keeps fResistance of its damage (0: spent on the first unit,
	/// then ended; 1: it hits every unit under it). A unit without life falls and stays as a corpse;
	/// a rider's horse runs off. True when no unit is left.
	/// </summary>
	public bool Resolve(ref ShotContainer Sc, BattleField map)
	{
		ARMY_SIDE aSide = m_Army.GetArmySide();
		foreach (BattleShot shot in Sc.m_ShotList)
		{
			if (shot.m_Infos.armySide == aSide || shot.m_Infos.fDamage <= 0.0f)
				continue;
			if (shot.m_Infos.damageType == ShotDamageType.Damage_End && !shot.m_bIsEnded)
				continue;

			for (int i = 0; i < m_UnitArray.Length && shot.m_Infos.fDamage > 0.0f; i++)
			{
				if (m_UnitArray[i] != null && IsOverlapping(shot.m_Rect, GetUnitRect(m_UnitArray[i])))
				{
					m_UnitArray[i].m_fLife -= shot.m_Infos.fDamage;
					shot.m_Infos.fDamage *= shot.m_Infos.fResistance;
					if (m_UnitArray[i].m_fLife <= 0.0f)
						KillUnit(i, (m_UType == UNIT_TYPE.UType_Cavalry) ? map : null);
				}
			}

			if (shot.m_Infos.fDamage <= 0.0f)
				shot.m_bIsEnded = true;
		}
		return GetSurvivorCount() == 0;
	}

	/// <summary>
	/// Units whose feet stand in the water on no standing deck (a bridge broken under them) drown.
	/// True when no unit is left.
	/// </summary>
	public bool ResolveBridge(BattleField map)
	{
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				Vector2 vLeg = new Vector2(m_UnitArray[i].GetPosX(), m_UnitArray[i].GetLegY());
				if (map.ResolveTheRiver(ref vLeg, false) == MapReactor.MapR_Dead)
					KillUnit(i, null);
			}
		}
		return GetSurvivorCount() == 0;
	}

	/// <summary>
	/// Drops the order's target and hides its marker; bStop also stops the units where they stand
	/// (else they finish walking to their places).
	/// </summary>
	public void DisableTargetPosition(bool bStop)
	{
		m_bHasTarget = false;
		if (bStop)
		{
			for (int i = 0; i < m_UnitArray.Length; i++)
			{
				if (m_UnitArray[i] != null)
					m_UnitArray[i].m_bHold = true;
			}
		}
		ShowTarget();
	}

	/// <summary>
	/// Drops the target and stops the units where they stand.
	/// </summary>
	public void DisableTargetPosition()
	{
		DisableTargetPosition(true);
	}

	/// <summary>
	/// Removes the living units, the target marker and the root; the corpses are the army's.
	/// </summary>
	public void Destroy()
	{
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				m_UnitArray[i].Destroy();
				m_UnitArray[i] = null;
			}
		}
		if (m_PsTarget != null)
		{
			Object.Destroy(m_PsTarget.gameObject);
			m_PsTarget = null;
		}
		if (m_Root != null)
		{
			Object.Destroy(m_Root);
			m_Root = null;
		}
	}

	/// <summary>
	/// True when the point is on one of the units (its hit box).
	/// </summary>
	public bool IsSelected(Vector2 vPos)
	{
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null && GetUnitRect(m_UnitArray[i]).Contains(vPos))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Where the regiment fires from: its centre, moved by the fire offset toward the enemy.
	/// </summary>
	public Vector2 GetPointOfFire()
	{
		Vector2 vCenter = ComputeRegCenter();
		vCenter.x += (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? GetfireOffsetX() : -GetfireOffsetX();
		vCenter.y += GetfireOffsetY();
		return vCenter;
	}

	/// <summary>
	/// The units' feet, on average.
	/// </summary>
	public float GetUnitLegY()
	{
		float fSum = 0.0f;
		int nCount = 0;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				fSum += m_UnitArray[i].GetLegY();
				nCount++;
			}
		}
		return (nCount > 0) ? fSum / nCount : m_vPosition.y;
	}

	public int GetSurvivorCount()
	{
		int nCount = 0;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
				nCount++;
		}
		return nCount;
	}

	public bool IsRetire()
	{
		return m_MoveMode == RegMoveMode.Move_Retire;
	}

	/// <summary>
	/// Stops and takes no more order (the opponent is retreating).
	/// </summary>
	public void Halte()
	{
		StopMove();
		m_bforceHalte = true;
	}

	public void Resume()
	{
		m_bforceHalte = false;
	}

	/// <summary>
	/// Walks so that the units' centre comes to the point, along the directions the regiment may
	/// take (m_nMoveMask: the artillery only shifts up and down, the cavalry never goes back from
	/// where its riders stand, which a charge's drift may have left behind its place).
	/// Charge sets a charge; otherwise a charge goes on. bForce takes the order even while halted.
	/// </summary>
	public void SetUnitTargetPosition(Vector2 vMoveTarget, bool bForce, ChargeModif charge)
	{
		if (m_MoveMode == RegMoveMode.Move_Retire || (m_bforceHalte && !bForce))
			return;

		Vector2 vPlace = vMoveTarget - GetLivingSlotMean();
		float fStandX = ((m_nMoveMask & 3) == 0) ? m_vPosition.x : ComputeRegCenter().x - GetLivingSlotMean().x;
		if (((m_nMoveMask & 1) == 0 && vPlace.x > fStandX) || ((m_nMoveMask & 2) == 0 && vPlace.x < fStandX))
			vPlace.x = fStandX;
		if (((m_nMoveMask & 4) == 0 && vPlace.y > m_vPosition.y) || ((m_nMoveMask & 8) == 0 && vPlace.y < m_vPosition.y))
			vPlace.y = m_vPosition.y;
		m_vPosition.x = vPlace.x;
		m_vPosition.y = vPlace.y;
		m_vTargetPos = vMoveTarget;
		m_bHasTarget = true;

		bool bCharge = (charge == ChargeModif.Charge);
		if (bCharge)
			m_MoveMode = RegMoveMode.Move_Charge;
		else if (m_MoveMode == RegMoveMode.Move_Intro)
			m_MoveMode = RegMoveMode.Move_Normal;

		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				m_UnitArray[i].m_bHold = false;
				if (bCharge)
					m_UnitArray[i].m_bIsCharge = true;
			}
		}
		ShowTarget();
	}

	/// <summary>
	/// The type of the enemy regiment that the regiment is set on, UType_Count for none (or gone).
	/// </summary>
	public UNIT_TYPE GetTargetRegType()
	{
		if (m_TargetReg != null && m_TargetReg.GetSurvivorCount() > 0 && !m_TargetReg.IsRetire())
			return m_TargetReg.m_UType;
		return UNIT_TYPE.UType_Count;
	}

	/// <summary>
	/// Sets the regiment on an enemy regiment, tapped at vPos: the marker shows it; the controller
	/// brings the regiment to fire (BattleController.UpdateForTypeWithoutMoveRoot).
	/// </summary>
	public void SetEnnemyTargetPosition(Vector2 vPos, Regiment pOpReg)
	{
		m_TargetReg = pOpReg;
		m_vTargetPos = vPos;
		ShowTarget();
	}

	/// <summary>
	/// A move order to the point: the regiment walks there, set on no enemy.
	/// </summary>
	public void SetTargetPosition(Vector2 vPos)
	{
		m_TargetReg = null;
		SetUnitTargetPosition(vPos, false, ChargeModif.None);
	}

	public static float GetMapMinX()
	{
		return MAP_MIN_X;
	}

	public static float GetMapMaxX()
	{
		return MAP_MAX_X;
	}

	/// <summary>
	/// The regiments' places: the left army starts near the field's left edge...
	/// </summary>
	protected float GetUnitXLeft()
	{
		return GetMapMinX() + (GetMapMaxX() - GetMapMinX()) * START_X_RATIO;
	}

	/// <summary>
	/// ...and the right army near its right edge.
	/// </summary>
	protected float GetUnitXRight()
	{
		return GetMapMaxX() - (GetMapMaxX() - GetMapMinX()) * START_X_RATIO;
	}

	/// <summary>
	/// The y of the field's vertical slot nYPos (0 top, 1 middle, 2 bottom), each a third of the
	/// field's height; the regiment keeps its slot in m_nYPosition.
	/// </summary>
	protected float GetYPos(int nYPos)
	{
		m_nYPosition = nYPos;
		float fSlot = (MAP_MAX_Y - MAP_MIN_Y) / 3.0f;
		return MAP_MAX_Y - (nYPos + 0.5f) * fSlot;
	}

	/// <summary>
	/// Creates the regiment's root at vPosition; the battle is the one the regiment plays in.
	/// </summary>
	protected void InitRoot(string sName, Vector3 vPosition, Battle battle)
	{
		m_Battle = battle;
		m_Root = new GameObject(sName);
		m_Root.transform.localPosition = vPosition;
	}

	/// <summary>
	/// Creates the hidden target marker, a blank sprite beside the root.
	/// </summary>
	protected void InitTargetPs()
	{
		GameObject target = new GameObject(m_Root.name + "_Target");
		m_PsTarget = target.AddComponent<PackedSprite>();
		target.transform.parent = m_Root.transform.parent;
		target.SetActiveRecursively(false);
	}

	/// <summary>
	/// On a server the root (and the marker) go under the battle, keeping their places.
	/// </summary>
	protected void SetRootParentInServer(Battle battle)
	{
		Vector3 vRoot = m_Root.transform.localPosition;
		m_Root.transform.parent = battle.transform;
		m_Root.transform.localPosition = vRoot;
		m_PsTarget.transform.parent = battle.transform;
	}

	/// <summary>
	/// The regiment runs in from its own edge: the formation is put just outside the field and the
	/// units run to their places.
	/// </summary>
	protected void SetIntroMode()
	{
		m_MoveMode = RegMoveMode.Move_Intro;

		bool bLeft = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left);
		float fFront = bLeft ? float.MinValue : float.MaxValue;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				float fX = m_vPosition.x + m_UnitArray[i].m_vSlot.x;
				fFront = bLeft ? Mathf.Max(fFront, fX + m_UnitArray[i].GetWidth() / 2.0f) : Mathf.Min(fFront, fX - m_UnitArray[i].GetWidth() / 2.0f);
			}
		}
		float fShift = (bLeft ? GetMapMinX() : GetMapMaxX()) - fFront;

		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				m_UnitArray[i].SetPos(new Vector2(m_vPosition.x + m_UnitArray[i].m_vSlot.x + fShift, m_vPosition.y + m_UnitArray[i].m_vSlot.y));
				m_UnitArray[i].m_bHold = false;
				m_UnitArray[i].m_bIsCharge = false;
			}
		}
	}

	/// <summary>
	/// The regiment's place becomes where its units stand; an order's target is dropped.
	/// </summary>
	protected void RecomputeRoot()
	{
		Vector2 vPlace = ComputeRegCenter() - GetLivingSlotMean();
		m_vPosition.x = vPlace.x;
		m_vPosition.y = vPlace.y;
		m_bHasTarget = false;
		ShowTarget();
	}

	/// <summary>
	/// Gives each unit its place in the formation: unit i in column i % nCols (x grows with the
	/// column) and row i / nCols (from the top), the columns a unit's width plus nColSpace apart,
	/// the rows a unit's height plus nRowSpace apart, every other row shifted by half a column.
	/// The places are centred on the living units. bInit puts the units there at once; otherwise
	/// they walk there.
	/// </summary>
	protected void ReorganizeByFormation(RegFormation formation, bool bInit)
	{
		Units first = null;
		for (int i = 0; i < m_UnitArray.Length && first == null; i++)
			first = m_UnitArray[i];
		if (first == null)
			return;

		float fPitchX = first.GetWidth() + formation.nColSpace;
		float fPitchY = first.GetHeight() + formation.nRowSpace;
		Vector2[] aSlot = new Vector2[m_UnitArray.Length];
		Vector2 vSum = Vector2.zero;
		int nCount = 0;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			int nCol = i % formation.nCols;
			int nRow = i / formation.nCols;
			aSlot[i] = new Vector2(nCol * fPitchX + ((nRow % 2 == 1) ? fPitchX / 2.0f : 0.0f), -nRow * fPitchY);
			if (m_UnitArray[i] != null)
			{
				vSum += aSlot[i];
				nCount++;
			}
		}
		Vector2 vMean = (1.0f / nCount) * vSum;

		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				m_UnitArray[i].m_vSlot = aSlot[i] - vMean;
				m_UnitArray[i].m_bHold = false;
				if (bInit)
					m_UnitArray[i].SetPos(new Vector2(m_vPosition.x, m_vPosition.y) + m_UnitArray[i].m_vSlot);
			}
		}
	}

	/// <summary>
	/// The furthest x to the right that a unit of this type may stand at (its centre), and...
	/// </summary>
	protected float GetUnitMaxX(UNIT_TYPE uType)
	{
		return GetMapMaxX() - GetUnitPrefab(uType).width / 2.0f;
	}

	/// <summary>
	/// ...to the left.
	/// </summary>
	protected float GetUnitMinX(UNIT_TYPE uType)
	{
		return GetMapMinX() + GetUnitPrefab(uType).width / 2.0f;
	}

	/// <summary>
	/// The living units' centre; the regiment's place when none is left.
	/// </summary>
	protected Vector2 ComputeRegCenter()
	{
		Vector2 vSum = Vector2.zero;
		int nCount = 0;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				vSum += m_UnitArray[i].GetPos();
				nCount++;
			}
		}
		return (nCount > 0) ? (1.0f / nCount) * vSum : new Vector2(m_vPosition.x, m_vPosition.y);
	}

	/// <summary>
	/// The arrow bits (m_nMoveMask) that no unit's field limit blocks.
	/// </summary>
	protected int CanMove()
	{
		int nMask = m_nMoveMask;
		float fMinX = GetUnitMinX(m_UType);
		float fMaxX = GetUnitMaxX(m_UType);
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			Units unit = m_UnitArray[i];
			if (unit != null)
			{
				float fX = unit.GetPosX();
				if (fX >= fMaxX)
					nMask &= ~1;
				if (fX <= fMinX)
					nMask &= ~2;
				if (unit.GetPosY() + unit.GetHeight() / 2.0f >= MAP_MAX_Y)
					nMask &= ~4;
				if (unit.GetLegY() <= MAP_MIN_Y)
					nMask &= ~8;
			}
		}
		return nMask;
	}

	/// <summary>
	/// The boxes that the regiment's shots sweep, one per unit: from its muzzle toward the enemy,
	/// fFireRange long, a line for bullets and cannonballs, the square of the cavalry's pistols
	/// (Cavalry.OnCavAnimEvent).
	/// </summary>
	public Rect[] GetRangeOfFire()
	{
		bool bLeft = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left);
		float fRange = m_UnitInfo.fFireRange;
		Rect[] aRange = new Rect[0];
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				float fX = m_UnitArray[i].GetPosX() + (bLeft ? GetfireOffsetX(i) : -GetfireOffsetX(i));
				float fY = m_UnitArray[i].GetPosY() + GetfireOffsetY(i);
				Rect range = new Rect();
				range.x = bLeft ? fX : fX - fRange;
				range.width = fRange;
				range.y = (m_UType == UNIT_TYPE.UType_Cavalry) ? fY - fRange / 2.0f : fY;
				range.height = (m_UType == UNIT_TYPE.UType_Cavalry) ? fRange : 0.0f;
				System.Array.Resize(ref aRange, aRange.Length + 1);
				aRange[aRange.Length - 1] = range;
			}
		}
		return aRange;
	}

	/// <summary>
	/// The living units' centre.
	/// </summary>
	public Vector2 GetCenter()
	{
		return ComputeRegCenter();
	}

	/// <summary>
	/// The arrow bits that the regiment can take now: its move mask within the field's limits, less
	/// the ways where the river stops every unit (a way that leads to a bridge stays open).
	/// </summary>
	public int GetFreeMoveMask(BattleField map)
	{
		int nMask = CanMove();
		float fStep = Mathf.Max(1.0f, m_UnitInfo.fUnitSpeed * Time.deltaTime);
		for (int nBit = 1; nBit <= 8; nBit <<= 1)
		{
			if ((nMask & nBit) == 0)
				continue;

			Vector2 vDelta = new Vector2((nBit == 1) ? fStep : (nBit == 2) ? -fStep : 0.0f, (nBit == 4) ? fStep : (nBit == 8) ? -fStep : 0.0f);
			bool bFree = false;
			for (int i = 0; i < m_UnitArray.Length && !bFree; i++)
			{
				if (m_UnitArray[i] != null)
					bFree = StepUnit(m_UnitArray[i], m_UnitArray[i].GetPos(), vDelta, true, map) != Vector2.zero;
			}
			if (!bFree)
				nMask &= ~nBit;
		}
		return nMask;
	}

	/// <summary>
	/// The arrow bits that the regiment may take within the field (CanMove), the river aside.
	/// </summary>
	public int GetFieldMoveMask()
	{
		return CanMove();
	}

	/// <summary>
	/// From the living units' centre to the outer edge of the furthest unit, along x.
	/// </summary>
	public float GetHalfWidth()
	{
		Vector2 vCenter = ComputeRegCenter();
		float fHalf = 0.0f;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
				fHalf = Mathf.Max(fHalf, Mathf.Abs(m_UnitArray[i].GetPosX() - vCenter.x) + m_UnitArray[i].GetWidth() / 2.0f);
		}
		return fHalf;
	}

	private static PackedSprite GetUnitPrefab(UNIT_TYPE uType)
	{
		BattleAssetHolder assetHolder = BattleSingleton.Instance.AssetHolder;
		switch (uType)
		{
			case UNIT_TYPE.UType_Cavalry:
				return assetHolder.NorthCavPrefab;
			case UNIT_TYPE.UType_Artillry:
				return assetHolder.NorthArtPrefab;
		}
		return assetHolder.NorthInfPrefab;
	}

	/// <summary>
	/// Where the unit walks to: out by its own edge when retiring, where it stands (moved by this
	/// frame's arrows) when stopped, else its place; within the field but when arriving or leaving.
	/// </summary>
	private Vector2 GetUnitDestination(Units unit, Vector2 vMove)
	{
		bool bLeft = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left);
		if (m_MoveMode == RegMoveMode.Move_Retire)
			return new Vector2(bLeft ? GetMapMinX() - unit.GetWidth() : GetMapMaxX() + unit.GetWidth(), unit.GetPosY());

		Vector2 vDest;
		if (unit.m_bHold && m_MoveMode != RegMoveMode.Move_Intro)
			vDest = unit.GetPos() + vMove;
		else
			vDest = new Vector2(m_vPosition.x, m_vPosition.y) + unit.m_vSlot;

		if (m_MoveMode != RegMoveMode.Move_Intro)
			vDest.x = Mathf.Clamp(vDest.x, GetUnitMinX(m_UType), GetUnitMaxX(m_UType));
		vDest.y = Mathf.Clamp(vDest.y, MAP_MIN_Y + unit.GetLegOffset(), MAP_MAX_Y - unit.GetHeight() / 2.0f);
		return vDest;
	}

	private bool IsOutOfField(Units unit)
	{
		if (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left)
			return unit.GetPosX() + unit.GetWidth() / 2.0f <= GetMapMinX();
		return unit.GetPosX() - unit.GetWidth() / 2.0f >= GetMapMaxX();
	}

	/// <summary>
	/// A firing infantryman stands; a unit that stopped a moment ago waits out a small gap
	/// (anti-bounce).
	/// </summary>
	private bool CanUnitWalk(Units unit, float fDist)
	{
		if (!unit.m_bCanMoveWhenFire && unit.IsFiring())
			return false;
		if (!unit.m_bMoving && fDist <= unit.m_fTestAntiRebond && Time.time - unit.m_fStopTime < unit.m_fAntiRebondMagn)
			return false;
		return true;
	}

	/// <summary>
	/// The part of a step that the river lets the unit take: its feet may not go into the water
	/// but onto a bridge's deck (snapped onto it within the bridge's gates). Stopped by the water on
	/// its way across (bAcross), the unit walks along the bank toward the nearest standing bridge.
	/// </summary>
	private Vector2 StepUnit(Units unit, Vector2 vFrom, Vector2 vDelta, bool bAcross, BattleField map)
	{
		float fLeg = unit.GetLegOffset();
		Vector2 vLeg = new Vector2(vFrom.x + vDelta.x, vFrom.y + vDelta.y - fLeg);
		if (CanStandAt(ref vLeg, map))
			return new Vector2(vLeg.x, vLeg.y + fLeg) - vFrom;

		if (bAcross)
		{
			Vector2 vFromLeg = new Vector2(vFrom.x, vFrom.y - fLeg);
			Bridge bridge = null;
			float fBest = 0.0f;
			foreach (Bridge candidate in map.m_BridgeArray)
			{
				float fGap = Mathf.Abs(candidate.GetGatePos(GATE_TYPE.GateLeft).y - vFromLeg.y);
				if (candidate.GetGateDistance() > 0.0f && candidate.GetState() == BRIDGE_State.BRI_NORMAL && (bridge == null || fGap < fBest))
				{
					bridge = candidate;
					fBest = fGap;
				}
			}

			float fSlide = Mathf.Min(vDelta.magnitude, fBest);
			if (bridge != null && fSlide > 0.0f)
			{
				Vector2 vSlide = new Vector2(vFromLeg.x, vFromLeg.y + (bridge.IsUp(vFromLeg) ? -fSlide : fSlide));
				if (CanStandAt(ref vSlide, map))
					return new Vector2(vSlide.x, vSlide.y + fLeg) - vFrom;
			}
		}
		return Vector2.zero;
	}

	/// <summary>
	/// Dry ground, a deck, or a point within a bridge's gates that snaps onto its deck.
	/// </summary>
	private static bool CanStandAt(ref Vector2 vLeg, BattleField map)
	{
		if (!map.IsInRiver(vLeg))
			return true;

		foreach (Bridge bridge in map.m_BridgeArray)
		{
			if (bridge.IsOnBridge(vLeg) == OnBridgeState.Bri_IsOn)
				return true;

			RiverSide side = RiverSide.RS_Left;
			if (bridge.IsInBridgeGate(vLeg, ref side) && side != RiverSide.RS_Left && side != RiverSide.RS_Right && bridge.GetSafeNearestPoint(ref vLeg))
				return true;
		}
		return false;
	}

	/// <summary>
	/// The unit falls (Anim_Dead, on the online client's copy too) and the army keeps its corpse. A
	/// rider's horse (map given) runs off the way the rider faced.
	/// </summary>
	private void KillUnit(int nUnit, BattleField map)
	{
		Units unit = m_UnitArray[nUnit];
		m_UnitArray[nUnit] = null;

		Transform field = m_Root.transform.parent;
		unit.Kill(field);
		unit.PlayAnim(UNIT_ANIM.Anim_Dead);
		GameSingleton.Instance.m_NetLvlLoad.PlayPsAnim(unit.m_Obj, (int)UNIT_ANIM.Anim_Dead);
		m_Army.AddDeathUnit(unit);

		if (map != null)
		{
			PackedSprite horse = GameSingleton.Instance.InstantiatePackedSprite(unit.m_Proto);
			horse.transform.parent = field;
			horse.PlayAnim((int)UNIT_ANIM.Anim_Run);
			Vector3 vScale = unit.m_Obj.transform.localScale;
			horse.gameObject.AddComponent<Horse>().SetInfos(vScale, map, unit.m_Obj.transform.localPosition, vScale.x > 0.0f, m_UnitInfo.fUnitSpeed);
		}
	}

	/// <summary>
	/// The mean of the living units' places in the formation.
	/// </summary>
	private Vector2 GetLivingSlotMean()
	{
		Vector2 vSum = Vector2.zero;
		int nCount = 0;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				vSum += m_UnitArray[i].m_vSlot;
				nCount++;
			}
		}
		return (nCount > 0) ? (1.0f / nCount) * vSum : Vector2.zero;
	}

	/// <summary>
	/// The unit's hit box in the battlefield's space.
	/// </summary>
	private static Rect GetUnitRect(Units unit)
	{
		Vector2 vTL = unit.GetHitTopLeft();
		Vector2 vBR = unit.GetHitBottomRight();
		return new Rect(unit.GetPosX() + vTL.x, unit.GetPosY() + vBR.y, vBR.x - vTL.x, vTL.y - vBR.y);
	}

	private static bool IsOverlapping(Rect a, Rect b)
	{
		return a.x <= b.x + b.width && b.x <= a.x + a.width && a.y <= b.y + b.height && b.y <= a.y + a.height;
	}

	/// <summary>
	/// Puts the marker on the target (always: the cavalry reads its place) and shows it while the
	/// regiment is selected and has an order's target or an enemy.
	/// </summary>
	private void ShowTarget()
	{
		if (m_PsTarget == null)
			return;

		m_PsTarget.transform.localPosition = new Vector3(m_vTargetPos.x, m_vTargetPos.y, UNIT_Z);
		m_PsTarget.gameObject.SetActiveRecursively(m_bSelected && (m_bHasTarget || GetTargetRegType() != UNIT_TYPE.UType_Count));
	}
}
