/// <summary>
/// What the computer has a regiment type do.
/// </summary>
public enum TroupAction
{
	Act_Attack,
	Act_Wait,
	Act_Complete
}
