/*
 * A scrollable chat-style message window. Messages are appended on the main thread through
 * ThreadProcessor, laid out by a UITable inside a clipped, scrollable panel, and the oldest one is
 * recycled once the visible limit is reached. A background sprite grows with the total message
 * height until it reaches the panel height, after which the view scrolls instead. Auto-scroll to
 * the newest message stays on until the user scrolls away from the bottom, and it resumes when the
 * bottom is reached again or after 60 seconds. Init must run after Awake, and Add is ignored until
 * it has.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class OnScreenMessagesScrollableWnd : OnScreenMessagesWndBase
{
    [SerializeField] private UISprite _background;
    private bool _initialized;
    /// <summary>
    /// The panel height from Init; the background height is capped at this value.
    /// </summary>
    private int _backgroundMaxHeight;
    private UIPanel _uiPanel;
    private UIScrollViewAdv _uiScrollView;
    private BoxCollider _boxCollider;
    /// <summary>
    /// Time.time of the last scroll away from the bottom; it drives the 60 s timeout.
    /// </summary>
    private float _autoScrollDisablingTime;
    /// <summary>
    /// Set when a message arrives while the window is hidden, so the layout is refreshed on the
    /// next show.
    /// </summary>
    private bool _newMessageArrived;
    /// <summary>
    /// True once the messages fill the panel. From then on, new messages scroll the view instead of
    /// growing the background.
    /// </summary>
    private bool _maxHeightReached;

    /// <summary>
    /// The screen-space rectangle of the background's collider, computed in Init. Its height is
    /// negative because the area extends downward from that point.
    /// </summary>
    public Rect CollidersRect { get; private set; }

    protected override void SetEnabled(bool value)
    {
        base.SetEnabled(value);
        gameObject.SetActive(value);

        // The deferred layout runs only when the window is being shown and a message arrived while
        // it was hidden.
        if (!value || !_newMessageArrived)
            return;

        _newMessageArrived = false;
        UITable.Reposition();
        // Scrolls back only when the content overflows the panel and auto-scroll applies.
        if (IsNeedToResetPosition() && _maxHeightReached)
            _uiScrollView.ResetPosition();
    }

    protected override void AwakeInternal()
    {
        base.AwakeInternal();

        // The UITable's parent must carry both the UIPanel and the UIScrollViewAdv.
        _uiPanel = UITable.transform.parent.GetComponent<UIPanel>();
        _uiScrollView = UITable.transform.parent.GetComponent<UIScrollViewAdv>();

        _uiScrollView.BottomReached += OnBottomReached;
        _uiScrollView.MovedBottom += OnMovedBottom;
        _uiScrollView.MovedTop += OnMovedTop;

        // The background sprite needs a BoxCollider, which Init resizes.
        _boxCollider = _background.GetComponent<Collider>() as BoxCollider;
    }

    protected override void OnDestroyInternal()
    {
        // Unsubscribes so the scroll view keeps no handlers that point to this destroyed window.
        _uiScrollView.BottomReached -= OnBottomReached;
        _uiScrollView.MovedBottom -= OnMovedBottom;
        _uiScrollView.MovedTop -= OnMovedTop;

        base.OnDestroyInternal();
    }
    
    public void Init(int width, int panelHeight, int maxMessagesCount, int maxLinesCount, UIWidget.Pivot pivot)
    {
        // The clip region is centred at (width/2, -panelHeight/2), so it spans right and down from
        // the panel origin. For example, 400×300 clips x from 0 to 400 and y from 0 to -300.
        var centerX = width * 0.5f;
        var centerY = -(panelHeight * 0.5f);

        _uiPanel.baseClipRegion = new Vector4(centerX, centerY, width, panelHeight);
        _uiPanel.clipOffset = Vector2.zero;

        _backgroundMaxHeight = panelHeight;

        // The message width leaves out the table's x offset inside the panel and is rounded down.
        var chatWidth = width - UITable.transform.localPosition.x;

        Init(Mathf.FloorToInt(chatWidth), maxMessagesCount, maxLinesCount, pivot);

        // The background starts empty and hidden, and Add grows it.
        _background.height = 0;
        _background.width = width;

        _background.enabled = false;

        // Anchors are cleared so that the width and height set here and in Add are not overridden.
        _background.ResetAnchors();
        _background.leftAnchor.target =
            _background.rightAnchor.target =
            _background.topAnchor.target = null;
        _background.bottomAnchor.target = null;


        // The collider spans the full panel height and is centred half its height below the top,
        // so it covers the same downward area as the clip region.
        _boxCollider.size = new Vector3(_boxCollider.size.x, panelHeight, _boxCollider.size.z);
        _boxCollider.center = new Vector3(_boxCollider.center.x, (-0.5f)*_boxCollider.size.y, _boxCollider.center.z);
        // Converts the background's world position to screen pixels, and divides the collider size
        // by NGUIScreenRatio to get its size on screen.
        var dPos = _background.anchorCamera.WorldToScreenPoint(_background.transform.position);
        CollidersRect = new Rect(dPos.x,
            dPos.y,
            _boxCollider.size.x/Assets.Scripts.Tools.Tools.NGUIScreenRatio, 
            -_boxCollider.size.y/Assets.Scripts.Tools.Tools.NGUIScreenRatio);

        _initialized = true;
    }

    public override void Add(string message, Color color)
    {
        // Messages that arrive before Init are dropped.
        if (!_initialized)
            return;

        if (!Enabled)
            _newMessageArrived = true;
        
        // Only the queuing is locked; the task body runs later on the main thread.
        lock (LockObject)
        {
            ThreadProcessor.AddTask(() =>
            {
                OnScreenMessage onScreenMessage;
                var messagesCount = MessageInUse.Count;
                // Ids increase here and MessageInUse sorts keys in ascending order, so First() is
                // the oldest message.
                var messagesCountEqMax = messagesCount == MaxVisibleMessagesCount;
                if (messagesCountEqMax)
                {   
                    var last = MessageInUse.First();
                    onScreenMessage = last.Value;
                    MessageInUse.Remove(onScreenMessage.Id);
                }
                else
                {
                    // Below the limit, a cached message is reused, or a new one is created from
                    // the OnScreenMessage prefab under this object.
                    onScreenMessage = MessageInCache.Count > 0
                        ? MessageInCache.Pop()
                        : NGUITools.AddChild(gameObject, OnScreenMessage.gameObject).GetComponent<OnScreenMessage>();
                }

                // Id++ gives each message a higher id than the last, which keeps MessageInUse in
                // arrival order.
                onScreenMessage.Init(message, Id++, true, color, MessagePivot, MessageWith, MaxLinesCount,
                    UITable.transform);

                // Applies when the oldest message was recycled and the user has scrolled away. If
                // the new oldest message is still visible, the table is laid out again and the
                // scrollbar is set to 0. Otherwise the new message is only placed after the newest
                // one, without a full reposition.
                if (messagesCountEqMax && !_isAutoScrollEnabled)
                {
                    // The recycled message was already removed, so First() here is the
                    // next-oldest.
                    var lastMessage = MessageInUse.First().Value;
                    if (_uiPanel.IsVisible(lastMessage.CachedTransform.position))
                    {
                        UITable.Reposition();
                        _uiScrollView.verticalScrollBar.value = 0f;
                    }
                    else
                    {
                        onScreenMessage.SetAfter(MessageInUse.Last().Value);
                    }
                }
                else
                {
                    UITable.Reposition();
                }
                _uiScrollView.UpdateScrollbars();

                // Added after positioning, so the Last() call above still refers to the previous
                // newest message.
                MessageInUse.Add(onScreenMessage.Id, onScreenMessage);

                // Estimates the total height as the count times this message's label height, so 6
                // messages of 20 px give 120.
                var totalHeight = Mathf.FloorToInt(MessageInUse.Count*onScreenMessage.Size.y);
                // The limit also counts as reached once the background was already clamped to the
                // maximum height.
                _maxHeightReached = totalHeight > _backgroundMaxHeight ||
                                    _background.height == _backgroundMaxHeight;
                if (_maxHeightReached)
                {
                    if (IsNeedToResetPosition())
                        _uiScrollView.ResetPosition();
                }
                else
                {

                    if (!_background.enabled)
                        _background.enabled = true;

                    // Clamps early when one more message of this height would overflow. With a
                    // maximum of 300, a total of 290 and a size of 20, the height is set to 300.
                    if (totalHeight + onScreenMessage.Size.y > _backgroundMaxHeight)
                    {
                        _background.height = _backgroundMaxHeight;
                    }
                    else
                    {
                        _background.height = totalHeight;
                    }
                }
                
            }, ThreadProcessor.Priority.MainThread);
        }
    }

    private bool IsNeedToResetPosition()
    {
        // Auto-scroll applies while it is enabled, or once 60 s have passed since the user last
        // moved the view while it was disabled.
        return _isAutoScrollEnabled || Time.time - _autoScrollDisablingTime > 60;
    }

    /// <summary>
    /// Starts true. A MovedBottom event clears it, and reaching the bottom sets it again.
    /// </summary>
    private bool _isAutoScrollEnabled = true;

    private void OnBottomReached()
    {
        _isAutoScrollEnabled = true;
    }

    private void OnMovedBottom()
    {
        _isAutoScrollEnabled = false;
        // Starts the 60 s timeout that lets IsNeedToResetPosition scroll back on its own.
        _autoScrollDisablingTime = Time.time;
    }

    private void OnMovedTop()
    {
        // A MovedTop event while auto-scroll is off restarts the 60 s timeout.
        if(!_isAutoScrollEnabled)
            _autoScrollDisablingTime = Time.time;
    }

    public void Clear()
    {
        // The values are copied first because CacheChatMessage removes entries from MessageInUse
        // during the loop.
        var list = new List<OnScreenMessage>(MessageInUse.Values);
        foreach (var message in list)
        {
            CacheChatMessage(message);
        }

        _background.enabled = false;
        _background.height = 0;

        _uiPanel.transform.localPosition = Vector3.zero;
        _uiPanel.clipOffset = Vector2.zero;

        // Ids restart at 0. All the cleared messages are now in the cache, so no new id collides
        // in MessageInUse.
        Id = 0;
        _isAutoScrollEnabled = true;
        _uiScrollView.ResetPosition();
    }

    public void Scroll(float val)
    {
        // Ignored while the window object is inactive.
        if(!gameObject.activeSelf)
            return;

        _uiScrollView.Scroll(val);
    }
}
