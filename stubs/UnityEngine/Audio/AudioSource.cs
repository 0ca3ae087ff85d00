// Stands in for UnityEngine.AudioSource: playback state over simulated time; nothing is heard.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1f;
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public bool playOnAwake { get; set; } = true;

		// A clip of unknown length (0) plays until stopped.
		public bool isPlaying
		{
			get { return playing && (loop || clip == null || clip.length <= 0f || Elapsed() < clip.length); }
		}

		void OnEnable() { if (playOnAwake && clip != null) Play(); }

		float Elapsed() { return Time.time - startedAt; }

		public void Play()
		{
			startedAt = Time.time;
			playing = true;
		}

		public void Stop() { playing = false; }
	}
}
