/*
 * Plays one clip on the AudioSource attached to the same object and steps a four-state machine
 * (stopped, playing, fading in, fading out) that Update advances each frame. Play sets the clip,
 * loop flag, requested volume and both mute multipliers, then starts at once or fades in; Stop
 * halts at once or fades out. Heard volume is a base volume times globalMultiplier (the player's
 * music or audio option) times multiplier (mute-except-UI or Mute). Start subscribes to the music
 * and audio toggle events so a sound already running follows later option changes. Every finish,
 * natural or via Stop, goes through End, which marks the sound stopped and fires the completion
 * callback.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
    public enum Type
    {
        Music, FX, UI
    }

    private enum State
    {
        Playing,
        Stopped,
        FadingIn,
        FadingOut
    }

    public delegate void OnSoundEnds( Sound sound );

    /// <summary>
    /// Volume that fades rise to or fall from; Stop outside a fade-in overwrites it with the
    /// source's current volume.
    /// </summary>
    private float targetVolume = 0f;
    /// <summary>
    /// Volume requested in Play, reapplied by ManageSoundState when the sound is re-enabled.
    /// </summary>
    private float desiredVolume = 0f;

    private State state = State.Stopped;
    /// <summary>
    /// Counts up from 0 to fadeTime while fading in, and down from fadeTime to 0 while fading out.
    /// </summary>
    private float timer;
    private float fadeTime;
    private AudioSource audioSource;
    private Type type;
    private OnSoundEnds soundEndsCallback;
    // global multiplier used to mute depending of player options
    private float globalMultiplier = 0f;
    // local multiplier used to mute depending on player settings
    private float multiplier = 0f;

	public AudioClip Clip
	{
		get;
		private set;
	}

    public void Start()
    {
        // Music toggle
        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.MusicState>( ( e ) =>
        {
            if( type == Type.Music )
            {
                globalMultiplier = e.Enabled == true ? 1f : 0f;
                ManageSoundState( e.Enabled );
            }
        }) ;

        // Audio toggle
        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.AudioState>( ( e ) =>
        {
            if( type != Type.Music )
            {                
                globalMultiplier = e.Enabled == true ? 1f : 0f;
                ManageSoundState( e.Enabled );
            }
        }) ;
    }

    public void Update()
    {
        switch( state )
        {
            case State.Playing:
            {
                // A non-looping clip that has run out reports not playing, which ends the sound
                // and fires the callback.
                if( Source.isPlaying == false )
                {
                    End();
                }
            }
            break;

            case State.FadingIn:
            {
                timer += Time.deltaTime;

                float value = 0;
                if( timer < fadeTime )
                {
                    // With fadeTime 2, after 0.5 seconds value is 0.25, so a target of 0.8 with
                    // both multipliers at 1 gives a volume of 0.2.
                    value = timer / fadeTime;
                }
                else
                {
                    value = 1f;
                    state = State.Playing;
                }

                Source.volume = value * targetVolume * globalMultiplier * multiplier;                
            }
            break;

            case State.FadingOut:
            {
                timer -= Time.deltaTime;
                if( timer <= 0 )
                {
                    Source.Stop();
                    End();
                }
                else
                {
                    // Volume falls linearly from targetVolume to 0 as timer runs down.
                    float value = timer / fadeTime;
                    Source.volume = value * targetVolume * globalMultiplier * multiplier;
                }
            }
            break;
        }
    }

    public void Play(AudioClip clip, OnSoundEnds callback, float volume, bool loop, float fadeIn, Type soundType)
    {
        desiredVolume = volume;
        type = soundType;
		
        Clip = clip;

        // && binds tighter than ||, so this reads as (music while music is off) or (any other type
        // while audio is off).
        if( soundType == Type.Music && MonoBehaviourSingleton<PlayerManager>.Instance.MusicEnabled == false || soundType != Type.Music && MonoBehaviourSingleton<PlayerManager>.Instance.AudioEnabled == false )
        {
            globalMultiplier = 0f;
        }
        else
        {
            globalMultiplier = 1f;
        }

        // Silences music and effects but leaves UI sounds audible.
        if( soundType != Type.UI && MonoBehaviourSingleton<SoundManager>.Instance.MuteAllExceptUI == true )
        {
            multiplier = 0f;
        }
        else
        {
            multiplier = 1f;
        }        

        AudioSource source = Source;
        source.clip = clip;
        source.loop = loop;
        source.time = 0;


        if (fadeIn > 0)
        {
            source.volume = 0;
            fadeTime = fadeIn;
            timer = 0f;
            state = State.FadingIn;
            targetVolume = volume;                
        }
        else
        {
            source.volume = volume * globalMultiplier * multiplier;
            state = State.Playing;
        }

        source.Play();
        
        soundEndsCallback = callback;
    }

    public void Stop(float fadeOut = 0)
    {
        if( state == State.Stopped )
        {
            return;
        }

        // A second Stop with a fade while already fading out skips this branch and stops at once.
        if( fadeOut > 0 && state != State.FadingOut )
        {
            // During a fade-in, timer and fadeTime are kept, so the fade-out reverses from the
            // current level: fadeTime 2 and timer 0.5 give a fade-out from 25% lasting 0.5
            // seconds.
            if( state != State.FadingIn )
            {
                // change volume
                targetVolume = Source.volume;
                timer = fadeOut;
                fadeTime = fadeOut;
            }

            state = State.FadingOut;
        }
        else
        {
            Source.Stop();
            End();
        }
	}
	
	public bool IsPlaying
	{
		get
		{
			// True during fades as well as plain playback.
			return state != State.Stopped;
		}
	}

    public bool IsUI
    {
        get
        {
            return type == Type.UI;
        }
    }

    public void Mute( bool mute )
    {
        multiplier = mute == true ? 0f : 1f;
        ManageSoundState( !mute );
    }

    private void End()
    {
        state = State.Stopped;
        if( soundEndsCallback != null )
        {
            soundEndsCallback( this );
            // Cleared after the call, so each callback fires at most once per Play.
            soundEndsCallback = null;
        }
    }

    private AudioSource Source
    {
        get
        {
            if( audioSource == null )
            {
                audioSource = GetComponent<AudioSource>();
            }
            return audioSource;
        }
    }


    private void ManageSoundState( bool enabled )
    {
        if( enabled == true )
        {
            // A stopped sound is left alone, so re-enabling never restarts it.
            switch( state )
            {
                case State.Playing:
                {
                    audioSource.volume = desiredVolume * globalMultiplier * multiplier;
                    return;
                }                

                case State.FadingIn:        
                case State.FadingOut:
                {
                    // Only the target changes here; the next Update recomputes the volume with the
                    // new multipliers.
                    targetVolume = desiredVolume;
                    return;
                }
            }
        }
        else
        {
            // Volume drops to zero but the state is kept, so the clip plays on silently and still
            // ends normally.
            if( state != State.Stopped )
            {
                audioSource.volume = 0f;
            }
        }
    }
}
