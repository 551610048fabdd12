using UnityEngine;

/// <summary>
/// A row of the list of statistics: its texts are cut to the visible part of the list.
/// </summary>
public class StatItem : MonoBehaviour
{
	public void UpdateRectClip()
	{
		Rect3D clip = GetComponent<UIListItem>().ClippingRect;
		foreach (SpriteText text in GetComponentsInChildren<SpriteText>())
			text.ClippingRect = clip;
	}
}
