using System;
using UnityEngine;

/// <summary>
/// The options screen's box telling which online player pressed Back.
/// </summary>
[Serializable]
public class MultiClickInfo
{
	public GameObject BoxGroup;
	public PackedSprite TooglePs;
}
