// Stands in for UnityEngine.Video.VideoPlayer: a clip "plays" for its length in simulated time, then raises loopPointReached; reported on Host.Output.
namespace UnityEngine.Video
{
	public class VideoPlayer : MonoBehaviour
	{
		public delegate void EventHandler(VideoPlayer source);

		public event EventHandler loopPointReached;
		public event EventHandler prepareCompleted;

		double offset;
		float startedAt;

		[field: SerializeField] public VideoClip clip { get; set; }
		[field: SerializeField] public string url { get; set; }
		[field: SerializeField] public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }
		public bool isPrepared { get; private set; }
		[field: SerializeField] public VideoRenderMode renderMode { get; set; }
		[field: SerializeField] public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitInside;
		[field: SerializeField] public VideoAudioOutputMode audioOutputMode { get; set; }
		/// <summary>
		/// A url source has no length here, so Play schedules its end with no delay; Unity reads
		/// the length from the prepared stream.
		/// </summary>
		public double length { get { return clip != null ? clip.length : 0; } }
		public double time { get { return isPlaying ? offset + Time.time - startedAt : offset; } }

		bool HasSource { get { return clip != null || !string.IsNullOrEmpty(url); } }
		string Shown { get { return clip != null ? clip.name : url; } }

		/// <summary>
		/// Both bodies are empty: Unity routes the track to the AudioSource or enables it, but here
		/// no audio plays.
		/// </summary>
		public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
		public void EnableAudioTrack(ushort trackIndex, bool enabled) { }

		public void Prepare()
		{
			if (!HasSource || isPrepared) return;
			Host.Post(() => { isPrepared = true; prepareCompleted?.Invoke(this); });
		}

		public void Play()
		{
			if (!HasSource || isPlaying) return;
			isPrepared = true;
			isPlaying = true;
			startedAt = Time.time;
			Host.Output.WriteLine("video: play " + Shown);
			Invoke(nameof(ReachEnd), (float)System.Math.Max(0, length - offset));
		}

		public void Pause()
		{
			if (!isPlaying) return;
			offset = time;
			isPlaying = false;
			CancelInvoke(nameof(ReachEnd));
		}

		public void Stop()
		{
			if (isPlaying) Host.Output.WriteLine("video: stop " + Shown);
			isPlaying = false;
			offset = 0;
			CancelInvoke(nameof(ReachEnd));
		}

		void ReachEnd()
		{
			if (!isPlaying) return;
			Host.Output.WriteLine("video: end " + Shown);
			isPlaying = false;
			offset = 0;
			loopPointReached?.Invoke(this);
		}

		void OnEnable() { if (playOnAwake) Play(); }
		void OnDisable() { Stop(); }
	}
}
