/*
 * Drives one enemy sprite standing at a hiding place. It places and scales the sprite from that
 * place, plays its Idle, Watch, Attack, Hide, Show and Hit animations, and sends each action on to
 * clients when the engine runs as server. Init must run first, and SetCAPEngine must be called
 * before any action method, because SendClientAction reads the stored engine. Enemies queued at
 * one place get rising ranks, and only rank 0 is spawned. Show refuses until the spawn is more
 * than SPAWN_TIME_MIN seconds old, and the warning sprite is shown only to the defending side in
 * networked play.
 */
using UnityEngine;

public class CAP_Enemy : Enemy
{
    public CAP_Enemy()
    { }

    /// <summary>
    /// Seconds an enemy must have been spawned before Show accepts it. The AI controller also uses
    /// it to delay first shots and to skip freshly spawned enemies.
    /// </summary>
    public const float SPAWN_TIME_MIN = 3f;

    private CAP_HidingPlace m_place;
    private float m_fSpawnTime;
    /// <summary>
    /// Order of arrival at the current place, taken from the place's enemy count. Rank 0 is the
    /// front enemy, and each higher rank is drawn 5 units higher and 1 unit deeper.
    /// </summary>
    public int m_nRankInPlace;
    private CAP_Engine m_Engine;
    public PackedSprite m_WarningPs;
    public bool m_bIsWarning;
    /// <summary>
    /// Stays -1 until a place is assigned.
    /// </summary>
    private int m_nNumHidingPlace = -1;

    public void Init(CAP_HidingPlace place, int nNumHidingPlace, int nId)
    {
        m_nId = nId ;

        ChangePlace(place, nNumHidingPlace);
		SearchWarningPs();
		ShowHideWarningPs( false ) ;
    }
    
    public void Destroy()
    {
        m_place = null;
        m_Engine = null;
    }

    public void ChangePlace(CAP_HidingPlace place, int nNumHidingPlace)
    {
		// The old place gives up its count before the new one is taken, so each place's
		// m_nEnemyCount tracks the enemies assigned to it. The post-increment below gives the
		// first arrival rank 0, the second rank 1, and so on.
		if (m_place != null)
		{
			m_place.m_nEnemyCount--;
		}
		
        m_place = place;
        m_nNumHidingPlace = nNumHidingPlace;

        if (m_place != null)
            m_nRankInPlace = m_place.m_nEnemyCount++;

        m_sprites = GetComponent<SuperSprite>();
        if (m_sprites != null)
        {
            Vector3 v3Pos = Vector3.zero;
            v3Pos.x = place.GetX() - SuperCamera.ScreenSize.width * 0.5f + place.m_v3Offset.x;
            v3Pos.y = place.GetY() - SuperCamera.ScreenSize.height * 0.5f + place.m_v3Offset.y  + m_nRankInPlace * 5;
            v3Pos.z = 201f + place.GetZ() + m_nRankInPlace ;
            this.transform.localPosition = v3Pos;

            Vector3 v3Scale = Vector3.one;
            // The sprite gets smaller the higher it sits, because InverseLerp clamps. With y at
            // -200 or below the scale is 1, with y at 0 or above it is 0.6, and y = -100 gives
            // 0.8. A non-zero m_fScale on the place overrides this.
            float fScale = Mathf.Lerp( 1f, 0.6f, Mathf.InverseLerp( -200f, 0f, v3Pos.y ) ) ;
            if( place.m_fScale != 0f )
                fScale = place.m_fScale ;
            v3Scale.x = fScale;
            v3Scale.y = fScale;
            this.transform.localScale = v3Scale;
        }


        // Only the front enemy starts its spawn timer. Enemies queued behind it are put away
        // through Disappear.
        if (m_nRankInPlace > 0)
            Disappear(true);
        else
            Spawn();
    }
    
    /// <summary>
    /// Moves the sprite to another place's position without changing either place's enemy count or
    /// this enemy's rank. It always uses the height-based scale and ignores the place's m_fScale.
    /// </summary>
    public void ChangeJustPositionPlace( int nNumHidingPlace )
    { 
        m_place = CAP_Engine.Instance.GetHidingPlace(nNumHidingPlace);
        m_nNumHidingPlace = nNumHidingPlace;
        m_sprites = GetComponent<SuperSprite>();
               if (m_sprites != null)
        {
            Vector3 v3Pos = Vector3.zero;
            v3Pos.x = m_place.GetX() - SuperCamera.ScreenSize.width * 0.5f + m_place.m_v3Offset.x;
            v3Pos.y = m_place.GetY() - SuperCamera.ScreenSize.height * 0.5f + m_place.m_v3Offset.y + m_nRankInPlace*5;
            v3Pos.z = 201f + m_place.GetZ() + m_nRankInPlace;
            this.transform.localPosition = v3Pos;

            Vector3 v3Scale = Vector3.one;
            float fScale =  Mathf.Lerp( 1f, 0.6f, Mathf.InverseLerp( -200f, 0f, v3Pos.y ) ) ;
            v3Scale.x = fScale;
            v3Scale.y = fScale;
            this.transform.localScale = v3Scale;
        }
    }
    
    public int GetNumHidingPlace()
    {
        return m_nNumHidingPlace;
    }
	
	/// <summary>
	/// Like Watch, Shoot, Hide and Show, this plays its animation only when forced or when none is
	/// running, returns whether it did, and sends the action to clients. Idle also calls Appear
	/// first when the game object is inactive.
	/// </summary>
	public bool Idle(bool bForceAnim)
	{
	if(m_sprites != null && !m_bIsDead)
	{
		if(bForceAnim || !m_sprites.IsAnimating())
		{
			if( !this.gameObject.active )
				Appear( false ) ;
			// Stopping first lets a forced call cut the current animation instead of waiting for
			// it to end.
			if(bForceAnim) m_sprites.StopAnim () ;
			m_sprites.PlayAnim("Idle");
			SendClientAction(CapEnemyAction.Idle, bForceAnim);
			return true;
		}
	}
        return false;
	}

    public bool Watch(bool bForceAnim)
    {
        if (m_sprites != null && !m_bIsDead)
        {
            if (bForceAnim || !m_sprites.IsAnimating())
            {
                if (bForceAnim) m_sprites.StopAnim();
                m_sprites.PlayAnim("Watch");
                SendClientAction(CapEnemyAction.Watch, bForceAnim);
                return true;
            }
        }
        return false;
    }

    public bool Shoot(bool bForceAnim)
	{
		if(m_sprites != null && !m_bIsDead)
		{
			if(bForceAnim || !m_sprites.IsAnimating())
			{
				if(bForceAnim) m_sprites.StopAnim () ;
				m_sprites.PlayAnim("Attack");
				SendClientAction(CapEnemyAction.Shoot, bForceAnim);
                // Firing clears the warning that announced this shot.
                ShowHideWarningPs( false );
				return true;
			}
		}
        return false;
	}

    /// <summary>
    /// Unlike the other actions, Hide does not check m_bIsDead, so an enemy that was hit can still
    /// play Hide.
    /// </summary>
    public bool Hide(bool bForceAnim)
	{
		if(m_sprites != null)
		{
			if(bForceAnim || !m_sprites.IsAnimating())
			{
				if(bForceAnim) m_sprites.StopAnim () ;
				CAP_Engine.Instance.PlaySfx((int)CAP_Engine.GAME_SOUNDS.GS_E_HIDE);
				m_sprites.PlayAnim("Hide");
				SendClientAction(CapEnemyAction.Hide, bForceAnim);
				return true;
			}
		}
        return false;
	}

    public bool Show(bool bForceAnim)
    {
        // This is also refused while the spawn is SPAWN_TIME_MIN seconds old or less. Every
        // refusal, including one caused by a running animation, writes the log line below.
        if( m_sprites != null && !m_bIsDead && IsSpawnedForSomeTime() )
        {
            if( bForceAnim || !m_sprites.IsAnimating() )
            {
                if( bForceAnim ) m_sprites.StopAnim() ;
				CAP_Engine.Instance.PlaySfx((int)CAP_Engine.GAME_SOUNDS.GS_E_SHOW);
                m_sprites.PlayAnim("Show");
                SendClientAction( CapEnemyAction.Show, bForceAnim ) ;
                return true ;
            }
        }
		Debug.Log("#### dont Show : " + GetID() + " m_bIsDead :" + m_bIsDead + " IsSpawnedForSomeTime() "
		+ IsSpawnedForSomeTime() + " bForceAnim : " + bForceAnim);
        return false ;
    }

    public bool Hit()
	{
			if(m_sprites != null && !m_bIsDead)
			{
				// Hit does not wait for a running animation. It always interrupts, and it works
				// only once per life.
				m_sprites.StopAnim ();
				m_sprites.PlayAnim("Hit");
				m_bIsDead = true ;// Permet d'eliminer les tirs enchainé
                ShowHideWarningPs( false );
				SendClientAction(CapEnemyAction.Hit, false);
				return true;
			}

		return false;
	}
	
	public void Spawn()
	{
		m_fSpawnTime = Time.time;
	}
	
	public float GetSpawnTime()
	{
		return m_fSpawnTime;
	}
	
	public bool IsSpawnedForSomeTime()
	{
		// The test is strictly greater, so at exactly 3 seconds the enemy still counts as fresh.
		float fDelta = Time.time - m_fSpawnTime; 
		return ( fDelta > SPAWN_TIME_MIN );
	}
	
	public void SetCAPEngine( CAP_Engine cap )
	{
		m_Engine = cap;
	}
	
	/// <summary>
	/// Only the server broadcasts. On clients and in local play this does nothing, so actions
	/// replayed through SetClientAction are not sent back out.
	/// </summary>
	public void SendClientAction(CapEnemyAction action, bool bForceAnim)
	{
		if (m_Engine.m_NetBehavior == NetworkBehavior.Server)
		{
			m_Engine.m_NetInterface.SetClientEnemyAction (m_nId, action, bForceAnim);
		}
	}
	

	/// <summary>
	/// Replays an action from the server by calling the matching method with the same force flag.
	/// Those methods still apply their own dead, spawn-time and animation checks, so a replay can
	/// be refused locally.
	/// </summary>
	public void SetClientAction(CapEnemyAction action, bool bForceAnim)
	{
		switch(action) 
		{
		case CapEnemyAction.Hide:
			Hide(bForceAnim);
			break;
			
		case CapEnemyAction.Hit:
			Hit ();
			break;
			
		case CapEnemyAction.Idle:
			Idle(bForceAnim);
			break;
			
		case CapEnemyAction.Shoot:
			Shoot(bForceAnim);
			break;
			
		case CapEnemyAction.Show:
			Show (bForceAnim);
			break;
			
		case CapEnemyAction.Watch:
			Watch(bForceAnim);
			break;	
		}
	}
	
	public void SearchWarningPs()
	{
		// Looks up a child named CAP_Warning. If there is none, m_WarningPs keeps its previous
		// value and the warning shows nothing.
		var childWarningTrans = gameObject.transform.FindChild( "CAP_Warning" );
		if( childWarningTrans != null )
			m_WarningPs = childWarningTrans.gameObject.GetComponent<PackedSprite>();
	}
	
	/// <summary>
	/// In local play the sprite is always hidden and m_bIsWarning keeps its old value. In networked
	/// play the flag records the request and the server forwards it. The sprite itself is shown
	/// only on the defender's side.
	/// </summary>
	public void ShowHideWarningPs( bool bShow )
	{
		CAP_Engine capEngine = CAP_Engine.Instance ;
		// Pas de warning en solo
		if( capEngine.m_NetBehavior == NetworkBehavior.Local )
			bShow = false ;
		else
		{
			m_bIsWarning = bShow ;
	        if (capEngine.m_NetBehavior == NetworkBehavior.Server)
	        {
	            capEngine.m_NetInterface.ShowHideWarningPs(GetID(), bShow);
	        }
			if( !capEngine.IsDefender() )
				bShow = false ;
		}
		if( m_WarningPs != null )
			m_WarningPs.gameObject.SetActiveRecursively( bShow );
	}
    
    public bool IsWarningActive()
    {
        return m_bIsWarning ;
    }
    
    /// <summary>
    /// Tests a point in 1024x768 screen space against the warning sprite's rectangle. The sprite's
    /// offset is scaled by its parent's scale, and its size uses both scales. Adding half the
    /// screen and subtracting half the size turns the centred position into the rectangle's minimum
    /// corner. For example, a sprite centred at 0 with width 100 and scales of 1 needs x strictly
    /// between 462 and 562.
    /// </summary>
    public bool IsWarningContain( Vector2 v2Pos)
    {
        CAP_Engine capEngine = CAP_Engine.Instance ;
		// Pas de warning en solo
        if (capEngine.m_NetBehavior != NetworkBehavior.Local && m_bIsWarning && m_WarningPs != null)
        {
            Vector2 fPos = m_WarningPs.transform.parent.localPosition;
            fPos.x += m_WarningPs.transform.localPosition.x * m_WarningPs.transform.parent.transform.localScale.x;
            fPos.y += m_WarningPs.transform.localPosition.y * m_WarningPs.transform.parent.transform.localScale.y;
            float fWidth = m_WarningPs.width * m_WarningPs.transform.localScale.x * m_WarningPs.transform.parent.transform.localScale.x;
            float fHeight = m_WarningPs.height * m_WarningPs.transform.localScale.y * m_WarningPs.transform.parent.transform.localScale.y;

            // 512
            fPos.x += 1024 * 0.5f - fWidth * 0.5f;
            // 384
            fPos.y += 768 * 0.5f - fHeight * 0.5f;
            return (v2Pos.x > fPos.x && v2Pos.x < fPos.x + fWidth && v2Pos.y > fPos.y && v2Pos.y < fPos.y + fHeight);
        }
        return false;
    }
	
   
}
