// The "MapEditor" scene, the game's development tool for the board, which the game never loads: it
// is started by name. MapEditor holds its inspector values: the map prefab (a MapBoard, as the map
// scene holds it), the board file that it edits, the name it saves to (the same file: the editor's W
// writes it beside Assets/, where the editor and the map load it from then on) and the army marker.
using UnityEngine;

public static partial class Scenes
{
	public const string BOARD_PREFAB = "Map/MapBoardPrefab";

	private static void BuildMapEditor()
	{
		MapEditor editor = Root<MapEditor>("MapEditor");
		editor.sMapName = BOARD_PREFAB;
		editor.sSpecFile = BOARD_FILE;
		editor.sMapSaveName = BOARD_FILE;
		editor.ArmyPrefab = ArmyPrefab("ArmyMarker");
	}

	/// <summary>The board as a prefab, its background map inside it.</summary>
	public static MapBoard BoardPrefab()
	{
		return Prefabs.Make<MapBoard>("MapBoard", board =>
		{
			board.m_sLoadFile = BOARD_FILE;
			board.BackGroundMap = Child("BackGround", board.transform);
			board.BackGroundMap.AddComponent<Sprite>();
			board.ArmyflagPrefab = Prefabs.Make<PackedSprite>("ArmyFlag", null);
		});
	}
}
