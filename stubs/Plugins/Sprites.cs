// Stand-in for the sprite kit (SpriteManager 2): sprites keep their size, colour, anchor and clipping;
// nothing is drawn. Every sprite here lacks its art, so any animation index or name plays a blank
// placeholder animation of 16 frames at 20 fps: the frame delegate runs on each frame, the complete
// delegate at its end, and it loops as the animation's loop setting says.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Advances every playing animation once a frame, after Update.</summary>
internal static class SpriteAnimator
{
	private static readonly Dictionary<object, System.Action> s_Playing = new Dictionary<object, System.Action>();

	static SpriteAnimator()
	{
		Player.OnFrame += Tick;
	}

	internal static void Play(object owner, System.Action tick)
	{
		s_Playing[owner] = tick;
	}

	internal static void Stop(object owner)
	{
		s_Playing.Remove(owner);
	}

	private static void Tick()
	{
		foreach (System.Action tick in new List<System.Action>(s_Playing.Values))
			tick();
	}
}

public struct Rect3D
{
	public Vector3 topLeft;
	public Vector3 topRight;
	public Vector3 bottomLeft;

	public Rect3D(Vector3 tl, Vector3 tr, Vector3 bl)
	{
		topLeft = tl;
		topRight = tr;
		bottomLeft = bl;
	}

	public Rect3D(Rect r)
	{
		topLeft = new Vector3(r.x, r.y + r.height, 0f);
		topRight = new Vector3(r.x + r.width, r.y + r.height, 0f);
		bottomLeft = new Vector3(r.x, r.y, 0f);
	}

	public float width
	{
		get { return Length(topRight - topLeft); }
	}

	public float height
	{
		get { return Length(topLeft - bottomLeft); }
	}

	private static float Length(Vector3 v)
	{
		return (float)System.Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
	}
}

[RequireComponent(typeof(Renderer))]
public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT
	}

	public float width;
	public float height;
	public Color color = Color.white;
	public bool pixelPerfect;
	public Camera renderCamera;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public Rect3D clippingRect;
	public bool hidden;

	protected virtual void Awake()
	{
	}

	public virtual Rect3D ClippingRect
	{
		get { return clippingRect; }
		set { clippingRect = value; }
	}

	public virtual void Hide(bool tf)
	{
		hidden = tf;
		if (renderer != null)
			renderer.enabled = !tf;
	}

	public virtual void Delete()
	{
	}

	public void SetAnchor(ANCHOR_METHOD a)
	{
		anchor = a;
	}

	/// <summary>
	/// Ignored here; in the kit it pulls the sprite's UVs in by these amounts so neighbouring
	/// texels don't bleed into its edges.
	/// </summary>
	public void SetBleedCompensation(float x, float y)
	{
	}

	/// <summary>
	/// Does nothing here; in the kit it fits the sprite to renderCamera when the sprite is
	/// pixel-perfect.
	/// </summary>
	public void SetCamera()
	{
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetMaterial(Material mat)
	{
		renderer.material = mat;
	}

	public void SetSize(float w, float h)
	{
		// Only the fields change here; in the kit the sprite's mesh is also rebuilt to the new
		// size.
		width = w;
		height = h;
	}

	public void SetTexture(Texture2D tex)
	{
		renderer.material.mainTexture = tex;
	}

	/// <summary>
	/// Ignored here; in the kit it sets the part of the texture that the sprite shows.
	/// </summary>
	public void SetUVs(Rect uv)
	{
	}
}

/// <summary>An animation; without its art each has 16 blank frames at 20 fps.</summary>
[System.Serializable]
public class UVAnimation
{
	public const int BlankFrameCount = 16;

	public string name = string.Empty;
	/// <summary>0 plays once, -1 loops for ever, n repeats n more times.</summary>
	public int loopCycles;
	public float framerate = 20f;
	internal int m_nCurFrame;

	public int GetCurPosition()
	{
		return m_nCurFrame;
	}

	public int GetFrameCount()
	{
		return BlankFrameCount;
	}
}

[System.Serializable]
public class UVAnimation_Auto : UVAnimation
{
	public Vector2 start;
}

[System.Serializable]
public class UVAnimation_Multi
{
	public string name = string.Empty;
	public UVAnimation_Auto[] clips = new UVAnimation_Auto[0];

	/// <summary>
	/// Builds nothing here; in the kit it lays out each clip's frames on the sprite's texture.
	/// </summary>
	public void BuildUVAnim(Sprite s)
	{
	}
}

public class SpriteBase : SpriteRoot
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);
	public delegate void AnimFrameDelegate(SpriteBase sprite, int frame);

	private AnimCompleteDelegate m_AnimComplete;
	private AnimFrameDelegate m_AnimFrame;
	private UVAnimation m_Anim;
	private int m_nCurAnimIndex = -1;
	private int m_nStep = 1;
	private int m_nLoopsLeft;
	private float m_fFrameTime;
	private bool m_bAnimating;

	public virtual int CurAnimIndex
	{
		get { return m_nCurAnimIndex; }
		set { m_nCurAnimIndex = value; }
	}

	public bool IsAnimating()
	{
		return m_bAnimating;
	}

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
	{
		m_AnimComplete = del;
	}

	public void SetAnimFrameDelegate(AnimFrameDelegate del)
	{
		m_AnimFrame = del;
	}

	/// <summary>The animation at the index, or the blank one that stands for missing art.</summary>
	internal virtual UVAnimation AnimationAt(int index)
	{
		return new UVAnimation();
	}

	internal virtual int IndexOfAnimation(string name)
	{
		return -1;
	}

	internal UVAnimation CurrentAnimation
	{
		get { return m_Anim; }
	}

	public void PlayAnim(int index)
	{
		PlayAnim(index, 0);
	}

	public void PlayAnim(int index, int frame)
	{
		Play(index, AnimationAt(index), frame, 1);
	}

	public void PlayAnim(string name)
	{
		PlayAnim(name, 0);
	}

	public void PlayAnim(string name, int frame)
	{
		int index = IndexOfAnimation(name);
		UVAnimation anim = AnimationAt(index);
		if (index < 0)
			anim.name = name;
		Play(index, anim, frame, 1);
	}

	public void PlayAnimInReverse(int index)
	{
		Play(index, AnimationAt(index), UVAnimation.BlankFrameCount - 1, -1);
	}

	private void Play(int index, UVAnimation anim, int frame, int step)
	{
		m_nCurAnimIndex = index;
		m_Anim = anim;
		m_Anim.m_nCurFrame = Mathf.Max(0, Mathf.Min(frame, UVAnimation.BlankFrameCount - 1));
		m_nStep = step;
		m_nLoopsLeft = anim.loopCycles;
		m_fFrameTime = 0f;
		m_bAnimating = true;
		SpriteAnimator.Play(this, Tick);
	}

	public void PauseAnim()
	{
		m_bAnimating = false;
		SpriteAnimator.Stop(this);
	}

	public void UnpauseAnim()
	{
		if (m_Anim == null)
			return;
		m_bAnimating = true;
		SpriteAnimator.Play(this, Tick);
	}

	private void Tick()
	{
		if (this == null || !m_bAnimating)
		{
			SpriteAnimator.Stop(this);
			return;
		}
		if (!gameObject.active)
			return;
		m_fFrameTime += Time.deltaTime;
		float fFrameLength = 1f / m_Anim.framerate;
		while (m_bAnimating && m_fFrameTime >= fFrameLength)
		{
			m_fFrameTime -= fFrameLength;
			int nNext = m_Anim.m_nCurFrame + m_nStep;
			if (nNext < 0 || nNext >= UVAnimation.BlankFrameCount)
			{
				if (m_nLoopsLeft == 0)
				{
					m_bAnimating = false;
					SpriteAnimator.Stop(this);
					if (m_AnimComplete != null)
						m_AnimComplete(this);
					return;
				}
				if (m_nLoopsLeft > 0)
					m_nLoopsLeft--;
				nNext = m_nStep > 0 ? 0 : UVAnimation.BlankFrameCount - 1;
			}
			m_Anim.m_nCurFrame = nNext;
			if (m_AnimFrame != null)
				m_AnimFrame(this, nNext);
		}
	}
}

public class AutoSpriteBase : SpriteBase
{
	public UVAnimation[] animations = new UVAnimation[0];

	internal override UVAnimation AnimationAt(int index)
	{
		return index >= 0 && index < animations.Length && animations[index] != null ? animations[index] : base.AnimationAt(index);
	}

	internal override int IndexOfAnimation(string name)
	{
		for (int i = 0; i < animations.Length; i++)
			if (animations[i] != null && animations[i].name == name)
				return i;
		return -1;
	}

	public UVAnimation GetCurAnim()
	{
		return CurrentAnimation;
	}
}

public class PackedSprite : AutoSpriteBase
{
}

public class Sprite : SpriteBase
{
	public UVAnimation_Multi[] animations = new UVAnimation_Multi[0];
	public Vector2 lowerLeftPixel;

	public void SetLowerLeftPixel(int x, int y)
	{
		lowerLeftPixel = new Vector2(x, y);
	}
}

[System.Serializable]
public class SuperSpriteAnimElement
{
	public AutoSpriteBase sprite;
	public string animName = string.Empty;
	public UVAnimation anim = new UVAnimation();
}

[System.Serializable]
public class SuperSpriteAnim
{
	public string name = string.Empty;
	/// <summary>How many times the animation plays again after the first: -1 for ever.</summary>
	public int loopCycles;
	public SuperSpriteAnimElement[] spriteAnims = new SuperSpriteAnimElement[0];
	internal int m_nCurElement;

	public int GetCurAnim()
	{
		return m_nCurElement;
	}
}

/// <summary>Plays the elements of an animation one after the other, each for its blank 16 frames,
/// again from the first as many times as its loopCycles says.</summary>
public class SuperSprite : MonoBehaviour
{
	public SuperSpriteAnim[] animations = new SuperSpriteAnim[0];
	private SuperSpriteAnim m_CurAnim;
	private int m_nLoopsLeft;
	private float m_fElapsed;
	private bool m_bAnimating;

	private static float ElementLength
	{
		get { return UVAnimation.BlankFrameCount / 20f; }
	}

	public SuperSpriteAnim GetCurAnim()
	{
		return m_CurAnim;
	}

	public SpriteBase CurrentSprite
	{
		get
		{
			if (m_CurAnim == null || m_CurAnim.spriteAnims.Length == 0)
				return null;
			return m_CurAnim.spriteAnims[m_CurAnim.m_nCurElement].sprite;
		}
	}

	public bool IsAnimating()
	{
		return m_bAnimating;
	}

	public void PlayAnim(string name)
	{
		m_CurAnim = System.Array.Find(animations, a => a != null && a.name == name);
		if (m_CurAnim == null)
			return;
		m_CurAnim.m_nCurElement = 0;
		m_nLoopsLeft = m_CurAnim.loopCycles;
		m_fElapsed = 0f;
		m_bAnimating = true;
		StartElement();
		SpriteAnimator.Play(this, Tick);
	}

	private void StartElement()
	{
		if (m_CurAnim.spriteAnims.Length == 0)
			return;
		SuperSpriteAnimElement element = m_CurAnim.spriteAnims[m_CurAnim.m_nCurElement];
		if (element.sprite != null)
			element.sprite.PlayAnim(element.animName);
	}

	public void StopAnim()
	{
		m_bAnimating = false;
		SpriteAnimator.Stop(this);
	}

	public void PauseAnim()
	{
		SpriteAnimator.Stop(this);
		if (CurrentSprite != null)
			CurrentSprite.PauseAnim();
	}

	public void UnpauseAnim()
	{
		if (!m_bAnimating)
			return;
		SpriteAnimator.Play(this, Tick);
		if (CurrentSprite != null)
			CurrentSprite.UnpauseAnim();
	}

	private void Tick()
	{
		if (this == null || !m_bAnimating)
		{
			SpriteAnimator.Stop(this);
			return;
		}
		m_fElapsed += Time.deltaTime;
		int nElements = Mathf.Max(1, m_CurAnim.spriteAnims.Length);
		if (m_fElapsed >= nElements * ElementLength)
		{
			if (m_nLoopsLeft == 0)
			{
				StopAnim();
				return;
			}
			if (m_nLoopsLeft > 0)
				m_nLoopsLeft--;
			m_fElapsed -= nElements * ElementLength;
		}
		int nElement = Mathf.Min((int)(m_fElapsed / ElementLength), nElements - 1);
		if (nElement != m_CurAnim.m_nCurElement && m_CurAnim.spriteAnims.Length > 0)
		{
			m_CurAnim.m_nCurElement = nElement;
			StartElement();
		}
	}
}
