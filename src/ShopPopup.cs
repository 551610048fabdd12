/*
 * Runs the sliding shop panel. Start builds one ShopItem row for each configured bonus that the
 * map's weather allows, then closes the panel and disables the shop button. ShowHide slides the
 * panel between open and closed positions taken from its collider width. On opening, it refreshes
 * each row's price, stock and army colours, and it turns scroll input on only for the owning
 * player. Update sends the owner's scroll position in networked games. Per-item calls find a row
 * by its item type, and the shop-done callback and map reference are handed on to every row.
 */
using UnityEngine;
using System;

public class ShopPopup : MonoBehaviour
{
	public const float ITEM_SHOP_HEIGHT = 130.0f;

	
	public GameObject ShopItemListPrefab;
	public ShopUIScrollList ShopList;
	public UISlider ScrollBar;
	
	MapSpec m_mapSpec;
	BoxCollider m_Box;
	bool m_bIsShow = false;
	/// <summary>
	/// Collider width at the last layout. Update rebuilds the slide positions when it changes.
	/// </summary>
	float m_BoxX;
	/// <summary>
	/// Last scroll position seen, so only changes are sent over the network.
	/// </summary>
	float m_fLastScrollPosition;
	public Vector2 vPosOffset = Vector2.zero;

	private PopupOpenAnim m_PopupAnim = new PopupOpenAnim();

	private ShopItem[] m_ShopItemArray;
	private DelegateOnShopDone m_onShopDoneCbk;
	private UIActionBtn m_ShopBtn;
	private ArmyGoldPopup m_GoldPopup;
	private ARMY_SIDE m_As;
	/// <summary>
	/// Whether the local player controls this shop. It decides whether input is enabled and whether
	/// scroll changes are broadcast.
	/// </summary>
	private bool m_bIsMeTheOwner = true;
	/// <summary>
	/// -1 until ShowHide is given a money value. It is kept so that relayouts and EnableShop can
	/// reuse it.
	/// </summary>
	private int m_nMoney = -1;

	void Start()
	{ 
        GameObject goMC = GameObject.Find("Main Camera");
        if (goMC != null)
            Tools.SetParentCamera(gameObject, goMC);
		// m_Box must be set before the first ShowHide, which places the panel by the collider's
		// width.
		m_Box = gameObject.GetComponent<BoxCollider>();
		m_ShopBtn = gameObject.GetComponentInChildren<UIActionBtn>();
		m_BoxX = m_Box.size.x;

		// Places the panel closed at once, without animation.
		ShowHide(false, true, false, -1, ARMY_SIDE.AS_North);

		InitShopItem();
		EnableShop(false);

		if(ShopList != null)
		{
			m_fLastScrollPosition = ShopList.ScrollPosition;
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				ShopList.touchScroll = true;
			}
		}
	}

	void Update()
	{
		// A width change moves both slide positions. The layout is rebuilt with bIsInit, which
		// snaps the panel to its current open or closed state.
		if(m_BoxX != m_Box.size.x)
		{
			m_BoxX = m_Box.size.x;
			ShowHide(m_bIsShow, true, m_bIsMeTheOwner, m_nMoney, m_As);
		}
		
		Vector3 vPos = new Vector3();
		if(m_PopupAnim.UpdatePosition(ref vPos))
		{
			gameObject.transform.localPosition = vPos;
		}
		
		// Only the owner broadcasts scroll changes, and only in networked games.
		if(m_bIsMeTheOwner && ShopList.ScrollPosition != m_fLastScrollPosition)
		{
			m_fLastScrollPosition = ShopList.ScrollPosition;
			
			if(m_mapSpec != null && m_mapSpec.m_NetBehavior != NetworkBehavior.Single)
			{
				m_mapSpec.m_NetInterface.SetShopScrollPosition(m_fLastScrollPosition);
			}
		}
	}
	
	public void ShowHide(bool bIsShow, bool bIsInit, bool bIsMe, int nMoney, ARMY_SIDE As)
	{
		// A stock mask of -1 means stock is read from the game state.
		ShowHide(bIsShow, bIsInit, bIsMe, nMoney, As, -1);
	}

	/// <summary>
	/// nStockMask -1 means read stock from the game state; otherwise bit i tells whether the item of
	/// ShopItemList value i is in stock.
	/// </summary>
	public void ShowHide(bool bIsShow, bool bIsInit, bool bIsMe, int nMoney, ARMY_SIDE As, int nStockMask)
	{
		// Money and side are stored even when the request is then dropped because the panel is
		// mid-animation.
		m_nMoney = nMoney;
		m_As = As;

        POPUP_ANIM_STATE currentState = m_PopupAnim.GetState();

        if (!bIsInit)
        {   
            // Requests other than init are ignored while the panel slides, so a second press
            // during the slide does nothing.
            if (currentState == POPUP_ANIM_STATE.POPST_CLOSING
            || currentState == POPUP_ANIM_STATE.POPST_OPENING )
            {
                return;
            }
        }

        m_bIsMeTheOwner = bIsMe;
        bool bHasChanged = (m_bIsShow != bIsShow);
		m_bIsShow = bIsShow;

		if(m_Box != null)
		{
            POPUP_ANIM_STATE nNewState = POPUP_ANIM_STATE.POPST_COUNT;
            
            if (bIsInit)
            {
                // The closed position leaves the panel fully left of the converted x = -512 edge,
                // and the open position moves it right by its width minus 32. Example: width 400
                // and no offset give open x = fW + 168 and closed x = fW - 200.
                float fW = Tools.ConvertWidthToIPhoneResolution(-512.0f);

                Vector3 vPos = gameObject.transform.localPosition;
                vPos.x = fW + (m_Box.size.x / 2.0f - 32.0f) + vPosOffset.x;
                m_PopupAnim.SetOpenPosition(vPos);

                vPos = gameObject.transform.localPosition;
                vPos.x = fW + (-m_Box.size.x / 2.0f) + vPosOffset.x;
                m_PopupAnim.SetClosePosition(vPos);

                nNewState = bIsShow ? POPUP_ANIM_STATE.POPST_OPEN : POPUP_ANIM_STATE.POPST_CLOSE;
            }
            else
            {
                nNewState = bIsShow ? POPUP_ANIM_STATE.POPST_OPENING : POPUP_ANIM_STATE.POPST_CLOSING;
                if(bHasChanged)
				{
					MapSpec.PlaySfx(MapAudio.Aud_Shop, false);
				}
			}
			// Init states place the panel at once. For OPENING and CLOSING, Update moves it each
			// frame through m_PopupAnim.UpdatePosition.
			gameObject.transform.localPosition = m_PopupAnim.SetState(nNewState);
			if(m_bIsShow)
			{
				// Each opening scrolls back to the top and refreshes the rows for the given money
				// and side.
				SetScrollPosition(0.0f);
				UpdateItemList(nMoney, As, nStockMask);
			}
		}

		// The gold popup follows only real open/close changes, not init or repeated calls.
		if(m_GoldPopup != null && bHasChanged && !bIsInit)
		{
			m_GoldPopup.SetState(m_bIsShow ? POPUP_ANIM_STATE.POPST_OPENING : POPUP_ANIM_STATE.POPST_CLOSING);
		}

		// Runs on every accepted call, so a panel shown to a non-owner has its scrolling disabled.
		ActiveInput(m_bIsMeTheOwner);
	}

	public void SetBtnAnim()
	{
		if(m_ShopBtn != null)
		{
			ShopBtn ShBtn = gameObject.GetComponent<ShopBtn>();
			if(ShBtn != null)
			{
				ShBtn.StartActiveAnim();
			}
		}
	}

	/// <summary>
	/// Disabling also closes the panel with an animation, using the stored owner, money and side.
	/// </summary>
	public void EnableShop(bool bIsEnable)
	{
		if(m_ShopBtn != null)
		{
			m_ShopBtn.SetControlState( bIsEnable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
			if(!bIsEnable)
			{
				ShowHide(false, false, m_bIsMeTheOwner, m_nMoney, m_As);
			}
		}
	}

	/// <summary>
	/// With a map, the map decides what to do. Otherwise the panel toggles locally, as owner, for
	/// the current turn's army and its gold.
	/// </summary>
	public void OnshopButtonPress()
    {
        if ( m_mapSpec != null )
        {
            m_mapSpec.ManageShopButtonPress(!m_bIsShow);
        }
        else
        {
            GameSingleton Instance = GameSingleton.Instance;
            ARMY_SIDE player = Instance.GetSideTurn();
            int nPlayerArmyGold = GameSingleton.Instance.GetArmyMoney(player);

            ShowHide(!m_bIsShow, false, true, nPlayerArmyGold, player);
        }
	}

	public bool IsOpen()
	{
		return m_bIsShow;
	}

	public void InitShopItem()
	{	
		GameSingleton Instance = GameSingleton.Instance;
		GameConfig gconfig = Instance.gameConfig;
		if(ShopItemListPrefab != null && ShopList != null)
		{
			// One slot per configured bonus. Rows left out for the weather leave null slots at the
			// end, which every loop in this class skips.
			m_ShopItemArray = new ShopItem[gconfig.MapBonusInfoArray.Length];
			int nIndexShopItem = 0;
			
			int nEnvMask = 0;

			if(Instance.m_bIsOnlineGame)
			{
				nEnvMask = Instance.gameContext.m_NetInfo.GetEnvMask();
			}
			else
			{
				nEnvMask = GameSingleton.Instance.GetMapInfo().nEnvironmentMask;
			}

			// Weather bits: 1 rain, 2 sand. No map is arctic: the value 8 is the treasures' option.
			bool bIsRain = (nEnvMask & 1) != 0;
			bool bIsSand = (nEnvMask & 2) != 0;
			bool bIsNotArctic = true;

			for(int i = 0 ; i < gconfig.MapBonusInfoArray.Length ; i++)
			{
				bool bIsShopItemNeeded = false;
				// nMaskId 4 needs sand and 5 needs rain. Id 1 always passes because bIsNotArctic
				// is fixed at true, and every other id is always shown.
				if(gconfig.MapBonusInfoArray[i].nMaskId == 4)
				{
					bIsShopItemNeeded = bIsSand;
				}
				else if(gconfig.MapBonusInfoArray[i].nMaskId == 5)
				{
					bIsShopItemNeeded = bIsRain;
				}
				else if (gconfig.MapBonusInfoArray[i].nMaskId == 1)
				{
					bIsShopItemNeeded = bIsNotArctic;
				}
				else
				{
					bIsShopItemNeeded = true;
				}
				
				if(bIsShopItemNeeded)
				{
					ShopUIListItem pShopItem = (ShopUIListItem)ShopList.CreateItem(ShopItemListPrefab);
					m_ShopItemArray[nIndexShopItem] = pShopItem.gameObject.GetComponent<ShopItem>();
					// The bonus's nMaskId becomes both the row's sprite animation and its
					// ShopItemList value.
					m_ShopItemArray[nIndexShopItem].SetInformation( gconfig.MapBonusInfoArray[i].nMaskId, gconfig.MapBonusInfoArray[i].nPrice);
					m_ShopItemArray[nIndexShopItem].SetScrollList(ShopList);
					if(m_onShopDoneCbk != null)
					{
						m_ShopItemArray[nIndexShopItem].SetShopDoneCbk(m_onShopDoneCbk);
					}
					if(m_mapSpec != null)
					{
						m_ShopItemArray[nIndexShopItem].SetMapSpec(m_mapSpec);
					}
					nIndexShopItem++;
				}
			}
		}

		// display ?
		bool bDisplayScroll = false;
		// The scroll bar is shown only when the rows overflow the visible area.
		if(ShopList.UnviewableArea > 0.0f)
		{
				bDisplayScroll = true;
		}

		if(ScrollBar != null)
		{	
			ScrollBar.gameObject.SetActiveRecursively(bDisplayScroll);
		}
	}
	
	/// <summary>
	/// Does nothing while the panel is closed. With nStockMask -1, the first row asks IsFreeCountry
	/// and the others ask IsBonusAvailable. Otherwise bit (int)type of the mask decides: mask
	/// 0b10010 puts types 1 and 4 in stock. Every row is force-disabled for a non-owner.
	/// </summary>
	public void UpdateItemList(int nMoney, ARMY_SIDE As, int nStockMask)
	{
		if(m_bIsShow)
		{
			GameSingleton Instance = GameSingleton.Instance;

			if(m_ShopItemArray != null)
			{
				for(int i = 0 ; i < m_ShopItemArray.Length ; i++)
				{
					if(m_ShopItemArray[i] != null)
					{
						ShopItemList e_ShopType = m_ShopItemArray[i].GetItemType();
						
						bool bIsInStock = false;
						if(nStockMask == -1)
						{
							bIsInStock = (i == 0) ? Instance.IsFreeCountry(As) : Instance.IsBonusAvailable(As, e_ShopType);
						}
						else
						{
							bIsInStock = (nStockMask & (1 << (int)e_ShopType)) != 0;
						}
						m_ShopItemArray[i].CheckEnable(nMoney, bIsInStock, !m_bIsMeTheOwner);
						m_ShopItemArray[i].UpdateForArmy(As);
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores the callback for rows created later and passes it to existing rows.
	/// </summary>
	public void SetShopDoneCbk (DelegateOnShopDone fCbk)
	{
		m_onShopDoneCbk = fCbk;
		if(m_ShopItemArray != null)
		{
			for(int i = 0 ; i < m_ShopItemArray.Length ; i++)
			{
				if(m_ShopItemArray[i] != null)
				{
					m_ShopItemArray[i].SetShopDoneCbk(fCbk);
				}
			}
		}
	}

	/// <summary>
	/// Buys through the row of that type. A type that has no row is ignored.
	/// </summary>
	public void BuyItem(ShopItemList Si)
	{
		int nIndex = GetItemIndex(Si);
		if(nIndex != -1)
		{
			m_ShopItemArray[nIndex].BuyItem();
		}
	}

	public bool IsItemBlinking(ShopItemList Si)
	{
		int nIndex = GetItemIndex(Si);
		if(nIndex != -1)
		{
			return m_ShopItemArray[nIndex].IsBlinking();
		}
		return false;	
	}
	public void SetItemBlinking(ShopItemList Si)
	{
		int nIndex = GetItemIndex(Si);
		if(nIndex != -1)
		{
			m_ShopItemArray[nIndex].SetBlinking();
		}
	}

	// The row of the item of that type, -1 if the map's weather left it out: a row left out moves
	// the later items up.
	private int GetItemIndex(ShopItemList Si)
	{
		return Array.FindIndex(m_ShopItemArray, item => item != null && item.GetItemType() == Si);
	}

	public void SetArmyGoldPopup(ArmyGoldPopup pop)
	{
		m_GoldPopup = pop;
	}

	/// <summary>
	/// Tests a point against a rectangle centred on the shop button's world position with the
	/// button's size, so vPos must be in that same space.
	/// </summary>
	public bool IsOnShopButton(Vector2 vPos)
	{
		Rect RectBtn = new Rect(m_ShopBtn.transform.position.x - (m_ShopBtn.width / 2.0f),
								m_ShopBtn.transform.position.y - (m_ShopBtn.height / 2.0f), 
								m_ShopBtn.width, m_ShopBtn.height);
		return RectBtn.Contains(vPos);
	}

	public void SetScrollPosition (float fValue)
	{
		ShopList.ScrollPosition = fValue;
	}

	/// <summary>
	/// Disabling zeroes scrollWheelFactor and disables the scroll bar knob. Touch scrolling is
	/// switched only on iPhone.
	/// </summary>
	public void ActiveInput (bool bActivate)
	{
		if(ScrollBar != null)
		{
			UIScrollKnob knob = ScrollBar.GetKnob();
			if(knob != null)
			{
				knob.SetControlState(bActivate ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
			}
		}
		
		if(Application.platform == RuntimePlatform.IPhonePlayer && ShopList != null)
		{
			ShopList.touchScroll = bActivate;
		}
		if(ShopList != null)
		{
			ShopList.scrollWheelFactor = bActivate?10000.0f:0.0f;
		}
	}

	/// <summary>
	/// Allocates a new view ID on the list's mover and returns it, or returns a default
	/// NetworkViewID when there is no list. SetMoverNetworkView applies a given ID instead.
	/// </summary>
	public NetworkViewID InstantiateMoverNetworkView()
	{
		if(ShopList != null)
		{
			return ShopList.SetNetworkViewToMover();
		}
		return new NetworkViewID();
	}

	public void SetMoverNetworkView(NetworkViewID Id)
	{
		if(ShopList != null)
		{
			ShopList.SetNetworkViewToMover(Id);
		}
	}

	/// <summary>
	/// Stores the map and passes it to every existing row.
	/// </summary>
	public void SetMapSpec(MapSpec map)
	{
		m_mapSpec = map;
		if(m_ShopItemArray != null)
		{
			for(int i = 0 ; i < m_ShopItemArray.Length ; i++)
			{
				if(m_ShopItemArray[i] != null)
				{
					m_ShopItemArray[i].SetMapSpec(map);
				}
			}
		}
	}

	public UIActionBtn GetShopButton()
	{
		return m_ShopBtn;
	}
}
