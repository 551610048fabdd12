using UnityEngine;

/*
Controller for online game, link touches with the client which is responsible for network functionnality
*/

public class BattleControllerOnline : BattleControllerTouchPad
{
    ////////////////
    /// Members ////
    ////////////////

    public bool bPush;
    // our local army
    public Army m_pArmy;
    // our opp
    public Army m_pOpponent;

    public BattleControllerOnline(GameObject Tp) : base(Tp) {}

    public override void Update (Army pArmy, Army pOpponent, BattleField map)
    {
        // References are kept from the first update so network touches arriving between frames
        // have armies to act on.
        if(m_pArmy == null)
            m_pArmy = pArmy;
        if(m_pOpponent == null)
            m_pOpponent = pOpponent;

        if(m_bRetreatPress == true)
        {
            m_bRetreatPress = false;
            pArmy.Retreat();
        }
        else
        {
            // dont need touch server side, we will update as soon as a packet is sent from the client
            for(int i=0; i<m_RegStratInfos.Length; ++i)
            {
                // No local touch polling here; touches come only through SetTouchAtPos, and the
                // orders they set are carried out by this loop.
                UpdateForType(pArmy, pOpponent, m_RegStratInfos[i].m_ThisTroup, map);
            }
        }
    }


    ///////////////////////
    /// Init functions ////
    ///////////////////////
    public override void InitObject()
    {
        m_bRetreatPress = false;
        // Skips the base setup, so no retreat button is bound or activated on this side.
        m_PauseButton = GameObject.Find("PauseButton").GetComponent<UIActionBtn>();
    }

    public void SetListener(BattleClientListener Lst)
    {
        Lst.m_Ctrl = this;
    }



    public void SetTouchAtPos(Vector3 vPos, bool bPress)
    {
        // Touches before the first update or outside active play are dropped.
        if(m_pOpponent != null && m_pArmy != null && m_pArmy.m_Battle.IsPlaying())
        {
            Vector2 pPos = (Vector2)vPos;
            ManageTouchAtPosition(pPos, m_pArmy, m_pOpponent, bPress);
        }
    }
}
