/// <summary>
/// What the battlefield does to a unit at a point: nothing, or kills it (the river).
/// </summary>
public enum MapReactor
{
	MapR_None,
	MapR_Dead
}
