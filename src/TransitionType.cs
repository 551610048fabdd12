/// <summary>
/// The banners that the map shows between its steps. Trans_Count stands for none.
/// </summary>
public enum TransitionType
{
	Trans_Move,
	Trans_Train,
	Trans_TrainGain,
	Trans_TrainRobed,
	Trans_TrainAttack,
	Trans_Battle,
	Trans_BattleWin,
	Trans_BattleLose,
	Trans_RetreatFail,
	Trans_FortAttack,
	Trans_FortWin,
	Trans_FortLose,
	Trans_Weather,
	Trans_IndianAttk,
	Trans_IndianResult,
	Trans_Renfort,
	Trans_RenfortSuccess,
	Trans_TreasureFound,
	Trans_Count
}
