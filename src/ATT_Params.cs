/// <summary>
/// The train attack's tuning; speeds in pixels a second, delays in seconds. ORIGINAL holds the values
/// by difficulty (easy, medium, hard).
/// </summary>
public class ATT_Params : EngineParams
{
	public int m_nWagonCount;
	/// <summary>
	/// A multiplier with no unit: 1.0 on easy up to 1.4 on hard.
	/// </summary>
	public float m_fTrainSpeedRatio;
	public float m_fPlayerSpeed;
	public int m_nEnemyCount;
	/// <summary>
	/// With m_fEnemyIdleDelayMax, bounds a range of idle delays; easy spans 2.0 to 4.0 seconds.
	/// </summary>
	public float m_fEnemyIdleDelayMin;
	public float m_fEnemyIdleDelayMax;
	public float m_fEnemyWakeUpDelay;
	public float m_fEnemyLaunchDelayMin;
	public float m_fEnemyLaunchDelayMax;
	public float m_fAttackerAimDelay;

	/// <summary>
	/// Each row passes the fourteen values in constructor order; the medium row, for instance,
	/// gives 3 hearts, 6 wagons, a train speed ratio of 1.2, a player speed of 330 and 10 enemies.
	/// </summary>
	public static readonly ATT_Params[] ORIGINAL = new ATT_Params[]
	{
		new ATT_Params(4, 6, 1.0f, 300f, 8, 2.0f, 4.0f, 4.0f, 3.0f, 5.0f, 1.0f, 0.3f, 6, 1.0f),
		new ATT_Params(3, 6, 1.2f, 330f, 10, 1.5f, 3.5f, 3.0f, 2.0f, 4.0f, 0.8f, 0.35f, 5, 1.2f),
		new ATT_Params(3, 8, 1.4f, 360f, 12, 1.0f, 3.0f, 2.0f, 1.5f, 3.0f, 0.6f, 0.4f, 4, 1.4f)
	};

	/// <summary>
	/// The first argument and the last three fill fields inherited from the base class rather than
	/// declared here, so changing the parameter order shifts every ORIGINAL row.
	/// </summary>
	public ATT_Params(int nHeartLifeCount, int nWagonCount, float fTrainSpeedRatio, float fPlayerSpeed, int nEnemyCount,
		float fEnemyIdleDelayMin, float fEnemyIdleDelayMax, float fEnemyWakeUpDelay, float fEnemyLaunchDelayMin,
		float fEnemyLaunchDelayMax, float fAttackerAimDelay, float fPlayerShootDelay, int nBulletCount, float fBulletReloadTime)
	{
		m_nHeartLifeCount = nHeartLifeCount;
		m_nWagonCount = nWagonCount;
		m_fTrainSpeedRatio = fTrainSpeedRatio;
		m_fPlayerSpeed = fPlayerSpeed;
		m_nEnemyCount = nEnemyCount;
		m_fEnemyIdleDelayMin = fEnemyIdleDelayMin;
		m_fEnemyIdleDelayMax = fEnemyIdleDelayMax;
		m_fEnemyWakeUpDelay = fEnemyWakeUpDelay;
		m_fEnemyLaunchDelayMin = fEnemyLaunchDelayMin;
		m_fEnemyLaunchDelayMax = fEnemyLaunchDelayMax;
		m_fAttackerAimDelay = fAttackerAimDelay;
		m_fPlayerShootDelay = fPlayerShootDelay;
		m_nBulletCount = nBulletCount;
		m_fBulletReloadTime = fBulletReloadTime;
	}
}
