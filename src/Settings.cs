using UnityEngine;

/// <summary>
/// A mini-game's tuning tables: the original values by difficulty and the bounds of the tuning
/// panel.
/// </summary>
public class Settings : MonoBehaviour
{
	protected EngineParams[] m_originalParamsArray = new EngineParams[0];
	public EngineParams m_minParams;
	public EngineParams m_maxParams;

	/// <summary>
	/// A copy of the values for the enemy's difficulty, with the player's own values taken from the
	/// player's difficulty when a human shoots.
	/// </summary>
	public EngineParams GetOriginalParams(int nPlayerDifficulty, int nEnemyDifficulty, bool bAttackerNotAI)
	{
		int nLast = m_originalParamsArray.Length - 1;
		EngineParams original = m_originalParamsArray[Mathf.Min(Mathf.Max(nEnemyDifficulty, 0), nLast)].Copy();
		if (bAttackerNotAI)
		{
			original.CopyPlayerValues(m_originalParamsArray[Mathf.Min(Mathf.Max(nPlayerDifficulty, 0), nLast)]);
		}
		return original;
	}
}
