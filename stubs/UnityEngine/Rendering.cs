// Stand-in for the engine's drawing, cameras, colliders and immediate-mode GUI: nothing is drawn. GUI
// keeps the labels and buttons of the last frame for the host's text screen, and a GUI.Button answers
// true on the frame after the host pressed its caption.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point,
		Bilinear
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGB565 = 7
	}

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
		protected int m_nWidth;
		protected int m_nHeight;

		public virtual int width
		{
			get { return m_nWidth; }
		}

		public virtual int height
		{
			get { return m_nHeight; }
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_nWidth = width;
			m_nHeight = height;
		}

		private Color[] m_Pixels;

		/// <summary>The pixel that SetPixel put there (coordinates outside the texture are clamped to
		/// its edge); a texture that nothing was set in is blank: every pixel is clear.</summary>
		public Color GetPixel(int x, int y)
		{
			if (m_Pixels == null || m_nWidth <= 0 || m_nHeight <= 0)
				return new Color(0f, 0f, 0f, 0f);
			return m_Pixels[System.Math.Min(System.Math.Max(y, 0), m_nHeight - 1) * m_nWidth + System.Math.Min(System.Math.Max(x, 0), m_nWidth - 1)];
		}

		/// <summary>What an imported texture holds: the host fills the masks that the game reads.</summary>
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_nWidth || y >= m_nHeight)
				return;
			if (m_Pixels == null)
				m_Pixels = new Color[m_nWidth * m_nHeight];
			m_Pixels[y * m_nWidth + x] = color;
		}

		public void Apply()
		{
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		private Material m_Material;

		public Material material
		{
			get { return m_Material ?? (m_Material = new Material()); }
			set { m_Material = value; }
		}
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public float orthographicSize = 384f;

		/// <summary>The camera of the active object tagged MainCamera.</summary>
		public static Camera mainCamera
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null)
						return cam;
				}
				return null;
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public static class Gizmos
	{
		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}

	public static class GUI
	{
		private static List<string> s_Drawing = new List<string>();
		private static List<string> s_LastFrame = new List<string>();
		private static readonly HashSet<string> s_Pressed = new HashSet<string>();
		private static readonly HashSet<string> s_Pressing = new HashSet<string>();

		/// <summary>Host: what OnGUI drew in the last frame, a line each ("label: ...", "button: ...").</summary>
		public static string[] Drawn
		{
			get { return s_LastFrame.ToArray(); }
		}

		/// <summary>Host: presses the GUI button with this caption in the coming frame; false when the
		/// last frame drew none.</summary>
		public static bool Press(string caption)
		{
			if (!s_LastFrame.Contains("button: " + caption))
				return false;
			s_Pressed.Add(caption);
			return true;
		}

		internal static void Clear()
		{
			s_Drawing.Clear();
			s_LastFrame.Clear();
			s_Pressed.Clear();
			s_Pressing.Clear();
		}

		internal static void BeginFrame()
		{
			s_Drawing = new List<string>();
			s_Pressing.Clear();
			s_Pressing.UnionWith(s_Pressed);
			s_Pressed.Clear();
		}

		internal static void EndFrame()
		{
			s_LastFrame = s_Drawing;
			s_Pressing.Clear();
		}

		public static void Label(Rect position, string text)
		{
			s_Drawing.Add("label: " + text);
		}

		public static void Box(Rect position, string text)
		{
			s_Drawing.Add("box: " + text);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			s_Drawing.Add("texture: " + (image != null ? image.name : string.Empty));
		}

		public static bool Button(Rect position, string text)
		{
			s_Drawing.Add("button: " + text);
			return s_Pressing.Contains(text);
		}
	}
}
