/*
 * Drives one enemy through a state machine of idle, watch, jump, fall, ground and hit states,
 * stepping it each frame and choosing which ATT_Enemy animation call to make on each transition.
 * Action is the single entry point for state changes: it asks the enemy to play the matching
 * animation, keeps the old state if the enemy refuses, stamps the start time, and on a server
 * reports the new state. UpdateBasicActions uses that start time and the enemy's initial time to
 * move a falling or landed enemy, test it against the player's hit box and send transforms out.
 * Player speed and Y are cached by the Update setters and read by the next update.
 */
using UnityEngine;

public class ATT_EnemyActions : EnemyActions
{
	public enum ENEMY_ACTION
	{
		EA_NONE,
		EA_IDLE,
		EA_WATCH,
		EA_JUMP,
		EA_FALL,
		EA_GROUND,
		EA_HIT,
		EA_ROOF_IDLE,
		EA_ROOF_WATCH,
		EA_ROOF_JUMP
	}
	
	/// <summary>
	/// Scale grows from 0.75 at the start of a fall by 0.5 per second and is capped at 1.25, so the
	/// cap is reached one second into the fall.
	/// </summary>
	private static float SCALE_AT_START = 0.75f;
	private static float SCALE_GROWING_FACTOR = 0.5f;
	private static float SCALE_AT_END = 1.25f;
	
	public ENEMY_ACTION m_action;
	public ATT_Enemy m_enemy;
	/// <summary>
	/// Randomised wait, in seconds, between entering an idle state and switching to watch; redrawn
	/// after each switch.
	/// </summary>
	protected float m_fNextIdleDelay;
	protected float m_fPlayerPosX;
	protected float m_fPlayerPosY;
	/// <summary>
	/// Extra horizontal speed chosen when a jump ends; added to the train speed while falling and
	/// sent over the network with the fixed X.
	/// </summary>
	protected float m_fDeltaSpeedX;
	protected float m_fPlayerSpeed;
	/// <summary>
	/// Optional veto called on a player collision; when null every collision is accepted.
	/// </summary>
	protected ATT_Engine.ObstacleDelegate m_onObstacleCbk;

	public ATT_EnemyActions(ATT_Enemy enemy, float fPlayerPosX) : base(enemy)
	{
		m_enemy = enemy;
		
		m_fPlayerPosX = fPlayerPosX;

		// Enemies in a wagon without windows start on the roof; an invisible enemy starts in
		// EA_NONE and waits for WakeUp.
		ENEMY_ACTION action = m_enemy.IsInWagonWithoutWindows() ? ENEMY_ACTION.EA_ROOF_IDLE : ENEMY_ACTION.EA_IDLE;
		Action(enemy.IsVisible() ? action : ENEMY_ACTION.EA_NONE);
		
		m_fNextIdleDelay = UnityEngine.Random.Range(ATT_Engine.m_fEnemyIdleDelayMin, ATT_Engine.m_fEnemyIdleDelayMax);
		
		m_enemy.SetScale(SCALE_AT_START);
	}

	/// <summary>
	/// After this m_enemy is null; Action checks for that, but most other members read m_enemy
	/// directly.
	/// </summary>
	public override void Destroy()
	{
		m_action = ENEMY_ACTION.EA_NONE;
		m_enemy = null;
		m_fNextIdleDelay = 0.0f;
		m_fPlayerPosX = 0.0f;
		m_fPlayerPosY = 0.0f;
		m_fDeltaSpeedX = 0.0f;
	}
	
	public void UpdatePlayerSpeed(float fPlayerSpeed)
	{
		m_fPlayerSpeed = fPlayerSpeed;
	}
	
	public void UpdatePlayerPosY(float fPlayerPosY)
	{
		m_fPlayerPosY = fPlayerPosY;
	}
	
	/// <summary>
	/// bClient true skips every idle, watch and jump-end decision below; the fall-to-ground switch,
	/// collisions and hit removal still run on both sides.
	/// </summary>
	public void UpdateBasicActions(bool bClient)
	{
		if (!m_enemy.IsVisible())
		{
			return;
		}

		ATT_Engine attEngine = ATT_Engine.Instance;
		
        // fTime counts from the enemy's initial time and drives horizontal motion; fDeltaTime
        // counts from the current action's start and drives the fall curve and scale.
        float fTime = Time.time - m_enemy.GetInitialTime();
		float fDeltaTime = Time.time - m_fActionStartTime;
        // Horizontal speed of the scenery relative to the player: train speed times the configured
        // ratio minus the player's own speed.
        float fTrainSpeed = ATT_Engine.m_fTrainSpeed * ATT_Engine.Instance.Params.m_fTrainSpeedRatio - m_fPlayerSpeed * 1.0f;
        float fXScreenPos = 0.0f;
        float fYScreenPos = 0.0f;
		bool bTransformChanged = false;
		bool bNetworkSynchro = false;
		float fScale = -1.0f;
		
		// While an animation is still playing only idle timeouts and the fall trajectory are
		// handled; the other states react once the animation has finished.
		if (m_enemy.IsAnimating())
		{
			switch (m_action)
			{
			case ENEMY_ACTION.EA_IDLE:
			case ENEMY_ACTION.EA_ROOF_IDLE:
				if (!bClient && Time.time > m_fActionStartTime + m_fNextIdleDelay)
				{
					Action(m_action == ENEMY_ACTION.EA_IDLE ? ENEMY_ACTION.EA_WATCH : ENEMY_ACTION.EA_ROOF_WATCH);
					m_fNextIdleDelay = UnityEngine.Random.Range(ATT_Engine.m_fEnemyIdleDelayMin, ATT_Engine.m_fEnemyIdleDelayMax);
				}
				break;
			case ENEMY_ACTION.EA_FALL:
				// X advances at train speed plus delta speed since the initial time; Y follows
				// -200·t² since the fall began, so it is -50 after half a second and -200 after
				// one.
				fXScreenPos = (fTrainSpeed + m_fDeltaSpeedX) * fTime;
				fYScreenPos = -200.0f * fDeltaTime * fDeltaTime;
				m_enemy.SetPosX(fXScreenPos);
				m_enemy.SetPosY(fYScreenPos);
				fScale = Mathf.Min(SCALE_AT_START + fDeltaTime * SCALE_GROWING_FACTOR, SCALE_AT_END);
				m_enemy.SetScale(fScale);
				bTransformChanged = true;
				float fYCharacterPosition = m_enemy.GetY();
				// Below 280 the enemy is tested against the player, and a hit removes it inside
				// TestAnyCollisionWithPlayer. Otherwise, once below 220 it lands: X is frozen,
				// bNetworkSynchro keeps the ground block below from running in this same call, and
				// the fixed X and delta speed are sent when online.
				if (fYCharacterPosition < 280.0f && TestAnyCollisionWithPlayer()) {
					Debug.Log("Enemy Collision !!!");
				} else if (fYCharacterPosition < 220.0f)
				{
					m_enemy.FixInitialPosX();
					bNetworkSynchro = true;
					Action(ENEMY_ACTION.EA_GROUND);
					if (attEngine.m_NetBehavior != NetworkBehavior.OfflineMode)
					{
						attEngine.m_NetInterface.SentFixPosX(m_enemy.GetID(), m_enemy.GetInitialPosX(), m_fDeltaSpeedX);
					}
				}
				break;
			}
		}
		else
		{
			switch (m_action)
			{
			case ENEMY_ACTION.EA_NONE: break;
			case ENEMY_ACTION.EA_IDLE: break;
			case ENEMY_ACTION.EA_ROOF_IDLE: break;
			case ENEMY_ACTION.EA_WATCH:
				if (!bClient)
				{
                    // The watch animation has ended; the enemy moves to a new initial position and
                    // returns to idle, which restarts the idle timer through Action.
                    m_enemy.ChangeInitialPosition();
					Action(ENEMY_ACTION.EA_IDLE);
				}
				break;
			case ENEMY_ACTION.EA_ROOF_WATCH:
				if (!bClient)
				{
                    m_enemy.ChangeInitialPosition();
					Action(ENEMY_ACTION.EA_ROOF_IDLE);
				}
				break;
			case ENEMY_ACTION.EA_JUMP:
			case ENEMY_ACTION.EA_ROOF_JUMP:
				if (!bClient)
				{
					
					m_enemy.FixInitialPosX();
					

					// Delta speed aims the fall towards the player: with the player at 500, the
					// enemy at 450 and fTrainSpeed 100, the raw 150 is clamped to the upper bound
					// 0; the lower bound is -100.
					m_fDeltaSpeedX = Mathf.Clamp(m_fPlayerPosX - m_enemy.GetX() + 100.0f, -100, -fTrainSpeed + 100.0f);
					if (attEngine.m_NetBehavior != NetworkBehavior.OfflineMode)
					{
						attEngine.m_NetInterface.SentFixPosX(m_enemy.GetID(), m_enemy.GetInitialPosX(), m_fDeltaSpeedX);
					}
					Action(ENEMY_ACTION.EA_FALL);
				}
				break;
			case ENEMY_ACTION.EA_FALL: break;
			case ENEMY_ACTION.EA_GROUND: break;
			case ENEMY_ACTION.EA_HIT:
				m_enemy.Disappear(true);
				break;
			}
		}

		// Landed enemies keep full scale and scroll left at the player's speed; once past the left
		// edge, measured with the camera width, and not touching the player, they are removed and
		// parked in EA_NONE.
		if (m_action == ENEMY_ACTION.EA_GROUND && !m_enemy.IsDead() && !bNetworkSynchro)
		{
			fScale = SCALE_AT_END;
			bTransformChanged = true;
			m_enemy.SetScale(fScale);
			fXScreenPos = -m_fPlayerSpeed * fTime;
			m_enemy.SetPosX(fXScreenPos);
			
			if (!TestAnyCollisionWithPlayer() && fXScreenPos < -Tools.GetSuperCameraScreenWidth())
			{
				m_enemy.Disappear(true);
				Action(ENEMY_ACTION.EA_NONE);
			}
		}
		// Only a server broadcasts the transform; for ground updates fYScreenPos stays 0, which
		// the receiver treats as keep Y.
		if (bTransformChanged && attEngine.m_NetBehavior == NetworkBehavior.Server)
		{
			attEngine.m_NetInterface.SendTransformChange(m_enemy.GetID(), fXScreenPos, fYScreenPos, fScale);
		}
	}

	/// <summary>
	/// Applies a fixed X and delta speed received over the network, the same pair the sender
	/// computed when the jump ended or the enemy landed.
	/// </summary>
	public void SetFixPosX(float fX, float fDeltaSpeedX)
	{
		m_enemy.FixInitialPosX(fX);
		m_fDeltaSpeedX = fDeltaSpeedX;
	}

	/// <summary>
	/// A Y of exactly 0 is ignored so ground-phase updates, which carry no Y, do not snap the enemy
	/// to 0.
	/// </summary>
	public void SendTransformChange(float fPosX, float fPosY, float fScale)
	{
		if (fPosY != 0)
		{
			m_enemy.SetPosY(fPosY);
		}
		m_enemy.SetPosX(fPosX);
		m_enemy.SetScale(fScale);
	}

	public void EnemyDisappear()
	{
		m_enemy.Disappear(true);
	}

	public override void UpdateActions()
	{
		UpdateActions(false);
	}
	
	/// <summary>
	/// Runs the state update, then, when player one's mouse controls the attacker and this side is
	/// not the defender, raises the hit cursor if the mouse is over this enemy; |= lets any enemy
	/// raise it and nothing here clears it.
	/// </summary>
	public void UpdateActions(bool bClient)
	{
		if (!m_enemy.IsVisible())
		{
			return;
		}

		UpdateBasicActions(bClient);

		ATT_Engine attEngine = ATT_Engine.Instance;
		
		if (attEngine.m_attackerCtrl == GAME_CONTROLLER.GC_P1_MOUSE && !attEngine.IsDefender())
		{
			ATT_Engine.Instance.ShowHitCursor |= Contains(Tools.GetMousePosition());
		}
	}

	/// <summary>
	/// Only a parked (EA_NONE), living enemy is woken, into the same roof or idle state the
	/// constructor picks; the return value lets callers stop after one.
	/// </summary>
	public bool WakeUp()
	{
		if (m_action == ENEMY_ACTION.EA_NONE && !m_enemy.IsDead())
		{
			m_enemy.WakeUp();
			Action(m_enemy.IsInWagonWithoutWindows() ? ENEMY_ACTION.EA_ROOF_IDLE : ENEMY_ACTION.EA_IDLE);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Overlap uses a box around the player with half-extents from the configured hit vector: with
	/// x 50, enemy and player X 40 apart collide, 60 apart do not. On an accepted hit the enemy
	/// disappears, and only non-clients also reset the state to EA_NONE.
	/// </summary>
	public bool TestAnyCollisionWithPlayer()
	{
		float charXScreenPos = m_enemy.GetX();
		float charYScreenPos = m_enemy.GetY();

		Vector2 vR = ATT_Engine.Instance.m_AttConfig.m_vPlayerAndEnnemyHitVector;
        
		if (Mathf.Abs(charXScreenPos - m_fPlayerPosX) < vR.x && Mathf.Abs(charYScreenPos - m_fPlayerPosY) < vR.y)
		{
			bool bAccept = m_onObstacleCbk != null ? m_onObstacleCbk(ATT_Obstacle.OBSTACLE_TYPE.OT_COUNT) : true;
			if (bAccept)
			{
				m_enemy.Disappear(true);
				ATT_Engine attEngine = ATT_Engine.Instance;
				if (attEngine.m_NetBehavior != NetworkBehavior.Client)
				{
					Action(ENEMY_ACTION.EA_NONE);
				}
				return true;
			}
		}

		return false;
	}

	public bool Action(ENEMY_ACTION action)
	{
		return Action(action, true);
	}
	
	/// <summary>
	/// Each target state calls its ATT_Enemy animation method, passing whether the current state is
	/// the natural predecessor; if that call returns false the state, start time and network are
	/// left untouched. A jump is refused while already jumping, falling or grounded. A change is
	/// sent out only when it is this side's own decision and the state really changed.
	/// </summary>
	public bool Action(ENEMY_ACTION action, bool bIsMyOwnDecision)
	{
		if (m_enemy != null)
		{
			switch (action)
			{
			case ENEMY_ACTION.EA_NONE: m_enemy.Stop(); break;
			case ENEMY_ACTION.EA_IDLE:
				bool bIdleAnimPlay = IsIdleAnimPlay();
				if (!m_enemy.Idle(true, bIdleAnimPlay)) { return false; }
				break;
			case ENEMY_ACTION.EA_ROOF_IDLE:
				if (!m_enemy.RoofIdle(true)) { return false; }
				break;
			case ENEMY_ACTION.EA_WATCH:
				if (!m_enemy.Watch(m_action==ENEMY_ACTION.EA_IDLE)) { return false; }
				break;
			case ENEMY_ACTION.EA_ROOF_WATCH:
				if (!m_enemy.RoofWatch(m_action==ENEMY_ACTION.EA_ROOF_IDLE)) { return false; }
				break;
			case ENEMY_ACTION.EA_JUMP:
				if (m_action == ENEMY_ACTION.EA_JUMP || m_action == ENEMY_ACTION.EA_FALL || m_action == ENEMY_ACTION.EA_GROUND || !m_enemy.Jump(true)) { return false; }
				break;
			case ENEMY_ACTION.EA_ROOF_JUMP:
				if (m_action == ENEMY_ACTION.EA_ROOF_JUMP || m_action == ENEMY_ACTION.EA_FALL || m_action == ENEMY_ACTION.EA_GROUND || !m_enemy.RoofJump(true)) { return false; }
				break;
			case ENEMY_ACTION.EA_FALL:
				if (!m_enemy.Fall(m_action == ENEMY_ACTION.EA_JUMP)) { return false; }
				break;
			case ENEMY_ACTION.EA_GROUND:
				if (!m_enemy.Ground(m_action == ENEMY_ACTION.EA_FALL)) { return false; }
				break;
			case ENEMY_ACTION.EA_HIT:
				if (!m_enemy.Hit()) { return false; }
				break;
			}

			if (m_action != action && bIsMyOwnDecision)
			{
				SendNetworkAction(action, bIsMyOwnDecision);
			}
			
			m_action = action;
			m_fActionStartTime = Time.time;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The flag is sticky: once set in a watch state it stays true through later states, so calling
	/// this just before a hit records whether the enemy was shot while watching.
	/// </summary>
	public bool IsKillInWindow()
	{
		if (m_action == ENEMY_ACTION.EA_ROOF_WATCH || m_action == ENEMY_ACTION.EA_WATCH)
		{
			m_enemy.bKillInWindow = true;
		}
		return m_enemy.bKillInWindow;
	}

	/// <summary>
	/// Only the server forwards actions, as the enum's integer value, so the enum order must match
	/// on both sides.
	/// </summary>
	public void SendNetworkAction(ENEMY_ACTION action, bool bIsMyOwnDecision)
	{
		ATT_Engine attEngine = ATT_Engine.Instance;

		if (bIsMyOwnDecision && attEngine.m_NetBehavior == NetworkBehavior.Server)
		{
			attEngine.m_NetInterface.SetNetworkEnemyAction(m_enemy.GetID(), (int) action);
		}
	}

	public void SetObstacleDelegate(ATT_Engine.ObstacleDelegate cbk)
	{
		m_onObstacleCbk = cbk;
	}
	
	/// <summary>
	/// Jumps start only from idle or watch states of a visible enemy.
	/// </summary>
	public bool CanJump()
	{
		if (m_enemy.IsVisible())
		{
			if (m_action == ENEMY_ACTION.EA_IDLE || m_action == ENEMY_ACTION.EA_ROOF_IDLE || m_action == ENEMY_ACTION.EA_WATCH || m_action == ENEMY_ACTION.EA_ROOF_WATCH)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool HasJumped()
	{
		if (m_enemy.IsVisible())
		{
			if (m_action == ENEMY_ACTION.EA_FALL || m_action == ENEMY_ACTION.EA_GROUND)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Hit area depends on state and animation index, with sizes before scaling and centred on the
	/// enemy. Watch index 0 grows in height with animation progress, index 1 is full size and index
	/// 2 shrinks: at ratio 0.25 it is 60 wide and 60 high. Other indices and other states never
	/// contain the point.
	/// </summary>
	public bool Contains(Vector2 v2Pos)
	{	
		float fX = m_enemy.GetX();
		float fY = m_enemy.GetY();
		float fScale = m_enemy.GetScale();
		float fAnimationRatio = m_enemy.GetAnimationRatio();
		int nAnimationIndex = m_enemy.GetAnimationIndex();
		float fRadiusRatio = 1.0f;

		switch (m_action)
		{
		case ENEMY_ACTION.EA_WATCH:
		case ENEMY_ACTION.EA_ROOF_WATCH:
			{
				switch (nAnimationIndex)
				{
				case 0:
					return ContainsWithRect(v2Pos, fX, fY,  60 * fRadiusRatio, fAnimationRatio*80, fScale);
				case 1:
					return ContainsWithRect(v2Pos, fX, fY,  60 * fRadiusRatio, 80, fScale);
				case 2:
					fAnimationRatio = 1f - fAnimationRatio; // start at 100 and diminish to 0
					return ContainsWithRect(v2Pos, fX, fY, 40 * fRadiusRatio + 20.0f, 80 * fRadiusRatio * fAnimationRatio, fScale);
				}
				break;
			}
		case ENEMY_ACTION.EA_JUMP:
		case ENEMY_ACTION.EA_ROOF_JUMP:
			{
				switch (nAnimationIndex)
				{
				case 0:
					return ContainsWithRect(v2Pos, fX, fY,  60*fRadiusRatio, 80*fAnimationRatio, fScale);
				case 1:
					// Second jump frame grows as it plays: at ratio 0.5 the box is 80 by 115 with
					// its centre offset by +10 in Y.
					return ContainsWithRect(v2Pos, fX, fY + fAnimationRatio*20, 60 + fAnimationRatio*40 * fRadiusRatio, 80 + fAnimationRatio*70 * fRadiusRatio, fScale);
				}
				break;
			}
		case ENEMY_ACTION.EA_FALL:
		case ENEMY_ACTION.EA_GROUND:
			{
				return ContainsWithRect(v2Pos, fX, fY+20, 100 * fRadiusRatio, 150 * fRadiusRatio, fScale);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Scales the size, then centres the rectangle on (fX, fY): width 100 at scale 1.25 becomes
	/// 125, spanning fX-62.5 to fX+62.5.
	/// </summary>
	public bool ContainsWithRect(Vector2 v2Pos, float fX, float fY, float fWidth, float fHeight, float fScale)
	{
		fWidth *= fScale;
		fHeight *= fScale;

		Rect hit = new Rect(fX - fWidth * 0.5f, fY - fHeight * 0.5f, fWidth, fHeight);

		return hit.Contains(v2Pos);
	}

	public bool IsIdleAnimPlay()
	{
		return m_enemy.IsInWindows(); // like for player, only in wagon with windows
	}
}
