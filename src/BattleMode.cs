/// <summary>
/// Names the battle's mode; BM_PLvsPL is its only value.
/// </summary>
public enum BattleMode
{
	BM_PLvsPL
}
