/// <summary>
/// The tuning of a mini-game that the shared Engine reads: the player's hearts, bullets and their
/// reload, and the time between two shots.
/// </summary>
public class EngineParams
{
	public int m_nHeartLifeCount;
	public int m_nBulletCount;
	public float m_fBulletReloadTime;
	public float m_fPlayerShootDelay;

	public EngineParams Copy()
	{
		return (EngineParams)MemberwiseClone();
	}

	/// <summary>
	/// Takes the values that belong to the player's side from other.
	/// </summary>
	public virtual void CopyPlayerValues(EngineParams other)
	{
		m_nHeartLifeCount = other.m_nHeartLifeCount;
		m_nBulletCount = other.m_nBulletCount;
		m_fBulletReloadTime = other.m_fBulletReloadTime;
		m_fPlayerShootDelay = other.m_fPlayerShootDelay;
	}
}
