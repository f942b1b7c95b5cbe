/*
 * Base component for an animated cross-promotion panel. Turning it on bounces it into place with
 * HOTween, a child rotation tween named RightActor swings between its two ends, and a click raises
 * Clicked with the game object's name. Subclasses hook in through AwakeInternal and
 * RightActorTweenOnFinished, and read Finished to learn which end the tween stopped at.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class CrossAd : MonoBehaviour
{
    private TweenRotation _rightActor;
    private UISprite _background;

    public event Action<string> Clicked;

    public virtual bool Enabled
    {
        get { return gameObject.activeSelf; }
        set
        {
            gameObject.SetActive(value); 
            // When shown, it tweens over 0.7 s with a bounce ease to (half width, minus half
            // height) of the background sprite. When hidden, it snaps to the mirrored offset.
            if(value)
                HOTween.To(transform,0.7f,"localPosition",new  Vector3(_background.width*0.5f,-_background.height*0.5f) ,false,EaseType.EaseOutBounce,1f); 
            else
                transform.localPosition = (Vector2)new Vector2(-_background.width*0.5f,_background.height*0.5f);
        }
    }

    protected bool Finished { get; private set; }

    protected virtual void RightActorTweenOnFinished()
    {
        // Finished is true when the tween stopped at its To rotation. The tween is then played in
        // reverse, otherwise forward, so it keeps swinging.
        Finished = _rightActor.value.eulerAngles == _rightActor.to;
        if(Finished)
            _rightActor.PlayReverse();
        else
            _rightActor.PlayForward();
    }

    protected virtual void AwakeInternal()
    {
        // Needs a child named RightActor that has a TweenRotation, and a UISprite on this object.
        // Enabled reads _background, so Awake must have run first.
        _rightActor = transform.FindChild("RightActor").GetComponent<TweenRotation>();
        _background = transform.GetComponent<UISprite>();
        EventDelegate.Add(_rightActor.onFinished, RightActorTweenOnFinished);
    }

    private void OnClick()
    {
        OnClicked(name);
    }

    private void OnClicked(string crossAdName)
    {
        var handler = Clicked;
        if (handler != null) handler(crossAdName);
    }

    private void Awake()
    {
        AwakeInternal();
    }
}
