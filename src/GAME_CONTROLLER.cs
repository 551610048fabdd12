/// <summary>
/// Who drives the mini-game's shooter: the local player with the mouse, or the computer.
/// </summary>
public enum GAME_CONTROLLER
{
	GC_P1_MOUSE,
	GC_AI
}
