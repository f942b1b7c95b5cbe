/*
 * A shared base for message windows. It holds the layout settings from Init, an id-sorted list of
 * the messages being shown, a stack of hidden messages for reuse, and an enable state that a
 * toggle can lock off. Subclasses supply Add and extend the Awake, destroy and enable behaviour
 * through the protected virtual hooks.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class OnScreenMessagesWndBase : MonoBehaviour
{
    private bool _enabled;

    [SerializeField] protected UITablePositioned UITable;
    protected int Id;
    protected int MaxLinesCount;
    protected int MaxVisibleMessagesCount;
    protected int MessageWith;
    public OnScreenMessage OnScreenMessage;
    protected UIWidget.Pivot MessagePivot;

    public abstract void Add(string message, Color color);

    protected readonly Object LockObject = new Object();
    /// <summary>
    /// Keyed by message Id. SortedList keeps keys ascending, so a subclass finds the oldest message
    /// with First or Last depending on whether its ids go up or down.
    /// </summary>
    protected readonly SortedList<int, OnScreenMessage> MessageInUse = new SortedList<int, OnScreenMessage>(5);
    /// <summary>
    /// Hidden messages waiting to be reused.
    /// </summary>
    protected readonly Stack<OnScreenMessage> MessageInCache = new Stack<OnScreenMessage>(5);

    /// <summary>
    /// While this is false, setting Enabled is ignored; only Toggle changes it.
    /// </summary>
    private bool _toggleState = true;

    public bool Enabled
    {
        get { return _enabled; }
        set
        {
            if(!_toggleState)
                return;

            SetEnabled(value);
        }
    }

    private void Start()
    {
        transform.ChangeLabelFont();
    }

    private void Awake()
    {
        AwakeInternal();
    }

    private void OnDestroy()
    {
        OnDestroyInternal();
    }
    
    public void Add(string message)
    {
        Add(message, Color.white);
    }

    protected virtual void AwakeInternal()
    {

    }

    protected void CacheChatMessage(OnScreenMessage onScreenMessage)
    {
        lock (LockObject)
        {
            if (onScreenMessage != null)
            {
                // The Contains check keeps a message from being pushed onto the cache twice.
                if (!MessageInCache.Contains(onScreenMessage))
                {
                    MessageInCache.Push(onScreenMessage);
                    onScreenMessage.Enabled = false;
                }
                // The removal by Id and the table layout run even when the message was already
                // cached.
                MessageInUse.Remove(onScreenMessage.Id);                                   
                UITable.Reposition();
            } 
        }
    }
 
    public void Init(int width, int maxMessagesCount, int maxLinesCount, UIWidget.Pivot pivot)
    {
        MessageWith = width;
        MaxVisibleMessagesCount = maxMessagesCount;
        MaxLinesCount = maxLinesCount;
        MessagePivot = pivot;

        // A limit below 1 is only logged, and the values are still stored.
        if (MaxVisibleMessagesCount < 1)
            Logger.LogError("OnScreenMessagesWnd: MaxVisibleMessagesCount < 1");
    }
    
    protected virtual void OnDestroyInternal()
    {
        MessageInUse.Clear();
    }

    protected virtual void SetEnabled(bool value)
    {
        _enabled = value;
    }

    public void Toggle()
    {
        Toggle(!_toggleState);
    }

    /// <summary>
    /// Stores the lock state and applies it directly, bypassing the check in Enabled.
    /// </summary>
    public void Toggle(bool state)
    {
        _toggleState = state;
        SetEnabled(_toggleState);
    }
}
