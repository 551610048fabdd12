using UnityEngine;

/// <summary>
/// The shared assets that the game loads once (Resources "AssetHolder"): music and sounds, the
/// small font for low resolutions, and the popup prefabs.
/// </summary>
public class AssetHolder : MonoBehaviour
{
	public AudioClip[] GameAmbArray;
	public AudioClip[] MapSfxArray;
	public TextAsset Font3GS;
	public Material Font3GSMat;
	public Object InfoPopupPrefab;
	public Object HelpPopupPrefab;
	public Object TutoPopupPrefab;
	public Object FreeManagerPrefab;
}
