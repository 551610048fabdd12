/// <summary>
/// The step of an attack that the computer is taking.
/// </summary>
public enum SubAction
{
	Act_Complete,
	Act_Move,
	Act_Fire,
	Act_MoveAndFire
}
