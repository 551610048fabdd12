/*
 * Drives one army as a computer opponent, deciding each frame what each troop type should do
 * against the opposing army. Update first checks whether the army should retreat. It then picks
 * which troop types to run from the difficulty read from the map info: one type on easy, two types
 * on medium, and every type on hard. For each running type, UpdateForType keeps a small state
 * machine in that type's RegStrategieInfo: a top-level action (attack or wait), chosen by
 * TakeDecision and SelectTarget, and a sub-action (move or fire) stepped by UpdateAttack. Per-type
 * timers in m_IATimer limit how often moves and shots are issued, and harder difficulties shorten
 * those limits.
 */
using UnityEngine;



/*
All behaviours handling
*/
public class BattleControllerIA : BattleController
{

    /////////////////////////////
    /// Time to update the IA ///
    /////////////////////////////

    // IA check for new choice time
    private float   m_fTimeToTakeDecision; 
    // precison for IA attack (random %)
    private float   m_fPrecisionPercent;
    // speed to update move infos
    private float   m_fMoveUpdateTime;
    // time between check of substate update (fire / move)
    private float   m_fTimeBeetweenSubAction;
    // time between shoot for artillry
    private float   m_fTimeBeforeTwoArtShoot;

    // left the B action before the A action has finished
    private float   m_PercentToFinishFireBeforeMove;
    // troup selected for each difficulty
    private UNIT_TYPE[] m_SelectedTroupArray;

    // array of timers specific for each unit type
    private IABattleTimer[] m_IATimer = new IABattleTimer[]{
        new IABattleTimer(new float[]{0.5f, 0.2f}),
        new IABattleTimer(new float[]{0.2f, 0.2f}),
        new IABattleTimer(new float[]{0.5f, -1.0f})};
    // selected troup for easy battleIA
    private UNIT_TYPE m_SelectedTroup = UNIT_TYPE.UType_Count;
    // game diff for IA
    private GameDifficulty m_Diff = GameDifficulty.GDiff_Count;

    //////////////////
    /// Base func /////
    ///////////////////
    public BattleControllerIA()
    {
        // AI armies never show the selection marker.
        m_bIsSelectionShow = false;

        //////////////////////////////
        /// IA Difficulty settings ///
        /////////////////////////////

        // IA check for new choice time
        m_fTimeToTakeDecision = 1.0f;
        // precison for IA attack (random %)
        m_fPrecisionPercent = 100.0f;
        // time between check of substate update (move or attack)
        m_fTimeBeetweenSubAction = 0.2f;
        // A value of 100 means the random roll in UpdateAttack (0 to 99) can never exceed it, so a
        // fire sub-action is only cut short when the target changes.
        m_PercentToFinishFireBeforeMove = 100.0f;

        // time between two shoot for artillery
        m_fTimeBeforeTwoArtShoot = 1f;

        // selected troup array
        m_SelectedTroupArray = new UNIT_TYPE[3];
        // strat infos for regiment strategy (IA)
        m_RegStratInfos = new RegStrategieInfo[(int)UNIT_TYPE.UType_Count];
        // Reset fills m_RegStratInfos, so the array must be allocated before this call.
        Reset();
    }


    /// <summary>
    /// Destroys the per-type timers after the base cleanup; the controller should not be updated
    /// again afterwards.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
        m_SelectedTroupArray = null;
        for(int i=0; i<m_IATimer.Length; i++)
        {
            m_IATimer[i].Destroy();
        }
    }


    /// <summary>
    /// Puts every troop type back into an active, idle state so the first UpdateForType takes a
    /// fresh decision, and clears the medium-difficulty slots to UType_Count so SelectTroup picks
    /// again.
    /// </summary>
    public override void Reset()
    {
        for(int i=0; i<(int)UNIT_TYPE.UType_Count; i++)
        {
            if(m_RegStratInfos[i] == null)
                m_RegStratInfos[i] = new RegStrategieInfo();
            
            m_RegStratInfos[i].m_bIsActive = true;
            m_RegStratInfos[i].m_ThisTroup = (UNIT_TYPE)i;
            m_RegStratInfos[i].m_LastAction = TroupAction.Act_Complete;
            m_RegStratInfos[i].m_LastSubAction = SubAction.Act_Complete;
            m_RegStratInfos[i].m_fLastTimeDecision = Time.time;
            // -1 keeps the first check of time - m_fLastTimeSub above the sub-action interval once
            // the game clock is running.
            m_RegStratInfos[i].m_fLastTimeSub = -1;
            m_RegStratInfos[i].m_fLastArtShootTime = -1f;

            float diff = 100.0f - m_fPrecisionPercent;
            // Hit precision is spread around 100 by the missing precision: at 100 percent diff is
            // 0 and every type gets exactly 100; at 80 percent diff is 20 and each type gets a
            // random value from 80 to 120.
            m_RegStratInfos[i].m_fHitPrecision = 100.0f + Random.Range(-diff, diff);

            m_RegStratInfos[i].m_LastTargetTroup = UNIT_TYPE.UType_Count;
        }

        if(m_SelectedTroupArray != null)
        {
            for(int i = 0;i < m_SelectedTroupArray.Length; ++i)
            {
                m_SelectedTroupArray[i] = UNIT_TYPE.UType_Count;
            }
        }
    }



    /// <summary>
    /// Runs once per frame. The retreat test comes first and ends the frame, so a retreating army
    /// takes no further orders.
    /// </summary>
    public override void Update(Army pArmy, Army pOpponent, BattleField map)
    {
        if(Surrounded(pArmy, pOpponent) == true)
        {
            pArmy.Retreat();
            return;
        }


        // The difficulty is read lazily on the first update and then cached; UType-style Count
        // value marks it as not yet known.
        if(m_Diff == GameDifficulty.GDiff_Count)
        {
            MapInfo pInfo = GameSingleton.Instance.GetMapInfo();
            m_Diff = pInfo.GetDifficulty(pArmy.GetArmySide());
        }

        // Bits 0 to 2 allow all three troop types on easy.
        int mskAllow = 0x7;

        switch(m_Diff)
        {
        case GameDifficulty.GDiff_Easy:
            {
                SelectTroup(ref m_SelectedTroup, pArmy, pOpponent, map, mskAllow);
                UpdateForType(pArmy, pOpponent, m_SelectedTroup, map);
            }
            break;
        case GameDifficulty.GDiff_Medium:
            {
                // Two slots are kept on medium. Each slot's mask clears the bit of the type held
                // in the other slot, so the two slots pick different troop types. A slot left at
                // UType_Count after selection means no allowed type is alive and that slot is
                // skipped.
                for(int i=0; i<2;++i)
                {
                    mskAllow = ~(1 << (int)m_SelectedTroupArray[1-i]);
                    SelectTroup(ref m_SelectedTroupArray[i], pArmy, pOpponent, map, mskAllow);

                    if(m_SelectedTroupArray[i] != UNIT_TYPE.UType_Count)
                       UpdateForType(pArmy, pOpponent, m_SelectedTroupArray[i], map);
                }
            }
            break;
        // Hard runs every type each frame, and GetUnitTimer returns -1 on hard so no timer holds
        // these types back.
        case GameDifficulty.GDiff_Hard:
            {
                for(int i=0; i<m_RegStratInfos.Length; ++i)
                {
                    UpdateForType(pArmy, pOpponent, m_RegStratInfos[i].m_ThisTroup, map);
                }
            }
            break;
        }
    }

    /// <summary>
    /// Keeps the current choice while that type is alive; otherwise picks uniformly at random among
    /// alive types allowed by the mask. If no allowed type is alive, utype is left unchanged.
    /// </summary>
    public void SelectTroup(ref UNIT_TYPE utype, Army pArmy, Army pOpponent, BattleField map, int nAllowMask)
    {
        if(utype == UNIT_TYPE.UType_Count || pArmy.IsDeadTroup(utype))
        {
            int nMask = (pArmy.GetAliveType() & nAllowMask);
            // Counts the set bits among bits 0, 1 and 2 only; for example a mask of 0b101 gives 2.
            int nCount = (((nMask & (1 << 2)) >> 2) + ((nMask & (1 << 1)) >> 1) + (nMask & (1 << 0)));
            if(nCount != 0)
            {
                // Picks the rand-th set bit. With mask 0b101 and rand 1: j=0 is set but s is 0, so
                // s becomes 1; j=1 is clear; j=2 is set and s equals 1, so type 2 is chosen.
                int rand = Random.Range(0, nCount);
                int j=0;
                int s = 0;
                for(; j < (int)UNIT_TYPE.UType_Count; ++j)
                {
                    if((nMask & (1 << j)) != 0)
                    {
                        if(rand == s)
                        {
                            utype = (UNIT_TYPE)j;
                            return;
                        }

                        ++s;
                    }
                }
                utype = UNIT_TYPE.UType_Count;
            }
        }
    }

    /// <summary>
    /// Steps one troop type: deactivates it for good once it is dead, closes an attack whose target
    /// type is gone, takes a new decision when needed, then runs the chosen action.
    /// </summary>
    public void UpdateForType(Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map)
    {
        RegStrategieInfo pRegInfo = m_RegStratInfos[(int)uType];
        if(pRegInfo == null || pRegInfo.m_bIsActive == false)
            return;

        if(pArmy.IsDeadTroup(uType) == true)
        {
            pRegInfo.m_bIsActive = false;
            return; 
        }

        float time = Time.time;
        float dt = time - pRegInfo.m_fLastTimeDecision;

        TroupAction action = pRegInfo.m_LastAction;
        switch(action)
        {
        case TroupAction.Act_Attack:
            {
                if(true == IsAttackComplete(pOpponent, pRegInfo))
                {
                    pRegInfo.m_LastAction = TroupAction.Act_Complete;
                }
            }
            break;
        }

        // need new decision
        if(dt > m_fTimeToTakeDecision || pRegInfo.m_LastAction == TroupAction.Act_Complete)
        {
            // time to make dec
            TakeDecision(pArmy, pOpponent, pRegInfo);
            pRegInfo.m_fLastTimeDecision = time;
        }

        // Act_Wait sets the action back to complete in UpdateWait, so a waiting type re-decides on
        // its next update.
        switch(pRegInfo.m_LastAction)
        {
        case TroupAction.Act_Attack:
            {
                UpdateAttack(pArmy, pOpponent, uType, map);
            }
            break;
        case TroupAction.Act_Wait:
            {
                UpdateWait(pArmy, pOpponent, uType);
            }
            break;
        }
    }

    //////////////////////
    /// Decision funcs ///
    /////////////////////

    // check army and opponent infos for update last strategie
    public void TakeDecision(Army pArmy, Army pOpponent, RegStrategieInfo Strat)
    {
        TakeOffensiveDecision(pArmy, pOpponent, Strat);
    }

    /// <summary>
    /// A found target leads to an attack; otherwise the type waits, which just moves it forward.
    /// </summary>
    public void TakeOffensiveDecision(Army pArmy, Army pOpponent, RegStrategieInfo Strat)
    {
        if(SelectTarget(pArmy, pOpponent, ref Strat) == true)
        {
            Strat.m_LastAction = TroupAction.Act_Attack;
        }
        else
        {
            Strat.m_LastAction = TroupAction.Act_Wait;
        }
    }

    // select the nearest target for the specified unit type
    public bool SelectTarget(Army pArmy, Army pOpponent, ref RegStrategieInfo Strat)
    {
        Vector2 pos = pArmy.GetPointOfFire(Strat.m_ThisTroup);
        float best = -1f;
        bool bSomethingFound = false;
        BATTLE_SIDE bSide = pArmy.GetBattleSide();
        for(int i=0; i<(int)UNIT_TYPE.UType_Count; ++i)
        {
            Vector2 dist = pOpponent.GetRegimentDistanceTo((UNIT_TYPE)i, pos);
            if(dist != Vector2.zero)
            {
                if(Strat.m_ThisTroup == UNIT_TYPE.UType_Artillry)
                {
                    if(Mathf.Abs(dist.y) < best || best == -1.0f)
                    {
                        Strat.m_TargetTroup = (UNIT_TYPE)i;
                        best = Mathf.Abs(dist.y);
                    }
                }
                else if(Strat.m_ThisTroup == UNIT_TYPE.UType_Infantry)
                {
                    float tmpDist = dist.x * dist.x + dist.y*dist.y;
                    if(tmpDist < best || best == -1.0f)
                    {
                        Strat.m_TargetTroup = (UNIT_TYPE)i;
                        best = tmpDist;
                    }
                }
                else
                {
                    // Ahead means negative x for an army on the right and positive x for one on
                    // the left.
                    bool rightCond = (dist.x < 0.0f && bSide == BATTLE_SIDE.BS_Right);
                    bool leftCond = (dist.x > 0.0f && bSide == BATTLE_SIDE.BS_Left);
                    if(rightCond || leftCond)
                    {
                        float tmpDist = dist.x * dist.x + dist.y*dist.y;
                        if(tmpDist < best || best == -1.0f)
                        {
                            Strat.m_TargetTroup = (UNIT_TYPE)i;
                            best = tmpDist;
                        }
                    }
                    else
                    {
                        // A regiment seen behind does not become the target, but it still counts
                        // as something found.
                        bSomethingFound = true;
                    }
                }
            }
        }

        // With no target chosen, the target is set to UType_Count; the method still returns true
        // if a regiment was seen behind a type using the direction rule.
        if(best == -1.0f)
        {
            Strat.m_TargetTroup = UNIT_TYPE.UType_Count;
            return bSomethingFound;
        }

        return true;
    }




    ////////////////////////////////
    /// Function used to Update ////
    ///////////////////////////////


    public bool IsAttackComplete(Army pOpponent, RegStrategieInfo Strat)
    {
        int nAliveType = pOpponent.GetAliveType();
        return (nAliveType & (1 << (int)Strat.m_TargetTroup))  == 0;
    }

    /// <summary>
    /// Runs one attack step for a type: reselects cavalry targets once the cavalry has passed its
    /// target, moves toward a firing position under the move timer, then steps the sub-action
    /// between Move, Fire and Complete under the fire timer.
    /// </summary>
    public void UpdateAttack(Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map)
    {
        float time = Time.time;

        Regiment pRegiment = pArmy.GetRegiment(uType);
        RegStrategieInfo pRegInfo = m_RegStratInfos[(int)uType];
        if(pRegiment != null)
        {
            BATTLE_SIDE bSide = pArmy.GetBattleSide();
            // Recorded before the cavalry reselection below, so a switch made there does not count
            // as a target change on this step.
            bool bTargetChanged = !(pRegInfo.m_LastTargetTroup == pRegInfo.m_TargetTroup);
            pRegInfo.m_LastTargetTroup = pRegInfo.m_TargetTroup;

            Vector2 pt = pOpponent.GetPointOfFire(pRegInfo.m_TargetTroup);
            Rect [] ArrayRect = pOpponent.GetZoneOfFire(pRegInfo.m_TargetTroup);
            float fSpeed = pOpponent.GetRegimentSpeed(pRegInfo.m_TargetTroup);

            if(pRegiment.m_UType == UNIT_TYPE.UType_Cavalry)
            {
                // between us and opponent
                float uX = pRegiment.GetUnitX();
                // The cavalry is past its target when it stands beyond the target's point of fire
                // in the attack direction.
                if((uX < pt.x && pArmy.GetBattleSide() == BATTLE_SIDE.BS_Right) 
                    || (uX > pt.x && pArmy.GetBattleSide() == BATTLE_SIDE.BS_Left))
                {
                    //selection with rules
                    SelectTarget(pArmy, pOpponent, ref pRegInfo);
                    pRegInfo.m_LastTargetTroup = pRegInfo.m_TargetTroup;
                    pt = pOpponent.GetPointOfFire(pRegInfo.m_TargetTroup);
                    ArrayRect = pOpponent.GetZoneOfFire(pRegInfo.m_TargetTroup);
                    fSpeed = pOpponent.GetRegimentSpeed(pRegInfo.m_TargetTroup);
                }

            }

            Vector2 vMoveTarget = Vector2.zero;
            // update move
            if(CanUpdateAction(time, (int)pRegiment.m_UType, 0))
            {
                if(ComputeNearestPositionToShoot(pRegiment, bSide, ArrayRect, ref vMoveTarget, map, pOpponent.GetRegiment(pRegInfo.m_TargetTroup)))
                {
                    pRegiment.SetUnitTargetPosition(vMoveTarget, false, ChargeModif.Charge);
                }
                else if(pRegiment.m_UType != UNIT_TYPE.UType_Cavalry)
                {
                    // Cavalry keeps its current move when no firing position is found; other types
                    // stop.
                    pRegiment.StopMove();
                }
            }

            bool bInLineOfFire = IsInLineOfFire(pRegiment, pOpponent.GetRegiment(pRegInfo.m_TargetTroup), bSide, ref pt);
            // we didn't move but we are in fire line, must shoot
            if(bInLineOfFire == true && pRegInfo.m_LastSubAction == SubAction.Act_Move)
            {
                pRegInfo.m_LastSubAction = SubAction.Act_Complete;
                pRegInfo.m_fLastTimeSub = time;
            }

            if(pRegInfo.m_LastSubAction == SubAction.Act_Fire)
            {
                // check if we want to stop our fire action to be able to move
                int r = Random.Range(0, 100);
                // Random.Range on ints gives 0 to 99 here.
                if(r > m_PercentToFinishFireBeforeMove || bTargetChanged == true)
                {
                    pRegInfo.m_LastSubAction = SubAction.Act_Complete;
                    Debug.Log("#### StopFire");
                    pRegiment.StopFire();
                    pRegInfo.m_fLastTimeSub = time;
                }
            }


            // cavalry cant fire
            if(uType == UNIT_TYPE.UType_Cavalry)
            {
                pRegInfo.m_LastSubAction = SubAction.Act_Complete;
            }


            // update sub action
            if(time - pRegInfo.m_fLastTimeSub > m_fTimeBeetweenSubAction)
            {

                // need to update it
                if(pRegInfo.m_LastSubAction == SubAction.Act_Complete)
                {
                    // just wait if not in fire loin ( no move )
                    if(bInLineOfFire == false)
                    {
                        pRegInfo.m_LastSubAction = SubAction.Act_Move;
                    }
                    else
                    {
                        pRegInfo.m_LastSubAction = SubAction.Act_Fire;
                    }
                }


                switch(pRegInfo.m_LastSubAction)
                {
                case SubAction.Act_Move:
                    {
                    }
                    break;
                case SubAction.Act_Fire:
                    {
                        // The shot gap uses m_fLastArtShootTime, which only the artillery branch
                        // updates; for other types it stays -1, so the gap test passes once the
                        // game clock is past 0.
                        if(CanUpdateAction(time, (int)pRegiment.m_UType, 1) == true &&  (time - pRegInfo.m_fLastArtShootTime > m_fTimeBeforeTwoArtShoot))
                        {
                            if(uType == UNIT_TYPE.UType_Artillry)
                            {
                                // Artillery fires over several steps: ComputeFire says whether to
                                // keep firing or end the shot, and only the end of the shot starts
                                // the gap and completes the sub-action.
                                RegimentAction action = pRegiment.ComputeFire(pt, pRegInfo.m_fHitPrecision, fSpeed);
                                switch(action)
                                {
                                case RegimentAction.ActR_Fire:
                                    {
                                        pRegiment.Fire();
                                    }
                                    break;
                                case RegimentAction.ActR_Endfire:
                                    {
                                        pRegiment.EndFire();
                                        pRegInfo.m_fLastArtShootTime = time;
                                        pRegInfo.m_LastSubAction = SubAction.Act_Complete;
                                    }
                                    break;
                                }
                            }
                            else
                            {
                                // Other types reorganize and fire at once, completing the
                                // sub-action in a single step.
                                pRegiment.Reorganize();
                                pRegiment.Fire();
                                pRegInfo.m_LastSubAction = SubAction.Act_Complete;
                            }
                        }   
                    }
                    break;

                case SubAction.Act_MoveAndFire:
                    {
                        if(CanUpdateAction(time, (int)pRegiment.m_UType, 1) == true)
                        {
                            pRegiment.Reorganize();
                            pRegiment.Fire();
                            pRegInfo.m_LastSubAction = SubAction.Act_Complete;
                        }
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Waiting means moving: cavalry moves toward its own side's direction and other types call
    /// Move with no direction flags.
    /// </summary>
    public void UpdateWait(Army pArmy, Army pOpponent, UNIT_TYPE uType)
    {
        Regiment pRegiment = pArmy.GetRegiment(uType);
        RegStrategieInfo pRegInfo = m_RegStratInfos[(int)uType];
        if(pRegiment != null)
        {
            int nModif = 0;
            if(uType == UNIT_TYPE.UType_Cavalry)
                nModif = pArmy.GetBattleSide() == BATTLE_SIDE.BS_Left ? (int)Direction.Left : (int)Direction.Right;

            pRegiment.Move(nModif);
            pRegInfo.m_LastAction = TroupAction.Act_Complete;
        }
    }


    /////////////////////////
    /// Strat functions /////
    /////////////////////////
    public void UpdateArtilleryDefend(Army pArmy, Army pOpponent)
    {
    
    }

    public void UpdateInfantryDefend(Army pArmy, Army pOpponent)
    {
    }

    public void UpdateCavalryDefend(Army pArmy, Army pOpponent)
    {
    }


    /// <summary>
    /// Returns true when retreat is allowed and the army's current soldier ratio to the opponent
    /// has fallen below half its starting ratio. For example, starting at 1000 against 500 gives 2;
    /// with 300 left against 400 the current ratio is 0.75, and 2 &gt; 1.5 makes the army retreat.
    /// </summary>
    public bool Surrounded(Army pArmy, Army pOpponent)
    {
        if(m_bAllowRetreat == false)
            return false;

        int aliveSoldier = pArmy.GetSoldiersCount();
        if(aliveSoldier > 1) //if only one left large error can happen due to division by 0, so we simple wait the end
        {
    
            float startRatio = (float)pArmy.m_nStartUnitCount / (float)pOpponent.m_nStartUnitCount;
            float aliveRatio = (float)aliveSoldier / (float)pOpponent.GetSoldiersCount();
    
            return startRatio > 2f * aliveRatio;
        }
        return false;
    }

    ////////////////////////
    /// Timer functions ////
    ////////////////////////
    public bool CanUpdateAction(float fTime, int nType, int timerType)
    {
        float timerValue = GetUnitTimer(nType, timerType);
        if(fTime - m_IATimer[nType].fUpdateTimerArray[timerType] > timerValue)
        {
            m_IATimer[nType].fUpdateTimerArray[timerType] = fTime;
            return true;
        }
        return false;
    }

    public float GetUnitTimer(int nType, int timerType)
    {
        // -1 makes every call pass while the clock is not going backwards.
        if(m_Diff == GameDifficulty.GDiff_Hard)
            return -1f;

        float diffMultiplier = 1f;

        if(m_Diff == GameDifficulty.GDiff_Easy)
            diffMultiplier = 2f;

        return m_IATimer[nType].fTimerArray[timerType] * diffMultiplier;
    }
}
