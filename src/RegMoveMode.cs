/// <summary>
/// How a regiment moves: on its own (Move_Normal), running to its place at the start (Move_Intro),
/// leaving the field (Move_Retire) or charging (Move_Charge, the cavalry).
/// </summary>
public enum RegMoveMode
{
	Move_Normal,
	Move_Intro,
	Move_Retire,
	Move_Charge
}
