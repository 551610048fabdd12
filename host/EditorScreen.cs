// What the map editor shows, for show: each country by name with its colour (green: the selection, or
// a railway's passage; red: a neighbour of the selection, or a railway's start; blue: a railway's end;
// else plain), its position, flag and army pivot, whether
// its flag and army marker show, and the point that `tap X Y` takes to select it.
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class EditorScreen
{
	public static void Show(TextWriter screen)
	{
		MapEditor editor = (MapEditor)Object.FindObjectOfType(typeof(MapEditor));
		if (editor == null)
			return;
		MapBoard board = (MapBoard)typeof(MapEditor).GetField("m_map", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
		PackedSprite[] markers = (PackedSprite[])typeof(MapEditor).GetField("m_ArmyArray", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
		if (board == null)
			return;
		foreach (Country country in board.m_CountryList)
		{
			CountryInfos infos = country.m_Infos;
			Vector3 vTap = editor.m_PinchManager != null ? editor.m_PinchManager.GetInputPosFromMap(infos.m_vPivot) : infos.m_vPivot;
			screen.WriteLine(string.Format(CultureInfo.InvariantCulture, "country {0} ({1}): {2}, position {3:0} {4:0}, flag {5:0} {6:0}{7}, army {8:0} {9:0}{10}, neighbours {11}; tap {12:0} {13:0}",
				infos.m_sName, infos.m_nId, Colour(country.m_Sprite.color), infos.m_vPosition.x, infos.m_vPosition.y, infos.m_vFlagPos.x, infos.m_vFlagPos.y,
				country.m_PsFlag.gameObject.active ? string.Empty : " hidden", infos.m_vPivot.x, infos.m_vPivot.y,
				markers != null && !markers[infos.m_nId].gameObject.active ? " hidden" : string.Empty,
				string.Join(" ", System.Array.ConvertAll(infos.m_nNeighbourgArray, n => n.ToString())), vTap.x + 512f, vTap.y + 384f));
		}
	}

	private static string Colour(Color color)
	{
		if (color == MapEditor.COLORSELECTED)
			return "green";
		if (color == MapEditor.COLORNEIGHBOURG)
			return "red";
		if (color == MapEditor.COLORRWEND)
			return "blue";
		return "plain";
	}
}
