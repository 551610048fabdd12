/// <summary>
/// The fort being attacked: where, by which army, and the result.
/// </summary>
public struct FortInfo
{
	public int nMapId;
	public int nMapIdFrom;
	public int nArmyIdAtt;
	public ARMY_SIDE AttackerSide;
	public FortResult Fr;
}
