/*
 * Scrolls a sprite's texture offset at a constant rate per second, measured from the base offset
 * captured by ResetAccumulatedTime. Each frame Update either moves the start of one clip in the
 * sprite's first animation and rebuilds its UVs, or moves the sprite's lower-left pixel directly.
 * Start captures the base, so calling ResetAccumulatedTime later restarts the scroll from wherever
 * the sprite then sits.
 */
using UnityEngine;

public class AnimateBkg : MonoBehaviour
{
	public Vector2		m_v2OffsetBySecond = Vector2.zero;
	public int			m_nNumClipToAnim = -1;
	public Sprite		m_sprite;

	private float		m_fInitialOffsetX;
	private float		m_fInitialOffsetY;
	private float		m_fAccumulatedTime;

	private void Start()
	{
		ResetAccumulatedTime();
	}

	private void Update()
	{
		// A zero rate skips all work, including time accumulation.
		if(m_sprite != null && m_v2OffsetBySecond!= Vector2.zero)
		{
			m_fAccumulatedTime += Time.deltaTime;
			
			// A negative index (the default -1) or a sprite with no animations falls through to
			// the lower-left pixel branch.
			if(m_nNumClipToAnim >= 0 && m_sprite.animations.Length > 0)
			{
				if(m_nNumClipToAnim < m_sprite.animations[0].clips.Length)
				{
					UVAnimation_Auto clip = m_sprite.animations[0].clips[m_nNumClipToAnim];
					if(clip != null)
					{
						float offsetX = m_sprite.lowerLeftPixel.x;
						float offsetY = m_sprite.lowerLeftPixel.y;

						if(m_v2OffsetBySecond.x != 0.0f)
						{
							offsetX = m_fInitialOffsetX + m_v2OffsetBySecond.x * m_fAccumulatedTime;
						}
						if(m_v2OffsetBySecond.y != 0.0f)
						{
							offsetY = m_fInitialOffsetY + m_v2OffsetBySecond.y * m_fAccumulatedTime;
						}

						clip.start.x = offsetX;
						clip.start.y = offsetY;

						m_sprite.animations[0].BuildUVAnim(m_sprite);
					}
				}
			}
			else
			{
				float offsetX = m_sprite.lowerLeftPixel.x;
				float offsetY = m_sprite.lowerLeftPixel.y;
				
				if(m_v2OffsetBySecond.x != 0.0f)
				{
					// Only x wraps: base 10, rate 20 and 2.5 s give 60, and 60 % a width of 50
					// gives 10. C# % keeps the sign, so a negative rate gives negative offsets.
					offsetX = ( m_fInitialOffsetX + m_v2OffsetBySecond.x * m_fAccumulatedTime ) % m_sprite.width;
				}
				if(m_v2OffsetBySecond.y != 0.0f)
				{
					offsetY = m_fInitialOffsetY + m_v2OffsetBySecond.y * m_fAccumulatedTime;
				}
				
				// Offsets are floored to whole pixels, so slow rates advance in one-pixel steps.
				m_sprite.SetLowerLeftPixel( Mathf.FloorToInt(offsetX), Mathf.FloorToInt(offsetY) );
			}
		}
	}
	
	public void ResetAccumulatedTime()
	{
		if(m_sprite != null)
		{
			m_fInitialOffsetX = m_sprite.lowerLeftPixel.x;
			m_fInitialOffsetY = m_sprite.lowerLeftPixel.y;
		}
		m_fAccumulatedTime = 0;
	}
}
