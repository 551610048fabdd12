using UnityEngine;

/// <summary>
/// The computer defender: once a launch delay, it launches the enemy nearest to the place of the
/// train that stands a little ahead of the attacker, with the calls of the human's arrows.
/// </summary>
public class ATT_EnemyAIController : ATT_EnemyActionsArray
{
	/// <summary>
	/// How far ahead of the attacker the launched enemy leaves the train, in pixels.
	/// </summary>
	public const float LAUNCH_AHEAD = 250.0f;

	private float m_fPlayerPosX;
	private float m_fNextLaunchTime;

	public ATT_EnemyAIController(ATT_Enemy[] enemies, float fPlayerPosX) : base(enemies, fPlayerPosX)
	{
		m_fPlayerPosX = fPlayerPosX;
		m_fNextLaunchTime = Time.time + NextLaunchDelay();
	}

	public override void UpdateActions(bool bClient)
	{
		base.UpdateActions(bClient);

		if (!bClient && Time.time >= m_fNextLaunchTime)
		{
			ATT_Engine attEngine = ATT_Engine.Instance;
			float fX = m_fPlayerPosX + LAUNCH_AHEAD;
			int nNumWagon, nNumPlacement;
			if (attEngine.GetNearestPlacement(fX, out nNumWagon, out nNumPlacement) && LaunchEnemy(fX, nNumWagon, nNumPlacement))
			{
				attEngine.UseArrow(nNumWagon, nNumPlacement);
			}
			m_fNextLaunchTime = Time.time + NextLaunchDelay();
		}
	}

	private float NextLaunchDelay()
	{
		ATT_Params attParams = ATT_Engine.Instance.Params;
		return Random.Range(attParams.m_fEnemyLaunchDelayMin, attParams.m_fEnemyLaunchDelayMax);
	}
}
