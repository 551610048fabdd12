/*
 * Drives an infantry regiment. It builds foot soldiers from the side-specific prefab, lays them
 * out with the configured infantry formations, and fires in volleys where the front column shoots
 * and the rest fire on the run. The front column is the last column for the left side and the
 * first for the right, found from each unit's index modulo the formation's column count. Bullets
 * are spawned from the animation frame callback, the fire offset queries report where those shots
 * start, and GetZoneOfFire returns one rectangle per living soldier.
 */
using UnityEngine;

public class Infantry : Regiment 
{
	public Infantry()
	{
		m_UType	= UNIT_TYPE.UType_Infantry;
	}
	
	public override	void Initialize(int nUnitCount, int nYPos, Battle battle)
	{
		GameConfig 		gameConfig	= GameSingleton.Instance.gameConfig;
		BattleAssetHolder	assetHolder	= BattleSingleton.Instance.AssetHolder;
		
		BATTLE_SIDE 	bSide		= m_Army.GetBattleSide();
		ARMY_SIDE		aSide		= m_Army.GetArmySide();
		
		m_UnitInfo	= new UnitInfo(gameConfig.UnitInfoArray[(int)UNIT_ID.Unit_Inf]);
		
		ApplyBattleSpeed();
		
		// Compute root position with left/right battle side and yPos Offset
		float		x		= (bSide == BATTLE_SIDE.BS_Left) ? GetUnitXLeft() : GetUnitXRight();
		// Unlike cavalry, the root starts directly at the computed position with z 0.
		float		y		= GetYPos(nYPos);
		m_vPosition			= new Vector3(x, y, 0);

		// Initialize the root game object
		InitRoot("Inf_Root_" + aSide, m_vPosition, battle);

		m_nFormationId	= 0;
		InitTargetPs();
		
		PackedSprite protoSprite;
		if(aSide == ARMY_SIDE.AS_Top)
		{
			protoSprite	= assetHolder.NorthInfPrefab;
		}
		else
		{
			protoSprite	= assetHolder.SouthInfPrefab;
		}

		m_nForceUnitCount	= nUnitCount;
		// -1 means the configured default count is used.
		int		nUnitsTotal	= (m_nForceUnitCount == -1) ? gameConfig.BattleInfUnitsCount : m_nForceUnitCount; 

		m_UnitArray						= new Units[nUnitsTotal];

		for(int i=0; i<nUnitsTotal; i++)
		{
			m_UnitArray[i]	= new Units(protoSprite, m_Root, bSide, battle, UNIT_TYPE.UType_Infantry);
			m_UnitArray[i].SetAnimFrameDelegate(OnInfAnimEvent);
			// Soldiers stop while firing; mask 3 matches the cavalry's idle and run animations.
			m_UnitArray[i].m_bCanMoveWhenFire	= false;
			m_UnitArray[i].m_AnimAvailableMask	= 3;
		}

        if (battle.m_NetBehavior == NetworkBehavior.Server)
            SetRootParentInServer(battle);

		// Passing true lays out formation 0 without advancing.
		Reorganize(true);
		SetIntroMode();
	}
		
	// One more step to disorganize ;o)
	public override void Reorganize(bool bInit)
	{
		GameConfig		gameConfig	= GameSingleton.Instance.gameConfig;
		if(!bInit)
		{
			// Wraps to the next formation, so id 2 of 3 becomes 0, and recomputes the root before
			// the new layout.
			m_nFormationId	= (m_nFormationId + 1)%gameConfig.InfantryFormation.Length;
			RecomputeRoot();
		}

		if(m_nFormationId < gameConfig.InfantryFormation.Length)
		{
			RegFormation formation	= gameConfig.InfantryFormation[m_nFormationId];
			ReorganizeByFormation(formation, bInit);
		}
	}

	public	override void Reorganize(int nFormationId)
	{
		GameConfig		gameConfig	= GameSingleton.Instance.gameConfig;
		// Out-of-range ids and the current id are ignored.
		if(nFormationId < gameConfig.InfantryFormation.Length)
		{
			if(m_nFormationId != nFormationId)
			{
				m_nFormationId	= nFormationId;
				RecomputeRoot();

				RegFormation formation	= gameConfig.InfantryFormation[m_nFormationId];
				ReorganizeByFormation(formation, false);
			}
		}
	}
	
	public override RegFormation GetFormation()
	{
		GameConfig		gameConfig	= GameSingleton.Instance.gameConfig;
		return gameConfig.InfantryFormation[m_nFormationId];
	}

	// For unit temporary walk
	public	override void ClearMoveMask()
	{
		// Only clears the last move mask.
		m_nLastMoveMask	= 0;
	}
	
	public	override void Fire()
    {
        float fTime	= Time.time;
        GameConfig	gameConfig              = GameSingleton.Instance.gameConfig;
        RegFormation	formation	        = gameConfig.InfantryFormation[m_nFormationId];

        // Rate-limited like cavalry: nothing happens within fFireRate seconds of the last volley.
        if(fTime - m_fLastFireTime > m_UnitInfo.fFireRate)
        {
            m_fLastFireTime	                = fTime;
            int nUnitInFirstLineInfantry    = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? formation.nCols - 1 : 0;

            // First line firing, other running fire
            for(int i=0; i<m_UnitArray.Length; i++)
            {
                // With 3 columns on the left side, units 2, 5 and 8 are the front column and fire;
                // the others play the running fire animation.
                int nCol    = i % formation.nCols;

                if(m_UnitArray[i] != null)
                {
                    if(nCol == nUnitInFirstLineInfantry)
                        m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_Fire);
                    else
                        m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_RunFight);
                }
            }
            PlaySound((int)INF_SOUND.INF_SOUND_GUN);
        }
    }
	
	// Inf is firing !
	public void OnInfAnimEvent(SpriteBase sprt, int a_frame)
	{
		int nCurAnim	= sprt.CurAnimIndex;

		if(nCurAnim == (int)UNIT_ANIM.Anim_Fire || nCurAnim == (int)UNIT_ANIM.Anim_RunFight)
		{
			// Frame 1 of either fire animation spawns one bullet for that soldier.
			if(a_frame == 1)
			{
				BATTLE_SIDE			bSide		= m_Army.GetBattleSide();
				ARMY_SIDE			aSide		= m_Army.GetArmySide();
				BattleAssetHolder	assetHolder	= BattleSingleton.Instance.AssetHolder;
				// Lifetime is range over speed, so the bullet travels fFireRange: range 300 at
				// speed 600 lives 0.5 seconds.
				float	fFrameDuration			= m_UnitInfo.fFireRange / m_UnitInfo.fFireSpeed;
				Vector3	vPosition				= sprt.gameObject.transform.localPosition + sprt.transform.parent.localPosition;
                Vector3 vDir                    = new Vector3(1.0f, 0.0f, 0.0f); ;
                if (bSide == BATTLE_SIDE.BS_Right)
                    vDir.x                      = -1.0f;
				
				// Standing fire uses vFireOffset and running fire vFireOffset2, with x mirrored
				// for the right side.
				if(nCurAnim == (int)UNIT_ANIM.Anim_Fire)
				{
					vPosition.y	+= m_UnitInfo.vFireOffset.y;
					vPosition.x	+= (bSide == BATTLE_SIDE.BS_Left) ? m_UnitInfo.vFireOffset.x : -m_UnitInfo.vFireOffset.x;
				}
				else
				{
					vPosition.y	+= m_UnitInfo.vFireOffset2.y;
					vPosition.x	+= (bSide == BATTLE_SIDE.BS_Left) ? m_UnitInfo.vFireOffset2.x : -m_UnitInfo.vFireOffset2.x;
				}
			
				BattleShot battleShot   = new BattleShot(assetHolder.BattleBullet, vPosition, vDir, m_UnitInfo.fFireSpeed, fFrameDuration, aSide, ShotDamageType.Damage_Continue, m_UnitInfo.fFireDamage);
				ShotContainer.Instance.AddShot(battleShot);
			}
		}
	}
	
	public override float GetUnitSpeed()
	{
		Vector2 vDirection	= Vector2.zero; 
		for(int i=0; i<m_UnitArray.Length; i++)
		{
			if(m_UnitArray[i] != null)
			{
				// Direction comes from the first living soldier with a non-zero last move, and the
				// sign is flipped: moving toward -x returns +fUnitSpeed, toward +x returns
				// -fUnitSpeed, and purely vertical or no movement returns 0.
				if(m_UnitArray[i].m_LastMove != Vector2.zero)
				{
					vDirection	= m_UnitArray[i].m_LastMove;
					break;
				}
			}
		}

		if(vDirection != Vector2.zero)	
		{
			if(vDirection.x < 0)
				return m_UnitInfo.fUnitSpeed;
			else if(vDirection.x > 0)
				return -m_UnitInfo.fUnitSpeed;
		}
		return 0.0f;
	}
	
	public override float GetfireOffsetY()
	{
		GameConfig 		gameConfig			= GameSingleton.Instance.gameConfig;
		RegFormation	formation			= gameConfig.InfantryFormation[m_nFormationId];
		
		// Returns the standing offset if any living soldier is in the front column, otherwise the
		// running offset; GetfireOffsetX follows the same rule.
		int nUnitInFirstLineInfantry	= (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? formation.nCols - 1 : 0;
		
		// First line firing, other running fire
		for(int i=0; i<m_UnitArray.Length; i++)
		{
			int nCol	= i % formation.nCols;
		
			if(m_UnitArray[i] != null && nCol == nUnitInFirstLineInfantry)
			{
				return m_UnitInfo.vFireOffset.y;
			}
		}

		return m_UnitInfo.vFireOffset2.y;
	}
	
	public override float GetfireOffsetY(int nUnit)
	{
		GameConfig 		gameConfig			= GameSingleton.Instance.gameConfig;
		RegFormation	formation			= gameConfig.InfantryFormation[m_nFormationId];
		
		int nUnitInFirstLineInfantry	= (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? formation.nCols - 1 : 0;
		
		// Per-unit variant: the unit's own column picks the offset, and a missing unit gives 0.
		int nCol	    = nUnit % formation.nCols;

        if (m_UnitArray != null)
        {
		    if(m_UnitArray[nUnit] != null)
		    {
			    if(nCol == nUnitInFirstLineInfantry)
			    {
				    return m_UnitInfo.vFireOffset.y;
			    }
                else
                {
                    return m_UnitInfo.vFireOffset2.y;
                }
		    }
        }
		return 0;
	}
	
	public override float GetfireOffsetX()
	{
		GameConfig 		gameConfig			= GameSingleton.Instance.gameConfig;
		RegFormation	formation			= gameConfig.InfantryFormation[m_nFormationId];
		
		int nUnitInFirstLineInfantry	= (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? formation.nCols - 1 : 0;
		
		// First line firing, other running fire
		for(int i=0; i<m_UnitArray.Length; i++)
		{
			int nCol	= i % formation.nCols;
		
			if(m_UnitArray[i] != null && nCol == nUnitInFirstLineInfantry)
			{
				return m_UnitInfo.vFireOffset.x;
			}
		}

		return m_UnitInfo.vFireOffset2.x;
	}

	public override float GetfireOffsetX(int nUnit)
	{
		GameConfig 		gameConfig			= GameSingleton.Instance.gameConfig;
		RegFormation	formation			= gameConfig.InfantryFormation[m_nFormationId];
		
		int nUnitInFirstLineInfantry	= (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? formation.nCols - 1 : 0;
		
		// Same column rule as GetfireOffsetY(int); a removed unit gives 0.
		int nCol	= nUnit % formation.nCols;

	    if(m_UnitArray[nUnit] != null)
	    {
		    if(nCol == nUnitInFirstLineInfantry)
		    {
			    return m_UnitInfo.vFireOffset.x;
		    }
		    else
		    {
			    return m_UnitInfo.vFireOffset2.x;
		    }
	    }
		return 0;
	}
	
	// Get the fire zone -> where can inf touch enemy
	public	override	Rect[]	GetZoneOfFire()
	{
		Rect[] aRect	= new Rect[0];
		int nRectCount	= 0;
		
		for(int i=0; i<m_UnitArray.Length; i++)
		{
			if(m_UnitArray[i] != null)
			{
				// Builds one rectangle per living soldier from its hit box, with y growing upward
				// so the bottom-right y is the rectangle's bottom: at (100, 50) with top-left
				// (-10, 20) and bottom-right (10, -5) the rect is x 90, y 45, width 20, height 25.
				float fX		= m_UnitArray[i].GetPosX();
				float fY		= m_UnitArray[i].GetPosY();
				Vector2 vTL		= m_UnitArray[i].GetHitTopLeft();
				Vector2 vBR		= m_UnitArray[i].GetHitBottomRight();
				
				Rect rUnitFire;
				rUnitFire		= new Rect();
				rUnitFire.x	= fX + vTL.x;
				rUnitFire.y	= fY + vBR.y;
				rUnitFire.width	= vBR.x - vTL.x;
				rUnitFire.height	= vTL.y - vBR.y;
				
				// The array grows by one per soldier, so its length equals the living count and it
				// is empty when none remain.
				System.Array.Resize(ref aRect, nRectCount + 1);
				aRect[nRectCount]	= rUnitFire;
				nRectCount	+= 1;
			}
		}
		
		return aRect;
	}
}
