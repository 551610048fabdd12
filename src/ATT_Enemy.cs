using UnityEngine;

/// <summary>
/// An enemy of the train: at a window of its wagon or on its roof, it rides with the train; once it
/// falls it moves by itself, from the x and the time fixed when it left (FixInitialPosX) and the y
/// of its place. Its animations: Idle, Watch (three parts), Jump (two parts), RoofIdle, RoofWatch,
/// RoofJump, Fall, Ground, Hit.
/// </summary>
public class ATT_Enemy : Enemy
{
	/// <summary>
	/// The scale on the train, where ATT_EnemyActions starts it.
	/// </summary>
	public const float TRAIN_SCALE = 0.75f;

	public bool bKillInWindow = false;

	private ATT_Wagon m_wagon = null;
	private int m_nNumWagon = 0;
	private int m_nNumPlacement = 0;
	private bool m_bOnTrain = true;
	private float m_fInitialPosX = 0.0f;
	private float m_fInitialPosY = 0.0f;
	private float m_fInitialTime = 0.0f;

	public void Init(int nId, int nNumWagon, int nNumPlacement)
	{
		m_nId = nId;
		m_sprites = GetComponent<SuperSprite>();
		ChangeWagon(nNumWagon, nNumPlacement);
	}

	/// <summary>
	/// Puts the enemy at that place of that wagon, on the train.
	/// </summary>
	public void ChangeWagon(int nNumWagon, int nNumPlacement)
	{
		m_wagon = ATT_Engine.Instance.GetWagon(nNumWagon);
		m_nNumWagon = nNumWagon;
		m_nNumPlacement = nNumPlacement;
		m_bOnTrain = true;
		FollowWagon();
	}

	/// <summary>
	/// After a watch, the enemy takes another place of its wagon; the server tells the client.
	/// </summary>
	public void ChangeInitialPosition()
	{
		ChangeWagon(m_nNumWagon, Random.Range(0, m_wagon.GetPlacementCount()));
		ATT_Engine attEngine = ATT_Engine.Instance;
		if (attEngine.m_NetBehavior == NetworkBehavior.Server)
		{
			attEngine.m_NetInterface.ChangeEnemyPosition(m_nId, m_nNumWagon, m_nNumPlacement, true);
		}
	}

	public int GetNumWagon()
	{
		return m_nNumWagon;
	}

	public int GetNumPlacement()
	{
		return m_nNumPlacement;
	}

	public bool IsInWagonWithoutWindows()
	{
		return m_wagon.IsWagonWithoutWindows();
	}

	public bool IsInWindows()
	{
		return !m_wagon.IsWagonWithoutWindows();
	}

	/// <summary>
	/// On the train, the enemy keeps to its place as the wagon moves.
	/// </summary>
	void LateUpdate()
	{
		if (m_bOnTrain)
		{
			FollowWagon();
		}
	}

	private void FollowWagon()
	{
		Vector2 v2Pos = m_wagon.GetPlacementPos(m_nNumPlacement);
		m_fInitialPosY = v2Pos.y;
		Vector3 v3Pos = transform.localPosition;
		v3Pos.x = v2Pos.x - SuperCamera.ScreenSize.width * 0.5f;
		v3Pos.y = v2Pos.y - SuperCamera.ScreenSize.height * 0.5f;
		transform.localPosition = v3Pos;
	}

	#region Position
	public void SetScale(float fScale)
	{
		transform.localScale = new Vector3(fScale, fScale, 1f);
	}

	/// <summary>
	/// fX from the x fixed when the enemy left its place.
	/// </summary>
	public void SetPosX(float fX)
	{
		Vector3 v3Pos = transform.localPosition;
		v3Pos.x = m_fInitialPosX + fX - SuperCamera.ScreenSize.width * 0.5f;
		transform.localPosition = v3Pos;
	}

	/// <summary>
	/// fY from the height of its place.
	/// </summary>
	public void SetPosY(float fY)
	{
		Vector3 v3Pos = transform.localPosition;
		v3Pos.y = m_fInitialPosY + fY - SuperCamera.ScreenSize.height * 0.5f;
		transform.localPosition = v3Pos;
	}

	/// <summary>
	/// Fixes the current x and the time as the start of the next move.
	/// </summary>
	public void FixInitialPosX()
	{
		FixInitialPosX(GetX());
	}

	public void FixInitialPosX(float fX)
	{
		m_fInitialPosX = fX;
		m_fInitialTime = Time.time;
	}

	public float GetInitialPosX()
	{
		return m_fInitialPosX;
	}

	public float GetInitialTime()
	{
		return m_fInitialTime;
	}
	#endregion

	#region Actions
	/// <summary>
	/// Back at its place on the train, in sight.
	/// </summary>
	public void WakeUp()
	{
		ChangeWagon(m_nNumWagon, m_nNumPlacement);
		SetScale(TRAIN_SCALE);
		Appear(true);
	}

	/// <summary>
	/// Without bPlayAnim the enemy stays still.
	/// </summary>
	public bool Idle(bool bForceAnim, bool bPlayAnim)
	{
		if (!bPlayAnim)
		{
			return Stop();
		}
		return Play("Idle", bForceAnim);
	}

	public bool RoofIdle(bool bForceAnim)
	{
		return Play("RoofIdle", bForceAnim);
	}

	public bool Watch(bool bForceAnim)
	{
		return Play("Watch", bForceAnim);
	}

	public bool RoofWatch(bool bForceAnim)
	{
		return Play("RoofWatch", bForceAnim);
	}

	public bool Jump(bool bForceAnim)
	{
		return Play("Jump", bForceAnim);
	}

	public bool RoofJump(bool bForceAnim)
	{
		return Play("RoofJump", bForceAnim);
	}

	/// <summary>
	/// The enemy leaves the train.
	/// </summary>
	public bool Fall(bool bForceAnim)
	{
		if (!Play("Fall", bForceAnim))
		{
			return false;
		}
		m_bOnTrain = false;
		return true;
	}

	public bool Ground(bool bForceAnim)
	{
		return Play("Ground", bForceAnim);
	}

	/// <summary>
	/// A hit enemy is dead: it never wakes up again.
	/// </summary>
	public bool Hit()
	{
		if (!Play("Hit", true))
		{
			return false;
		}
		m_bIsDead = true;
		return true;
	}

	/// <summary>
	/// Plays the animation when forced or when none runs; refused once dead.
	/// </summary>
	private bool Play(string sAnim, bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead && (bForceAnim || !m_sprites.IsAnimating()))
		{
			if (bForceAnim)
			{
				m_sprites.StopAnim();
			}
			m_sprites.PlayAnim(sAnim);
			return true;
		}
		return false;
	}
	#endregion
}
