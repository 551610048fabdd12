using UnityEngine;

/// <summary>
/// The zoom and pan of the map's background, kept for each player so that each side finds its own
/// view again on its turn. Map points and input points agree at the default view (zoom 1, no pan).
/// </summary>
public class MapPinchManager
{
	public const float ZOOM_MIN = 1.0f;
	public const float ZOOM_MAX = 3.0f;
	public const float ZOOM_STEP = 1.02f;
	public const float MOVE_STEP = 8.0f;
	public const float ANIM_TIME = 0.5f;

	private Transform m_Map;
	private float[] m_fZoomArray;
	private Vector2[] m_vPosArray;
	private float m_fZoom = ZOOM_MIN;
	private Vector2 m_vPos = Vector2.zero;

	private float m_fAnimStart = -1.0f;
	private float m_fAnimZoomFrom;
	private float m_fAnimZoomTo;
	private Vector2 m_vAnimPosFrom;
	private Vector2 m_vAnimPosTo;

	public MapPinchManager(GameObject map, int nPlayerCount)
	{
		m_Map = map.transform;
		m_fZoomArray = new float[nPlayerCount];
		m_vPosArray = new Vector2[nPlayerCount];
		for (int i = 0; i < nPlayerCount; ++i)
			m_fZoomArray[i] = ZOOM_MIN;
	}

	/// <summary>
	/// Moves the view, over ANIM_TIME, to the one that the player nPlayer left, or to the default
	/// view for -1.
	/// </summary>
	public void SetPinchInfo(int nPlayer)
	{
		m_fAnimZoomFrom = m_fZoom;
		m_vAnimPosFrom = m_vPos;
		m_fAnimZoomTo = (nPlayer < 0) ? ZOOM_MIN : m_fZoomArray[nPlayer];
		m_vAnimPosTo = (nPlayer < 0) ? Vector2.zero : m_vPosArray[nPlayer];
		m_fAnimStart = Time.time;
	}

	public bool IsPinchAnimationRunning()
	{
		return m_fAnimStart >= 0.0f;
	}

	public void UpdatePinchAnimation()
	{
		float fCoeff = Mathf.Clamp01((Time.time - m_fAnimStart) / ANIM_TIME);
		m_fZoom = Mathf.Lerp(m_fAnimZoomFrom, m_fAnimZoomTo, fCoeff);
		m_vPos = m_vAnimPosFrom + fCoeff * (m_vAnimPosTo - m_vAnimPosFrom);
		if (fCoeff >= 1.0f)
			m_fAnimStart = -1.0f;
		Apply();
	}

	/// <summary>
	/// One step of the keyboard's zoom and pan codes (MapController.PinchCode_*).
	/// </summary>
	public void UpdatePinchWithMask(int nMask, int nPlayer)
	{
		Vector2 vMove = Vector2.zero;
		float fZoom = 1.0f;
		if ((nMask & MapController.PinchCode_ZoomP) != 0) fZoom = ZOOM_STEP;
		if ((nMask & MapController.PinchCode_ZoomM) != 0) fZoom = 1.0f / ZOOM_STEP;
		if ((nMask & MapController.PinchCode_MoveL) != 0) vMove.x += MOVE_STEP;
		if ((nMask & MapController.PinchCode_MoveR) != 0) vMove.x -= MOVE_STEP;
		if ((nMask & MapController.PinchCode_MoveU) != 0) vMove.y -= MOVE_STEP;
		if ((nMask & MapController.PinchCode_MoveD) != 0) vMove.y += MOVE_STEP;
		UpdatePinchWithAddValue(vMove, fZoom, nPlayer);
	}

	/// <summary>
	/// Pans by vMove and multiplies the zoom by fZoom, within ZOOM_MIN and ZOOM_MAX; the player
	/// nPlayer keeps the view.
	/// </summary>
	public void UpdatePinchWithAddValue(Vector2 vMove, float fZoom, int nPlayer)
	{
		m_fZoom = Mathf.Clamp(m_fZoom * fZoom, ZOOM_MIN, ZOOM_MAX);
		m_vPos += vMove;
		if (nPlayer >= 0 && nPlayer < m_fZoomArray.Length)
		{
			m_fZoomArray[nPlayer] = m_fZoom;
			m_vPosArray[nPlayer] = m_vPos;
		}
		Apply();
	}

	public void GetPinchValue(ref Vector3 zoom, ref Vector3 pos)
	{
		zoom = new Vector3(m_fZoom, m_fZoom, 1.0f);
		pos = new Vector3(m_vPos.x, m_vPos.y, m_Map.localPosition.z);
	}

	/// <summary>
	/// The map point under an input point.
	/// </summary>
	public Vector2 GetMapInputPos(Vector2 vInput)
	{
		return (1.0f / m_fZoom) * (vInput - m_vPos);
	}

	/// <summary>
	/// The input point over a map point.
	/// </summary>
	public Vector3 GetInputPosFromMap(Vector3 vPos)
	{
		return new Vector3(vPos.x * m_fZoom + m_vPos.x, vPos.y * m_fZoom + m_vPos.y, vPos.z);
	}

	private void Apply()
	{
		m_Map.localScale = new Vector3(m_fZoom, m_fZoom, m_Map.localScale.z);
		m_Map.localPosition = new Vector3(m_vPos.x, m_vPos.y, m_Map.localPosition.z);
	}
}
