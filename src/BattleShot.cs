/*
 * Models one battle projectile or damage zone. It is either a sprite that moves in a straight
 * line, or a fixed rectangle with no sprite. Update recomputes the position from elapsed time, and
 * MoveTo keeps m_Rect on the sprite's bounds. The shot is marked ended once its duration has
 * passed. Destroy removes the network objects it spawned, including any impact added by
 * SetCanonImpact.
 */
using UnityEngine;

public class BattleShot
{
	public BattleShot( PackedSprite shot, Vector3 vPos, Vector3 vDir, float speed, float time, ARMY_SIDE As, ShotDamageType DamType, float fDamage )
	{
		GameSingleton pGs = GameSingleton.Instance;
		m_Ps = pGs.InstantiatePackedSprite( shot );
		m_Infos.vStartPos = vPos;
		m_Infos.vDir = vDir;
		// Normalizing makes fSpeed alone set the units moved per second.
		m_Infos.vDir.Normalize();
		MoveTo( m_Infos.vStartPos );
		m_Infos.fDuration = time;
		m_Infos.fSpeed = speed;
		m_Infos.armySide = As;
		m_Infos.fStartTime = Time.time;
		m_Infos.fDamage = fDamage;
		m_Infos.damageType = DamType;
		// Instant damage starts with resistance 1 and every other type starts at 0; Update raises
		// Damage_End shots to 1 once their duration passes.
		m_Infos.fResistance = (m_Infos.damageType == ShotDamageType.Damage_Instant)? 1.0f: 0.0f;
		m_bIsEnded = false;

		if( vDir.x > 0.0f )
		{
			m_Ps.transform.localScale = new Vector3( -1.0f, 1.0f, 1.0f );
		}
	}

	/// <summary>
	/// No sprite is made here, so m_Ps stays null, MoveTo does nothing and m_Rect keeps the given
	/// rectangle for the whole life of the shot.
	/// </summary>
	public BattleShot( Vector3 vPos, Rect uRect, float time, ARMY_SIDE As, ShotDamageType DamType, float fDamage )
	{
		m_Infos.vStartPos = vPos;
		m_Infos.vDir = Vector3.zero;
		m_Infos.fDuration = time;
		m_Infos.fSpeed = 0.0f;
		m_Infos.armySide = As;
		m_Infos.fStartTime = Time.time;
		m_Infos.fDamage = fDamage;
		m_Infos.damageType = DamType;
		m_Infos.fResistance = (m_Infos.damageType == ShotDamageType.Damage_Instant)? 1.0f: 0.0f;
		m_bIsEnded = false;
        m_Rect = uRect;
	}

	public void
	Destroy()
	{
		// Each sprite is destroyed and its field set to null, so a second call does nothing.
		if( m_Ps != null )
		{
			GameSingleton.DestroyNetworkObject( m_Ps.gameObject );
			m_Ps = null;
		}
		if( m_ShotImpact != null )
		{
			GameSingleton.DestroyNetworkObject( m_ShotImpact.gameObject );
			m_ShotImpact = null;
		}
	}

	// For impact of canon
	public void
	SetCanonImpact( PackedSprite Impact, Vector3 vPos )
	{
		GameSingleton pGs = GameSingleton.Instance;
		m_ShotImpact = pGs.InstantiatePackedSprite( Impact );
		m_ShotImpact.transform.localPosition = vPos;
		m_ShotImpact.PlayAnim( 0 );
		pGs.m_NetLvlLoad.PlayPsAnim( m_ShotImpact.gameObject, 0 );
	}

	public void
	SetParent( GameObject go )
	{
		Vector3 vScale = Vector3.one;
		Vector3 vPos = Vector3.zero;

		GameSingleton pGs = GameSingleton.Instance;

		if( m_Ps != null )
		{
			vScale = m_Ps.gameObject.transform.localScale;
			vPos = m_Ps.gameObject.transform.localPosition;

			// Reparenting in Unity keeps the world transform, which rewrites the local scale and
			// position; restoring the saved values keeps the same local placement under the new
			// parent.
			m_Ps.gameObject.transform.parent = go.transform;
			m_Ps.gameObject.transform.localScale = vScale;
			m_Ps.gameObject.transform.localPosition = vPos;

			//Network reattribution of camera because it attaches the shot parent
			if (pGs.m_bIsOnlineGame && !pGs.m_bClientGame)
			{
				NetworkView NetView = m_Ps.gameObject.GetComponent<NetworkView>();
				if( NetView != null )
				{
					pGs.m_NetLvlLoad.SetChildrenToMainCamera( NetView.viewID );
				}
			}
		}

		if( m_ShotImpact != null )
		{
			vScale = m_ShotImpact.gameObject.transform.localScale;
			vPos = m_ShotImpact.gameObject.transform.localPosition;
			
			m_ShotImpact.gameObject.transform.parent = go.transform;
			m_ShotImpact.gameObject.transform.localScale = vScale;
			m_ShotImpact.gameObject.transform.localPosition = vPos;

			//Network reattribution of camera because it attaches the shot parent
			if (pGs.m_bIsOnlineGame && !pGs.m_bClientGame)
			{
				NetworkView NetView = m_ShotImpact.gameObject.GetComponent<NetworkView>();
				if( NetView != null )
				{
					pGs.m_NetLvlLoad.SetChildrenToMainCamera( NetView.viewID );
				}
			}
		}
	}

	public void
	MoveTo( Vector3 vPos )
	{
		if( m_Ps != null )
		{
		    m_Ps.transform.localPosition = vPos;
			UpdateRect();
		}
	}

	public void
	UpdateRect()
	{
		m_Rect.width = m_Ps.width;
		m_Rect.height = m_Ps.height;
		m_Rect.x = m_Ps.transform.localPosition.x - m_Ps.width/2;
		m_Rect.y = m_Ps.transform.localPosition.y - m_Ps.height/2;
	}

	public void
	Update()
	{
		float fDeltaTime = Time.time - m_Infos.fStartTime;
		// Position comes from elapsed time, not from summed steps: speed 100, direction (1,0,0),
		// start at the origin and 0.5 s elapsed give x = 50.
		Vector3 vPos = (fDeltaTime * m_Infos.fSpeed) * m_Infos.vDir + m_Infos.vStartPos;
		MoveTo( vPos );

		if( fDeltaTime > m_Infos.fDuration )
		{
			m_bIsEnded = true;
			if( m_Infos.damageType == ShotDamageType.Damage_End )
			{
				m_Infos.fResistance = 1.0f;
			}
		}
	}

	// For Serialize when in pause
	public void
    UpdateStartTime( float fDelta )
    {
	    // Moving the start forward keeps paused time out of the elapsed time: a shot started at 10
	    // and paused for 3 s reads 2 s elapsed at time 15, not 5.
	    m_Infos.fStartTime += fDelta;
    }

	public ShotInfos m_Infos;
	public PackedSprite m_Ps;
	public PackedSprite m_ShotImpact;
    public Rect m_Rect;
	public bool m_bIsEnded;
}
