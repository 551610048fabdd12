/// <summary>
/// The half of the battlefield where an army starts: BS_Left at the smallest x, advancing toward +x.
/// </summary>
public enum BATTLE_SIDE
{
	BS_Left,
	BS_Right
}
