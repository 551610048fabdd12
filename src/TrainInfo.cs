using UnityEngine;

/// <summary>
/// The train being attacked: its railway, where it was stopped, by which army, and the result.
/// </summary>
public struct TrainInfo
{
	public int nRwId;
	public int nArmyIdAtt;
	public ARMY_SIDE AttackerSide;
	public float fAttackTime;
	public float fDestTime;
	public Vector3 vAttackPoint;
	public Vector2 vDestPoint;
	public TrainResult Tr;
}
