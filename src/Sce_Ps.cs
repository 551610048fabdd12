/// <summary>
/// The animated sprites of the cut-scenes: each value indexes ScenePlayer.m_SceArray.
/// </summary>
public enum Sce_Ps
{
	Sce_Border,
	Sce_PsBank,
	Sce_PsBankBkg,
	Sce_PsSoldier,
	Sce_PsSoldierB,
	Sce_PsTrain,
	Sce_PsTrainAliado,
	Sce_PsTrainEnemigo,
	Sce_EscenaTropaAliados,
	Sce_EscenaTropaEnemigos,
	Sce_PsBattle,
	Sce_PsBattleB,
	Sce_PsFortBg,
	Sce_FortFg,
	Sce_FortFlag,
	Sce_PsMoney
}
