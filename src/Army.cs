/*
 * Represents one side of a battle. It holds at most one regiment per unit type, a controller that
 * turns player, AI, touch or network input into orders, and a reserve of troops that refills a
 * destroyed regiment of the same type. The constructor builds the controller and regiments; after
 * that, the battle calls Update each frame and calls Resolve and ResolveBridge to replace or
 * remove destroyed regiments. Orders such as Fire, Move and Reorganize go only to the regiment at
 * m_nSelectedRegiment, so every removal from m_RegimentArray must fix that index again. HUD
 * changes are mirrored to the network interface when this side runs as server.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using iPhone.Utils;

public class Army
{
    /// <summary>
    /// Picks the controller from CMode and then builds the regiments. The Ctrl_IA case also sets
    /// m_bIsIA and takes its retreat permission from the shared battle info. The Ctrl_Online case
    /// sets m_bIsClient.
    /// </summary>
    public Army (TeamInfos Ti, ControllerMode CMode, HudInfos hud, GameObject TP, ArmyInfo aInfo, BATTLE_SIDE Bs, Transform camT, Battle battle)
    {
        // Camera transform
        m_CameraTransform = camT;
		
        // Set team infos
        m_TInfos = Ti;
		
        // Attach hud
        m_Hud = hud;		
		
        // Reset retreat mode
        m_bIsRetreat = false;
        
        // Battle
        m_Battle = battle;
		
        // Set controller
        switch (CMode)
        {
            // Unlisted modes leave m_Controller null.
            default: break;
			
            case ControllerMode.Ctrl_IA:
                m_bIsIA = true;
                m_Controller = new BattleControllerIA();
                GameContext gameContext = GameSingleton.Instance.gameContext;
                m_Controller.AllowRetreat(gameContext.m_BattleInfo.bIsIARetreat);
				
			break;
			
            case ControllerMode.Ctrl_P1:
				
                m_Controller = new BattleControllerKeyboard(BattleControllerKeyboard.KbConfig.KbP1);
			break;
			
            case ControllerMode.Ctrl_P2:
                m_Controller = new BattleControllerKeyboard(BattleControllerKeyboard.KbConfig.KbP2);
			break;
			
            case ControllerMode.Ctrl_TP:
                m_Controller = new BattleControllerTouchPadMulti(TP, string.Empty);
			break;
			
            case ControllerMode.Ctrl_TP_P1:
                m_Controller = new BattleControllerTouchPadMulti(TP,"P1_");
			break;
			
            case ControllerMode.Ctrl_TP_P2:
                m_Controller = new BattleControllerTouchPadMulti(TP,"P2_");
			break;
			
            case ControllerMode.Ctrl_Touch:
                m_Controller = new BattleControllerTouchPad(TP);
                (m_Controller as BattleControllerTouchPad).SetBattleSide(Bs);
			break;
			
            case ControllerMode.Ctrl_Online:
                m_bIsClient = true;
                m_Controller = new BattleControllerOnline(TP);
                (m_Controller as BattleControllerTouchPad).SetBattleSide(Bs);
			break;
			
			
        }
        
        // Set ammunition to hidden
        SetHudCannonAmmunition(-1);
		
        // Ammunition was hidden just above, before this call, because Artillery.Initialize writes
        // its real ammunition to the HUD. An army without artillery keeps the hidden value.
        InitRegiment(aInfo);
        
        // Reads the count only after InitRegiment, because GetSoldiersCount sums regiment
        // survivors plus the reserve. The result is the army's full starting strength, including
        // troops beyond the per-regiment cap.
        m_nStartUnitCount = GetSoldiersCount();
		
        // Low resolution fix
        bool bResolutionFix = false;
        if(Tools.IsLowResolution())
        {
            bResolutionFix = true;	
        }
        // On low-resolution screens the ammunition counter is shrunk to 0.9 and placed at local y
        // -25.
        if(bResolutionFix && m_Hud != null && m_Hud.CannonAmmunition != null)
        {
            m_Hud.CannonAmmunition.transform.localScale = new Vector3(0.9f,0.9f,0.9f);
            Vector3 pos = m_Hud.CannonAmmunition.transform.localPosition;
            pos.y = -25.0f;
            m_Hud.CannonAmmunition.transform.localPosition = pos;
            
            
        }
    }
    
    public Transform GetCamTransform()
    {
        return m_CameraTransform;	
    }
    
    /// <summary>
    /// Tears down in order: regiments first, then the controller, then the dead units kept for
    /// their death animations. The references are nulled so that later null checks skip them.
    /// </summary>
    public void Destroy()
    {
        m_bIsRetreat = false;
        // Destroying regiments
        if(m_RegimentArray != null)
        {
            for(int i=0;i<m_RegimentArray.Length;i++)
            {
                if (m_RegimentArray[i] != null)
                {
                    m_RegimentArray[i].Destroy();
                }
            }
        }
        m_RegimentArray = null;
		
        // Destroying controller
        if (m_Controller != null)
        {
            m_Controller.Destroy();
        }
        m_Controller = null;
        ClearDeathUnits();        
	
    }
    
    public BATTLE_SIDE GetBattleSide()
    {
        return m_TInfos.Bs;
    }
    
    public ARMY_SIDE GetArmySide()
    {
        return m_TInfos.As;
    }
  
    public const float RETREAT_MAX_TIME = 5.0f;
    
    /// <summary>
    /// Builds one regiment for each type with a count above zero, so the array has 0 to 3 entries.
    /// Entries are always in the order infantry, artillery, cavalry.
    /// </summary>
    public void InitRegiment(ArmyInfo aInfo)
    {  
        GameConfig gameConfig = GameSingleton.Instance.gameConfig;
        
        int nArtReg = 0;
        if(aInfo.nArt > 0)
        {
            nArtReg = 1;	
        }
        int nInfReg = 0;
        if(aInfo.nInf > 0)
        {
            nInfReg = 1;
        }
        int nCavReg = 0;
        if(aInfo.nCav > 0 )
        {
            nCavReg = 1;	
        }
        // nId advances with i, so regiment i always lands in slot i.
        int nRegCount = nArtReg + nInfReg + nCavReg;
        m_RegimentArray = new Regiment[nRegCount];
        int nId = 0;
        int nTrp =-1;
        
        // Order of the vertical positions of the regiments
        int[] nYPositions = new int[]{0, 1, 2};
        // After sorting with Mix, slot i takes row nYPositions[i] as its vertical position.
        System.Array.Sort(nYPositions, new Mix());
		
        for(int i=0;i<nRegCount;i++)
        {
            nTrp =-1;
            // Each regiment gets at most the configured cap and the rest goes to m_ArmyReserve.
            // For example, 20 infantry with a cap of 12 gives a regiment of 12 and a reserve of 8.
            if(i<nInfReg)
            {
                m_RegimentArray[nId] = new Infantry();
                nTrp = Mathf.Min(aInfo.nInf, gameConfig.BattleInfUnitsCount);
                m_ArmyReserve.nInf = Mathf.Max(0, aInfo.nInf - nTrp);
            }
            else if (i<nInfReg+nArtReg)
            {
                m_RegimentArray[nId] = new Artillery();
                nTrp = Mathf.Min(aInfo.nArt,gameConfig.BattleArtUnitsCount);
                m_ArmyReserve.nArt = Mathf.Max(0, aInfo.nArt - nTrp);
            }
            else
            {
                m_RegimentArray[nId] = new Cavalry();
                nTrp  = Mathf.Min(aInfo.nCav,gameConfig.BattleCavUnitsCount);
                m_ArmyReserve.nCav = Mathf.Max(0, aInfo.nCav - nTrp);
            }
            m_RegimentArray[nId].SetArmyInfos(this);
            m_RegimentArray[nId].Initialize(nTrp, nYPositions[i], m_Battle);
			
            nId++;
        }

        // Select first regiment
        m_nSelectedRegiment= 0;
        // The index is set to 0 before SetSelection, because SetSelection first indexes the
        // previously selected slot to deselect it. The initial -1 would be out of range.
        SetSelection(m_nSelectedRegiment, false);

        // synchro player view with actual reg type.
        SetHudRegimentType(m_RegimentArray[m_nSelectedRegiment].m_UType);    
        
       
        // default cannon value.
        SetHudCannonValue(-1.0f);
    }
    
    /// <summary>
    /// Runs one frame of the army. It returns true when any regiment reports an update, returns
    /// false once RETREAT_MAX_TIME seconds have passed since Retreat, and returns false when there
    /// are no regiments.
    /// </summary>
    public bool Update(BattleField map, Army pOpponent)
    {
        // Update formation
        
        UpdateDeathArmy();
        if(m_RegimentArray != null)
        {
            // Clear regiment masks
            for (int j=0;j<m_RegimentArray.Length;j++ )
            {
                // Move masks are cleared each frame for every non-infantry regiment, so the
                // controller or regiment sets them again on this frame.
                if (m_RegimentArray[j].m_UType != UNIT_TYPE.UType_Infantry)
                {
                    m_RegimentArray[j].ClearMoveMask();
                    
                }
            }
			
            // Update controller.
            if(m_Controller != null && !m_bIsRetreat && !m_bOppRetreat)
            {
                // The first frame the opponent is seen retiring, this side latches m_bOppRetreat
                // and halts all regiments. Because of the latch, the controller is not updated
                // again after that.
                if(m_bOppRetreat == false && pOpponent.IsRetiring())
                {
                    m_bOppRetreat = true;
                    Halte();
                }
                else
                {
                    m_Controller.Update(this, pOpponent, map);
                }
            }	
			
           
			
            bool isUpdated = false;
            
            for (int i = 0; i < m_RegimentArray.Length; ++i)
            {
                // The regiment call is placed before the || so that every regiment is updated even
                // after an earlier one returned true.
                isUpdated = m_RegimentArray[i].Update(map) || isUpdated;
            }
            
            // m_RetreatTimer stays at -1 until Retreat stamps it. For example, a retreat at 10 s
            // makes Update return false from just after 15 s.
            if (m_RetreatTimer != -1.0f && Time.time - m_RetreatTimer > RETREAT_MAX_TIME)
            {
                return false;
            }
            
			
            return isUpdated;
        }
		
        return false;
    }
    
    public void ChangeSelection(int nIncr)
    {
        // Wraps forward through the array. With 3 regiments and slot 2 selected, an increment of 1
        // selects slot 0.
        SetSelection((m_nSelectedRegiment + nIncr) % m_RegimentArray.Length, true);
    }
    
    /// <summary>
    /// Deselects the current regiment, stopping an artillery gauge first, and then selects nId if
    /// it is not retiring. The highlight shows only when the controller's m_bIsSelectionShow is
    /// set.
    /// </summary>
    public void SetSelection(int nId, bool bPlaySound)
    {
        //stop the ammo sound on the artillery (it's the only moving sound)
        if (m_RegimentArray [m_nSelectedRegiment].m_UType == UNIT_TYPE.UType_Artillry)
        {
            m_RegimentArray [m_nSelectedRegiment].StopFire ();
        }            
        
        // To avoid reinput new selection if this selection was the previous.
        m_RegimentArray[m_nSelectedRegiment].SetSelected(false, bPlaySound);
       
        if (m_RegimentArray[nId].GetMoveMode() != RegMoveMode.Move_Retire)
        {
            m_nSelectedRegiment = nId;
       
            SetHudRegimentType(m_RegimentArray[m_nSelectedRegiment].m_UType);
        
            m_RegimentArray[m_nSelectedRegiment].SetSelected(true && m_Controller.m_bIsSelectionShow, bPlaySound);
        }
        else if (m_RegimentArray.Length > 1)
        {
            bool isRetired = true;
            for (int i = 0; i < m_RegimentArray.Length; ++i)
            {
                if (m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire)
                {
                    isRetired = false;
                }
            }
          
            if (!isRetired)
            {
                m_nSelectedRegiment = nId;

                ChangeSelection(1);
            }
        }
    }

    /// <summary>
    /// Selects the first non-retiring regiment of the given type and returns its slot. It returns
    /// -1 and leaves the selection unchanged when there is none.
    /// </summary>
    public int SetSelectionByType(UNIT_TYPE type)
    {
        for(int i=0;i<m_RegimentArray.Length;i++)
        {
            if (m_RegimentArray[i].m_UType == type && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire)
            {
                SetSelection(i, true);
                return i;  
            }
            
        }
        return -1;
    }
    
    /// <summary>
    /// Returns true when no non-retiring regiment of this type exists, including when the array is
    /// null.
    /// </summary>
    public bool IsDeadTroup(UNIT_TYPE type)
    {
        if (m_RegimentArray != null)
        {
            for (int i = 0; i < m_RegimentArray.Length; ++i)
            {
                if (m_RegimentArray[i] != null && m_RegimentArray[i].m_UType == type && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Starts the whole army's retreat and stamps m_RetreatTimer, which Update uses to end the
    /// battle after RETREAT_MAX_TIME.
    /// </summary>
    public void Retreat()
    {
        ShotContainer.Instance.MoveCannonShootOutside();
        
        bool bPlaySound = false;
        
        m_bIsRetreat = true;
        m_RetreatTimer = Time.time;
        
        BattleSingleton.Instance.SetRetreatTransition(GetArmySide());
        
        // A server also sends the retreat to the remote side.
        if(m_Battle.m_NetBehavior == NetworkBehavior.Server)
        {
            m_Battle.m_NetInterface.CallRetreat(GetArmySide());
        }
        
        // Set all regiments to retreat
        for (int nCount=0;nCount<m_RegimentArray.Length;nCount++)
        {
            m_RegimentArray[nCount].Retreat();
            
            // Only one sound.
            if(!bPlaySound)
            {
                bPlaySound = true;
                m_RegimentArray[nCount].PlaySound(7);
            }
        }
    }
    
    /// <summary>
    /// Fire through StopMove all forward an order to the selected regiment only, after checking the
    /// slot for null.
    /// </summary>
    public void Fire()
    {
        if (m_RegimentArray[m_nSelectedRegiment] != null)
        {
            m_RegimentArray[m_nSelectedRegiment].Fire();
        }
    }
    public void EndFire()
    {
        if (m_RegimentArray[m_nSelectedRegiment] != null)
        {
            m_RegimentArray[m_nSelectedRegiment].EndFire();
        }
    }
    public void StopFire()
    {
        if (m_RegimentArray[m_nSelectedRegiment] != null)
        {
            m_RegimentArray[m_nSelectedRegiment].StopFire();
        }
    }

    /// <summary>
    /// Calls Reorganize(false), which moves the regiment to its next formation in turn, then plays
    /// sound 9. The overload below sets a given formation id instead.
    /// </summary>
    public void Reorganize()
    {
        if (m_RegimentArray[m_nSelectedRegiment] != null)
        {
            m_RegimentArray[m_nSelectedRegiment].Reorganize(false);
            m_RegimentArray[m_nSelectedRegiment].PlaySound(9);
        }
    }
    
    public void Reorganize(int nFormationId)
    {
        if (m_RegimentArray [m_nSelectedRegiment] != null)
        {
            m_RegimentArray [m_nSelectedRegiment].Reorganize (nFormationId);
        }
    }
    
    public void Move(int nMask)
    {
        if (m_RegimentArray[m_nSelectedRegiment] != null)
        {
            m_RegimentArray[m_nSelectedRegiment].Move(nMask);
        }
    }

    public void MoveTo(Vector2 vPos)
    {
        if (m_RegimentArray [m_nSelectedRegiment] != null)
        {
            m_RegimentArray [m_nSelectedRegiment].MoveTo(vPos);
        }
    }
    
    public void StopMove()
    {
        if (m_RegimentArray[m_nSelectedRegiment] != null)
        {
            m_RegimentArray[m_nSelectedRegiment].StopMove();
        }
    }
    
    /// <summary>
    /// Lets each regiment resolve shots against it. A regiment whose Resolve returns true is
    /// destroyed, and then either rebuilt in the same slot from the reserve or removed. Returns
    /// true when no regiments remain.
    /// </summary>
    public bool Resolve(ref ShotContainer Sc, BattleField map)
    {
        int i = 0;
        while (i<m_RegimentArray.Length)
        {
            // i advances only when the slot keeps a live regiment. After a removal, the regiment
            // moved into slot i is resolved on the next pass.
            if (m_RegimentArray[i].Resolve(ref Sc, map))
            {
                UNIT_TYPE uType = m_RegimentArray[i].m_UType;
                
                // In case is ARtillery
                if(uType == UNIT_TYPE.UType_Artillry)
                {
                    // -1 hides the cannon gauge of the destroyed artillery.
                    SetHudCannonValue(-1.0f);   
                }
                
                // Clear target pos
                m_RegimentArray[i].DisableTargetPosition(true);

                // Delete regiment
                m_RegimentArray[i].Destroy();

                if (!RegenerateRegiment(i, uType))
                {
                    // Element was not the last in list.
                    if (i < m_RegimentArray.Length - 1)
                    {
                        m_RegimentArray[i] = m_RegimentArray[m_RegimentArray.Length-1];
                        if (i == m_nSelectedRegiment)
                        {
                            // current selected cavalry was destroyed.
                            SetSelection(m_nSelectedRegiment, true);
                            SetHudRegimentType(m_RegimentArray[m_nSelectedRegiment].m_UType);
                        }
                        // If the selected regiment was the one moved, the selection follows it.
                        // For example, with [Inf, Art, Cav], Cav selected and Inf destroyed, Cav
                        // moves to slot 0 and becomes selection 0, leaving [Cav, Art].
                        if (m_nSelectedRegiment == m_RegimentArray.Length -1)
                        {
                            m_nSelectedRegiment = i;
                            SetSelection(m_nSelectedRegiment, true);
                        }

                    }
                    else if (i == m_nSelectedRegiment && m_nSelectedRegiment != 0)
                    {
                        m_nSelectedRegiment = 0;
                        SetSelection(m_nSelectedRegiment, true);
                        SetHudRegimentType(m_RegimentArray[m_nSelectedRegiment].m_UType);
                    }
                    System.Array.Resize(ref m_RegimentArray, m_RegimentArray.Length - 1);
                    
                    // When the last regiment goes, the index 0 is out of range, so it becomes -1.
                    if(m_nSelectedRegiment>=m_RegimentArray.Length)
                    {
                        // Changing selection
                        m_nSelectedRegiment = -1;
                    }
                }
                else
                {
                    i++;
                }
            }
            else
            {
                i++;
            }
        }
        return (m_RegimentArray.Length == 0);
    }
    
    /// <summary>
    /// Refills slot nId with a new regiment of uType, taking up to the configured cap from the
    /// reserve. It returns false, leaving the destroyed regiment in place for the caller to remove,
    /// when the army is retreating or the reserve of that type is empty.
    /// </summary>
    public bool RegenerateRegiment(int nId, UNIT_TYPE uType)
    {
        if(m_bIsRetreat)
        {
            return false;	
        }

        GameConfig gameConfig = GameSingleton.Instance.gameConfig;

        int nYPos = m_RegimentArray[nId].m_nYPosition;
        int nTrp = -1;
        switch(uType)
        {
            case UNIT_TYPE.UType_Infantry:
                // For example, with a reserve of 8 and a cap of 12, the new regiment gets 8 and
                // the reserve drops to 0, so the next call for this type returns false.
                nTrp = Mathf.Min(m_ArmyReserve.nInf, gameConfig.BattleInfUnitsCount);
                m_ArmyReserve.nInf = Mathf.Max(0, m_ArmyReserve.nInf - nTrp);
                if (nTrp>0)
                {
                    m_RegimentArray[nId] = new Infantry();
                }
            break;
			
            case UNIT_TYPE.UType_Cavalry:
                nTrp = Mathf.Min(m_ArmyReserve.nCav,gameConfig.BattleCavUnitsCount);
                m_ArmyReserve.nCav = Mathf.Max(0, m_ArmyReserve.nCav - nTrp);
                if (nTrp>0)
                {
                    m_RegimentArray[nId] = new Cavalry();
                }
            break;
			
            case UNIT_TYPE.UType_Artillry:
                nTrp = Mathf.Min(m_ArmyReserve.nArt,gameConfig.BattleArtUnitsCount);
                m_ArmyReserve.nArt = Mathf.Max(0, m_ArmyReserve.nArt - nTrp);
                if (nTrp>0)
                {
                    m_RegimentArray[nId] = new Artillery();
                }
            break;
        }

        if (nTrp>0)
        {  
            m_RegimentArray[nId].SetArmyInfos(this);
            // The new regiment takes the destroyed regiment's row, read before it was replaced.
            m_RegimentArray[nId].Initialize(nTrp, nYPos, m_Battle);
            // Selects the replacement again so that the HUD and highlight follow the new regiment.
            if (nId == m_nSelectedRegiment)
            {
                SetSelection (m_nSelectedRegiment, true);
            }
            return true;
        }
        
        return false;
    }

	
	/// <summary>
	/// Removes regiments whose ResolveBridge returns true, using the same swap-with-last removal as
	/// Resolve. Unlike Resolve, it does not refill from the reserve and does not reset the
	/// selection to -1.
	/// </summary>
	public void ResolveBridge(BattleField map)
    {
        int i = 0;
        while (i<m_RegimentArray.Length)
        {
            if (m_RegimentArray[i].ResolveBridge(map))
            {
                // Delete regiment
                m_RegimentArray[i].Destroy();

                // Element was not the last in list.
                if (i < m_RegimentArray.Length - 1)
                {
                    m_RegimentArray[i] = m_RegimentArray[m_RegimentArray.Length-1];
                    if (i == m_nSelectedRegiment)
                    {
                        // current selected cavalry was destroyed.
                        SetHudRegimentType(m_RegimentArray[m_nSelectedRegiment].m_UType);
                    }
                    if (m_nSelectedRegiment == m_RegimentArray.Length -1)
                    {
                        m_nSelectedRegiment = i;
                        SetSelection(m_nSelectedRegiment, true);
                    }

                } 
                else if (i == m_nSelectedRegiment && m_nSelectedRegiment != 0)
                {
                    m_nSelectedRegiment = 0;
                    SetSelection(m_nSelectedRegiment, true);
                    SetHudRegimentType(m_RegimentArray[m_nSelectedRegiment].m_UType);
                }
            
                System.Array.Resize(ref m_RegimentArray, m_RegimentArray.Length - 1);
            }
            else
            {
                i++;
            }
        }
    }
	
    /// <summary>
    /// The three SetHud methods do nothing without a HUD. The server mirror sits inside the same
    /// check, so it is sent only when this army has a HUD, tagged with this army's battle side.
    /// </summary>
    public void SetHudCannonValue(float fPercent)
    {
        if (m_Hud!=null)
        {
            m_Hud.SetHudCannonValue(fPercent);
            // synchro server interface
            if(m_Battle.m_NetBehavior == NetworkBehavior.Server)
            {
                m_Battle.m_NetInterface.SetHudCannonValue(m_TInfos.Bs,fPercent);   
            }
        }
    }
    public void SetHudCannonAmmunition(int nAmmu)
    {
        if (m_Hud!=null)
        {
            m_Hud.SetHudCannonAmmunition(nAmmu);
            // synchro server interface
            if(m_Battle.m_NetBehavior == NetworkBehavior.Server)
            {
                m_Battle.m_NetInterface.SetHudCannonAmmunition(m_TInfos.Bs,nAmmu);   
            }
        }
    }
    
    public void SetHudRegimentType(UNIT_TYPE uType)
    {
        if (m_Hud != null)
        {
            m_Hud.RegIcon.PlayAnim((int)uType);
            // synchro server interface
            if(m_Battle.m_NetBehavior == NetworkBehavior.Server)
            {
                m_Battle.m_NetInterface.SetHudRegimentType(m_TInfos.Bs,uType);
            }            
        }
    }

    /// <summary>
    /// Returns the slots of every non-retiring regiment that IsSelected reports at vPos, growing
    /// the array by one for each match. Returns an empty array when none match.
    /// </summary>
    public int[] GetSelectedRegiment(Vector2 vPos)
    {
        int[] returnArray = new int[0];
        for(int i=0;i<m_RegimentArray.Length;i++)
        {
            if (m_RegimentArray[i].IsSelected(vPos) && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire)
            {
                int id = returnArray.Length;
                System.Array.Resize(ref returnArray, id+1);
                returnArray[id] = i;
            }
        }
        return returnArray;
    }
    public int GetActualRegiment()
    {
        return m_nSelectedRegiment;
    }

    /// <summary>
    /// Returns a bitmask with one bit for each unit type that still has a non-retiring regiment. A
    /// type of value 2 sets bit value 4; the &amp; 31 keeps the shift inside an int.
    /// </summary>
    public int GetAliveType()
    {
        int nRet = 0;
        if (m_RegimentArray!= null)
        {
            for (int nCurReg = 0; nCurReg < m_RegimentArray.Length; nCurReg++)
            {
                if (m_RegimentArray[nCurReg] != null && m_RegimentArray[nCurReg].GetMoveMode() != RegMoveMode.Move_Retire)
                {
                    nRet = nRet | (1 << (((int)m_RegimentArray[nCurReg].m_UType) & 31));
                }
            }
        }
        return nRet;
    }	
    
    /// <summary>
    /// Uses the first non-retiring regiment of the type. Without one, it returns a point on this
    /// side's own map edge, with x at the map minimum on the left side and the maximum on the
    /// right, and y set to 0.
    /// </summary>
    public Vector2 GetPointOfFire(UNIT_TYPE uType)
    {
         
        for (int i=0;i<m_RegimentArray.Length;i++)
        {
            if (m_RegimentArray[i].m_UType == uType && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire)
            {
                return m_RegimentArray[i].GetPointOfFire();
            }
        }
        Vector2 PtLimit = Vector2.zero;
        PtLimit.x = GetBattleSide() == BATTLE_SIDE.BS_Left ? Regiment.GetMapMinX() : Regiment.GetMapMaxX();  
        return PtLimit;
    }

    /// <summary>
    /// Returns the unit X and leg Y of the first non-retiring regiment of the type, or zero when
    /// there is none.
    /// </summary>
    public Vector2 GetRegPosition(UNIT_TYPE uType)
    {
        for (int i = 0; i < m_RegimentArray.Length; i++)
        {
            if (m_RegimentArray[i].m_UType == uType && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire)
            {
                return new Vector2(m_RegimentArray[i].GetUnitX(),
                                   m_RegimentArray[i].GetUnitLegY());
            }
        }
        return Vector2.zero;
    }

    public Rect[] GetZoneOfFire(UNIT_TYPE uType)
    {
        for(int i=0;i<m_RegimentArray.Length;i++)
        {
            if (m_RegimentArray[i].m_UType == uType && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire)
            {
                return m_RegimentArray[i].GetZoneOfFire();
            }
        }
        // With no living regiment of the type, it returns a single 10 by 10 rectangle at the
        // origin instead of an empty array.
        Rect[] rect = new Rect[1];
        rect[0] = new Rect(0,0,10,10);
        return rect;
        
    }

    /// <summary>
    /// Unlike the lookups around it, this one also matches retiring regiments. It returns 0 when
    /// the type is absent.
    /// </summary>
    public float GetRegimentSpeed(UNIT_TYPE uType)
    {
        for(int i=0;i<m_RegimentArray.Length;i++)
        {
            if (m_RegimentArray[i].m_UType == uType)
            {
                return m_RegimentArray[i].GetUnitSpeed();
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the vector from vPos to the type's point of fire. It returns zero when the type is
    /// dead or that point is exactly zero.
    /// </summary>
    public Vector2 GetRegimentDistanceTo(UNIT_TYPE uType, Vector2 vPos)
    {
        if (!IsDeadTroup(uType))
        {
            Vector2 vPoint = GetPointOfFire(uType);
            if (vPoint != Vector2.zero)
                return vPoint - vPos;
        }
        return Vector2.zero;
    }
    
    public Regiment GetRegiment(UNIT_TYPE uType)
    {
        for (int i=0;i<m_RegimentArray.Length;i++)
        {
            if (m_RegimentArray[i].m_UType == uType && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire)
            {
                return m_RegimentArray[i];
            }
        }
        return null;
    }
    
	public int GetRegimentID(UNIT_TYPE uType)
	{
		for (int i=0;i<m_RegimentArray.Length;i++)
		{
			if (m_RegimentArray[i].m_UType == uType && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire)
			{
				return i;
			}
		}
		return -1;
	}
	
    /// <summary>
    /// Returns null for -1 and for indices past the end.
    /// </summary>
    public Regiment GetRegimentById(int nId)
    {
        if(nId<m_RegimentArray.Length && nId != -1)
        {
            return m_RegimentArray[nId];
        }
        else
        {
            return null;    
        }
    }

    /// <summary>
    /// Artillery calls this after retreating when out of ammunition. Stepping forward lets
    /// SetSelection skip the retiring slot.
    /// </summary>
    public void RemoveArtillery()
    {
        ChangeSelection(1);
    }

    /// <summary>
    /// Counts survivors per type, including retiring regiments, plus that type's reserve. The
    /// reserve is added once per regiment of the type, and InitRegiment creates at most one.
    /// </summary>
    public ArmyRegimentInfo GetSurvivor()
    {
        ArmyRegimentInfo aRegInfo = new ArmyRegimentInfo();
        aRegInfo.nArt = 0;
        aRegInfo.nInf = 0;
        aRegInfo.nCav = 0;
        
        if (m_RegimentArray != null)
        {
            for (int i=0;i<m_RegimentArray.Length;i++)
            {
                if (m_RegimentArray[i] != null)
                {
                    switch (m_RegimentArray[i].m_UType)
                    {
                    case UNIT_TYPE.UType_Infantry:
                        aRegInfo.nInf += m_RegimentArray[i].GetSurvivorCount()+m_ArmyReserve.nInf;
                        break;

                    case UNIT_TYPE.UType_Cavalry:
                        aRegInfo.nCav += m_RegimentArray[i].GetSurvivorCount()+m_ArmyReserve.nCav;
                        break;

                    case UNIT_TYPE.UType_Artillry:
                        aRegInfo.nArt += m_RegimentArray[i].GetSurvivorCount()+m_ArmyReserve.nArt;
                        break;
                    }
                }
            }
        }

        return aRegInfo;
    }

    public int GetSoldiersCount()
    {
        int nCount = 0;
        if (m_RegimentArray != null)
        {
            for (int i=0;i<m_RegimentArray.Length;i++)
            {
                // Unlike GetSurvivor, retiring regiments and their type's reserve are left out.
                if (m_RegimentArray[i] != null && !m_RegimentArray[i].IsRetire())
                {
                    switch (m_RegimentArray[i].m_UType)
                    {
                    case UNIT_TYPE.UType_Infantry:
                        nCount += m_RegimentArray[i].GetSurvivorCount()+m_ArmyReserve.nInf;
                        break;

                    case UNIT_TYPE.UType_Cavalry:
                        nCount += m_RegimentArray[i].GetSurvivorCount()+m_ArmyReserve.nCav;
                        break;

                    case UNIT_TYPE.UType_Artillry:
                        nCount += m_RegimentArray[i].GetSurvivorCount()+m_ArmyReserve.nArt;
                        break;
                    }
                }
            }
        }

        return nCount;
    }
    
    /// <summary>
    /// Dead units stay in this list so that UpdateDeathArmy can animate them, until ClearDeathUnits
    /// destroys them all.
    /// </summary>
    public void AddDeathUnit(Units unit)
    {
        m_DeathsUnitList.Add(unit);
    }

    public void ClearDeathUnits()
    {
        foreach(Units unit in m_DeathsUnitList)
        {
            unit.Destroy();
        }
        m_DeathsUnitList.Clear();
    }

    public void Halte()
    {
        if (m_RegimentArray != null)
        {
            for (int i = 0; i < m_RegimentArray.Length; ++i)
            {
                if (m_RegimentArray[i] != null)
                {
                    m_RegimentArray[i].Halte();
                }
            }
        }
    }
    
    public void Resume()
    {
        if (m_RegimentArray != null)
        {
            for (int i = 0; i < m_RegimentArray.Length; ++i)
            {
                if (m_RegimentArray[i] != null)
                {
                    m_RegimentArray[i].Resume();
                }
            }
        }
    }

    /// <summary>
    /// Switches each dead unit whose death animation has finished to Anim_Remains. Only sprites
    /// with more than 10 animations are switched.
    /// </summary>
    public void UpdateDeathArmy()
    {
        foreach(Units unit in m_DeathsUnitList)
        {
            if (unit.m_unit.CurAnimIndex == (int) UNIT_ANIM.Anim_Dead && !unit.m_unit.IsAnimating() && unit.m_unit.animations.Length > 10)
            {
                unit.PlayAnim((int) UNIT_ANIM.Anim_Remains);
            }
        }
    }

    public bool IsRetiring()
    {
        return m_bIsRetreat;
    }
	
	#region MEMBERS
        
    /// <summary>
    /// Null when the constructor's mode matched no case.
    /// </summary>
    public BattleController m_Controller = null;

    /// <summary>
    /// Shrinks when regiments are removed and becomes empty when the army is wiped out.
    /// </summary>
    private Regiment[] m_RegimentArray = null;
    
    private TeamInfos m_TInfos;
    
    /// <summary>
    /// Selected slot index. It is -1 before InitRegiment and after the last regiment is removed.
    /// </summary>
    private int m_nSelectedRegiment = -1;
    
    protected HudInfos m_Hud = null;

    /// <summary>
    /// Set by Retreat. While it is set, the controller is not updated and reserves are not used for
    /// regeneration.
    /// </summary>
    protected bool        m_bIsRetreat;
    /// <summary>
    /// Latched by Update when the opponent starts retiring and never cleared in this class.
    /// </summary>
    protected bool        m_bOppRetreat;

    private List<Units> m_DeathsUnitList = new List<Units>();

    //! Armee de réserve si l'armée originale -> plus de 12 trp
    protected ArmyRegimentInfo    m_ArmyReserve;
    //! Nombre d'unité de départ de l'armee (pour initialiser la barre de HP le cas ou l'armee a plus de 12 unites)
    public int m_nStartUnitCount;
    
    //! Indique si le controlleur est une IA, utilisé par exemple dans AppScrScore.cs
    public bool          m_bIsIA;
    
    //count cannon fire
    public int    m_nAddMunitions;
    
    /// <summary>
    /// Time at which Retreat was called, or -1 while the army is not retreating.
    /// </summary>
    float m_RetreatTimer = -1.0f;
    
    //! Indique si le controlleur est un client
	public bool m_bIsClient = false;	
	
	public Battle m_Battle = null;
	
	private Transform m_CameraTransform;

    #endregion

}
