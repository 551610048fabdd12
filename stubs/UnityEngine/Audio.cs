// Stand-in for the engine's audio: no sound is made; a source plays from Play until its clip's length
// of game time has passed (a looping one until Stop). A blank clip lasts 1 s.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;

		public bool isReadyToPlay
		{
			get { return true; }
		}
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		private bool m_bPlaying;
		private float m_fStartTime;

		public bool isPlaying
		{
			get { return m_bPlaying && clip != null && (loop || Time.time - m_fStartTime < clip.length); }
		}

		public void Play()
		{
			m_bPlaying = true;
			m_fStartTime = Time.time;
		}

		public void Stop()
		{
			m_bPlaying = false;
		}
	}
}
