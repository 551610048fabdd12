using UnityEngine;

/// <summary>
/// A cover in the fort behind which enemies queue; only the first of them (rank 0) is in play.
/// </summary>
public class CAP_HidingPlace : MonoBehaviour
{
	/// <summary>
	/// The enemies assigned to this place; each new one takes this count as its rank.
	/// </summary>
	public int m_nEnemyCount = 0;

	/// <summary>
	/// Where the enemies stand from the place's point.
	/// </summary>
	public Vector3 m_v3Offset = Vector3.zero;

	/// <summary>
	/// The enemies' scale here; 0 lets the height choose it.
	/// </summary>
	public float m_fScale = 0f;

	/// <summary>
	/// Moves the place by a ratio of the screen size from where it was instantiated.
	/// </summary>
	public void Init(float fPosXRatio, float fPosYRatio)
	{
		m_nEnemyCount = 0;
		Vector3 v3Pos = transform.localPosition;
		v3Pos.x += fPosXRatio * SuperCamera.ScreenSize.width;
		v3Pos.y += fPosYRatio * SuperCamera.ScreenSize.height;
		transform.localPosition = v3Pos;
	}

	/// <summary>
	/// Screen x, origin at the left.
	/// </summary>
	public float GetX()
	{
		return transform.localPosition.x + SuperCamera.ScreenSize.width * 0.5f;
	}

	/// <summary>
	/// Screen y, origin at the bottom.
	/// </summary>
	public float GetY()
	{
		return transform.localPosition.y + SuperCamera.ScreenSize.height * 0.5f;
	}

	public float GetZ()
	{
		return transform.localPosition.z;
	}
}
