using UnityEngine;

/// <summary>
/// The life squares of a unit on an online client: one sprite a life.
/// </summary>
public class LifeInfo
{
	public int nLife;
	public int nLifeMax;
	public PackedSprite[] PSArray;

	public void Destroy()
	{
		if (PSArray != null)
		{
			foreach (PackedSprite ps in PSArray)
			{
				if (ps != null)
					Object.Destroy(ps.gameObject);
			}
		}
		PSArray = null;
	}
}
