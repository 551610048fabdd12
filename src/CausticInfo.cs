using System;

/// <summary>
/// The settings of a battlefield's water effect.
/// </summary>
[Serializable]
public class CausticInfo
{
	public float fSpeed;
	public float fScale;
	public float fScrollSpeedX;
	public float fScrollSpeedY;
}
