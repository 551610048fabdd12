using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The treasures hidden on the map, as the start configuration placed them in MapInfo: found
/// (and taken away) by moving onto their country.
/// </summary>
public class MapTreasureMng : MonoBehaviour
{
	/// <summary>
	/// The treasures of this game, "mapId;gold" joined by '#', for the other player.
	/// </summary>
	public string Init()
	{
		List<string> treasureList = new List<string>();
		TreasureInfo[] treasureArray = GameSingleton.Instance.GetMapInfo().TreasureInfoArray;
		if (treasureArray != null)
		{
			foreach (TreasureInfo treasure in treasureArray)
				treasureList.Add(treasure.nMapId + ";" + treasure.nGold);
		}
		return string.Join("#", treasureList.ToArray());
	}

	/// <summary>
	/// The gold hidden on the country, 0 for none; a treasure found is taken off the map.
	/// </summary>
	public int GetTreasure(int nMapId)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		if (mapInfo.TreasureInfoArray != null)
		{
			foreach (TreasureInfo treasure in mapInfo.TreasureInfoArray)
			{
				if (treasure.nMapId == nMapId)
				{
					mapInfo.DeleteTreasure(nMapId);
					return treasure.nGold;
				}
			}
		}
		return 0;
	}

	public int[] GetTreasuresCountry()
	{
		TreasureInfo[] treasureArray = GameSingleton.Instance.GetMapInfo().TreasureInfoArray;
		if (treasureArray == null)
			return new int[0];
		int[] countryArray = new int[treasureArray.Length];
		for (int i = 0; i < treasureArray.Length; ++i)
			countryArray[i] = treasureArray[i].nMapId;
		return countryArray;
	}
}
