using UnityEngine;

/// <summary>
/// The standing orders of a regiment type: the computer's decisions and aim, a player's move order.
/// </summary>
public class RegStrategieInfo
{
	public bool m_bIsActive;
	public UNIT_TYPE m_ThisTroup = UNIT_TYPE.UType_Count;
	public UNIT_TYPE m_TargetTroup = UNIT_TYPE.UType_Count;
	public UNIT_TYPE m_LastTargetTroup = UNIT_TYPE.UType_Count;
	public TroupAction m_LastAction = TroupAction.Act_Complete;
	public SubAction m_LastSubAction = SubAction.Act_Complete;
	public float m_fLastTimeDecision;
	public float m_fLastTimeSub;
	public float m_fLastArtShootTime;
	public float m_fHitPrecision;
	public RegStrategieMove m_StratMove = RegStrategieMove.RSMove_None;
	public Vector2 m_TargetPos;
	public float m_fTimeBeetwentwoShoot;
}
