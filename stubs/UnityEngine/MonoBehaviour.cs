// Stand-in for the engine's MonoBehaviour: coroutines, Invoke and print, run by the frame loop in Player.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Player.StartCoroutine(this, routine);
		}

		public void Invoke(string methodName, float time)
		{
			Player.Invoke(this, methodName, time);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	/// <summary>A running coroutine: a stack of iterators and what the top one waits for.</summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour m_Owner;
		internal readonly System.Collections.Generic.Stack<IEnumerator> m_Stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_fResumeTime;
		internal int m_nResumeFrame;
		internal bool m_bDone;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_fSeconds;

		public WaitForSeconds(float seconds)
		{
			m_fSeconds = seconds;
		}
	}
}
