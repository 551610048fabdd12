/// <summary>
/// The battle being fought: where, between which armies, and its result.
/// </summary>
public struct BattleInfo
{
	public int nMapId;
	public int nMapIdFrom;
	public int nArmyIdAtt;
	public int nArmyIdDef;
	public ARMY_SIDE AttackerSide;
	public BattleResult Br;
	public bool bIsFortAttackNext;
	public bool bIsIARetreat;
}
