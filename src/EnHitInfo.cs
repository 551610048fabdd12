using UnityEngine;

/// <summary>
/// The hit box of an enemy animation: its centre's offset from the enemy and its size, both at scale 1.
/// </summary>
[System.Serializable]
public class EnHitInfo
{
	public Vector2 vOffset;
	public Vector2 vSize;

	public EnHitInfo()
	{
	}

	public EnHitInfo(Vector2 offset, Vector2 size)
	{
		vOffset = offset;
		vSize = size;
	}
}
