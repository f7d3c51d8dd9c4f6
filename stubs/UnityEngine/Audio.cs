// Stand-in for the Unity engine: AudioSource and AudioClip (silent; a clip plays for its length, placeholders are zero long).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private float clipLength;

		internal AudioClip()
		{
		}

		internal float length => clipLength;
	}

	public class AudioSource : Behaviour
	{
		private bool playing;
		private double startedAt;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float time { get; set; }
		public float volume { get; set; } = 1f;

		public bool isPlaying => playing && clip != null && (loop || Time.now - startedAt < clip.length - time);

		public void Play()
		{
			playing = true;
			startedAt = Time.now;
		}

		public void Stop()
		{
			playing = false;
			time = 0f;
		}
	}
}
