/*
 * Wraps the Animation component found under a model. Single clips play at a given speed and return
 * their duration so callers can wait on it, and sequences are queued and return their summed
 * length. A light-level byte is stored, which subclasses can read or override. Awake must run
 * before Play, IsPlaying or Stop, since they all use the component it caches.
 */
using Assets.Scripts.Tools;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class ModelBase: MonoBehaviour
{
    public abstract Material Skin { get; set; }
    public abstract IEnumerable<Tuple<Transform,Mesh>> Mesh { get; }

    protected Animation _animation;
    protected byte LightLevel;

    protected virtual void Awake()
    {
        _animation = GetComponentInChildren<Animation>();
        if (_animation == null)
        {
            Logger.Log("Model without Animation component! Entity: ",NGUITools.FindInParents<Entity>(gameObject).name);
        }
        else if (_animation["Jump"] != null)
        {
            // Jump goes on its own layer so it can play over the clips on other layers.
            _animation["Jump"].layer = (int)AnimationLayers.MobJump;
        }
    }

    private void Start()
    {
        // The starting light level is 15 plus the current sunlight offset.
        SetLight((byte)(15 + SunLightController.CurrentLightLevelOffset));
    }

    /// <summary>
    /// Воспроизводит анимацию и возвращает ее длительность
    /// </summary>
    public float Play(string animatioName, float speed = 1, bool checkExistence = true)
    {
        if (string.IsNullOrEmpty(animatioName))
        {
            throw new System.ArgumentNullException("animatioName", "Mob: " + name);
        }

        // A missing clip returns 0, so a caller waiting on the result moves on at once; the
        // warning is skipped when checkExistence is false.
        if (_animation[animatioName] == null)
        {
            if(checkExistence)
            Debug.LogWarning("Animation " + animatioName + " is missing on the model of " + NGUITools.FindInParents<Entity>(gameObject).name);
            return 0;
        }

        _animation[animatioName].speed = speed;
        _animation.Rewind(animatioName);
        _animation.Play(animatioName);
        
        // Duration accounts for speed: a 2-second clip at speed 2 returns 1.
        return _animation[animatioName].length / speed;
    }

    public bool IsPlaying(string animationName)
    {
        return _animation.IsPlaying(animationName);
    }

    /// <summary>
    /// Воспроизводит анимации и возвращает их общую длительность
    /// </summary>
    public float Play(IEnumerable<string> animationNames)
    {
        var duration = 0f;
        // The input is materialized once so it is not enumerated again inside the loop.
        var names = animationNames as string[] ?? animationNames.ToArray();
        if (!names.Any())
        {
            return duration;
        }

        for (int i = 0; i < names.Count(); i++)
        {
            if (_animation[names[i]] == null)
            {
                continue;
            }
            _animation.PlayQueued(names[i]);
            // The total ignores clip speed and skips missing clips; clips of 1 and 0.5 seconds
            // return 1.5.
            duration += _animation[names[i]].length;
        }
        return duration;
    }

    public void Stop()
    {
        // Stops every clip and rewinds it to its first frame.
        _animation.Stop();
        _animation.Rewind();
    }

    public virtual void SetLight(byte lightLevel)
    {
        LightLevel = lightLevel;
    }

    public virtual byte GetLight()
    {
        return LightLevel;
    }
}
