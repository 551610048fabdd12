using UnityEngine;

/// <summary>
/// The battle's prefabs, loaded by BattleSingleton from Resources: the units of each side, the shots,
/// the client's life square and the transition popup, with the artillery's anti-bounce tuning.
/// </summary>
public class BattleAssetHolder : MonoBehaviour
{
	public PackedSprite NorthInfPrefab;
	public PackedSprite SouthInfPrefab;
	public PackedSprite NorthCavPrefab;
	public PackedSprite SouthCavPrefab;
	public PackedSprite NorthArtPrefab;
	public PackedSprite SouthArtPrefab;
	public PackedSprite BattleBullet;
	public PackedSprite BattleCannonBall;
	public PackedSprite BattleCannonBallImpact;
	public Object LifeSquare;
	public Object TransitionPopupPrefab;
	public float fArtilleryAntiRebond;
	public float fArtilleryForceLeg;
}
