/// <summary>
/// The fort capture's tuning, in the order of the tuning panel; delays in seconds, speeds in gauges
/// a second. ORIGINAL holds the values by difficulty (easy, medium, hard), MIN and MAX the panel's
/// bounds.
/// </summary>
public class CAP_Params : EngineParams
{
	/// <summary>
	/// Enemies in one capture: 8, 10 and 12 from easy to hard.
	/// </summary>
	public int m_nEnemyCount;
	public int m_nHidingPlaceCount;
	/// <summary>
	/// In each ORIGINAL row this stays below m_nHidingPlaceCount (4 of 5, 4 of 5, 5 of 6).
	/// </summary>
	public int m_nHidingPlaceUsed;
	public int m_nEnemyAtSameTime;
	/// <summary>
	/// Harder rows empty faster (0.4 to 0.6) and fill slower (0.3 to 0.2).
	/// </summary>
	public float m_fPlayerHideEmptySpeed;
	public float m_fPlayerHideFullSpeed;
	/// <summary>
	/// Each Min/Max pair gives a range for Random.Range; every ORIGINAL row keeps Min at or under
	/// Max.
	/// </summary>
	public float m_fEnemyShowDelayMin;
	public float m_fEnemyShowDelayMax;
	/// <summary>
	/// CAP_EnemyActions waits a shoot delay once shown, a hide delay after shooting and an idle
	/// delay while idle, each scaled by CAP_Engine.s_fEnemyPercentDelay.
	/// </summary>
	public float m_fEnemyShootDelayMin;
	public float m_fEnemyShootDelayMax;
	public float m_fEnemyHideDelayMin;
	public float m_fEnemyHideDelayMax;
	public float m_fEnemyIdleDelayMin;
	public float m_fEnemyIdleDelayMax;
	/// <summary>
	/// Used unscaled as the wait after spawning: 0.8 s easy, 1.2 s hard.
	/// </summary>
	public float m_fEnemyTimeToSpawn;
	public float m_fEnemyEndPercentDelay;

	/// <summary>
	/// Rows are picked by difficulty index: 0 easy, 1 medium, 2 hard.
	/// </summary>
	public static readonly CAP_Params[] ORIGINAL = new CAP_Params[]
	{
		new CAP_Params(4, 8, 5, 4, 1, 0.4f, 0.3f, 2.5f, 5.0f, 1.2f, 1.8f, 0.8f, 1.2f, 4.0f, 7.0f, 0.25f, 8, 0.8f, 1.5f, 60f),
		new CAP_Params(3, 10, 5, 4, 2, 0.5f, 0.25f, 2.0f, 4.0f, 0.8f, 1.4f, 0.6f, 1.0f, 3.0f, 6.0f, 0.3f, 6, 1.0f, 1.0f, 40f),
		new CAP_Params(2, 12, 6, 5, 3, 0.6f, 0.2f, 1.5f, 3.0f, 0.5f, 1.0f, 0.4f, 0.8f, 2.5f, 5.0f, 0.35f, 5, 1.2f, 0.8f, 30f)
	};

	/// <summary>
	/// Both follow the constructor's argument order, column by column.
	/// </summary>
	public static readonly CAP_Params MIN = new CAP_Params(1, 1, 1, 1, 1, 0.05f, 0.05f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.05f, 1, 0.1f, 0.1f, 10f);
	public static readonly CAP_Params MAX = new CAP_Params(10, 30, 10, 10, 5, 5f, 5f, 10f, 10f, 10f, 10f, 10f, 10f, 10f, 10f, 2f, 20, 5f, 5f, 100f);

	/// <summary>
	/// The arguments are positional; swapping two neighbouring floats still compiles, so keep
	/// ORIGINAL, MIN and MAX in this order.
	/// </summary>
	public CAP_Params(int nHeartLifeCount, int nEnemyCount, int nHidingPlaceCount, int nHidingPlaceUsed, int nEnemyAtSameTime,
		float fPlayerHideEmptySpeed, float fPlayerHideFullSpeed, float fEnemyShowDelayMin, float fEnemyShowDelayMax,
		float fEnemyShootDelayMin, float fEnemyShootDelayMax, float fEnemyHideDelayMin, float fEnemyHideDelayMax,
		float fEnemyIdleDelayMin, float fEnemyIdleDelayMax, float fPlayerShootDelay, int nBulletCount, float fBulletReloadTime,
		float fEnemyTimeToSpawn, float fEnemyEndPercentDelay)
	{
		m_nHeartLifeCount = nHeartLifeCount;
		m_nEnemyCount = nEnemyCount;
		m_nHidingPlaceCount = nHidingPlaceCount;
		m_nHidingPlaceUsed = nHidingPlaceUsed;
		m_nEnemyAtSameTime = nEnemyAtSameTime;
		m_fPlayerHideEmptySpeed = fPlayerHideEmptySpeed;
		m_fPlayerHideFullSpeed = fPlayerHideFullSpeed;
		m_fEnemyShowDelayMin = fEnemyShowDelayMin;
		m_fEnemyShowDelayMax = fEnemyShowDelayMax;
		m_fEnemyShootDelayMin = fEnemyShootDelayMin;
		m_fEnemyShootDelayMax = fEnemyShootDelayMax;
		m_fEnemyHideDelayMin = fEnemyHideDelayMin;
		m_fEnemyHideDelayMax = fEnemyHideDelayMax;
		m_fEnemyIdleDelayMin = fEnemyIdleDelayMin;
		m_fEnemyIdleDelayMax = fEnemyIdleDelayMax;
		m_fPlayerShootDelay = fPlayerShootDelay;
		m_nBulletCount = nBulletCount;
		m_fBulletReloadTime = fBulletReloadTime;
		m_fEnemyTimeToSpawn = fEnemyTimeToSpawn;
		m_fEnemyEndPercentDelay = fEnemyEndPercentDelay;
	}

	/// <summary>
	/// The gauge belongs to the player's side too.
	/// </summary>
	public override void CopyPlayerValues(EngineParams other)
	{
		// The base values are copied first, then the two gauge speeds.
		base.CopyPlayerValues(other);
		// Another kind of params gets only the base copy.
		CAP_Params cap = other as CAP_Params;
		if (cap != null)
		{
			m_fPlayerHideEmptySpeed = cap.m_fPlayerHideEmptySpeed;
			m_fPlayerHideFullSpeed = cap.m_fPlayerHideFullSpeed;
		}
	}
}
