// Stands in for UnityEngine.AudioSource: playback state over simulated time; nothing is heard.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing;
		float offset, startedAt;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1f;
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public bool mute { get; set; }
		[field: SerializeField] public bool playOnAwake { get; set; } = true;

		// A clip of unknown length (0) plays until stopped.
		public bool isPlaying
		{
			get { return playing && (loop || clip == null || clip.length <= 0f || Elapsed() < clip.length); }
		}

		public float time
		{
			get
			{
				float t = playing ? Elapsed() : offset;
				return clip != null && clip.length > 0f ? (loop ? t % clip.length : Mathf.Min(t, clip.length)) : t;
			}
			set { offset = value; startedAt = Time.time; }
		}

		void OnEnable() { if (playOnAwake && clip != null) Play(); }

		float Elapsed() { return offset + Time.time - startedAt; }

		public void Play()
		{
			if (playing) offset = 0f;
			startedAt = Time.time;
			playing = true;
		}

		public void Stop() { playing = false; offset = 0f; }
		public void Pause() { if (playing) { offset = Elapsed(); playing = false; } }
		public void UnPause() { if (!playing) { startedAt = Time.time; playing = true; } }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}
}
