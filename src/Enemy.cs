/*
 * Drives the avatar of another player: a pooled object that takes a PlayerInfo, applies its skin
 * and nickname, and tweens toward Info.Camera.at with walk, dig and idle clips. Setting Info or
 * calling UpdateInfo runs Init, which snaps straight to the position via Move(false). Later Move
 * calls estimate a travel time from the gaps between calls and tween at the derived speed. Awake
 * must run before Info is set, because the cached transform is used throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Tools;
using Holoville.HOTween;
using UnityEngine;
using PlugVector3 = Holoville.HOTween.Plugins.Core.PlugVector3;

public class Enemy : MonoBehaviour, IPoolable
{
    public UILabel NickName;

    private Animation _anim;

    private PlayerInfo _info;
    public PlayerInfo Info
    {
        get { return _info; }
        set
        {
            _info = value;
            Init();
        }
    }

    private float _lastMoveTime;

    private const string Dig = "Dig";
    private const string Idle = "Idle";
    private const string Walk = "Walk";

    /// <summary>
    /// Recent gaps of 0.05 to 0.5 seconds between moves, capped at 16 entries, averaged into
    /// _avgMoveDiffTime.
    /// </summary>
    private Queue<float> _moveEventStamps;
    private float _avgMoveDiffTime = 0.2F;
    /// <summary>
    /// Expected duration of a move; while it is 0 the computed speed is infinite, so the first Move
    /// snaps instead of tweening.
    /// </summary>
    private float _moveTime;

    private Transform _cachedTransform;

    private void Awake()
    {
        _cachedTransform = transform;
        _anim = _cachedTransform.GetComponentInChildren<Animation>();
        _moveEventStamps = new Queue<float>();

        // Init visibility checker
        var checker = GetComponentInChildren<EnemyVisibilityChecker>();
        if (checker != null)
        {
            checker.Visible += () => NickName.gameObject.SetActive(true);
            checker.Invisible += () => NickName.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A click digs once, a hold start loops digging until hold finish returns to idle, and other
    /// values do nothing.
    /// </summary>
    public void Action(int action)
    {
        switch ((ActionType) action)
        {
            case ActionType.Click:
                DigAnimation(true);
                break;
            case ActionType.HoldStart:
                DigAnimation(false);
                break;
            case ActionType.HoldFinish:
                StopAnimation(Dig);
                break;
        }
    }

    private void CameraAtChanged()
    {
        WalkAnimation();
    }

    public void DigAnimation(bool once)
    {
        if (_anim == null)
            return;

        // If digging already plays, only the wrap mode changes, so a hold arriving during a click
        // makes the clip loop without restarting it.
        _anim[Dig].wrapMode = (once) ? WrapMode.Once : WrapMode.Loop;
        if (!_anim.IsPlaying(Dig))
            _anim.Play(Dig);
    }

    private void Init()
    {
        var skin = SkinHelper.GetSkinPack(Info.SkinId);
        var skinIndex = SkinHelper.GetSkinIndx(Info.SkinId);
        DestroyMaterials();
        var renderers = _cachedTransform.GetComponentsInChildren<Renderer>();
        for (int i = 0, count = renderers.Length; i < count; i++)
        {
            renderers[i].material = skin.Material;
            renderers[i].material.mainTextureOffset = SkinHelper.GetSkinOffset(skinIndex);
        }

        NickName.text = Info.Name;

        name = "Enemy " + Info.Name;

        Move(false);
    }

    public void UpdateInfo(PlayerInfo info)
    {
        // Writes into the existing Info object rather than replacing it.
        Info.Name = info.Name;
        Info.SkinId = info.SkinId;
        Init();
    }

    public void Move(bool withTween = true)
    {
        if (_cachedTransform == null)
        {
            return;
        }

        // The factor 360/(2π), about 57.3, converts the angle from radians to degrees.
        _cachedTransform.rotation = Quaternion.Euler(0, 360 / (2 * Mathf.PI) * Angles.GetAngle(Info.Camera.eye.x, Info.Camera.eye.z), 0);

        if (_cachedTransform.position != Info.Camera.at)
        {
            // Uses the _moveTime left by the previous call, floored at 4.65: 3 units over 0.6
            // seconds gives 5.
            var speed = Mathf.Max(Vector3.Distance(_cachedTransform.position, Info.Camera.at)/_moveTime, 4.65f);
            
            if (withTween && speed > 0 && speed < 22)
            {
                var diff = Time.time - _lastMoveTime;
                _lastMoveTime = Time.time;
                
                // Calls under 0.05 seconds apart only lengthen the time; gaps over 0.5 use the
                // average and are not recorded.
                if (diff < 0.05)
                {
                    _moveTime += diff;
                }
                else
                {
                    if (diff > 0.5)
                    {
                        diff = _avgMoveDiffTime;
                    }
                    else
                    {
                        if (_moveEventStamps.Count > 15)
                        {
                            _moveEventStamps.Dequeue();
                        }
                        _moveEventStamps.Enqueue(diff);
                        _avgMoveDiffTime = _moveEventStamps.Average();
                    }

                    // A gap of 0.2 with an average of 0.2 gives 0.6 seconds.
                    _moveTime = (diff + 2*_avgMoveDiffTime);
                }

                HOTween.Kill(_cachedTransform);
                // SpeedBased makes the second argument units per second rather than a duration.
                HOTween.To(_cachedTransform, speed, new TweenParms()
                                                       .SpeedBased().NewProp("position", new PlugVector3(Info.Camera.at))
                                                       .OnComplete(() => { if (_anim != null) _anim.Play(Idle); }));
                
                CameraAtChanged();
            }
            else
            {
                HOTween.Kill(_cachedTransform);
                _cachedTransform.position = Info.Camera.at;
                // Each snap adds 0.1 seconds, so the speed falls until it is under 22 and tweening
                // resumes.
                _moveTime += 0.1f;
            }
        }
        else
        {
            StopAnimation(Walk);
        }
    }

    private void StopAnimation(string animName = null)
    {
        if (_anim == null)
            return;

        if (string.IsNullOrEmpty(animName))
            _anim.Stop();
        else
            _anim.Stop(animName);
        _anim.Play(Idle);
    }

    private void WalkAnimation()
    {
        if (_anim == null)
            return;

        if (!_anim.IsPlaying(Walk))
            _anim.Play(Walk);
    }

    private void OnDestroy()
    {
        DestroyMaterials();
    }

    private void DestroyMaterials()
    {
        // Reading Renderer.material gives each renderer its own instance, which must be destroyed
        // explicitly, here before reskinning and in OnDestroy.
        foreach (var r in _cachedTransform.GetComponentsInChildren<Renderer>())
        {
            Destroy(r.material);
        }
    }

    public void OnGetFromPool()
    {
        _cachedTransform.localPosition = Vector3.zero;
        _cachedTransform.localScale = Vector3.one;

        gameObject.SetActive(true);
    }
    public void OnPutToPool()
    {
        // Returns early if Awake never ran, since the transform is cached there.
        if (_cachedTransform == null)
        {
            return;
        }

        HOTween.Kill(_cachedTransform);

        name = "Enemy";
        StopAnimation();

        gameObject.SetActive(false);
    }
}
