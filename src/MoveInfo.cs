using UnityEngine;

/// <summary>
/// The move under way on the map: an army, the train along a railway, the storm cloud or a gold
/// bag going from vStart to vEnd over fTotalTime seconds from fStartTime, with what awaits at the
/// destination and the gold that the move carries.
/// </summary>
public class MoveInfo
{
	public bool bIsEnable;
	public bool bIsFreemium;
	public Vector2 vStart;
	public Vector2 vEnd;
	public Vector2 vLastPos;
	public float fStartTime;
	public float fTotalTime;
	public float fSplineStart;
	public float fSplineEnd;
	public int nRwId;
	public int nTargetMapId;
	public int nDestinationInfoMask;
	public int nActualMoney;
	public int nTotalGoldBag;
	public int nActualGoldBag;
	public ARMY_SIDE GoldSide;

	private float m_fPauseTime = -1.0f;

	public void InitMove(Vector2 vStart, Vector2 vEnd, float fStartTime, float fTotalTime, int nTargetMapId)
	{
		this.vStart = vStart;
		this.vEnd = vEnd;
		this.vLastPos = vStart;
		this.fStartTime = fStartTime;
		this.fTotalTime = fTotalTime;
		this.nTargetMapId = nTargetMapId;
		m_fPauseTime = -1.0f;
		bIsEnable = true;
	}

	public void InitSplineMove(Vector2 vStart, Vector2 vEnd, float fStart, float fEnd, int nRailId, float fStartTime, float fTotalTime)
	{
		InitMove(vStart, vEnd, fStartTime, fTotalTime, -1);
		fSplineStart = fStart;
		fSplineEnd = fEnd;
		nRwId = nRailId;
	}

	/// <summary>
	/// The point reached at fTime on the straight line; true once the move has arrived.
	/// </summary>
	public bool GetPositionInTime(float fTime, ref Vector3 vPos)
	{
		float fCoeff = (fTotalTime > 0.0f) ? Mathf.Clamp01((fTime - fStartTime) / fTotalTime) : 1.0f;
		Vector2 v = vStart + fCoeff * (vEnd - vStart);
		vPos.x = v.x;
		vPos.y = v.y;
		return fCoeff >= 1.0f;
	}

	public void SetStartTime(float fTime)
	{
		fStartTime = fTime;
	}

	public void Pause()
	{
		m_fPauseTime = Time.time;
	}

	/// <summary>
	/// Goes on from where the move was paused: the time paused is added to its start.
	/// </summary>
	public void Resume()
	{
		if (m_fPauseTime >= 0.0f)
			fStartTime += Time.time - m_fPauseTime;
		m_fPauseTime = -1.0f;
	}

	public bool IsInPause()
	{
		return m_fPauseTime >= 0.0f;
	}
}
