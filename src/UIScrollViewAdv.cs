/*
 * Scroll view that reports, after each drag or wheel scroll, the direction the content moved and
 * whether it has passed an edge. Both kinds of report are raised as events. The position taken at
 * Start is the baseline, and ProcessDrag moves that baseline forward each time it detects a step.
 */
using System;
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class UIScrollViewAdv : UIScrollView
{
    private Vector3 _oldPosition;

    public event Action BottomReached;

    public event Action TopReached;

    public event Action LeftReached;

    public event Action RightReached;

    public event Action MovedLeft;

    public event Action MovedRight;

    public event Action MovedBottom;

    public event Action MovedTop;

    protected override void Start()
    {
        _oldPosition = transform.position;
        base.Start();
    }

    private void OnBottomReached()
    {
        if (BottomReached != null)
            BottomReached();
    }

    protected virtual void OnTopReached()
    {
        if (TopReached != null)
            TopReached();
    }

    private void OnLeftReached()
    {
        if (LeftReached != null)
            LeftReached();
    }

    private void OnRightReached()
    {
        if (RightReached != null)
            RightReached();
    }

    private void OnMovedLeft()
    {
        if (MovedLeft != null)
            MovedLeft();
    }

    private void OnMovedRight()
    {
        if (MovedRight != null)
            MovedRight();
    }

    private void OnMovedBottom()
    {
        if (MovedBottom != null)
            MovedBottom();
    }

    private void OnMovedTop()
    {
        if (MovedTop != null)
            MovedTop();
    }

    public override void Drag()
    {
        base.Drag();

        // ProcessDrag is deferred through DelayedStart instead of running inside the drag call.
        // Scroll defers it the same way.
        this.DelayedStart(ProcessDrag, 0.04f);
    }
    public override void Scroll(float delta)
    {
        base.Scroll(delta);

        this.DelayedStart(ProcessDrag, 0.04f);
    }

    void ProcessDrag()
    {
        // Movement below 0.05 leaves the baseline unchanged, so small moves add up: moves of 0.03
        // and then 0.03 fire on the second call, at 0.06. Storing the full position here also
        // resets the vertical difference checked next, so a step that reports horizontal movement
        // reports no vertical movement in the same call.
        if (Mathf.Abs(transform.position.x - _oldPosition.x) > 0.05f)
        {
            if (transform.position.x > _oldPosition.x)
                OnMovedLeft();
            else
                OnMovedRight();
            _oldPosition = transform.position;
        }

        if (Mathf.Abs(transform.position.y - _oldPosition.y) > 0.05f)
        {
            if (transform.position.y > _oldPosition.y)
                OnMovedTop();
            else
                OnMovedBottom();
            _oldPosition = transform.position;
        }

        // A nonzero constrain offset means the content lies past a panel edge. Only one edge event
        // fires per call, and vertical edges are checked before horizontal ones.
        var constraint = panel.CalculateConstrainOffset(bounds.min, bounds.max);

        if (constraint.magnitude > 0.001f)
        {
            if (constraint.y < 0)
                OnBottomReached();
            else if (constraint.y > 0)
                OnTopReached();
            else if (constraint.x < 0)
                OnLeftReached();
            else if (constraint.x > 0)
                OnRightReached();
        }
    }
}
