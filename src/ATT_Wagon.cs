using UnityEngine;

/// <summary>
/// A wagon of the train: its windows (none for a goods wagon, whose enemies stand on the roof) and
/// the places of its enemies, spread over its width. Positions are on the screen, origin bottom left.
/// </summary>
public class ATT_Wagon : MonoBehaviour
{
	public int m_nWindowCount = 3;
	public float m_fWidth = 300f;
	public float m_fWindowY = 450f;
	public float m_fRoofY = 560f;

	public bool IsWagonWithoutWindows()
	{
		return m_nWindowCount == 0;
	}

	public int GetWindowCount()
	{
		return m_nWindowCount;
	}

	/// <summary>
	/// The enemies it holds: one a window, up to ATT_Engine.m_nEnemyByWagonMax, or that many on a roof.
	/// </summary>
	public int GetPlacementCount()
	{
		return IsWagonWithoutWindows() ? ATT_Engine.m_nEnemyByWagonMax : Mathf.Min(ATT_Engine.m_nEnemyByWagonMax, m_nWindowCount);
	}

	/// <summary>
	/// The centre of the wagon.
	/// </summary>
	public float GetX()
	{
		return transform.localPosition.x + SuperCamera.ScreenSize.width * 0.5f;
	}

	public void SetX(float fX)
	{
		Vector3 v3Pos = transform.localPosition;
		v3Pos.x = fX - SuperCamera.ScreenSize.width * 0.5f;
		transform.localPosition = v3Pos;
	}

	/// <summary>
	/// The window of that number, or the spot on the roof: the places split the width in as many
	/// equal parts as the wagon holds enemies.
	/// </summary>
	public Vector2 GetPlacementPos(int nPlacement)
	{
		float fX = GetX() - m_fWidth * 0.5f + (nPlacement + 0.5f) * m_fWidth / GetPlacementCount();
		return new Vector2(fX, IsWagonWithoutWindows() ? m_fRoofY : m_fWindowY);
	}
}
