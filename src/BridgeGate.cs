using UnityEngine;

/// <summary>
/// The nearest bridge ends found for a point, and its distance to the bridge.
/// </summary>
public class BridgeGate
{
	public Vector2 GateLeft;
	public Vector2 GateRight;
	public float fDistance;
}
