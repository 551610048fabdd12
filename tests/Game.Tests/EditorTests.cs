using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The map editor scene, started by name: the board and its markers, a country's neighbours and places edited
/// with taps and arrows, the railways coloured, markers and flags hidden, and W's save loaded again.
/// </summary>
public class EditorTests : GameTest
{
	private const string ILLINOIS = "tap 322 639", OHIO = "tap 522 639", PENNSYLVANIA = "tap 722 639";

	private static MapEditor Editor
	{
		get { return (MapEditor)Object.FindObjectOfType(typeof(MapEditor)); }
	}

	private static MapBoard Board
	{
		get { return (MapBoard)typeof(MapEditor).GetField("m_map", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Editor); }
	}

	[Fact]
	public void TheEditorShowsTheBoardAndEditsACountrysNeighboursAndPlaces()
	{
		Start("MapEditor", "wait 0.5");
		Assert.Equal(16, Board.m_CountryList.Count);
		Assert.Contains("country Illinois (1): plain, position -200 270, flag -255 315, army -190 255, neighbours 2 5 6; tap 322 639", Screen);

		Run(ILLINOIS, "wait 0.1");
		Assert.Contains("country Illinois (1): green", Screen);
		Assert.Contains("country Ohio (2): red", Screen);
		// A tap adds a country to the neighbours, a second one takes it out.
		Run("press Voisins", "wait 0.1", PENNSYLVANIA, "wait 0.1", OHIO, "wait 0.1");
		Assert.Equal(new[] { 5, 6, 3 }, Board.GetCountry(1).m_Infos.m_nNeighbourgArray);
		Assert.Contains("country Pennsylvania (3): red", Screen);
		Assert.Contains("country Ohio (2): plain", Screen);

		// An arrow moves by one a frame, ten with the right Ctrl held; a key held one frame moves once.
		Run("press Fini", "wait 0.1", "press Position", "wait 0.1", "key RightArrow", "wait 0.1");
		Assert.Equal(-199f, Board.GetCountry(1).m_Infos.m_vPosition.x);
		Run("press Fini", "wait 0.1", "press Flag Position", "wait 0.1", "key UpArrow");
		Assert.Equal(316f, Board.GetCountry(1).m_Infos.m_vFlagPos.y);
		Run("press Fini", "wait 0.1", "press Army Position", "wait 0.1", "key RightControl+DownArrow");
		Assert.Equal(245f, Board.GetCountry(1).m_Infos.m_vPivot.y);
	}

	[Fact]
	public void TheRailwaysAreListedAndOneIsColouredAndTheKeysHideTheMarkersAndFlags()
	{
		Start("MapEditor", "wait 0.5", "press Trains", "wait 0.1");
		Assert.Contains("gui button: Rail 4", Screen);
		Run("press Rail 2", "wait 0.1");
		Assert.Contains("country Virginia (11): red", Screen);
		Assert.Contains("country North Carolina (15): green", Screen);
		Assert.Contains("country Georgia (14): blue", Screen);

		Run("key A", "key F", "wait 0.1");
		Assert.Contains("flag -255 315 hidden, army -190 255 hidden", Screen);
		Run("key A", "wait 0.1");
		Assert.Contains("flag -255 315 hidden, army -190 255,", Screen);
	}

	[Fact]
	public void WSavesTheBoardThatLoadsAgainWithTheChanges()
	{
		Start("MapEditor", "wait 0.5");
		string sRoot = Path.GetFullPath(Application.dataPath + "/..");
		Editor.sMapSaveName = Path.GetRelativePath(sRoot, Path.Combine(m_sUserData, "Board")).Replace('\\', '/');
		Board.GetCountry(2).m_Infos.m_vPivot.x = 10.5f;
		Run(ILLINOIS, "wait 0.1", "press Voisins", "wait 0.1", PENNSYLVANIA, "wait 0.1", "press Fini", "wait 0.1", "press Position", "wait 0.1", "key LeftArrow", "key W");

		// Read where the decimal separator is the comma, the board (Ohio's half-unit pivot too) is as it was written.
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		MapBoard loaded = ((GameObject)Object.Instantiate(Resources.Load(Scenes.BOARD_PREFAB))).GetComponent<MapBoard>();
		try { loaded.Init(Editor.sMapSaveName); }
		finally { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }
		Assert.Equal(Board.m_CountryList.Count, loaded.m_CountryList.Count);
		for (int i = 0; i < Board.m_CountryList.Count; i++)
		{
			CountryInfos saved = Board.m_CountryList[i].m_Infos, read = loaded.m_CountryList[i].m_Infos;
			Assert.Equal(saved.m_sName, read.m_sName);
			Assert.Equal(saved.m_nNeighbourgArray, read.m_nNeighbourgArray);
			Assert.Equal(saved.m_vPosition, read.m_vPosition);
			Assert.Equal(saved.m_vPivot, read.m_vPivot);
			Assert.Equal(saved.m_vFlagPos, read.m_vFlagPos);
			Assert.Equal(saved.m_fRiverPercent, read.m_fRiverPercent);
		}
		Assert.Equal(new[] { 2, 5, 6, 3 }, loaded.GetCountry(1).m_Infos.m_nNeighbourgArray);
		Assert.True(loaded.GetCountry(1).m_Infos.m_vPosition.x < -200f);
		Assert.Equal(Board.GetRailWays().Count, loaded.GetRailWays().Count);
		Assert.Equal(Board.GetRailWays()[1].CountryArray.Length, loaded.GetRailWays()[1].CountryArray.Length);
		Assert.Equal(3, loaded.GetEventArray().Length);
		Assert.Equal(5, loaded.GetRailStationCountAbs(ARMY_SIDE.AS_Neutral) + loaded.GetRailStationCountAbs(ARMY_SIDE.AS_North) + loaded.GetRailStationCountAbs(ARMY_SIDE.AS_South));
	}
}
