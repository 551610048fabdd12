/// <summary>
/// Troop counts by type, carried between an army and its battle.
/// </summary>
public struct ArmyRegimentInfo
{
	public int nArt;
	public int nCav;
	public int nInf;
}
