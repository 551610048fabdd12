// What a player sees of the campaign map, for show: each country by name with its owner, the army
// on it (side, size, troops, played or not), whether it is highlighted, the storm over it, and the
// point that `tap X Y` takes to press it; and the train while it runs, by the country it is over.
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class MapScreen
{
	private static readonly string[] SIZES = { "small", "standard", "big" };
	// The animations of an army sprite that show its size (MapSpec.PlayArmySizeAnim).
	private static readonly int[] SIZE_ANIMS = { 0, 2, 3 };

	public static void Show(TextWriter screen)
	{
		MapSpec map = (MapSpec)Object.FindObjectOfType(typeof(MapSpec));
		if (map == null || map.m_MapBoard == null || map.m_MapBoard.m_CountryList == null)
			return;
		// An online client holds no armies of its own: it sees the server's army and storm sprites, each
		// over the country nearest to it.
		Object[] sprites = GameSingleton.Instance.GetMapInfo().ArmyArray == null ? Object.FindObjectsOfType(typeof(PackedSprite)) : new Object[0];
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		HighLightCountry highlight = map.GetHighLightCountry();
		foreach (Country country in map.m_MapBoard.m_CountryList)
		{
			CountryInfos infos = country.m_Infos;
			int nArmyId = -1;
			string sLine = "country " + infos.m_sName + " (" + infos.m_nId + "): " + Side(infos.m_ArmySide);
			foreach (PackedSprite sprite in sprites)
				if ((sprite.name.StartsWith("NorthArmy") || sprite.name.StartsWith("SouthArmy")) && Nearest(map, sprite.transform.localPosition) == country)
				{
					Transform played = sprite.transform.Find("PlayedArmy");
					int nSize = System.Array.IndexOf(SIZE_ANIMS, sprite.CurAnimIndex);
					sLine += ", army " + (sprite.name.StartsWith("North") ? "North" : "South") + (nSize >= 0 ? " " + SIZES[nSize] : string.Empty) + (played != null && played.gameObject.active ? " played" : string.Empty);
				}
			if (mapInfo.ArmyArray != null && mapInfo.GetArmyOnMapId(infos.m_nId, ref nArmyId) != ARMY_SIDE.AS_Neutral)
			{
				ArmyInfo army = mapInfo.ArmyArray[nArmyId];
				sLine += ", army " + Side(army.nSide) + " " + SIZES[army.GetArmySize()] + " (" + army.nInf + " inf, " + army.nCav + " cav, " + army.nArt + " art)" + (army.bAlreadyPlay ? " played" : string.Empty);
			}
			if (map.m_MapBoard.IsRailStation(infos.m_nId, ARMY_SIDE.AS_Neutral))
				sLine += ", station";
			if (mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather) && mapInfo.GetWeatherMapId() == infos.m_nId)
				sLine += ", storm";
			foreach (PackedSprite sprite in sprites)
				if (sprite.name.StartsWith("Weather") && sprite.renderer.enabled && Nearest(map, sprite.transform.localPosition) == country)
					sLine += ", storm";
			if (highlight.bIsEnable && highlight.CtryList != null && highlight.CtryList.Contains(country))
				sLine += ", highlighted";
			Vector3 vTap = (map.m_PinchManager != null) ? map.m_PinchManager.GetInputPosFromMap(infos.m_vPivot) : infos.m_vPivot;
			screen.WriteLine(sLine + string.Format(CultureInfo.InvariantCulture, "; tap {0:0} {1:0}", vTap.x + 512f, vTap.y + 384f));
		}
		PackedSprite train = (PackedSprite)typeof(MapSpec).GetField("m_PsTrain", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(map);
		if (train != null && train.renderer.enabled)
			screen.WriteLine("train over " + Nearest(map, train.transform.localPosition).m_Infos.m_sName);
	}

	/// <summary>The country whose pivot is nearest the point of the map.</summary>
	private static Country Nearest(MapSpec map, Vector2 vPos)
	{
		Country near = null;
		foreach (Country country in map.m_MapBoard.m_CountryList)
			if (near == null || Vector2.Distance(country.m_Infos.m_vPivot, vPos) < Vector2.Distance(near.m_Infos.m_vPivot, vPos))
				near = country;
		return near;
	}

	private static string Side(ARMY_SIDE side)
	{
		return side == ARMY_SIDE.AS_North ? "North" : side == ARMY_SIDE.AS_South ? "South" : "neutral";
	}
}
