/// <summary>
/// Where a point stands against a bridge's deck.
/// </summary>
public enum OnBridgeState
{
	Bri_IsOn,
	Bri_IsBehind,
	Bri_NotOn
}
