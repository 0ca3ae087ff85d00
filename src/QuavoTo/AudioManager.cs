/*
 * Plays sounds on AudioSources created lazily on one hidden GameObject, one per string ID. Each
 * sound's volume is recomputed from master, group, own level and fade factor whenever any of them
 * changes. Fades run as coroutines there and are cancelled before a new play or stop, and entries
 * whose source was destroyed are dropped on lookup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace QuavoTo
{
	/// <summary>
	/// サウンド再生: ID ごとの AudioSource を持ち、音量 = Master × グループ × ID の音量 (0..1) を当てる
	/// </summary>
	public static class AudioManager
	{
		public enum PlayMode
		{
			ONCE,
			REPEAT,
		}

		/// <summary>
		/// Per-ID state: fade is the multiplier from 0 to 1 driven by Fade, and fading holds the
		/// running coroutine or null.
		/// </summary>
		class Sound
		{
			public AudioSource source;
			public AudioGroup.GroupType group;
			public float volume = 1f;
			public float fade = 1f;
			public Coroutine fading;
		}

		sealed class Runner : MonoBehaviour
		{
		}

		const string VIDEO_ID = "__video";

		static readonly Dictionary<AudioGroup.GroupType, float> groupVolumes = new Dictionary<AudioGroup.GroupType, float>();
		static readonly Dictionary<string, Sound> sounds = new Dictionary<string, Sound>();
		static Runner runner;

		public static float GetVolume(AudioGroup.GroupType group)
		{
			float v;
			return groupVolumes.TryGetValue(group, out v) ? v : 1f;
		}

		public static void SetVolume(AudioGroup.GroupType group, float volume)
		{
			// Negative values become 0, and values above 1 are kept because only the final product
			// is clamped.
			groupVolumes[group] = Mathf.Max(0f, volume);
			ApplyAll();
		}

		public static float GetVolume(string id, AudioGroup.GroupType group)
		{
			Sound s = Find(id, group);
			return s != null ? s.volume : 1f;
		}

		/// <summary>
		/// Creates the sound if it is absent, and moves it into group even if it belonged to
		/// another.
		/// </summary>
		public static void SetVolume(string id, AudioGroup.GroupType group, float volume)
		{
			Sound s = Get(id, group);
			s.volume = Mathf.Max(0f, volume);
			Apply(s);
		}

		/// <summary>
		/// id の音を鳴らす (同じクリップが鳴っていればそのまま)。fade 秒でフェードイン
		/// </summary>
		public static void Play(AudioClip clip, string id, PlayMode mode, AudioGroup.GroupType group, float fade)
		{
			if (clip == null)
			{
				return;
			}
			Sound s = Get(id, group);
			s.source.loop = mode == PlayMode.REPEAT;
			// Replaying the same clip while it plays steadily does nothing. If it is mid-fade, the
			// fade is cancelled and the clip restarts.
			if (s.source.clip == clip && s.source.isPlaying && s.fading == null)
			{
				return;
			}
			StopFade(s);
			s.source.clip = clip;
			s.source.Play();
			if (fade > 0f)
			{
				// A fade-in always starts from silence, whatever the current fade level.
				s.fading = runner.StartCoroutine(Fade(s, 0f, 1f, fade, false));
			}
			else
			{
				s.fade = 1f;
				Apply(s);
			}
		}

		/// <summary>
		/// 全ての音を fade 秒でフェードアウトして止める
		/// </summary>
		public static void StopAll(float fade)
		{
			// The keys are copied first because Stop can remove dead entries through Find.
			foreach (var id in new List<string>(sounds.Keys))
			{
				Stop(id, fade);
			}
		}

		/// <summary>
		/// group の音を fade 秒でフェードアウトして止める
		/// </summary>
		public static void StopGroup(AudioGroup.GroupType group, float fade)
		{
			foreach (var pair in new List<KeyValuePair<string, Sound>>(sounds))
			{
				if (pair.Value.group == group)
				{
					Stop(pair.Key, fade);
				}
			}
		}

		/// <summary>
		/// 動画の音声を Master 音量の AudioSource へ出す
		/// </summary>
		public static void setVideoAudioSource(VideoPlayer videoPlayer)
		{
			Sound s = Get(VIDEO_ID, AudioGroup.GroupType.Master);
			s.fade = 1f;
			Apply(s);
			videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
			videoPlayer.EnableAudioTrack(0, true);
			videoPlayer.SetTargetAudioSource(0, s.source);
		}

		static void Stop(string id, float fade)
		{
			Sound s = Find(id, null);
			if (s == null || !s.source.isPlaying)
			{
				return;
			}
			StopFade(s);
			if (fade > 0f)
			{
				// The fade-out starts from the current fade level, so stopping during a fade-in
				// continues down smoothly.
				s.fading = runner.StartCoroutine(Fade(s, s.fade, 0f, fade, true));
			}
			else
			{
				s.source.Stop();
			}
		}

		static IEnumerator Fade(Sound s, float from, float to, float seconds, bool stopAtEnd)
		{
			// t advances by frame time: with seconds 0.5 and 0.1 s frames, a fade-in steps 0, 0.2,
			// 0.4, 0.6 and 0.8, and is then set exactly to the target.
			for (float t = 0f; t < seconds; t += Time.deltaTime)
			{
				s.fade = Mathf.Lerp(from, to, t / seconds);
				Apply(s);
				yield return null;
			}
			s.fade = to;
			Apply(s);
			if (stopAtEnd)
			{
				s.source.Stop();
			}
			s.fading = null;
		}

		static void StopFade(Sound s)
		{
			if (s.fading != null && runner)
			{
				runner.StopCoroutine(s.fading);
			}
			s.fading = null;
		}

		static float Effective(Sound s)
		{
			// Example: master 0.8, sound 0.5, fade 1 and a BGM group at 0.5 give 0.2. A
			// Master-group sound skips the group factor, so master is not applied twice.
			float v = GetVolume(AudioGroup.GroupType.Master) * s.volume * s.fade;
			if (s.group != AudioGroup.GroupType.Master)
			{
				v *= GetVolume(s.group);
			}
			return Mathf.Clamp01(v);
		}

		static void Apply(Sound s)
		{
			if (s.source)
			{
				s.source.volume = Effective(s);
			}
		}

		static void ApplyAll()
		{
			foreach (var s in sounds.Values)
			{
				Apply(s);
			}
		}

		// 生きている音 (group 指定時はそのグループのもの)。AudioSource が消えていれば忘れる
		static Sound Find(string id, AudioGroup.GroupType? group)
		{
			Sound s;
			if (!sounds.TryGetValue(id, out s))
			{
				return null;
			}
			if (!s.source)
			{
				sounds.Remove(id);
				return null;
			}
			return group == null || s.group == group ? s : null;
		}

		static Sound Get(string id, AudioGroup.GroupType group)
		{
			// The host GameObject is created on first use, and created again if it was destroyed.
			if (!runner)
			{
				runner = new GameObject("AudioManager").AddComponent<Runner>();
			}
			Sound s = Find(id, null);
			if (s == null)
			{
				s = new Sound { source = runner.gameObject.AddComponent<AudioSource>() };
				s.source.playOnAwake = false;
				sounds[id] = s;
			}
			s.group = group;
			Apply(s);
			return s;
		}
	}
}
