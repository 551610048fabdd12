using System;
using UnityEngine;

/// <summary>
/// A prop placed on a battlefield.
/// </summary>
[Serializable]
public class PropsMap
{
	public int nPropId;
	public Vector2 vPos;
}
