/*
 * Pooled wrapper around the required AudioSource. Play sets volume, loop, pitch and clip before
 * starting and returns the clip length. Returning the source to the pool stops playback.
 */
using Assets.Scripts.Tools;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundSource : MonoBehaviour, IPoolable
{
    public AudioSource Source { get; private set; }

    private void Awake()
    {
        Source = GetComponent<AudioSource>();
    }

    public float Play(AudioClip clip, bool isLoop = false, float volume = 1f, float pitch = 1f)
    {
        Source.volume = volume;
        Source.loop = isLoop;
        Source.pitch = pitch;
        Source.clip = clip;
        Source.Play();
        return clip.length;
    }

    public void OnGetFromPool()
    {
    }

    public void OnPutToPool()
    {
        Source.Stop();
    }
}
