/// <summary>
/// One country's entry in MapBoard.Pathfinding: its distance from the start (-1 not reached) and
/// the country it was reached from. A struct, as Pathfinding fills a fresh array in place.
/// </summary>
public struct PathNode
{
	public float fDistance;
	public int nPrevious;
}
