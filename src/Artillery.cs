/*
 * Artillery regiment whose shot uses a charge gauge. While fire is held, Fire fills m_fCannonValue
 * from 0 toward 1 over CANON_JAUGE_TIME. On release, EndFire calls CannonFire, which starts the
 * fire animation with a range proportional to the gauge, and OnArtAnimEvent spawns the cannonball
 * on frame 4 of that animation. Each shot spends one round of ammunition; at zero the regiment
 * retreats and the army moves its selection. ComputeFire tells a caller whether to keep charging
 * or release, based on a predicted target position.
 */
using UnityEngine;

public class Artillery : Regiment
{
    public Artillery()
    {
        m_UType = UNIT_TYPE.UType_Artillry;
    }
     

    /// <summary>
    /// Seconds for the gauge to go from 0 to 1. ApplyBattleSpeed divides it by the battle speed, so
    /// a speed of 2 gives 1 second.
    /// </summary>
    public float CANON_JAUGE_TIME = 2.0f;
    public float CANON_ANIM_FIRE_TIME = 0.33f;
    
    /// <summary>
    /// -1 means no charge is in progress.
    /// </summary>
    private float m_fStartFireTime = -1.0f;
    /// <summary>
    /// -1 after a shot has been fired, 0 after StopFire, and otherwise the gauge fraction between 0
    /// and 1.
    /// </summary>
    private float m_fCannonValue = -1.0f;
    /// <summary>
    /// Range of the latest shot, kept so that the animation callback can build the cannonball after
    /// CannonFire has reset the gauge.
    /// </summary>
    private float m_fLastFireRange = -1.0f;
    
    /// <summary>
    /// Places the regiment at its side's start X and the given row, then creates one sprite unit
    /// per soldier from the north or south prototype. It then sets ammunition and applies the first
    /// formation.
    /// </summary>
    public override void Initialize(int nUnitCount, int nYPos, Battle battle)
    {
        
        GameConfig gameConfig = GameSingleton.Instance.gameConfig;
        BattleAssetHolder assetHolder = BattleSingleton.Instance.AssetHolder;

        BATTLE_SIDE bSide = m_Army.GetBattleSide();
        ARMY_SIDE aSide = m_Army.GetArmySide();
        
        m_UnitInfo = new UnitInfo(gameConfig.UnitInfoArray[(int) UNIT_TYPE.UType_Artillry]);
        m_nMoveMask = 12;

        float fPosX = bSide == BATTLE_SIDE.BS_Left ? GetUnitXLeft() : GetUnitXRight();
        float fPosY = GetYPos(nYPos);
        
        
        m_vPosition = new Vector3(fPosX, fPosY, UNIT_Z);
        InitRoot("Art_Root_" + aSide, m_vPosition, battle);
        
        InitTargetPs();
        
        m_nFormationId = 0;
        PackedSprite protoSprite;
        if (aSide == ARMY_SIDE.AS_North)
        {
            protoSprite = assetHolder.NorthArtPrefab;
        }
        else
        {
            protoSprite = assetHolder.SouthArtPrefab;
        }

        m_nForceUnitCount = nUnitCount;
        
        // +++++++ Force actual unit count to the nUnitCount +++++++
        int nUnitTotalCount = m_nForceUnitCount == -1 ? gameConfig.BattleArtUnitsCount : m_nForceUnitCount;
        
        m_UnitArray = new Units[nUnitTotalCount];

        for (int nUnit = 0; nUnit < nUnitTotalCount; ++nUnit)
        {
            m_UnitArray[nUnit] = new Units(protoSprite, m_Root, bSide, battle, UNIT_TYPE.UType_Artillry);

            m_UnitArray[nUnit].m_AnimAvailableMask = 15;
            
            // Every unit reports animation frames to OnArtAnimEvent, so each firing unit launches
            // its own cannonball.
            m_UnitArray[nUnit].SetAnimFrameDelegate(OnArtAnimEvent);
            
            m_UnitArray[nUnit].m_fTestAntiRebond = assetHolder.fArtilleryAntiRebond;
            m_UnitArray[nUnit].m_fForceUnitLegBottom = assetHolder.fArtilleryForceLeg;
        }
        // Runs after the unit array exists, because it divides each unit's anti-rebound value.
        ApplyBattleSpeed();
        
        // +++++++ Add Ammunitions with team abilities (shop and City vision) +++++++
        int nShopBonusAmmu = GameSingleton.Instance.GetBonusCount(aSide, ShopItemList.SI_CannonAmmunition);
        // Ammunition is the unit's base amount plus the shop bonus for this army side, and it is
        // shown on the army's HUD.
        m_nAmmunition = m_UnitInfo.nAmmunition + nShopBonusAmmu;
        m_Army.SetHudCannonAmmunition(m_nAmmunition);
        // ------- Add Ammunitions with team abilities (shop and City vision) -------
        
        if(battle.m_NetBehavior == NetworkBehavior.Server)
        {
            SetRootParentInServer(battle); 
        }
        
        // Passing true applies formation 0 without moving on to the next formation.
        Reorganize(true);
        
        SetIntroMode();
    }

    /// <summary>
    /// With bInit false, it moves to the next formation, wrapping around; with 3 formations, id 2
    /// becomes 0. It then rebuilds the root before applying the formation.
    /// </summary>
    public override void Reorganize(bool bInit)
    {
        GameConfig gameConfig = GameSingleton.Instance.gameConfig;
        
        if(bInit == false)
        {
            m_nFormationId = (m_nFormationId + 1) % gameConfig.ArtilleryFormation.Length;
            RecomputeRoot();
        }
        
        if (m_nFormationId < gameConfig.ArtilleryFormation.Length)
        {
            RegFormation formation = gameConfig.ArtilleryFormation[m_nFormationId];
            ReorganizeByFormation(formation, bInit);
        }     
    }

    public override RegFormation GetFormation()
    {
        GameConfig gameConfig = GameSingleton.Instance.gameConfig;
        return gameConfig.ArtilleryFormation[m_nFormationId];
    }

    /// <summary>
    /// Retiring artillery ignores Fire. The first call stamps the start time and shows an empty
    /// gauge.
    /// </summary>
    public override void Fire()
    {
        if (m_MoveMode != RegMoveMode.Move_Retire)
        {
            if (m_fStartFireTime == -1.0f)
            {
                m_fStartFireTime = Time.time;
                m_Army.SetHudCannonValue(0.0f);
            }
            else
            {
                // The modulo makes the gauge wrap instead of stopping at full. With a 2 s gauge
                // held for 2.5 s, the value is 0.5 / 2 = 0.25.
                float fDelta = (Time.time - m_fStartFireTime) % CANON_JAUGE_TIME;
                m_fCannonValue = fDelta / CANON_JAUGE_TIME;
                m_Army.SetHudCannonValue(m_fCannonValue);
            }
        }
    }

    /// <summary>
    /// Fires only if a charge was started, then resets the gauge through StopFire.
    /// </summary>
    public override void EndFire()
    {
        if (m_fStartFireTime != -1.0f)
        {
            CannonFire();
            StopFire();
        }
    }
	
    public override void StopFire()
    {
        m_fStartFireTime = -1.0f;
        m_Army.SetHudCannonValue(-1.0f);
        m_fCannonValue = 0;
    }

    /// <summary>
    /// Skipped when the gauge is -1, meaning the charge has already been fired.
    /// </summary>
    public void CannonFire()
    {
        if (m_fCannonValue != -1.0f)
        {
            // For example, a full range of 100 with a gauge of 0.6 gives a 60-unit shot.
            float fAmmoRange = m_UnitInfo.fFireRange * m_fCannonValue;                    
            m_fLastFireRange = fAmmoRange;

            for (int i = 0; i < m_UnitArray.Length; ++i)
            {
                if (m_UnitArray[i] != null)
                {
                    m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_Fire);
                }
                // PlaySound is called once per slot in the unit array, including null slots.
                PlaySound(0);
            }

            m_fCannonValue = -1.0f;

            m_nAmmunition--;
            m_Army.SetHudCannonAmmunition(m_nAmmunition);
            // Running out retreats this regiment, then asks the army to select another regiment.
            if (m_nAmmunition <= 0)
            {
                Retreat();

                m_Army.RemoveArtillery();
            }
        }
    }

    /// <summary>
    /// Predicts the target by moving its x back by fDistFire, the distance it covers at fSpeed
    /// while the ball flies and the fire animation plays. It compares the gauge with that target's
    /// distance from the muzzle as a fraction of full range. For example, with a range of 100 and a
    /// distance of 40, a gauge of 0.5 exceeds 0.4 and returns ActR_Endfire.
    /// </summary>
    public override RegimentAction ComputeFire(Vector2 vTgt, float fHitPrecision, float fSpeed)
    {
        BATTLE_SIDE bSide = m_Army.GetBattleSide();        
        float fDistFire = fSpeed * ((m_UnitInfo.fFireRange * m_fCannonValue) / m_UnitInfo.fFireSpeed + CANON_ANIM_FIRE_TIME);
        float fXHitTarget = (bSide == BATTLE_SIDE.BS_Left ? -1 : -1) * fDistFire + vTgt.x;
        float fXHitActual = GetUnitX() + ((BATTLE_SIDE.BS_Left == bSide ? GetfireOffsetX() : -GetfireOffsetX())); 
        float fXDistance = Mathf.Abs(fXHitTarget - fXHitActual);
        float fXRatio = fXDistance / m_UnitInfo.fFireRange;
        if (m_fCannonValue > fXRatio)
        {
            return RegimentAction.ActR_Endfire;
        }
        else
        {
            return RegimentAction.ActR_Fire;
        }
    }
	
	
	
    /// <summary>
    /// Frame 4 of the fire animation launches the cannonball. It starts from the unit position plus
    /// its parent's position plus the fire offsets, travels along +x on the left side or -x on the
    /// right, and has its impact set m_fLastFireRange along x and one sprite height lower in z.
    /// </summary>
    public void OnArtAnimEvent(SpriteBase sprt, int a_frame)
    {
        // In case we are playing the cannon fire
        if (sprt.CurAnimIndex == (int) UNIT_ANIM.Anim_Fire)
        {
            // Cannon shoot frame
            if (a_frame == 4)
            {
                BattleAssetHolder assetHolder = BattleSingleton.Instance.AssetHolder;
                BATTLE_SIDE bSide = m_Army.GetBattleSide();
				
                // Cannon Ball Speed
                float fShootSpeed = m_fLastFireRange / m_UnitInfo.fFireSpeed;
                // Cannon Ball Start point
                Vector3 vStart = sprt.gameObject.transform.localPosition + sprt.transform.parent.localPosition;
                Vector3 dir = new Vector3(1, 0, 0);
                if (bSide == BATTLE_SIDE.BS_Right)
                {
                    dir.x = -1;
                }

                vStart.y += GetfireOffsetY();   
                vStart.x += (BATTLE_SIDE.BS_Left == bSide ? GetfireOffsetX() : -GetfireOffsetX()); 
                Vector3 vStop = vStart;
                vStop.x += (BATTLE_SIDE.BS_Left == bSide ? m_fLastFireRange : -m_fLastFireRange);
                vStop.z -= sprt.height;
                
                // The shot belongs to the neutral side and deals its damage at its end point.
                BattleShot newShot = new BattleShot(assetHolder.BattleCannonBall, vStart, dir, m_UnitInfo.fFireSpeed, fShootSpeed, ARMY_SIDE.AS_Neutral, ShotDamageType.Damage_End, m_UnitInfo.fFireDamage);
                newShot.SetCanonImpact(assetHolder.BattleCannonBallImpact,vStop);
                ShotContainer.Instance.AddShot(newShot);

            }
        }
    }
	
	
	
	

    /// <summary>
    /// Builds one rectangle per live unit from its hit box corners, offset by the unit's position.
    /// For a unit at (100, 20) with corners (-5, 10) and (5, 0), the rectangle is x 95, y 20, width
    /// 10, height 10.
    /// </summary>
    public override Rect[] GetZoneOfFire()
    {
        Rect[] mRect = new Rect[0];
        int nRectCount = 0;
        for(int i=0;i<m_UnitArray.Length;i++)
        {
            if (m_UnitArray[i] != null)
            {
                float x = m_UnitArray[i].GetPosX();
                float y = m_UnitArray[i].GetPosY();
                Vector2 PtA = m_UnitArray[i].GetHitTopLeft();
                Vector2 PtB = m_UnitArray[i].GetHitBottomRight();
                Rect rect = new Rect();
                rect.x = x + PtA.x;
                rect.y = y + PtB.y;
                rect.width = PtB.x - PtA.x;
                rect.height= PtA.y - PtB.y;
                System.Array.Resize(ref mRect, nRectCount + 1 );
                mRect[nRectCount] = rect;
                nRectCount++;
            }
            
            
        }
        return mRect;
    }
    
    /// <summary>
    /// Runs once from Initialize. Each further call would divide the gauge time and anti-rebound
    /// values by the battle speed again.
    /// </summary>
    public override void ApplyBattleSpeed()
    {
        base.ApplyBattleSpeed();
        float fTimeSpeed = GameSingleton.Instance.GetMapInfo().GetBattleSpeed();
        CANON_JAUGE_TIME /= fTimeSpeed;
        for (int i = 0; i < m_UnitArray.Length; ++i)
        {
            m_UnitArray[i].m_fAntiRebondMagn /= fTimeSpeed;
        }
    }
    
    
}
