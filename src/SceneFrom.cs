/// <summary>
/// The scene a screen was opened from. The values 0 to 5 are the bits of MapInfo.nShowHelpMask;
/// From_Count stands for none.
/// </summary>
public enum SceneFrom
{
	From_Map,
	From_Battle,
	From_Fort,
	From_Train,
	From_Menu,
	From_Options,
	From_Title,
	From_Count
}
