/*
 * Lets a human attacker launch enemies through on-screen arrow buttons, optionally labelled with
 * keyboard keys or fire buttons. After the base enemy step, UpdateArrows maps arrow i to a wagon
 * and placement counted on from the first arrow's wagon and placement, launches one enemy per
 * press, locally or by asking the server when this side is a client, and re-arms the arrow on
 * release. SetFirstArrowWagon and SetFirstArrowPlacement shift that mapping.
 */
using UnityEngine;

public class ATT_EnemyHumanController : ATT_EnemyActionsArray
{
public ATT_EnemyHumanController(ATT_Enemy[] enemies, float fPlayerPosX, GameObject[] arrowArray, bool bIsMouseCtrl) : base(enemies, fPlayerPosX)
	{
		if (arrowArray != null)
		{
			m_nArrowCount = arrowArray.Length;
		}

		// With no arrows the arrays stay null and UpdateArrows does nothing.
		if (m_nArrowCount > 0)
		{
			m_arrowBtnArray = new UIActionBtn[m_nArrowCount];
			m_arrowLabelArray = new SpriteText[m_nArrowCount];
			m_bHasEnemyJumpedArray = new bool[m_nArrowCount];
		}

		for (int i = 0; i < m_nArrowCount; ++i)
		{
			m_arrowBtnArray[i] = arrowArray[i].GetComponentInChildren<UIActionBtn>();
			m_arrowLabelArray[i] = arrowArray[i].GetComponentInChildren<SpriteText>();
			if (!m_bUseArrowLabels && m_arrowLabelArray[i] != null)
			{
				LangManager.GetInstance().SetText(m_arrowLabelArray[i], string.Empty);
			}
			m_bHasEnemyJumpedArray[i] = false;
		}

		m_bUseArrowLabels = !bIsMouseCtrl;
	}

	public override void Destroy()
	{
		base.Destroy();

		m_arrowBtnArray = null;
		m_arrowLabelArray = null;
		m_sKeyOnArrowArray = null;
		m_bHasEnemyJumpedArray = null;
	}
	
	public override void UpdateActions()
	{
		UpdateActions(false);
	}
	
	public override void UpdateActions(bool bClient)
	{
		base.UpdateActions(bClient);
		
		UpdateArrows();
	}

	public override void SetFirstArrowWagon(int nNumWagon)
	{
		m_nNumFirstArrowWagon = nNumWagon;
	}

	public override void SetFirstArrowPlacement(int nNumPlacement)
	{
		m_nNumFirstArrowPlacement = nNumPlacement;
	}

	public void UpdateArrows()
	{
		ATT_Engine attEngine = ATT_Engine.Instance;

		if (m_arrowBtnArray != null && m_arrowLabelArray != null)
		{
			
			for (int i = 0; i < m_nArrowCount; ++i)
			{
				if (m_arrowBtnArray[i] != null)
				{
					bool bIsArrowReallyOnTouch = false;
					if (m_bUseArrowLabels && m_arrowLabelArray[i] != null)
					{
						// The label rotates with the arrow's absolute slot over the seven keys:
						// with m_nEnemyByWagonMax 4, wagon 1, placement 2 and arrow 3, (4+2+3)%7 =
						// 2 gives "down".
						int nKeyPos = (m_nNumFirstArrowWagon * ATT_Engine.m_nEnemyByWagonMax + m_nNumFirstArrowPlacement + i) % m_sKeyOnArrowArray.Length;
						string sKey = m_sKeyOnArrowArray[nKeyPos];

						LangManager.GetInstance().SetText(m_arrowLabelArray[i], sKey);
						
						if (sKey == "up" && Input.GetKey(KeyCode.UpArrow) || sKey == "left" && Input.GetKey(KeyCode.LeftArrow) || sKey == "down" && Input.GetKey(KeyCode.DownArrow) || 
					    	sKey == "right" && Input.GetKey(KeyCode.RightArrow) || sKey == "fire1" && Input.GetButton("Fire1") || sKey == "fire2" && Input.GetButton("Fire2") ||
							sKey == "fire3" && Input.GetButton("Fire3") || m_arrowBtnArray[i].controlState == UIButton.CONTROL_STATE.ACTIVE)
						{
							bIsArrowReallyOnTouch = true;
						}
					}
					
					if (m_arrowBtnArray[i].controlState == UIButton.CONTROL_STATE.ACTIVE) {
						bIsArrowReallyOnTouch = true;
					}
					
					// Edge triggering: a held arrow launches once, and only releasing it clears
					// the flag.
					if (bIsArrowReallyOnTouch)
					{
						if (!m_bHasEnemyJumpedArray[i])
						{
							float fX = m_arrowBtnArray[i].transform.localPosition.x;
							ATT_Wagon wagon = attEngine.GetWagon(m_nNumFirstArrowWagon);
							// Slots per wagon are the window count capped at the per-wagon
							// maximum, or the maximum for a windowless wagon; arrows past the end
							// wrap into following wagons. With 3 windows, first placement 2 and
							// arrow 2: placement 4%3 = 1 in the next wagon.
							int nMaxPlacement = Mathf.Min(ATT_Engine.m_nEnemyByWagonMax, wagon.IsWagonWithoutWindows() ? ATT_Engine.m_nEnemyByWagonMax : wagon.GetWindowCount());
							int nNumPlacement = (m_nNumFirstArrowPlacement + i) % nMaxPlacement;
							int nNumWagon = m_nNumFirstArrowWagon + (m_nNumFirstArrowPlacement + i) / nMaxPlacement;
							// A client only requests the launch and marks the arrow used without
							// knowing the outcome; elsewhere the arrow is marked only if the local
							// launch succeeds, so a failed launch is retried next frame while
							// held.
							if (attEngine.m_NetBehavior == NetworkBehavior.Client)
							{
								attEngine.m_NetInterface.LaunchEnemy(fX, nNumWagon, nNumPlacement);
								m_bHasEnemyJumpedArray[i] = true;
								ATT_Engine.Instance.UseArrow(nNumWagon, nNumPlacement);
							}
							else if (LaunchEnemy(fX, nNumWagon, nNumPlacement))
							{
								m_bHasEnemyJumpedArray[i] = true;
								ATT_Engine.Instance.UseArrow(nNumWagon, nNumPlacement);
							}
						}
					}
					else 
					{
						// Releasing also resets a button left in the active state.
						if (m_arrowBtnArray[i].controlState == UIButton.CONTROL_STATE.ACTIVE) {
							m_arrowBtnArray[i].SetControlState(UIButton.CONTROL_STATE.NORMAL);
						}
						m_bHasEnemyJumpedArray[i] = false;
					}
				
				}
			}
		}
	}

	private UIActionBtn[] m_arrowBtnArray;
	private SpriteText[] m_arrowLabelArray;
	private bool m_bUseArrowLabels;
	private int m_nArrowCount;
	/// <summary>
	/// Key names matched in UpdateArrows against the arrow keys and the Fire1 to Fire3 buttons; the
	/// modulo on its length keeps the index in range.
	/// </summary>
	private string[] m_sKeyOnArrowArray = new string[7]{"up", "left", "down", "right", "fire1", "fire2", "fire3"};
	private int m_nNumFirstArrowPlacement = 0;
	private int m_nNumFirstArrowWagon = 0;

	/// <summary>
	/// One flag per arrow, true from a launch until that arrow is released.
	/// </summary>
	private bool[] m_bHasEnemyJumpedArray;
}
