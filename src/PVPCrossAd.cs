/*
 * A cross-ad variant with a second rotation tween on a child named LeftActor. It is driven in step
 * with the right tween: played in reverse when the base reports Finished, and forward otherwise.
 */
using UnityEngine;

public class PVPCrossAd : CrossAd
{
    private TweenRotation _leftActor;

    protected override void RightActorTweenOnFinished()
    {
        base.RightActorTweenOnFinished();

        if(Finished)
            _leftActor.PlayReverse();
        else
            _leftActor.PlayForward();
    }

    protected override void AwakeInternal()
    {
        base.AwakeInternal();
        _leftActor = transform.FindChild("LeftActor").GetComponent<TweenRotation>();
    }
}
