using UnityEngine;

/// <summary>
/// A shot's flight and damage. A struct: BattleShot fills its copy field by field.
/// </summary>
public struct ShotInfos
{
	public Vector3 vStartPos;
	public Vector3 vDir;
	public float fDuration;
	public float fSpeed;
	public float fStartTime;
	public float fDamage;
	public float fResistance;
	public ARMY_SIDE armySide;
	public ShotDamageType damageType;
}
