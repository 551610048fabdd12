/// <summary>
/// The result kept in FortInfo.Fr: the attack on the fort completed, or the attacker defeated.
/// </summary>
public enum FortResult
{
	FR_Att_Complete,
	FR_Att_Defeat
}
