using System;

/// <summary>
/// A region and the side that holds it.
/// </summary>
[Serializable]
public class OccupiedCountry
{
	public int nId;
	public ARMY_SIDE nSide;
}
