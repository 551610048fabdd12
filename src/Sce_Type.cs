/// <summary>
/// The cut-scenes that ScenePlayer plays on the map. Sce_Count stands for none.
/// </summary>
public enum Sce_Type
{
	Sce_TrainMove,
	Sce_TrainAttack,
	Sce_BankOpen,
	Sce_BankClose,
	Sce_ArmyMove,
	Sce_Battle,
	Sce_FortAttack,
	Sce_FortComplete,
	Sce_Count
}
