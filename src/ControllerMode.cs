/// <summary>
/// Who controls a side. Saved as an int; Ctrl_Count stands for none.
/// </summary>
public enum ControllerMode
{
	Ctrl_P1,
	Ctrl_P2,
	Ctrl_IA,
	Ctrl_Online,
	Ctrl_Touch,
	Ctrl_TP,
	Ctrl_TP_P1,
	Ctrl_TP_P2,
	Ctrl_Count
}
