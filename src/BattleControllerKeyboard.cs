/*
 * Reads a desktop keyboard or gamepad through the Unity input manager and turns it into army
 * orders, with one of two button and axis sets chosen by the KbConfig given at construction. Each
 * frame Update either orders a retreat or applies the selection, reorganize, fire and move inputs,
 * each read by a helper that maps the configuration to its input names.
 */
using UnityEngine;

/*
Old one for desktop, ignore it
*/

public class BattleControllerKeyboard : BattleController
{
    public enum KbConfig : int
    {
        KbP1 = 0,
        KbP2,
        KbCount
    }
    
    public KbConfig m_config;


    public BattleControllerKeyboard(KbConfig cfg)
    {
        m_config = cfg;
    }
    
    /// <summary>
    /// A retreat press takes the whole frame; the other inputs are not read on that frame.
    /// </summary>
    public override void Update(Army pArmy, Army pOpponent, BattleField map)
    {
        if(RetreatPress())
        {
            pArmy.Retreat();
        }
        else
        {
            if(ChangeSelectionPress())
            {
                pArmy.ChangeSelection(1);
            }
            
            if(ReorganizePress ())
            {
                pArmy.Reorganize();
            }

            // Fire is sent every frame the button is held, and EndFire on the frame it is
            // released.
            if(FirePress ())
            {
                pArmy.Fire();
            }
                
            if(FireUp())
            {            
                pArmy.EndFire ();
            }
                
            int nDir = ArrowPress();
                
            if(nDir != 0)
            {
                pArmy.Move(nDir);
            }
        }
    }
    
    private bool ChangeSelectionPress()
    {
        switch(m_config)
        {
        case KbConfig.KbP1:
            return Input.GetButtonDown("Fire2");
        case KbConfig.KbP2:
            return Input.GetButtonDown("Player2_Fire2");
        }
        
        return false;
    }
    
    private bool ReorganizePress()
    {
        switch(m_config)
        {
        case KbConfig.KbP1:
            return Input.GetButtonDown("Fire3");
        case KbConfig.KbP2:
            return Input.GetButtonDown("Player2_Fire3");
        }
        
        return false;
    }
    
    private bool FirePress()
    {
        switch(m_config)
        {
        case KbConfig.KbP1:
            return Input.GetButton("Fire1");
        case KbConfig.KbP2:
            return Input.GetButton("Player2_Fire1");
        }
        
        return false;
    }
    
    private bool FireUp()
    {
        switch(m_config)
        {
        case KbConfig.KbP1:
            return Input.GetButtonUp("Fire1");
        case KbConfig.KbP2:
            return Input.GetButtonUp("Player2_Fire1");
        }
        
        return false;
    }
    
    private bool RetreatPress()
    {
        switch(m_config)
        {
        case KbConfig.KbP1:
            return Input.GetButtonDown("Jump");
        case KbConfig.KbP2:
            return Input.GetButtonDown("Player2_Jump");
        }
        
        return false;
    }
    
    /// <summary>
    /// Builds a bit mask of Direction flags from the two axes, so a diagonal stick sets two flags;
    /// a centered stick gives 0 and no move is sent.
    /// </summary>
    private int ArrowPress()
    {
        int nDir = 0;
        
        float fX = 0;
        float fY = 0;
        
        switch(m_config)
        {
        case KbConfig.KbP1:
            fX = Input.GetAxis("Horizontal");
            fY = Input.GetAxis("Vertical");
            break;
            
        case KbConfig.KbP2:
            fX = Input.GetAxis("Player2_Horizontal");
            fY = Input.GetAxis("Player2_Vertical");
            break;
        }
        
        if(fX > 0)
            nDir |= (int)Direction.Right;
        if(fX < 0)
            nDir |= (int)Direction.Left;
        if(fY > 0)
            nDir |= (int)Direction.Top;
        if(fY < 0)
            nDir |= (int)Direction.Bottom;
        
        return nDir;
    }
}
