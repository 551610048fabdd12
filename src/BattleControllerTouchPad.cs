/*
 * Lets a player drive their army by touch on iPhone or by mouse elsewhere. Each frame Update
 * either handles the retreat button or passes every touch to ManageTouchAtPosition, which turns
 * the touch into a regiment selection, a double-tap reorganize, an attack order on an enemy
 * regiment or a move to a point. Those orders are stored per troop type in m_RegStratInfos, and
 * UpdateForType then walks each type toward its target position or unit and fires once it is in
 * line of fire. The retreat flag is set from a UI delegate and consumed on the next Update.
 */
using UnityEngine;
using System;




public class BattleControllerTouchPad : BattleController
{
    public enum TPBattleBtnType : int
    {
        Btn_Fire = 0,
        Btn_Formation,
        Btn_Retreat,
        Btn_Count
    }


    /// <summary>
    /// Maximum gap in seconds between two taps on the selected regiment for them to count as a
    /// double tap.
    /// </summary>
    public const float DOUBLE_TOUCH_TIME = 0.3f;

    ////////////////
    // Members /////
    ////////////////
    // control panel of the game for net/tuto
    public GameObject m_TouchPadObject;
    // ui object for retreat
    public UIActionBtn m_RetreatButton;
    // ui object for pause
    public UIActionBtn m_PauseButton;
    // fired
    public bool m_bRetreatPress;
    public bool m_bFormationPress;
    public bool m_bFirePress;

    // moving with mouse or touchpad ?
    public  bool    m_bIsMoving;

    public  bool    m_bFireStarted;

    /// <summary>
    /// -1 means no first tap is waiting for a second one.
    /// </summary>
    public float m_LastTouchTime = -1.0f;

    ////////////////
    /// func ///////
    ////////////////

    public BattleControllerTouchPad(GameObject Tp)
    {
        // InitObject runs before m_RegStratInfos is allocated, and Reset needs that array, so the
        // allocation must stay between the two calls.
        m_TouchPadObject = Tp;

        InitObject();

        // strat infos for regiment strategy (IA)
        m_RegStratInfos = new RegStrategieInfo[(int)UNIT_TYPE.UType_Count];
        Reset();
    }

    /// <summary>
    /// Clears the order of every troop type so no type moves or fires until the player gives a new
    /// one.
    /// </summary>
    public override void Reset()
    {
        for(int i=0; i<(int)UNIT_TYPE.UType_Count; ++i)
        {
            if(m_RegStratInfos[i] == null)
                m_RegStratInfos[i] = new RegStrategieInfo();

            m_RegStratInfos[i].m_bIsActive = true;
            m_RegStratInfos[i].m_ThisTroup = (UNIT_TYPE)i;
            m_RegStratInfos[i].m_StratMove = RegStrategieMove.RSMove_None;

            // Artillery waits 2 seconds between shots, other types 0.2 seconds.
            m_RegStratInfos[i].m_fTimeBeetwentwoShoot = i == (int)UNIT_TYPE.UType_Artillry ? 2.0f : 0.2f;
        }
    }



    ///////////////////////
    /// Init functions ////
    ///////////////////////

    public virtual void InitObject()
    {
        // Without a touch pad object no buttons are bound and the retreat flag is left at its
        // default.
        if(m_TouchPadObject != null)
        {
            m_TouchPadObject.SetActiveRecursively(true);


            m_RetreatButton = GameObject.Find("Tact_RetreatButton").GetComponent<UIActionBtn>();
            m_RetreatButton.SetValueChangedDelegate(OnRetreatPress);

            m_PauseButton = GameObject.Find("PauseButton").GetComponent<UIActionBtn>();


            m_bRetreatPress = false;
        }
    }

    /// <summary>
    /// For the right-hand side the retreat button is mirrored across the parent's x axis, e.g. a
    /// local x of 200 becomes -200.
    /// </summary>
    public void SetBattleSide(BATTLE_SIDE Bs)
    {
        // invert Retreat Buton
        if(m_RetreatButton != null && Bs == BATTLE_SIDE.BS_Right)
        {
            Vector3 Newpos = m_RetreatButton.transform.localPosition;
            Newpos.x = -Newpos.x;
            m_RetreatButton.transform.localPosition = Newpos;
        }
    }

    ////////////////////
    /// Delegates //////
    /////////////////////
    public void OnRetreatPress(IUIObject obj)
    {
        m_bRetreatPress = true;
    }

    public void OnFormationPress(IUIObject obj)
    {
        m_bFormationPress = true;
    }


    ///////////////////////
    /// Update funcs //////
    ///////////////////////

    public override void Update (Army pArmy, Army pOpponent, BattleField map)
    {
        // retreat is in two mode one pressed the other not, have to setup that first
        if(m_bRetreatPress == true)
        {
            m_bRetreatPress = false;
            pArmy.Retreat();
        }
        // otherwise update touches
        else
        {
            // Touches are handled before the per-type updates so an order given this frame is
            // acted on in the same frame.
            ManageAllTouchs(pArmy, pOpponent);

            for(int i=0; i<m_RegStratInfos.Length; ++i)
            {
                UpdateForType(pArmy, pOpponent, m_RegStratInfos[i].m_ThisTroup, map);
            }
        }
    }



    /////////////////////////
    /// Touchs functions ////
    /////////////////////////
    public void ManageAllTouchs(Army pArmy, Army pOpponent)
    {
        // iphone
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if(Input.touchCount > 0)
            {
                foreach(Touch t in  Input.touches)
                {
                    // Only a touch in its Began phase counts as a press; other phases still reach
                    // ManageTouchAtPosition but skip the actions that require a press.
                    ManageTouchAtPosition(Tools.GetTouchPosition(t.position, true), pArmy, pOpponent, t.phase == TouchPhase.Began);
                }
            }
            else if(m_bFireStarted == true)
            {
                // With no touch or held mouse button, a fire in progress is ended once.
                m_bFireStarted = false;
                pArmy.EndFire();
            }
        }
        // mouse
        else
        {
            if(Input.GetMouseButton(0))
            {
                ManageTouchAtPosition(Tools.GetTouchPosition((Vector2)(Input.mousePosition), true),
                                      pArmy, pOpponent, Input.GetMouseButtonDown(0));
            }
            else if(m_bFireStarted == true)
            {
                m_bFireStarted = false;
                pArmy.EndFire();
            }
        }
    }

    /// <summary>
    /// Resolves a touch in priority order: touches on the bottom strip or buttons stop moving and
    /// do nothing else, then a touch on an enemy regiment gives an attack order, then a touch on an
    /// own regiment selects it or reorganizes it on a double tap, and anything else moves the
    /// selected regiment to the touched point.
    /// </summary>
    public void ManageTouchAtPosition(Vector2 vPos, Army pArmy, Army pOpponent, bool bPress)
    {
        // ## Bottom part of screen ##
        // is m_Army click on bottom part of screen to selection panel because no changement
	    if(ButtonTouch(vPos) == true)
        {
            if(m_bIsMoving == true)
            {
	            m_bIsMoving = false;
	            pArmy.StopMove();
            }
            return;
	    }
	    
        // ## Screen ## 
        // Player 1 selecting one of his regiment
        int nArmySelect = -1;
        // Player 1 selecting one of Player 2's regiment
        int nOpponentSelect = -1;

        // to disable double selection
        int[] armySelection = pArmy.GetSelectedRegiment(vPos);
        int[] opponentSelection = pOpponent.GetSelectedRegiment(vPos);


        int nCurrentRegiment = pArmy.GetActualRegiment();

        // When regiments overlap, the currently selected one is dropped by swapping in the last
        // entry and shrinking the array, so a tap on the overlap picks another one. For example
        // [2, 0, 1] with current 2 becomes [1, 0] and selects 1.
        if(armySelection.Length >= 2)
        {
            for (int i = 0; i<armySelection.Length; ++i)
            {
                if(armySelection[i] == nCurrentRegiment)
                {
                    armySelection[i] = armySelection[armySelection.Length - 1];
                    Array.Resize(ref armySelection, armySelection.Length - 1);
                    break;
                }
            }
        }

        nArmySelect = armySelection.Length > 0 ? armySelection[0] : -1;


        Regiment pCurrentReg = pArmy.GetRegimentById(nCurrentRegiment);
        UNIT_TYPE targetType = (pCurrentReg != null) ? pCurrentReg.GetTargetRegType() : UNIT_TYPE.UType_Count;
        // The enemy regiment already targeted by the selected regiment is dropped the same way
        // when the tap also hits other regiments, so the tap points at a new target.
        if(targetType != UNIT_TYPE.UType_Count)
        {
            int nTacticalRegimentTarget = pOpponent.GetRegimentID(targetType);
            if((opponentSelection.Length >= 2) || (opponentSelection.Length >= 1 && armySelection.Length >= 1))
            {
                for (int i = 0; i<opponentSelection.Length; ++i)
                {
                    if(opponentSelection[i] == nTacticalRegimentTarget)
                    {
                        opponentSelection[i] = opponentSelection[opponentSelection.Length - 1];
                        Array.Resize(ref opponentSelection, opponentSelection.Length - 1);
                        break;
                    }
                }
            }
        }

        nOpponentSelect = opponentSelection.Length > 0 ? opponentSelection[0] : -1;

        // there was a tap on a tactical zone (enemy tactical one) => attack
        if(nOpponentSelect != -1 || m_bFireStarted == true)
        {
	        Regiment pReg = pArmy.GetRegimentById(pArmy.GetActualRegiment());
	        // The order is only given on the first frame of a press, not while a finger stays
	        // down.
	        if(bPress == true && pReg != null )
	        {
                UNIT_TYPE type = pReg.m_UType;

                Regiment pOpReg = pOpponent.GetRegimentById(nOpponentSelect);
                m_RegStratInfos[(int)type].m_TargetTroup = pOpReg.m_UType;
                m_RegStratInfos[(int)type].m_StratMove = RegStrategieMove.RSMove_Unit;

		        pReg.SetEnnemyTargetPosition(vPos, pOpReg);    
	        }
        }


        // we dont fire, on which box are we, or do we want to change selection ?
        // click or move in army zone => change selection
        else if(nArmySelect != -1)
        {
            if(bPress == true)
            {
                if(nArmySelect != pArmy.GetActualRegiment())
                {
                    if(m_bIsMoving == true)
                    {
                        m_bIsMoving = false;
                        pArmy.StopMove();
                    }
                    pArmy.SetSelection(nArmySelect, true);
                }
                else
                {
                    // A first tap stores its time; a second tap within 0.3 seconds reorganizes and
                    // clears the stored time, so a third quick tap starts a new pair. For example
                    // taps at 5.0 and 5.2 reorganize, since 0.2 is below 0.3.
                    float t = Time.time;
                    if(t - m_LastTouchTime < DOUBLE_TOUCH_TIME)
                    {
                        pArmy.Reorganize();
                        m_LastTouchTime = -1f;
                    }
                    else
                    {
                        m_LastTouchTime = t;
                    }
                }

            }
        }
        // we are not in tactical or stat zone, we want to move
        else
        {
            if(pArmy != null)
            {

                Regiment pReg = pArmy.GetRegimentById(pArmy.GetActualRegiment());
                if(pReg != null)
                {
                    UNIT_TYPE type = pReg.m_UType;
                    m_RegStratInfos[(int)type].m_TargetPos = vPos;
                    m_RegStratInfos[(int)type].m_StratMove = RegStrategieMove.RSMove_Pos;
                    pReg.SetTargetPosition(vPos);
                }
            }
        }
    }

    /// <summary>
    /// Returns true for touches that belong to the interface: anything above y = 320, the retreat
    /// button's box, which is centered horizontally on the button and extends one full height down
    /// from its position, and the pause button's box, centered on its position.
    /// </summary>
    public bool ButtonTouch(Vector2 vPos)
    {
        float pT_x = 0.0f;
        float pT_y = 0.0f;
        float pwidth = 0.0f;
        float pheight = 0.0f;

        pT_y = 320.0f;
        if(vPos.y > pT_y)
        {
            return true;
        }

        if(m_RetreatButton)
        {
            pwidth = m_RetreatButton.width;
            pheight = m_RetreatButton.height;

            pT_x = m_RetreatButton.transform.position.x - pwidth/2;
            pT_y = m_RetreatButton.transform.position.y - pheight;

            if(vPos.x >= pT_x && vPos.x <= pT_x + pwidth && vPos.y >= pT_y && vPos.y <= pT_y + pheight)
            {
                return true;
            }
        }
        
        //pause button
        pwidth = m_PauseButton.width;
        pheight = m_PauseButton.height;
		
        pT_x = m_PauseButton.transform.position.x - pwidth/2;
        pT_y = m_PauseButton.transform.position.y - pheight/2;

        if(vPos.x >= pT_x && vPos.x <= pT_x + pwidth && vPos.y >= pT_y && vPos.y <= pT_y + pheight)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Carries out the stored order of one troop type each frame: builds the target point and the
    /// box to reach, fires when in line of fire, otherwise moves, and clears the order once nothing
    /// is left to do.
    /// </summary>
    public void UpdateForType(Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map)
    {
        if(BattleSingleton.Instance.IsMoveWithoutRoot() == true)
            UpdateForTypeWithoutMoveRoot( pArmy, pOpponent, uType, map);
        else
        {
        GameConfig pGameConfig = GameSingleton.Instance.gameConfig;
        Regiment pRegiment = pArmy.GetRegiment(uType);


        RegStrategieInfo pRegInfo = m_RegStratInfos[(int)uType];
        float time = Time.time;

        if(pRegInfo.m_StratMove == RegStrategieMove.RSMove_None)
        {
            return;
        }

        // move/ fire / firemove to be done
        if(pRegiment != null)
        {
            BATTLE_SIDE bSide = pArmy.GetBattleSide();

            Vector2 pt = Vector2.zero;
            Rect pRect = new Rect();
            float fSpeed = 0;
            if(pRegInfo.m_StratMove == RegStrategieMove.RSMove_Unit)
            {
                // An attack order ends as soon as the targeted type is dead.
                if(pOpponent.IsDeadTroup(pRegInfo.m_TargetTroup) == true)
                {
                     Debug.Log("###  opponent dead ");
                    pRegInfo.m_StratMove = RegStrategieMove.RSMove_None;
                    return;
                }

                pt = pOpponent.GetPointOfFire(pRegInfo.m_TargetTroup);
                Rect [] ArrayRect = pOpponent.GetZoneOfFire(pRegInfo.m_TargetTroup);
                pRect = ArrayRect[0];
                fSpeed = pOpponent.GetRegimentSpeed(pRegInfo.m_TargetTroup);
            }
            else
            {
                pt = pRegInfo.m_TargetPos;

                // move pRect box
                float fDist = (float)(pGameConfig.UnitInfoArray[(int)uType].fUnitSpeed * Time.deltaTime * 3.0);
                pRect.width = fDist;
                pRect.height = fDist;
                pRect.x = pt.x - fDist/2;
                pRect.y = pt.y - fDist/2;

            }
            
            // if u = cavalry( or others if they need it)
            //      on left or right depend of position ( for charge )
            if(pRegiment.m_UType == UNIT_TYPE.UType_Cavalry)
            {
                // between us and opponent
                float uX = pRegiment.GetUnitX();
                // Cavalry past its target is sent to the map edge in its attack direction, using a
                // zero-width box 10 high at that edge.
                if((uX < pt.x && pArmy.GetBattleSide() == BATTLE_SIDE.BS_Right) 
                    || (uX > pt.x && pArmy.GetBattleSide() == BATTLE_SIDE.BS_Left))
                {
                    // change point according to position
                    if(pArmy.GetBattleSide() == BATTLE_SIDE.BS_Right)
                    {
                        pt.x = Regiment.GetMapMinX();
                    }
                    else
                    {
                        pt.x = Regiment.GetMapMaxX();
                    }

                    pRect.x = pt.x;
                    pRect.y = pt.y; 
                    pRect.width = 0.0f;
                    pRect.height = 10.0f;
                }
            }




            // The last argument tells GetMoveMask whether the goal is a plain point rather than an
            // enemy unit.
            int nMoveMask = GetMoveMask(pRegiment, pRect, bSide, map, 
            pRegInfo.m_StratMove == RegStrategieMove.RSMove_Pos);
            
            bool bFire = false;
            if(pRegInfo.m_StratMove == RegStrategieMove.RSMove_Unit)
            {
                bFire = IsInLineOfFire(pRegiment, pOpponent.GetRegiment(pRegInfo.m_TargetTroup), bSide, ref pt);
            }


            // in fire and want to fire
            if( bFire == true)
            {
                // While firing, any pending target position is dropped so the regiment holds its
                // place.
                pRegiment.DisableTargetPosition();
                // wait until next bullet
                if(time - pRegInfo.m_fLastArtShootTime > pRegInfo.m_fTimeBeetwentwoShoot)
                {
                    if(uType == UNIT_TYPE.UType_Artillry)
                    {
                        RegimentAction action = pRegiment.ComputeFire(pt, pRegInfo.m_fHitPrecision, fSpeed);
                        switch(action)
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
            // not in tir
            else
            { 
                // A zero mask means the goal box is reached, so the move stops and the order is
                // cleared.
                if(nMoveMask != 0)
                {
                    pRegiment.Move(nMoveMask);
                }
                else
                {
                    pRegiment.DisableTargetPosition();
                    pRegInfo.m_StratMove = RegStrategieMove.RSMove_None;
                }
            }
        }
        }
    }
}
