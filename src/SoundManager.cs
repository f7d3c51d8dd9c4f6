/*
 * Each Sound moves between the playing list and the free stack. Play pops a free one, or builds a
 * new child object holding an AudioSource and a Sound. The end callback pushes it back. The music
 * field holds the Sound of the current track, so PlayMusic can fade it out.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music and effects through Sound objects (an AudioSource each) kept under this object and
/// reused once they end. Clips load from Resources: effects by path ("FX/..."), music from
/// "Music/&lt;Music&gt;". Player animation events named "Sound_&lt;name&gt;" play "FX/&lt;name&gt;".
/// </summary>
public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
	public enum Music
	{
		Main,
		Box
	}

	private const string AnimationEventPrefix = "Sound_";
	private const float MusicFade = 1f;
	private const float MusicVolume = 0.6f;

	private List<Sound> playing = new List<Sound>();
	private Stack<Sound> free = new Stack<Sound>();
	private Sound music;
	private Music currentMusic;
	private bool muteAllExceptUI;

	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public bool MuteAllExceptUI
	{
		get { return muteAllExceptUI; }
		// Mutes or unmutes only non-UI sounds that are already playing; sounds started afterwards
		// are not touched here.
		set
		{
			muteAllExceptUI = value;
			foreach (Sound sound in playing)
			{
				if (!sound.IsUI)
				{
					sound.Mute(value);
				}
			}
		}
	}

	public Sound PlayFX(string name, float volume = 1f, bool loop = false, float fadeIn = 0f)
	{
		return Play(name, volume, loop, fadeIn, Sound.Type.FX);
	}

	public void PlayMusic(Music newMusic)
	{
		// Asking for the track that is already playing does nothing, so the music does not
		// restart.
		if (music != null && currentMusic == newMusic)
		{
			return;
		}

		if (music != null)
		{
			// The old track fades out over the same second in which the new one fades in.
			music.Stop(MusicFade);
		}
		currentMusic = newMusic;
		music = Play("Music/" + newMusic, MusicVolume, true, MusicFade, Sound.Type.Music);
	}

	public void PlaySoundByPlayerAnimEvent(string eventName)
	{
		if (eventName.StartsWith(AnimationEventPrefix))
		{
			// For example, "Sound_Jump" plays "FX/Jump"; events without the prefix play nothing.
			PlayFX("FX/" + eventName.Substring(AnimationEventPrefix.Length));
		}
	}

	private Sound Play(string path, float volume, bool loop, float fadeIn, Sound.Type type)
	{
		Sound sound;
		if (free.Count > 0)
		{
			sound = free.Pop();
		}
		else
		{
			GameObject soundObject = new GameObject("Sound");
			soundObject.transform.parent = transform;
			soundObject.AddComponent<AudioSource>();
			sound = soundObject.AddComponent<Sound>();
		}

		sound.name = path;
		playing.Add(sound);
		sound.Play(Resources.Load<AudioClip>(path), OnSoundEnds, volume, loop, fadeIn, type);
		return sound;
	}

	private void OnSoundEnds(Sound sound)
	{
		playing.Remove(sound);
		free.Push(sound);
		// Clearing music when it ends lets the next PlayMusic start even the same track again.
		if (sound == music)
		{
			music = null;
		}
	}
}
