using System;

/// <summary>
/// A treasure of gold hidden in a region.
/// </summary>
[Serializable]
public class TreasureInfo
{
	public int nGold;
	public int nMapId;

	public TreasureInfo(int nGoldValue, int nPos)
	{
		nGold = nGoldValue;
		nMapId = nPos;
	}
}
