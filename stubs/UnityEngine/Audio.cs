// Stand-in for Unity's audio (UnityEngine): sources play silently for their clip's length of game time.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing, paused;
		float delay, oneShotLeft;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float spatialBlend { get; set; }
		public float maxDistance { get; set; } = 500f;
		public float time { get; set; }

		public bool isPlaying { get { return (playing && !paused) || oneShotLeft > 0f; } }

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			this.delay = delay;
			playing = clip != null;
			paused = false;
			time = 0f;
		}

		/// <summary>
		/// volumeScale is not used; a one-shot only keeps isPlaying true for the clip's length.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null)
			{
				oneShotLeft = Mathf.Max(oneShotLeft, clip.length);
			}
		}

		public void Pause()
		{
			paused = true;
		}

		public void Stop()
		{
			playing = paused = false;
			oneShotLeft = 0f;
			time = 0f;
		}

		// Clips are created where they play, at the point, and destroyed after the clip's length.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.spatialBlend = 1f;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length * Mathf.Max(Time.timeScale, 0.01f));
		}

		void Update()
		{
			if (AudioListener.pause)
			{
				return;
			}
			float dt = Time.deltaTime;
			oneShotLeft = Mathf.Max(0f, oneShotLeft - dt);
			if (!playing || paused)
			{
				return;
			}
			if (delay > 0f)
			{
				delay -= dt;
				return;
			}
			time += dt;
			if (clip == null || time >= clip.length - 1e-4f)
			{
				Stop();
			}
		}
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}

	// Stand-in only behaviour: a recording gives a silent clip; the position follows simulated real time.
	public static class Microphone
	{
		class Recording
		{
			public AudioClip clip;
			public bool loop;
			public float start;
		}

		static readonly Dictionary<string, Recording> recordings = new Dictionary<string, Recording>();

		/// <summary>
		/// Gives one fixed device name, whereas Unity lists the microphones actually present.
		/// </summary>
		public static string[] devices { get { return new[] { "Microphone" }; } }

		internal static void Reset() { recordings.Clear(); }

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
			recordings[deviceName ?? ""] = new Recording { clip = clip, loop = loop, start = Time.realtimeSinceStartup };
			return clip;
		}

		public static void End(string deviceName)
		{
			recordings.Remove(deviceName ?? "");
		}

		public static bool IsRecording(string deviceName)
		{
			Recording r;
			return recordings.TryGetValue(deviceName ?? "", out r) && (r.loop || Elapsed(r) < r.clip.samples);
		}

		public static int GetPosition(string deviceName)
		{
			Recording r;
			if (!recordings.TryGetValue(deviceName ?? "", out r) || r.clip.samples == 0)
			{
				return 0;
			}
			return r.loop ? Elapsed(r) % r.clip.samples : Mathf.Min(Elapsed(r), r.clip.samples);
		}

		static int Elapsed(Recording r)
		{
			return (int)((Time.realtimeSinceStartup - r.start) * r.clip.frequency);
		}
	}
}
