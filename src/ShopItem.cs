/*
 * Drives one row of the shop list. Start creates the item sprite, the purchase button and the help
 * button from prefabs under this object. Settings that arrive before those children exist (an
 * animation index, button states) are stored, and Update applies them later. SetInformation fixes
 * the item type and price, and CheckEnable and UpdateForArmy refresh the row for the current
 * buyer. A purchase press goes through BuyItem to the map or to the global game state, then calls
 * the shop-done callback. UpdateRectClip gives every child the list's clipping, and UpdateBlink
 * flashes a highlight sprite.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour
{
	/// <summary>
	/// Length of a whole blink in seconds, measured on Time.time from SetBlinking. After it, the
	/// highlight sprite is hidden and blinking stops.
	/// </summary>
	public const float BLINK_TOTAL_TIME = 1.0f;
	/// <summary>
	/// The sprite shows during the second half of each 0.2 s period, so a 1.0 s blink gives five
	/// flashes.
	/// </summary>
	public const float BLINK_TIME = 0.2f;

	public PackedSprite ShopItemSpritePrefab;
	public UIActionBtn ShopBtnPrefab;
	public UIActionBtn ShopHelpPrefab;

	/// <summary>
	/// Start gives the help button this local position. The purchase button is placed at x = 64
	/// with the same y and z.
	/// </summary>
	public Vector3 HelpBtnPos = new Vector3(-64.0f, -48.0f, -5.0f);
	public UIActionBtn m_BtnShop;
	public UIActionBtn m_BtnHelp;
	public SpriteText m_PriceValueLabel;

	public UIListItem m_uiListItem;
	public PackedSprite m_GoldSprite;
	public PackedSprite m_BlinkSprite;

	public SpriteText m_PriceLabel;
	public SpriteText m_ButtonLabel;
	public SpriteText m_BonusLabel;
	public SpriteText m_HelpLabel;

	/// <summary>
	/// Animation index queued while m_Shopsprite does not exist yet. -1 means nothing is pending,
	/// and Update plays and clears it.
	/// </summary>
	private int m_nWaitingAnim = -1;
	private PackedSprite m_Shopsprite;
	/// <summary>
	/// Last clipping corners applied (top-left, top-right, bottom-left) and the object's last world
	/// position. UpdateRectClip pushes a new rectangle only when one of them changes.
	/// </summary>
	private Vector3[] m_LastClipRect = new Vector3[3]{ Vector3.zero, Vector3.zero, Vector3.zero };
	private Vector3 m_LastPos = Vector3.zero;
	private int m_nPrice;

	private DelegateOnShopDone m_onShopDoneCbk = null;
	private ShopItemList m_ItemType;

	/// <summary>
	/// Button states asked for by CheckEnable before the purchase button exists. m_bIsControlWait
	/// tells Update to apply both once.
	/// </summary>
	private UIButton.CONTROL_STATE m_WaitingControlState;
	private UIButton.CONTROL_STATE m_WaitingHelpState;
	private bool m_bIsControlWait = false;
	private UIScrollList m_ScrollList;

	private bool m_bIsBlinking = false;
	/// <summary>
	/// Chooses which low-resolution layout Start applies: scaling down (true) or moving elements
	/// (false).
	/// </summary>
	public bool m_bIsLowResSecondLayout = false;
	private float m_fBlinkTimer = 0.0f;

	private MapSpec m_mapSpec = null;

	/// <summary>
	/// Child prefabs are instantiated here, so values set before Start are queued (m_nWaitingAnim,
	/// m_WaitingControlState, m_WaitingHelpState) and applied in Update.
	/// </summary>
	void Start()
	{
		bool bIsLowResolution = false;
		if (Tools.IsLowResolution())
		{
			bIsLowResolution = true;
		}

		Vector3 vScale = Vector3.one;
		if(ShopItemSpritePrefab != null)
		{
			// The local scale is read before parenting and written back after it, so the instance
			// keeps its prefab scale under the new parent.
			m_Shopsprite = Instantiate(ShopItemSpritePrefab) as PackedSprite;
			vScale = m_Shopsprite.transform.localScale;
			m_Shopsprite.transform.parent = gameObject.transform;
			m_Shopsprite.transform.localScale = vScale;

			Vector3 vPos = Vector3.zero;
			vPos.x = -100.0f;		
			vPos.z = -1.0f;
			m_Shopsprite.transform.localPosition = vPos;
		}

		if(ShopBtnPrefab != null)
		{
			m_BtnShop = Instantiate(ShopBtnPrefab) as UIActionBtn;
			vScale = m_BtnShop.transform.localScale;
			m_BtnShop.transform.parent = gameObject.transform;
			m_BtnShop.transform.localScale = vScale;
			m_BtnShop.SetValueChangedDelegate(OnPurchasePress);
			// Pointer input over this button is passed to the scroll list, so the list still
			// receives the wheel delta while the pointer is over a button.
			m_BtnShop.AddInputDelegate(OnBtnInput);
			m_BtnShop.bCallbackWhenDisable = true;
			
			TranslationScript compTl = m_BtnShop.GetComponent<TranslationScript>();
			if(compTl != null)
			{
				compTl.m_sTextID = "str_battle_bonus_purchase";
			}

			Vector3 vPos = Vector3.zero;
			vPos.x = 64.0f;
			vPos.y = -48.0f;
			vPos.z = -5.0f;
			m_BtnShop.transform.localPosition = vPos;

			// The label is taken from the new button so that UpdateRectClip can clip it with the
			// rest of the row.
			m_ButtonLabel = m_BtnShop.GetComponentInChildren<SpriteText>();
		}

		if(ShopHelpPrefab != null)
		{
			m_BtnHelp = Instantiate(ShopHelpPrefab) as UIActionBtn;
			vScale = m_BtnHelp.transform.localScale;
			m_BtnHelp.transform.parent = gameObject.transform;
			m_BtnHelp.transform.localScale = vScale;
			m_BtnHelp.SetValueChangedDelegate(OnHelpPress);
			m_BtnHelp.AddInputDelegate(OnBtnInput);
			m_BtnHelp.bCallbackWhenDisable = true;
			m_BtnHelp.autoResize = false;
			m_BtnHelp.width = 48.0f;
			
			TranslationScript compTl = m_BtnHelp.GetComponent<TranslationScript>();
			if(compTl != null)
			{
				compTl.m_sTextID = "str_game_shophelp";
			}
			m_BtnHelp.transform.localPosition = HelpBtnPos;

			m_HelpLabel = m_BtnHelp.GetComponentInChildren<SpriteText>();
		}

		// Runs only after all children exist, because both layouts move or scale the buttons and
		// sprite created above.
		if(bIsLowResolution)
		{
			if(m_bIsLowResSecondLayout)
			{
				SetSecondLowResLayout();
			}
			else
			{
				SetLowResLayout();
			}
		}
		

		// Gives the children created above the list item's clipping rectangle, widened to the
		// screen width.
		UpdateRectClip();
	}
	
	/// <summary>
	/// Shrinks the bonus label and both buttons to 80% without moving them.
	/// </summary>
	void SetSecondLowResLayout()
	{
		if(m_BonusLabel != null)
		{
			m_BonusLabel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}

		if(m_BtnHelp != null)
		{
			m_BtnHelp.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}
		
		if(m_BtnShop != null)
		{
			m_BtnShop.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}		
	}
	/// <summary>
	/// Moves the row's elements closer together: help button to x = -100, price label to -20,
	/// purchase button to 40, bonus label centred at 0. It also shrinks the item sprite to 70%. The
	/// y and z values stay as they were.
	/// </summary>
	void SetLowResLayout()
	{
		Vector3 vPos;
		if(m_BonusLabel != null)
		{
			vPos = m_BonusLabel.transform.localPosition;
			vPos.x = 0.0f;
			m_BonusLabel.transform.localPosition = vPos;
		}
		
		if(m_BtnHelp != null)
		{
			vPos = m_BtnHelp.transform.localPosition;
			vPos.x = -100.0f;
			m_BtnHelp.transform.localPosition = vPos;
		}
		
		if(m_BtnShop != null)
		{
			vPos = m_BtnShop.transform.localPosition;
			vPos.x = 40.0f;
			m_BtnShop.transform.localPosition = vPos;
		}

		if(m_PriceLabel != null)
		{
			vPos = m_PriceLabel.transform.localPosition;
			vPos.x = -20.0f;
			m_PriceLabel.transform.localPosition = vPos;
		}

		if(m_Shopsprite != null)
		{
			Vector3 scale = new Vector3(0.7f, 0.7f, 0.7f);
			m_Shopsprite.transform.localScale = scale;
		}
	}

	public void SetScrollList(UIScrollList scroll)
	{
		m_ScrollList = scroll; 
	}

	/// <summary>
	/// Passes the pointer's z input delta to the list's ScrollWheel on every input event over
	/// either button.
	/// </summary>
	private void OnBtnInput(ref POINTER_INFO ptr)
	{
		if(m_ScrollList != null)
		{
			m_ScrollList.ScrollWheel(ptr.inputDelta.z);
		}
	}

	/// <summary>
	/// Each frame advances the blink, then applies any animation or button states that were set
	/// before Start created the children.
	/// </summary>
	void Update()
	{
		UpdateBlink();

		if(m_nWaitingAnim != -1 && m_Shopsprite != null)
		{
			if(m_nWaitingAnim >= m_Shopsprite.animations.Length)
			{
				// if in red mode, substract 6 to get the right idle anim
				m_nWaitingAnim = Mathf.Max(0, m_nWaitingAnim - 6);
			}
			m_Shopsprite.PlayAnim(m_nWaitingAnim);
			m_nWaitingAnim = -1;
		}

		if(m_bIsControlWait && m_BtnShop != null)
		{
			m_BtnShop.SetControlState(m_WaitingControlState);
			if(m_BtnHelp != null)
			{
				m_BtnHelp.SetControlState(m_WaitingHelpState);
			}
			m_bIsControlWait = false;
		}
	}


	/// <summary>
	/// Copies the list item's clipping rectangle but stretches it from -Screen.width to
	/// Screen.width, so only the vertical limits clip the row. Example: on a 480-wide screen the
	/// corners' x become -480 and 480, while y and z come from the list.
	/// </summary>
	public void UpdateRectClip()
	{
		if(m_uiListItem != null)			
		{
			Rect3D ClippingRect = m_uiListItem.ClippingRect;
			Vector3 topLeft = ClippingRect.topLeft;
			// Rect3D is built from these three corners.
			Vector3 topRight = ClippingRect.topRight;
			Vector3 bottomLeft = ClippingRect.bottomLeft;

			Vector3 pos = gameObject.transform.position;

			topLeft.x = -Screen.width;
			bottomLeft.x = -Screen.width;
			topRight.x =  Screen.width;


			// Skips the work when neither the corners nor this object's position changed since the
			// last call.
			if(m_LastClipRect[0] != topLeft 
			|| m_LastClipRect[1] != topRight 
			|| m_LastClipRect[2] != bottomLeft
			|| m_LastPos != pos)
			{
				m_LastClipRect[0] = topLeft;
				m_LastClipRect[1] = topRight;
				m_LastClipRect[2] = bottomLeft;
				m_LastPos = pos;

				Rect3D newClippingRect = new Rect3D(topLeft, topRight, bottomLeft);

				// A list rectangle with zero width or height is not passed to the children,
				// although the corners above are already cached.
				if( ClippingRect.height != 0.0f && ClippingRect.width != 0.0f)
				{
					if(m_Shopsprite != null)
					{
						m_Shopsprite.ClippingRect = newClippingRect;
					}
					if(m_BtnShop != null)
					{
						m_BtnShop.ClippingRect = newClippingRect;
					}
					if(m_PriceValueLabel != null)
					{
						m_PriceValueLabel.ClippingRect = newClippingRect;
					}
					if(m_GoldSprite != null)
					{
						m_GoldSprite.ClippingRect = newClippingRect;
					}
					if(m_PriceLabel != null)
					{
						m_PriceLabel.ClippingRect = newClippingRect;
					}
					if(m_ButtonLabel != null)
					{
						m_ButtonLabel.ClippingRect = newClippingRect;
					}
					if(m_BonusLabel != null)
					{
						m_BonusLabel.ClippingRect = newClippingRect;
					}
					if(m_BtnHelp != null)
					{
						m_BtnHelp.ClippingRect = newClippingRect;
					}
					if(m_HelpLabel != null)
					{
						m_HelpLabel.ClippingRect = newClippingRect;
					}
					if(m_BlinkSprite != null)
					{
						m_BlinkSprite.ClippingRect = newClippingRect;
					}
				}
			}
		}
	}

	/// <summary>
	/// Keeps the highlight sprite hidden when not blinking, and hides it for good once
	/// BLINK_TOTAL_TIME has passed. Example: 0.35 s after SetBlinking, 0.35 % 0.2 = 0.15 &gt; 0.1,
	/// so the sprite is shown.
	/// </summary>
	public void UpdateBlink()
	{
		if(m_BlinkSprite == null)
			return;

		if(m_bIsBlinking)
		{
			float fTimeDif = Time.time - m_fBlinkTimer;
			if(fTimeDif > BLINK_TOTAL_TIME)
			{
				m_BlinkSprite.gameObject.SetActiveRecursively(false);
				m_bIsBlinking = false;
			}
			else
			{
				bool bIsVisible = ((fTimeDif % BLINK_TIME) > (BLINK_TIME/2));
				m_BlinkSprite.gameObject.SetActiveRecursively(bIsVisible);
			}
		}
		else
		{
			m_BlinkSprite.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Starts the blink from now. Calling it again during a blink restarts the timer.
	/// </summary>
	public void SetBlinking()
	{
		m_bIsBlinking = true;
		m_fBlinkTimer = Time.time;
	}
	/// <summary>
	/// Returns false when there is no highlight sprite, because UpdateBlink returns early then and
	/// would never clear the flag.
	/// </summary>
	public bool IsBlinking()
	{
		return (m_BlinkSprite != null)?m_bIsBlinking:false;
	}

	public void OnPurchasePress(IUIObject obj)
	{
		// The button sound plays before the purchase is tried, whether or not the purchase then
		// succeeds.
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
		BuyItem();
	}
	
	/// <summary>
	/// A network client asks through the network interface, and other modes show the help locally.
	/// Nothing happens until SetMapSpec has been called.
	/// </summary>
	public void OnHelpPress(IUIObject obj)
	{
		if(m_mapSpec != null)
		{
			if(m_mapSpec.m_NetBehavior == NetworkBehavior.Client)
			{
				m_mapSpec.m_NetInterface.ShowItemHelp(m_ItemType);
			}
			else
			{
				m_mapSpec.ShowItemHelp(m_ItemType);
			}
		}
	}

	/// <summary>
	/// With a map set, the map decides and charges. Otherwise the army whose turn it is pays
	/// m_nPrice from the global game state. The callback receives the item type only if the
	/// purchase succeeded.
	/// </summary>
	public void BuyItem()
	{
		bool bIsBought = false;
		GameSingleton Instance = GameSingleton.Instance;
		if(m_mapSpec != null)
		{
			bIsBought = m_mapSpec.BuyItem(m_ItemType, m_nPrice);
		}
		else
		{
			ARMY_SIDE player = Instance.GetSideTurn();
			bIsBought = Instance.SpendArmyMoney(player, m_nPrice);
		}
		Debug.Log("#### BuyItem : "+bIsBought);

		if(bIsBought)
		{
			if(m_onShopDoneCbk != null)
			{
				m_onShopDoneCbk(m_ItemType);
			}
		}
	}

	/// <summary>
	/// nSpriteId serves both as the animation index and as the ShopItemList value, so items and
	/// animations share numbering. If the sprite does not exist yet, the animation waits for
	/// Update.
	/// </summary>
	public void SetInformation(int nSpriteId, int nPrice)
	{
		m_nPrice = nPrice;
		m_ItemType = (ShopItemList)nSpriteId;

		// set the gfx
		if(m_Shopsprite != null)
		{
			m_Shopsprite.PlayAnim(nSpriteId);
		}
		else
		{
			m_nWaitingAnim = nSpriteId;
		}

		// set tl      
		if(m_PriceValueLabel != null )
		{
			LangManager.GetInstance().SetText(m_PriceValueLabel, nPrice.ToString());
		}
		if(m_BonusLabel != null)
		{
			TranslationScript tl = m_BonusLabel.GetComponent<TranslationScript>();
			if(tl != null)
			{
				// The text ID uses the id plus one, padded to two digits. Example: nSpriteId 4
				// gives the suffix "05".
				string sNum = string.Format("{0:00}", nSpriteId+1);
				tl.m_sTextID = "str_battle_bonus_" + sNum + "_name";
			}
		}
	}

	public int GetPrice()
	{
		return m_nPrice;
	}

	public ShopItemList GetItemType()
	{
		return m_ItemType;
	}

	public void CheckEnable(int nMoney, bool bIsInStock, bool bForceDisable)
	{
		// Example: money 100 and price 150 disables the purchase button, while the help button
		// stays normal unless bForceDisable is set.
		bool bIsEnable = nMoney >= m_nPrice && bIsInStock && !bForceDisable;
		if(m_BtnShop != null)
		{
			m_BtnShop.SetControlState(bIsEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
		}
		else
		{
			// Before Start the states are only stored, and Update applies them to both buttons.
			m_WaitingControlState = bIsEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED;
			m_WaitingHelpState = bForceDisable?UIButton.CONTROL_STATE.DISABLED:UIButton.CONTROL_STATE.NORMAL;
			m_bIsControlWait = true;
		}

		if(m_BtnHelp != null)
		{
			m_BtnHelp.SetControlState(bForceDisable?UIButton.CONTROL_STATE.DISABLED:UIButton.CONTROL_STATE.NORMAL);
		}
	}

	public void SetShopDoneCbk (DelegateOnShopDone fCbk)
	{
		m_onShopDoneCbk = fCbk;
	}

	/// <summary>
	/// North plays the animation at the item type's index, and any other side adds 6. If that index
	/// is past the sprite's animations, the code falls back 6 lower. Example: type 3 for a
	/// non-North side gives 9, and with only 8 animations that becomes 3.
	/// </summary>
	public void UpdateForArmy (ARMY_SIDE As)
	{
		// call this method manually when changing player context
		
		// set the gfx
		int nAnimIndex = (int)m_ItemType + ( (As == ARMY_SIDE.AS_North) ?0:6);
		if(m_Shopsprite != null)
		{
			if (nAnimIndex >= m_Shopsprite.animations.Length)
			{
				// if in red mode, substract 6 to get the right idle anim
				nAnimIndex = Mathf.Max(0, nAnimIndex - 6);
			}
			m_Shopsprite.PlayAnim(nAnimIndex);
		}
		else
		{
			m_nWaitingAnim = nAnimIndex;
		}
	}

	/// <summary>
	/// With a map set, BuyItem and OnHelpPress go through the map instead of the global game state.
	/// </summary>
	public void SetMapSpec(MapSpec map)
	{
		m_mapSpec = map;
	}
}
