/*
 * Plays music and pooled sound effects through one scene instance that Awake registers as
 * _instance. The playing members reach the instance through that field. A sound effect takes a
 * SoundSource from the pool, plays it, and stays in the static SoundSources list until a delayed
 * callback or StopAudioClip hands it back. Looping clips are matched by clip name, so a repeat
 * request resumes the existing source instead of adding one. Music uses the AudioSource on this
 * GameObject, with HOTween fading its volume. Volumes and on/off switches come from
 * OptionsStorage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Tools;
using Holoville.HOTween;
using UnityEngine;
using Object = System.Object;

public class Audio : MonoBehaviour
{
    private const float NORMAL_VOLUME = 1;
    private const float NORMAL_SPEED = 1;

    private const float HIT_BLOCK_VOLUME = 0.2f;
    private const float HIT_BLOCK_SPEED = 0.65f;

    private const float STEP_BLOCK_VOLUME = 0.2f;
    private const float STEP_BLOCK_SPEED = 1;

    public SoundSource SoundSourcePrefab;
    /// <summary>
    /// Set by the first Awake. The music members and PlaySoundAudioClip dereference it, so an Audio
    /// component must have woken in the scene before they are called.
    /// </summary>
    private static Audio _instance;
    private GameObject _audioPoolContainer;
    /// <summary>
    /// Sources currently handed out by the pool. Lookups by clip name take the first match.
    /// </summary>
    private static readonly List<SoundSource> SoundSources = new List<SoundSource>();
    private static GameObjectPool<SoundSource> _audioPool;

    private void Awake()
    {
        // A duplicate destroys its own GameObject and returns before it touches _instance or the
        // pool.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            Logger.LogWarning("Audio has been destroyed!");
            return;
        }

        _instance = this;
        _audioPoolContainer = new GameObject("AudioPoolContainer");
        _audioPoolContainer.transform.parent = transform;
        _audioPoolContainer.transform.position = transform.position;
        // The pool is static like the list, so whichever instance wakes as the singleton rebuilds
        // it.
        _audioPool = new GameObjectPool<SoundSource>(SoundSourcePrefab.gameObject, _audioPoolContainer, 0, uint.MaxValue); 
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the shared list, so a destroyed duplicate cannot
        // empty the live instance's sources.
        if (_instance != this)
            return;
        SoundSources.Clear();
        _instance = null;
    }

    public static bool IsPlaying(AudioClip clip)
    {
        // Compares clip names rather than references, so a different clip asset with the same name
        // also counts as playing.
        return SoundSources.Find(c=>c.Source.clip.name == clip.name) != null;
    }
    
    private void PlayAudioClip(AudioClip clip, bool isLoop = false, float volume = 1f, float pitch = 1f)
    {
        // A looping request for a clip already tracked by name reuses that source and restarts it
        // only if it has stopped. Every non-looping request gets a fresh pooled source, so
        // one-shot sounds can overlap.
        var curSource = SoundSources.Find(r => r.Source.clip.name == clip.name);
        
        if (curSource == null || !isLoop)
        {
            var source = _audioPool.Get();
            source.Play(clip, isLoop, volume, pitch); 
            SoundSources.Add(source);
            
            if (!isLoop)
            {
                // After clip.length seconds the source is released, but only if it still holds
                // this clip. If StopAudioClip already removed it, Remove returns false and the
                // source is not put back twice.
                this.DelayedStart(() =>
                {
                    if (source.Source.clip == clip && SoundSources.Remove(source))
                        _audioPool.Put(source);
                }, clip.length);
            }
        }
        else
        {
            if (!curSource.Source.isPlaying)
                curSource.Source.Play();
        }
    }
    
    public static void StopAudioClip(AudioClip clip)
    {
        // Only the first source with a matching name is released. Other sources playing the same
        // clip are left as they are.
        var audioSource = SoundSources.Find(r=>r.Source.clip.name == clip.name);
        if(audioSource == null)
            return;
        
        SoundSources.Remove(audioSource);
        _audioPool.Put(audioSource);
    }

    public static void PlayMusic(float fadeTime = 1)
    {
        // Music starts only when the stored volume is above zero. It begins silent and fades up
        // over fadeTime seconds. The time-scale-independent update lets the fade run even when
        // Time.timeScale is 0.
        if (OptionsStorage.MusicVolume > 0)
        {
            _instance.GetComponent<AudioSource>().Play();
            _instance.GetComponent<AudioSource>().volume = 0;
            HOTween.To(_instance.GetComponent<AudioSource>(), fadeTime,
                new TweenParms().Prop("volume", OptionsStorage.MusicVolume).UpdateType(UpdateType.TimeScaleIndependentUpdate));
        }
    }

    public static void PlayMusicAudioClip(AudioClip clip)
    {
        var audio = _instance.GetComponent<AudioSource>();
        // The clip is swapped only when the name differs, so requesting the track already loaded
        // keeps its playback position.
        if (audio.clip == null 
            || audio.clip.name != clip.name)
        {
            audio.clip = clip;
            audio.loop = true;
        }
        
        if (OptionsStorage.IsMusicEnabled)
        {
            // A source that is already playing is left alone, which avoids a restart and a fresh
            // fade from silence.
            if (!audio.isPlaying)
            {
                PlayMusic();
            }
        }
    }

    public static void StopMusic(float fadeTime = 1)
    {
        if (OptionsStorage.MusicVolume > 0)
        {
            // The volume is reset to the stored level first, so the fade down always starts from
            // it. The source is stopped once the tween completes.
            _instance.GetComponent<AudioSource>().volume = OptionsStorage.MusicVolume;
            HOTween.To(_instance.GetComponent<AudioSource>(), fadeTime, new TweenParms().Prop("volume", 0).UpdateType(UpdateType.TimeScaleIndependentUpdate)
                .OnComplete(() => _instance.GetComponent<AudioSource>().Stop()));
        }
    }

    public static float MusicVolume
    {
        get { return _instance.GetComponent<AudioSource>().volume; }
        set
        {
            // A source at about zero volume is restarted when raised above zero, because StopMusic
            // stops it after fading out. Values are clamped, so 1.5 becomes 1.
            if (Mathf.Approximately(_instance.GetComponent<AudioSource>().volume, 0) && value > 0)
            {
                _instance.GetComponent<AudioSource>().Play();
            }
            _instance.GetComponent<AudioSource>().volume = Mathf.Clamp01(value);
        }
    }

    public static void PauseSounds()
    {
        // Pauses audio globally through AudioListener rather than source by source.
        AudioListener.pause = true;
    }

    public static void ResumeSounds()
    {
        AudioListener.pause = false;
    }

    public static float PlaySoundAudioClip(AudioClip clip, bool isLoop = false, float delay = 0, float pitch = 1f)
    {
        return PlaySoundAudioClip(clip, OptionsStorage.SoundVolume, isLoop, delay, pitch);
    }
    
    public static float PlaySoundAudioClip(AudioClip clip, float volume, bool isLoop = false, float delay = 0, float pitch = 1f)
    {
        // Returns 0 without playing when sound is off or the clip is null. This is how an empty
        // random pick ends up silent.
        if (!OptionsStorage.IsSoundEnabled || clip == null)
            return 0;
        
        // A delay defers the whole play call, including the loop check. The clip length is
        // returned immediately either way.
        if (delay > 0)
        {
            _instance.DelayedStart(() =>
            {
                _instance.PlayAudioClip(clip, isLoop, volume, pitch);
            }, delay);
        }
        else
            _instance.PlayAudioClip(clip, isLoop, volume, pitch);
        
        
        return clip.length;
    }

    public static void PlaySounds()
    {
        // Restarts or stops every tracked source without removing it from the list or returning it
        // to the pool.
        for (var i = 0; i < SoundSources.Count; i++)
            SoundSources[i].Source.Play();
    }

    public static void StopSounds()
    {
        for (var i = 0; i < SoundSources.Count; i++)
            SoundSources[i].Source.Stop();
    }

    public static float SoundVolume
    {
        get { return OptionsStorage.SoundVolume; }
        set { OptionsStorage.SoundVolume = value; }
    }

    public static void PlayPickup()
    {
        PlaySoundAudioClip(AudioContainer.Instance.PickupBlockDrop);
    }

    public static void PlayHit(byte blockId)
    {
        // Hit sounds scale the user's volume and lower the pitch. With SoundVolume 0.5 the clip
        // plays at 0.2 × 0.5 = 0.1 volume and pitch 0.65.
        PlayMaterialRandomSound(blockId, HIT_BLOCK_VOLUME * OptionsStorage.SoundVolume, HIT_BLOCK_SPEED);
    }

    public static void PlayJump()
    {
        PlaySoundAudioClip(AudioContainer.Instance.JumpBegin);
    }

    public static void PlayGrounded()
    {
        PlaySoundAudioClip(AudioContainer.Instance.JumpEnd);
    }

    public static void PlayStep(byte blockId)
    {
        PlayMaterialRandomSound(blockId, STEP_BLOCK_VOLUME * OptionsStorage.SoundVolume, STEP_BLOCK_SPEED);
    }

    public static void PlayAppeared(byte material)
    {
        PlayMaterialSound(material);
    }

    private static void PlayMaterialSound(byte material)
    {
        PlayMaterialRandomSound(material, OptionsStorage.SoundVolume);
    }

    private static void PlayMaterialRandomSound(byte material, float volume = NORMAL_VOLUME, float speed = NORMAL_SPEED)
    {
        // A material without an entry falls back to the clips under key 13 when that key exists.
        // Otherwise nothing plays.
        if (!AudioContainer.Instance.MaterialSounds.ContainsKey(material))
        {
            if (AudioContainer.Instance.MaterialSounds.ContainsKey(13))
                material = 13;
            else
                return;
        }
        
        var clips = AudioContainer.Instance.MaterialSounds[material];
        if(clips != null)
            PlaySoundAudioClip(GetRandomSound(clips), volume, false, 0, speed);
    }

    public static AudioClip GetRandomSound(IEnumerable<AudioClip> sounds)
    {
        // Count() enumerates the sequence. A null or empty sequence yields null, which
        // PlaySoundAudioClip ignores.
        if (sounds == null || sounds.Count() == 0)
            return null;

        return sounds.GetRandomItem();
    }

    public static void PlayPain()
    {
        // Pain is voiced only when Tools.GetBoolWithProbability(0.5f) returns true.
        if (Tools.GetBoolWithProbability(0.5f))
            PlaySoundAudioClip(GetRandomSound(AudioContainer.Instance.Pain));
    }

    public static void PlayButtonClick()
    {
        PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
    }

    public static void PlayCoinsPurchase()
    {
        PlaySoundAudioClip(AudioContainer.Instance.CoinsPurchase);
    }
}
