/*
 * Base enemy component that reports its position with the origin moved from screen centre to the
 * lower-left corner. It toggles visibility through its GameObject's active flag and forwards
 * animation queries and pause control to m_sprites. Every animation method returns a neutral value
 * or does nothing when m_sprites is null. Nothing here assigns m_sprites, m_nId or m_bIsDead, so
 * they keep null, -1 and false unless set elsewhere.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
	protected SuperSprite	m_sprites;
	
	protected int			m_nId = - 1;
	protected bool 			m_bIsDead;

	/// <summary>
	/// Adds half the screen width, so a local x of 0 reads as 240 on a 480-wide screen.
	/// </summary>
	public virtual float GetX()
	{
		return transform.localPosition.x + SuperCamera.ScreenSize.width * 0.5f;
	}

	public virtual float GetY()
	{
		return transform.localPosition.y + SuperCamera.ScreenSize.height * 0.5f;
	}

	/// <summary>
	/// Reads only the x scale, so it reports a uniform scale.
	/// </summary>
	public float GetScale()
	{
		return transform.localScale.x;
	}

	/// <summary>
	/// When bRecursive is true, every child is activated as well; when it is false, only this
	/// object's own flag is set.
	/// </summary>
	public virtual void Appear(bool bRecursive)
	{
		if(bRecursive)
		{
			gameObject.SetActiveRecursively(true);
		}

		else
		{
			gameObject.active = true;
		}
	}

	public virtual void Disappear(bool bRecursive)
	{
		if(bRecursive)
		{
			gameObject.SetActiveRecursively(false);
		}

		else
		{
			gameObject.active = false;
		}
	}

	public bool IsVisible()
	{
		return gameObject.active;
	}

	public bool IsDead()
	{
		return m_bIsDead;
	}

	public bool IsAnimating()
	{
		if(m_sprites != null)
		{
			return m_sprites.IsAnimating();
		}

		return false;
	}
	
	public bool Stop()
	{
		if(m_sprites != null)
		{
			m_sprites.StopAnim();

			return true;
		}
		
		return false;
	}

	public void OnPause()
	{
		if(m_sprites != null)
		{
			m_sprites.PauseAnim();
		}
	}

	public void OnResume()
	{
		if(m_sprites != null)
		{
			m_sprites.UnpauseAnim();
		}
	}

	/// <summary>
	/// Gives the fraction of the current animation played, so frame 3 of 12 gives 0.25. A
	/// PackedSprite that has stopped reads as 1. Having no animation, or a current sprite that is
	/// not a PackedSprite, reads as 0.
	/// </summary>
	public float GetAnimationRatio()
	{
		if(m_sprites != null && m_sprites.GetCurAnim() != null)
		{
			PackedSprite sprite = m_sprites.CurrentSprite as PackedSprite;
			if(sprite != null)
			{
				if(sprite.IsAnimating())
				{
					return ((float)sprite.GetCurAnim().GetCurPosition()) / sprite.GetCurAnim().GetFrameCount();
				}

				else
				{
					return 1.0f;
				}
			}
		}
		
		return 0.0f;
	}
	
	public int GetAnimationIndex()
	{
		if(m_sprites != null && m_sprites.GetCurAnim() != null)
		{
			SuperSpriteAnim anim = m_sprites.GetCurAnim();
			if(anim != null)
			{
				return anim.GetCurAnim();
			}
		}
		
		return - 1;
	}
	
	public string GetAnimationName()
	{
		if(m_sprites != null && m_sprites.GetCurAnim() != null)
		{
			SuperSpriteAnim anim = m_sprites.GetCurAnim();
			if(anim != null)
			{
				return anim.spriteAnims[anim.GetCurAnim()].animName;
			}
		}
		
		return string.Empty;
	}

	public int GetID()
	{
		return m_nId;
	}
}
