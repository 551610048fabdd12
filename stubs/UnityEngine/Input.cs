// Stand-in for the engine's input: the mouse, touches, keys and named buttons that the host sets for
// each frame (down on the first frame, held after, up on the frame after the release).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		A = 97,
		C = 99,
		D = 100,
		F = 102,
		P = 112,
		S = 115,
		W = 119,
		X = 120,
		Z = 122,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightControl = 305,
		LeftControl = 306
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		// Each pressed name (a key's name, a button's name, "mouse0"...) with the frame it went down;
		// a released name is up for the next frame.
		private static readonly Dictionary<string, int> s_Down = new Dictionary<string, int>();
		private static readonly HashSet<string> s_Up = new HashSet<string>();
		private static List<Touch> s_Touches = new List<Touch>();

		public static Vector3 mousePosition;

		internal static void Clear()
		{
			s_Down.Clear();
			s_Up.Clear();
			s_Touches.Clear();
			mousePosition = Vector3.zero;
		}

		/// <summary>Host: presses or releases a key, a named button or a mouse button ("mouse0").</summary>
		public static void Set(string name, bool bDown)
		{
			if (bDown && !s_Down.ContainsKey(name))
				s_Down[name] = Player.FrameCount;
			else if (!bDown && s_Down.Remove(name))
				s_Up.Add(name);
		}

		/// <summary>Host: the touches of the coming frame.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			s_Touches = new List<Touch>(touches);
		}

		internal static void EndFrame()
		{
			s_Up.Clear();
			for (int i = 0; i < s_Touches.Count; i++)
			{
				Touch t = s_Touches[i];
				t.phase = t.phase == TouchPhase.Began ? TouchPhase.Stationary : t.phase;
				s_Touches[i] = t;
			}
			s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended);
		}

		private static bool Held(string name)
		{
			return s_Down.ContainsKey(name);
		}

		private static bool Down(string name)
		{
			int nFrame;
			return s_Down.TryGetValue(name, out nFrame) && nFrame == Player.FrameCount;
		}

		public static bool GetKey(KeyCode key)
		{
			return Held(key.ToString());
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Down(key.ToString());
		}

		public static bool GetButton(string buttonName)
		{
			return Held(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return Down(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return s_Up.Contains(buttonName);
		}

		/// <summary>The axes of the input settings: the arrows for "Horizontal" and "Vertical", the keys
		/// D/A and W/S for the second player's ("Player2_Horizontal", "Player2_Vertical").</summary>
		public static float GetAxis(string axisName)
		{
			bool bPlayer2 = axisName.StartsWith("Player2_");
			if (axisName.EndsWith("Horizontal"))
				return Axis(bPlayer2 ? "D" : "RightArrow", bPlayer2 ? "A" : "LeftArrow");
			if (axisName.EndsWith("Vertical"))
				return Axis(bPlayer2 ? "W" : "UpArrow", bPlayer2 ? "S" : "DownArrow");
			return 0f;
		}

		private static float Axis(string sPlus, string sMinus)
		{
			return (Held(sPlus) ? 1f : 0f) - (Held(sMinus) ? 1f : 0f);
		}

		public static bool GetMouseButton(int button)
		{
			return Held("mouse" + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return Down("mouse" + button);
		}

		public static int touchCount
		{
			get { return s_Touches.Count; }
		}

		public static Touch[] touches
		{
			get { return s_Touches.ToArray(); }
		}

		public static Touch GetTouch(int index)
		{
			return s_Touches[index];
		}
	}
}
