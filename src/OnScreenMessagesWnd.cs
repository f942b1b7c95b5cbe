/*
 * A timed message window with a fixed pool. Init creates maxMessagesCount messages up front and
 * caches them hidden. Add shows a message for a set number of seconds before it returns to the
 * cache, and when every pooled message is in use, the oldest one is reused. Showing the window
 * restarts the hide timers of the messages it holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OnScreenMessagesWnd : OnScreenMessagesWndBase
{
    private int _showTimeInSecs = 5;

    public override void Add(string message, Color color)
    { 
        lock (LockObject)
        {
            ThreadProcessor.AddTask(() =>
            {
                OnScreenMessage onScreenMessage;
                // Ids count down here, so in the ascending sorted list Last() is the oldest
                // message.
                if (MessageInUse.Count == MaxVisibleMessagesCount)
                {
                    onScreenMessage = MessageInUse.Last().Value;
                    // Stops the message's pending hide so the old timer does not cache it after it
                    // is reused.
                    onScreenMessage.StopAllCoroutines();
                    MessageInUse.Remove(onScreenMessage.Id);
                }
                else
                {
                    // Relies on the pool built in Init; without it, Pop throws on an empty stack.
                    onScreenMessage = MessageInCache.Pop();
                }
                onScreenMessage.Init(message, Id--, Enabled, color, MessagePivot, MessageWith, MaxLinesCount, UITable.transform, true);

                // Only a visible window starts the hide timer. Messages added while hidden get a
                // timer when the window is shown.
                if (Enabled)
                    onScreenMessage.DelayedStart(() =>
                    {
                        CacheChatMessage(onScreenMessage);
                    }, _showTimeInSecs);

                MessageInUse.Add(onScreenMessage.Id, onScreenMessage);
                // Repositions at the end of the frame, after the message has been added.
                this.DelayedStart(UITable.Reposition, new WaitForEndOfFrame());
            }, ThreadProcessor.Priority.MainThread);
        }
    }

    public void Init(int width, int maxMessagesCount, int maxLinesCount, int showTimeInSecs, UIWidget.Pivot pivot)
    {
        Init(width, maxMessagesCount, maxLinesCount, pivot);

        _showTimeInSecs = showTimeInSecs;

        // Each pooled message is parented to the table and then cached hidden.
        for (var i = 0; i < maxMessagesCount; ++i)
        {
            var onScreenMessage = NGUITools.AddChild(gameObject, OnScreenMessage.gameObject).GetComponent<OnScreenMessage>();
            onScreenMessage.Pivot = pivot;
            onScreenMessage.CachedTransform.parent = UITable.transform;
            CacheChatMessage(onScreenMessage);
        }
    }

    protected override void OnDestroyInternal()
    {
        base.OnDestroyInternal();
        MessageInCache.Clear();
    }

    protected override void SetEnabled(bool value)
    {
        base.SetEnabled(value);

        // Showing the window shows every message in use and gives each a new hide timer, so
        // messages that arrived while hidden still disappear after the show time.
        foreach (var onScreenMessage in MessageInUse.Values)
        {
            var msg = onScreenMessage;
            msg.Enabled = value;
            if (value)
                msg.DelayedStart(() =>
                {
                    CacheChatMessage(msg);
                }, _showTimeInSecs);
        }

        if (value)
            UITable.Reposition();
    }
}
