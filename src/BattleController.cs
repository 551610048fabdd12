using UnityEngine;

/// <summary>
/// Base of what drives an army in battle: the computer, the keyboard, the touch pad. It holds the
/// standing orders of each regiment type and the reckoning that orders use: lines of fire, the
/// place to shoot from, the arrows toward a point.
/// </summary>
public abstract class BattleController
{
	public bool m_bIsSelectionShow = true;
	protected bool m_bAllowRetreat;
	protected RegStrategieInfo[] m_RegStratInfos;

	/// <summary>
	/// A gap under this (pixels) needs no arrow.
	/// </summary>
	private const float MOVE_DEAD_ZONE = 0.5f;

	/// <summary>
	/// Each controller reads its own input.
	/// </summary>
	public virtual void Update(Army pArmy, Army pOpponent, BattleField map)
	{
	}

	public virtual void Destroy()
	{
		m_RegStratInfos = null;
	}

	/// <summary>
	/// Forgets the standing orders.
	/// </summary>
	public virtual void Reset()
	{
		if (m_RegStratInfos != null)
		{
			for (int i = 0; i < m_RegStratInfos.Length; i++)
			{
				if (m_RegStratInfos[i] != null)
					m_RegStratInfos[i].m_StratMove = RegStrategieMove.RSMove_None;
			}
		}
	}

	/// <summary>
	/// Whether the army may retreat by itself (the computer, when it has somewhere to go).
	/// </summary>
	public void AllowRetreat(bool bAllow)
	{
		m_bAllowRetreat = bAllow;
	}

	/// <summary>
	/// True when the regiment's shots reach one of the target's units (Regiment.GetRangeOfFire over
	/// the target's GetZoneOfFire); pt then gets the point aimed at: the nearest such unit's centre,
	/// within range, at the height of the shot, its x moved by the gap from the muzzle in line to
	/// the regiment's point of fire (GetPointOfFire), which Artillery.ComputeFire measures from.
	/// The artillery's aim, in line or not (the computer goes on with a shot begun), stays two
	/// frames of its gauge inside the range: the gauge (Artillery.Fire) wraps a frame short of full,
	/// and ComputeFire releases only once past the aim's share of the range. No target, no line of
	/// fire.
	/// </summary>
	public bool IsInLineOfFire(Regiment pRegiment, Regiment pTarget, BATTLE_SIDE bSide, ref Vector2 pt)
	{
		if (pTarget == null)
			return false;

		bool bLeft = (bSide == BATTLE_SIDE.BS_Left);
		Rect[] aFire = pRegiment.GetRangeOfFire();
		Rect[] aZone = pTarget.GetZoneOfFire();
		bool bFound = false;
		float fBest = 0.0f;
		foreach (Rect fire in aFire)
		{
			float fMuzzleX = bLeft ? fire.x : fire.x + fire.width;
			foreach (Rect zone in aZone)
			{
				if (IsOverlapping(fire, zone))
				{
					float fAimX = Mathf.Clamp(zone.x + zone.width / 2.0f, fire.x, fire.x + fire.width);
					float fDist = Mathf.Abs(fAimX - fMuzzleX);
					if (!bFound || fDist < fBest)
					{
						bFound = true;
						fBest = fDist;
						pt = new Vector2(pRegiment.GetPointOfFire().x + fAimX - fMuzzleX, fire.y + fire.height / 2.0f);
					}
				}
			}
		}
		Artillery pGuns = pRegiment as Artillery;
		if (pGuns != null && aFire.Length > 0)
		{
			float fReach = aFire[0].width * (1.0f - 2.0f * Time.deltaTime / pGuns.CANON_JAUGE_TIME);
			float fFireX = pRegiment.GetPointOfFire().x;
			pt.x = Mathf.Clamp(pt.x, fFireX - fReach, fFireX + fReach);
		}
		return bFound;
	}

	/// <summary>
	/// The nearest point where the regiment's centre must stand for its shots to reach one of the
	/// rects (the target's units): the shot's height on the rect's middle, its reach on the rect's
	/// middle, along the ways the regiment may take (GetFieldMoveMask: the river is no wall, its
	/// units cross by a bridge). A point in the river goes to the bank on the rect's side, the
	/// regiment's whole width out of the water. False when no rect can be reached so.
	/// </summary>
	public bool ComputeNearestPositionToShoot(Regiment pRegiment, BATTLE_SIDE bSide, Rect[] ArrayRect, ref Vector2 vMoveTarget, BattleField map, Regiment pTarget)
	{
		Rect[] aFire = pRegiment.GetRangeOfFire();
		Vector2 vCenter = pRegiment.GetCenter();
		int nFree = pRegiment.GetFieldMoveMask();
		float fHalfWidth = pRegiment.GetHalfWidth();
		bool bFound = false;
		float fBest = 0.0f;
		foreach (Rect fire in aFire)
		{
			foreach (Rect zone in ArrayRect)
			{
				float fDy = (zone.y + zone.height / 2.0f) - (fire.y + fire.height / 2.0f);
				if ((fDy > 0.0f && (nFree & 4) == 0) || (fDy < 0.0f && (nFree & 8) == 0))
				{
					// It cannot shift that way: only a shot already at the rect's height does.
					if (fire.y > zone.y + zone.height || fire.y + fire.height < zone.y)
						continue;
					fDy = 0.0f;
				}

				float fDx = 0.0f;
				if (fire.x + fire.width < zone.x)
					fDx = zone.x + zone.width / 2.0f - (fire.x + fire.width);
				else if (fire.x > zone.x + zone.width)
					fDx = zone.x + zone.width / 2.0f - fire.x;
				if ((fDx > 0.0f && (nFree & 1) == 0) || (fDx < 0.0f && (nFree & 2) == 0))
					continue;

				Vector2 vPos = map.GetBankPoint(vCenter + new Vector2(fDx, fDy), zone.x + zone.width / 2.0f, fHalfWidth);
				fDx = vPos.x - vCenter.x;

				float fDist = fDx * fDx + fDy * fDy;
				if (!bFound || fDist < fBest)
				{
					bFound = true;
					fBest = fDist;
					vMoveTarget = vPos;
				}
			}
		}
		return bFound;
	}

	/// <summary>
	/// The arrows that bring the regiment toward the rect: its centre into it for a move to a
	/// point (bIsPosMove), else to where its shots reach it (ComputeNearestPositionToShoot); only
	/// the ways it can take now, within the field and the river's rules. 0: there, or stuck.
	/// </summary>
	public int GetMoveMask(Regiment pRegiment, Rect pRect, BATTLE_SIDE bSide, BattleField map, bool bIsPosMove)
	{
		Vector2 vCenter = pRegiment.GetCenter();
		Vector2 vGoal;
		if (bIsPosMove)
		{
			vGoal = new Vector2(Mathf.Clamp(vCenter.x, pRect.x, pRect.x + pRect.width), Mathf.Clamp(vCenter.y, pRect.y, pRect.y + pRect.height));
		}
		else
		{
			vGoal = new Vector2(pRect.x + pRect.width / 2.0f, pRect.y + pRect.height / 2.0f);
			ComputeNearestPositionToShoot(pRegiment, bSide, new Rect[] { pRect }, ref vGoal, map, null);
		}

		int nMask = 0;
		if (vGoal.x > vCenter.x + MOVE_DEAD_ZONE)
			nMask |= 1;
		else if (vGoal.x < vCenter.x - MOVE_DEAD_ZONE)
			nMask |= 2;
		if (vGoal.y > vCenter.y + MOVE_DEAD_ZONE)
			nMask |= 4;
		else if (vGoal.y < vCenter.y - MOVE_DEAD_ZONE)
			nMask |= 8;

		return nMask & pRegiment.GetFreeMoveMask(map);
	}

	/// <summary>
	/// Runs the standing order of the army's regiment of that type, the units walking by
	/// themselves. RSMove_Pos: the regiment walks to m_TargetPos (the tap set its target); the order
	/// ends on arrival or when it can go no closer, the units finishing their walk. RSMove_Unit: while the enemy regiment is out of
	/// line, the regiment walks to the nearest place to shoot it from (the cavalry charging); in
	/// line it stops and fires, every m_fTimeBeetwentwoShoot, the artillery aiming (ComputeFire).
	/// The order ends when the enemy type is gone or out of reach.
	/// </summary>
	public void UpdateForTypeWithoutMoveRoot(Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map)
	{
		Regiment pRegiment = pArmy.GetRegiment(uType);
		RegStrategieInfo pRegInfo = m_RegStratInfos[(int)uType];
		float time = Time.time;

		if (pRegInfo.m_StratMove == RegStrategieMove.RSMove_None || pRegiment == null)
			return;

		BATTLE_SIDE bSide = pArmy.GetBattleSide();
		if (pRegInfo.m_StratMove == RegStrategieMove.RSMove_Pos)
		{
			GameConfig pGameConfig = GameSingleton.Instance.gameConfig;
			float fDist = pGameConfig.UnitInfoArray[(int)uType].fUnitSpeed * Time.deltaTime * 3.0f;
			Rect pRect = new Rect(pRegInfo.m_TargetPos.x - fDist / 2.0f, pRegInfo.m_TargetPos.y - fDist / 2.0f, fDist, fDist);
			if (pRegiment.IsUnitsArriveToDestination() || GetMoveMask(pRegiment, pRect, bSide, map, true) == 0)
			{
				pRegiment.DisableTargetPosition(false);
				pRegInfo.m_StratMove = RegStrategieMove.RSMove_None;
			}
			return;
		}

		if (pOpponent.IsDeadTroup(pRegInfo.m_TargetTroup))
		{
			pRegiment.DisableTargetPosition();
			pRegInfo.m_StratMove = RegStrategieMove.RSMove_None;
			return;
		}

		Regiment pTarget = pOpponent.GetRegiment(pRegInfo.m_TargetTroup);
		Vector2 pt = pOpponent.GetPointOfFire(pRegInfo.m_TargetTroup);
		float fSpeed = pOpponent.GetRegimentSpeed(pRegInfo.m_TargetTroup);

		if (IsInLineOfFire(pRegiment, pTarget, bSide, ref pt))
		{
			pRegiment.DisableTargetPosition();
			// wait until next bullet
			if (time - pRegInfo.m_fLastArtShootTime > pRegInfo.m_fTimeBeetwentwoShoot)
			{
				if (uType == UNIT_TYPE.UType_Artillry)
				{
					switch (pRegiment.ComputeFire(pt, pRegInfo.m_fHitPrecision, fSpeed))
					{
						case RegimentAction.ActR_Fire:
							pRegiment.Fire();
							break;
						case RegimentAction.ActR_Endfire:
							pRegInfo.m_fLastArtShootTime = time;
							pRegiment.EndFire();
							break;
					}
				}
				else
				{
					pRegiment.Fire();
				}
			}
		}
		else
		{
			Vector2 vMoveTarget = Vector2.zero;
			if (ComputeNearestPositionToShoot(pRegiment, bSide, pOpponent.GetZoneOfFire(pRegInfo.m_TargetTroup), ref vMoveTarget, map, pTarget))
			{
				pRegiment.SetUnitTargetPosition(vMoveTarget, false, (uType == UNIT_TYPE.UType_Cavalry) ? ChargeModif.Charge : ChargeModif.None);
			}
			else
			{
				pRegiment.DisableTargetPosition();
				pRegInfo.m_StratMove = RegStrategieMove.RSMove_None;
			}
		}
	}

	private static bool IsOverlapping(Rect a, Rect b)
	{
		return a.x <= b.x + b.width && b.x <= a.x + a.width && a.y <= b.y + b.height && b.y <= a.y + a.height;
	}
}
