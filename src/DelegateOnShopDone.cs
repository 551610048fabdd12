/// <summary>
/// A void callback that receives one ShopItemList value, the kind Engine passes to GetBonusCount.
/// </summary>
public delegate void DelegateOnShopDone(ShopItemList Si);
