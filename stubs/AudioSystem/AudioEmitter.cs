// Stand-in for the audio system's AudioEmitter: keeps what plays and for how long; nothing is heard.
using UnityEngine;

namespace AudioSystem
{
	/// <summary>
	/// Plays one event at a time. Nothing is heard: the emitter keeps which event plays and for
	/// how long, so callers can ask whether it is still playing.
	/// </summary>
	public class AudioEmitter : MonoBehaviour
	{
		public enum PlayMode
		{
			/// <summary>
			/// A new Play replaces the event that is playing.
			/// </summary>
			Interrupt
		}

		public PlayMode m_PlayMode = PlayMode.Interrupt;
		public AudioEvent m_AudioEvent;

		private bool playing = false;
		private float playStartTime;

		public void Play(AudioEvent audioEvent)
		{
			if (audioEvent == null)
			{
				return;
			}
			m_AudioEvent = audioEvent;
			playing = true;
			playStartTime = Time.time;
		}

		public void Stop()
		{
			playing = false;
		}

		/// <summary>
		/// With an event given, true only while that event is the one playing.
		/// </summary>
		public bool GetIsPlaying(AudioEvent audioEvent = null)
		{
			if (!playing || m_AudioEvent == null)
			{
				return false;
			}
			if (!m_AudioEvent.m_Loop && Time.time - playStartTime >= m_AudioEvent.m_Length)
			{
				playing = false;
				return false;
			}
			return audioEvent == null || audioEvent == m_AudioEvent;
		}

	}
}
