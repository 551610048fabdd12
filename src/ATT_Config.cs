using UnityEngine;

/// <summary>
/// The train scene's layout choices: how near, in x and in y, an enemy must come to the attacker to
/// land on it.
/// </summary>
public class ATT_Config : MonoBehaviour
{
	public Vector2 m_vPlayerAndEnnemyHitVector = new Vector2(60f, 60f);
}
