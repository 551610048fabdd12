/*
 * Drives a cavalry regiment. It builds the riders from the side-specific prefab and lays them out
 * using the configured cavalry formations. Each frame it lets them brake only during a player
 * charge, keeps a charge pushing forward, and snaps the whole regiment back to its starting edge
 * once every rider has crossed to the far side. Firing is rate-limited in Fire, but the shots
 * themselves are spawned from the fire animation's frame callback, so damage lands in step with
 * the animation. Formation id, move mode and the unit array are shared state that the layout,
 * movement and speed queries all read.
 */
using UnityEngine;

public class Cavalry : Regiment 
{
	/// <summary>
	/// Fraction of charge speed kept while any rider is braking, applied in GetUnitSpeed.
	/// </summary>
	public const float		CAV_WALK_COEF	= 0.7f;
	public const float		REBOOT_TIME		= 0.5f;
	
	public Cavalry() : base()
	{
		m_UType	= UNIT_TYPE.UType_Cavalry;
	}

	public override void Initialize(int nUnitCount, int nYPos, Battle battle)
	{
		GameConfig 		gameConfig	= GameSingleton.Instance.gameConfig;
		BattleAssetHolder	assetHolder	= BattleSingleton.Instance.AssetHolder;
		
		BATTLE_SIDE 	bSide	= m_Army.GetBattleSide();
		ARMY_SIDE		aSide	= m_Army.GetArmySide();
		
		m_UnitInfo	= new UnitInfo(gameConfig.UnitInfoArray[(int)UNIT_ID.Unit_Cav]);
		ApplyBattleSpeed();
		// Bits 4 and 8 allow vertical moves and bit 1 or 2 allows x travel, matching the bit
		// meanings in GetDirVector: the left side gets 13 (up, down, +x) and the right side 14
		// (up, down, -x), so riders only ever move toward the enemy side horizontally.
		m_nMoveMask = 12 | (bSide == BATTLE_SIDE.BS_Left ? 1 : 2);

		InitRoot("Cav_Root_" + aSide, Vector3.zero, battle);
		
		InitTargetPs();
		
		m_nFormationId		= 0;
		PackedSprite protoSprite;
		if(aSide == ARMY_SIDE.AS_Top)
		{
			protoSprite	= assetHolder.NorthCavPrefab;
		}
		else
		{
			protoSprite	= assetHolder.SouthCavPrefab;
		}

		m_nForceUnitCount	= nUnitCount;
		// A count of -1 means no forced count, so the configured default is used; any other value
		// sizes the array directly.
		int		nUnitsTotal	= (m_nForceUnitCount == -1) ? gameConfig.BattleCavUnitsCount : m_nForceUnitCount; 	
		m_UnitArray			= new Units[nUnitsTotal];

		for(int i=0; i<nUnitsTotal; i++)
		{
			m_UnitArray[i]						= new Units(protoSprite, m_Root, bSide, battle, UNIT_TYPE.UType_Cavalry);
			m_UnitArray[i].m_AnimAvailableMask	= 0x3; // Idle-Run available
			m_UnitArray[i].SetAnimFrameDelegate(OnCavAnimEvent);
			m_UnitArray[i].m_bBrakeAvailable	= true;
			m_UnitArray[i].m_bCanTurnBack		= false;
		}
		
		// Sets m_vPosition and the root from the side and row slot before the first formation
		// layout below.
		ResetPosition(bSide, nYPos);

        if (battle.m_NetBehavior == NetworkBehavior.Server)
            SetRootParentInServer(battle);

		// Passing true lays out formation 0 in place instead of advancing to the next formation.
		Reorganize(true);
		SetIntroMode();
	}

	// Reboot Cavalry position 
	public void ResetPosition(BATTLE_SIDE Bs, int nYPos)
	{
		// Starts from the side's edge x, with the row slot turned into y by GetYPos;
		// RebootPosition below does the same with a raw y.
		float	x	= (Bs == BATTLE_SIDE.BS_Left) ? GetUnitXLeft() : GetUnitXRight();
		float	y	= GetYPos(nYPos);

		// When units move without their root, each unit is placed by the current formation;
		// otherwise moving the root carries all units with it.
		bool    bMoveUnits  = BattleSingleton.Instance.IsMoveWithoutRoot();
		
		m_vPosition	= new Vector3(x, y, UNIT_Z);
		if (bMoveUnits)
			ReorganizeByFormation(GetFormation(), true);
		else
			m_Root.transform.localPosition	= m_vPosition;
	}
	
	/// <summary>
	/// Used by Update to send the regiment back to its edge while keeping its current height;
	/// besides moving, it clears every rider's charge flag and resets any NetworkRigidbody found on
	/// a rider.
	/// </summary>
	public void	RebootPosition(BATTLE_SIDE Bs, float fYPos)
	{
		float	x	= (Bs == BATTLE_SIDE.BS_Left) ? GetUnitXLeft() : GetUnitXRight();
		float	y	= fYPos;

        bool    bMoveUnits  = BattleSingleton.Instance.IsMoveWithoutRoot();

		m_vPosition	= new Vector3(x, y, UNIT_Z);
		if (bMoveUnits)
			ReorganizeByFormation(GetFormation(), true);
		else
			m_Root.transform.localPosition	= m_vPosition;

        for (int i = 0; i < m_UnitArray.Length; i++)
        {
            if (m_UnitArray[i] != null)
            {
                m_UnitArray[i].m_bIsCharge = false;

                NetworkRigidbody NetRb = m_UnitArray[i].m_unit.gameObject.GetComponent<NetworkRigidbody>();
                if (NetRb != null)
                    NetRb.Reset();
            }
		}

	}

	public override bool Update (BattleField map)
	{				
		// Braking is enabled only while a player-controlled army charges; AI cavalry and
		// non-charging moves never brake.
		bool	bCharging	= (GetMoveMode() == RegMoveMode.Move_Charge) && !m_Army.m_bIsIA;
		for(int i=0; i<m_UnitArray.Length; i++)
		{
			if(m_UnitArray[i] != null)
			{
				m_UnitArray[i].m_bBrakeAvailable = bCharging;
			}
		}
		
		bool bUpdated	= base.Update(map);

		// A false result from the base update ends the frame here, skipping the edge check.
		if(!bUpdated)
			return false;
		
		// Retreat cav when it's all alone
		float fMaxX		= 0;
		float fMinX		= 0;
		// bFirst makes the first living rider seed both extremes, so the 0 starting values never
		// count; with no riders both stay 0.
		bool bFirst		= false;
		for(int i=0; i<m_UnitArray.Length; i++)
		{
			if(m_UnitArray[i] != null)
			{
				// A rider's battle-space x is its local x plus its parent's x.
				float fX	= m_UnitArray[i].m_Obj.transform.localPosition.x + m_UnitArray[i].m_Obj.transform.parent.localPosition.x;
				
				if(fX > fMaxX || !bFirst)
					fMaxX	= fX;
				
				if(fX < fMinX || !bFirst)
					fMinX	= fX;
				
				bFirst	= true;
				
			}
		}
		
		// A charge with no arrow input left and no forced halt keeps moving with an empty mask;
		// GetDirVector then supplies the forward drift.
		if(!m_bforceHalte && m_nLastMoveMask == 0 && m_MoveMode == RegMoveMode.Move_Charge)
		{
			Move(0);	
		}
		
		BATTLE_SIDE	bSide	= m_Army.GetBattleSide();
		// Resets once the rearmost rider is within 20 units of the far edge: on the left side with
		// a max x of 500, every rider must be at x 480 or more.
		if((bSide == BATTLE_SIDE.BS_Left && fMinX >= GetUnitMaxX(UNIT_TYPE.UType_Cavalry) - 20) ||
			(bSide == BATTLE_SIDE.BS_Right && fMaxX <= GetUnitMinX(UNIT_TYPE.UType_Cavalry) + 20))
		{
			// Recompute the root, return to formation 0 and lay it out, then reboot at the
			// regiment's current center y and replay the intro.
			RecomputeRoot();
			m_nFormationId = 0;
			Reorganize(true);
			
			Vector2	vCenter	= ComputeRegCenter();
			RebootPosition(bSide, vCenter.y);
			SetIntroMode();
		}
		
		return true;
	}

	// Change formation
	public override void Reorganize(bool bInit)
	{
		GameConfig		gameConfig	= GameSingleton.Instance.gameConfig;
		if(!bInit)
		{
			// Cycles to the next formation with wraparound, so with 3 formations id 2 becomes 0;
			// the root is recomputed before the new layout.
			m_nFormationId	= (m_nFormationId + 1)%gameConfig.CavalryFormation.Length;
			RecomputeRoot();
		}
		
		if(m_nFormationId < gameConfig.CavalryFormation.Length)
		{
			RegFormation formation	= gameConfig.CavalryFormation[m_nFormationId];
			ReorganizeByFormation(formation, bInit);
		}
	}
	
	// Change formation
	public	override void Reorganize(int nFormationId)
	{
		GameConfig		gameConfig	= GameSingleton.Instance.gameConfig;
		// Ignores ids past the end of the table and requests for the formation already in use.
		if(nFormationId < gameConfig.CavalryFormation.Length)
		{
			if(m_nFormationId != nFormationId)
			{
				m_nFormationId	= nFormationId;
				RecomputeRoot();

				RegFormation formation	= gameConfig.CavalryFormation[m_nFormationId];
				ReorganizeByFormation(formation, false);
			}
		}
	}
	
	public override RegFormation GetFormation()
	{
		GameConfig		gameConfig	= GameSingleton.Instance.gameConfig;
		// Indexes directly, so m_nFormationId must stay within the configured formations.
		return gameConfig.CavalryFormation[m_nFormationId];
	}

	public override void Fire()
	{
		float	fTime	= Time.time;
		
		// Fires only after more than fFireRate seconds have passed; with a rate of 2, a volley at
		// 10.0 blocks further calls until after 12.0.
		if(fTime - m_fLastFireTime > m_UnitInfo.fFireRate)
		{
			m_fLastFireTime	= fTime;
			
			for(int i=0; i<m_UnitArray.Length; i++)
			{
				if(m_UnitArray[i] != null)
				{
					// Only starts the animations; the shots come from OnCavAnimEvent.
					m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_Fire);
				}
			}

            PlaySound((int)CAV_SOUND.CAV_SOUND_GUN);
		}
	}

	/// <summary>
	/// Called on each animation frame of a rider; during the fire animation, frames 2, 6, 10 and 14
	/// each spawn one shot.
	/// </summary>
	public	void	OnCavAnimEvent(SpriteBase sprt, int a_frame)
	{
        if (sprt.CurAnimIndex == (int)UNIT_ANIM.Anim_Fire)
        {
            // Shot !
            if (a_frame == 2 || a_frame == 6 || a_frame == 10 || a_frame == 14)
            {
                BATTLE_SIDE bSide		= m_Army.GetBattleSide();
                ARMY_SIDE	aSide		= m_Army.GetArmySide();
                float		fDuration	= 0;
                Vector3		vPosition	= sprt.gameObject.transform.localPosition + sprt.transform.parent.localPosition;
                vPosition.y	+= GetfireOffsetY();
                vPosition.x	+= (bSide == BATTLE_SIDE.BS_Left) ? GetfireOffsetX() : -GetfireOffsetX();
                Rect	rZoneOfFire;
    
                rZoneOfFire			= new Rect();
                // The fire zone is a square of side fFireRange, centered vertically on the muzzle
                // and extending forward: with range 40 and muzzle (100, 50), the left side covers
                // x 100..140, y 30..70, and the right side x 60..100.
                rZoneOfFire.y		= vPosition.y - m_UnitInfo.fFireRange/2.0f;
                rZoneOfFire.width	= m_UnitInfo.fFireRange;
                rZoneOfFire.height	= m_UnitInfo.fFireRange;
                rZoneOfFire.x		= (bSide == BATTLE_SIDE.BS_Left) ? vPosition.x : (vPosition.x - rZoneOfFire.width);
                
                // The shot has duration 0 and continuous damage, and is registered with the shared
                // ShotContainer.
                BattleShot battleShot   = new BattleShot(vPosition, rZoneOfFire, fDuration, aSide, ShotDamageType.Damage_Continue, m_UnitInfo.fFireDamage);
                ShotContainer.Instance.AddShot(battleShot);
            }
        }
	}
	
	public override Vector3 GetDirVector(int nArrowMask)
	{
		int		nCanMove	= CanMove();
		bool	bBrake		= false;
		Vector3 vMove		= Vector3.zero;
		
		// Bits 1 and 2 request +x and -x; a blocked horizontal request becomes a brake instead of
		// a move. If both are set, -x wins because it is assigned last.
		if(((nArrowMask & 1) != 0))
		{
			if((nCanMove & 1) != 0)
				vMove.x	=  1.0f;
			else
				bBrake	= true;
		}
		
		if((nArrowMask & 2) != 0)
		{
			if((nCanMove & 2) != 0)
				vMove.x	= -1.0f;
			else
				bBrake	= true;
		}
		
		// Blocked vertical requests are dropped and never cause a brake.
		if(((nArrowMask & 4) != 0))
		{
			if((nCanMove & 4) != 0)
				vMove.y	=  1.0f;
		}
		
		if((nArrowMask & 8) != 0)
		{
			if((nCanMove & 8) != 0)
				vMove.y	= -1.0f;
		}

		// Diagonals are normalized, so (1, 1) becomes about (0.707, 0.707).
		if(vMove != Vector3.zero)
			vMove.Normalize();
		
		// This is added after normalizing, so a charge with no horizontal input still drifts
		// forward at half speed: holding up on the left side gives (0.5, 1).
		if(vMove.x == 0 && m_MoveMode == RegMoveMode.Move_Charge && !bBrake)
			vMove.x	= (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? 0.5f : -0.5f;
		
		for(int i=0; i<m_UnitArray.Length; i++)
		{
			if(m_UnitArray[i] != null)
			{
				// Every rider gets the same brake flag, which GetUnitSpeed reads.
				m_UnitArray[i].m_bBrake	= bBrake;
				if(bBrake)
					Debug.Log("### Brake with DirVector ");
			}
		}
			
		return vMove;
	}

	public override float GetUnitY()
	{
		for(int i=0; i<m_UnitArray.Length; i++)
		{
			if(m_UnitArray[i] != null)
			{
				// Uses the first living rider only, and returns 0 when none remain.
				return m_UnitArray[i].m_Obj.transform.localPosition.y + m_Root.transform.localPosition.y;
			}
		}
		
		return 0;
	}
	
	public override float GetUnitX()
	{
		float fBaseX	= base.GetUnitX();
		
		// While charging, adds one frame of forward travel (deltaTime times speed) in the side's
		// direction.
		if(m_MoveMode == RegMoveMode.Move_Charge)
			fBaseX	+=((m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? 1 : -1) * Time.deltaTime * m_UnitInfo.fUnitSpeed;
		
		return fBaseX;
	}
	
	public override float GetUnitSpeed()
	{
		if(m_MoveMode == RegMoveMode.Move_Charge)
		{
			// Charge speed is negated for the left side and scaled by CAV_WALK_COEF as soon as one
			// rider is braking: speed 100 on the left gives -100, or -70 while braking.
			float	fSpeed	= m_UnitInfo.fUnitSpeed;
			
			if(m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left)
				fSpeed	= -fSpeed;
			
			for(int i=0; i<m_UnitArray.Length; i++)
			{
				if(m_UnitArray[i] != null)
				{
				   if(m_UnitArray[i].m_bBrake)
				   {
						fSpeed	*= CAV_WALK_COEF;
						return fSpeed;
				   }
				}
			}
			
			return fSpeed;
		}
		else
		{
			return base.GetUnitSpeed();
		}
	}

	public override void Retreat()
	{
        base.Retreat();

        // Reverse scale pour les soldats
		int nScaleWay	= (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? -1 : 1;
		// Left-side riders get a negative x scale and right-side riders a positive one; taking Abs
		// first makes repeated calls give the same result.
		for(int i=0; i<m_UnitArray.Length; i++)
		{
			if(m_UnitArray[i] != null)
			{
				Vector3	vScale	    = m_UnitArray[i].m_unit.transform.localScale;
				vScale.x   		    = Mathf.Abs(vScale.x) * nScaleWay;
				m_UnitArray[i].m_unit.transform.localScale	= vScale;
			}
		}
	}
	
	public override bool	IsUnitsArriveToDestination()
	{
		BATTLE_SIDE bSide	= m_Army.GetBattleSide();
		// Without a target sprite the regiment counts as arrived; otherwise any living rider short
		// of the target x (below it on the left, above it on the right) means not yet.
		if(m_PsTarget != null)
		{
			float fTargetx	= m_PsTarget.transform.localPosition.x;

			if(m_UnitArray != null)
			{
				for(int i=0; i<m_UnitArray.Length; i++)
				{
					if(m_UnitArray[i] != null)
					{
						float fUnitX	= m_UnitArray[i].GetPosX();
						
						if( (bSide == BATTLE_SIDE.BS_Left && fUnitX < fTargetx) ||
						    (bSide == BATTLE_SIDE.BS_Right && fUnitX > fTargetx) )
							return false;
					}
				}
			}
		}
		
		return true;
	}
}
