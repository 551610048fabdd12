using UnityEngine;

/// <summary>
/// The fort scene's layout choices: whether the background changes with the human's role, and the
/// enemies' hit boxes by animation (0 Watch, 1 Show, 2 Shoot, 3 Hide).
/// </summary>
public class CAP_Config : MonoBehaviour
{
	public bool m_bChangeBkg = true;

	/// <summary>
	/// Watching, only the head is over the cover; showing, shooting and hiding, the whole body.
	/// </summary>
	public EnHitInfo[] m_EnHitInfoArray = new EnHitInfo[]
	{
		new EnHitInfo(new Vector2(0f, 30f), new Vector2(40f, 40f)),
		new EnHitInfo(new Vector2(0f, 20f), new Vector2(60f, 100f)),
		new EnHitInfo(new Vector2(0f, 20f), new Vector2(60f, 100f)),
		new EnHitInfo(new Vector2(0f, 10f), new Vector2(60f, 80f))
	};
}
