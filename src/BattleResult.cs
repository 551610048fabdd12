/// <summary>
/// A battle's outcome: a draw, either side's defeat or retreat, or a fort attack.
/// </summary>
public enum BattleResult
{
	BR_Draw,
	BR_Att_Defeat,
	BR_Def_Defeat,
	BR_Att_Retreat,
	BR_Def_Retreat,
	BR_AttackFort
}
