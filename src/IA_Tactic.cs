/// <summary>
/// The computer's plan for a move on the map. IA_Count stands for none chosen yet.
/// </summary>
public enum IA_Tactic
{
	IA_Random,
	IA_RailStation,
	IA_Fight,
	IA_Coward,
	IA_Count
}
