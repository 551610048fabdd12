/// <summary>
/// The shop's items. SI_NewUnit is 0; the bonuses are 1 to 5, in the order of their fields in
/// MapInfo's bonus masks (three counters, then two flags).
/// </summary>
public enum ShopItemList
{
	SI_NewUnit = 0,
	SI_CannonAmmunition = 1,
	SI_ShootSpeed = 2,
	SI_LiveUp = 3,
	SI_Umbrella = 4,
	SI_IndianProtect = 5
}
