/*
 * Extends the list item so that any ServerItemList, StatItem or ShopItem on the same object
 * refreshes its clipping when the item wakes and each time it is shown again. When shown, a shop
 * row's highlight sprite is also hidden.
 */
using UnityEngine;

public class ShopUIListItem : UIListItem
{
	public ShopUIListItem()
	{
	}

	protected override void Awake()
	{
		base.Awake();

		ServerItemList compServerItemList = gameObject.GetComponent<ServerItemList>();
		if(compServerItemList != null)
		{
			compServerItemList.UpdateRectClip();
		}

		StatItem compStatItem = gameObject.GetComponent<StatItem>();
		if(compStatItem != null)
		{
			compStatItem.UpdateRectClip();
		}

		ShopItem compShopItem = gameObject.GetComponent<ShopItem>();
		if(compShopItem != null)
		{
			compShopItem.UpdateRectClip();
		}
	}

	public override void Hide( bool tf )
	{
		base.Hide(tf);

		// Only showing (tf false) refreshes the clipping, and hiding leaves the components
		// untouched.
		if(tf == false)
		{
			ShopItem compShopItem = gameObject.GetComponent<ShopItem>();
			if(compShopItem != null)
			{
				// not blinking
				if(compShopItem.m_BlinkSprite != null)
				{
					compShopItem.m_BlinkSprite.gameObject.SetActiveRecursively(false);
				}
				compShopItem.UpdateRectClip();
			}

			ServerItemList compServerItemList = gameObject.GetComponent<ServerItemList>();
			if(compServerItemList != null)
			{
				compServerItemList.UpdateRectClip();
			}

			StatItem compStatItem = gameObject.GetComponent<StatItem>();
			if(compStatItem != null)
			{
				compStatItem.UpdateRectClip();
			}
		}
	}
}
