/*
 * A single on-screen text line: a label plus an optional background sprite. It is configured in
 * one Init call and positioned by its owning window. Id is the message's key in that window's
 * sorted list and is also written into the object name.
 */
using UnityEngine;

public class OnScreenMessage : MonoBehaviour
{
    [SerializeField] private UILabel _label;
    [SerializeField] private UISprite _background;

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public string Text
    {
        get { return _label.text; }
        set { _label.text = value; }
    }

    public int Id { get; private set; }

    /// <summary>
    /// Set in Awake, so it is null until Awake has run.
    /// </summary>
    public Transform CachedTransform { get; private set; }

    public Vector2 Size { get { return new Vector2(_label.width, _label.height); } }

    public UIWidget.Pivot Pivot
    {
        get { return _label.pivot; }
        set
        {
            _label.pivot = value;
            // After a pivot change, the label is moved back to its parent's origin so the new
            // pivot point sits at the origin.
            _label.cachedTransform.localPosition = Vector2.zero;
        }
    }

    private void Awake()
    {
        CachedTransform = transform;
    }

    public void Init(string text, int id, bool isEnabled, Color color, UIWidget.Pivot pivot, int messageWith, int maxLines, Transform parentTransform, bool withBackground = false)
    {
        Text = text;

        Id = id; 
        // The id is zero-padded to seven digits, so id 42 names the object "0000042".
        name = (id).ToString("0000000");

        _label.maxLineCount = maxLines;
        _label.width = messageWith;
        _label.color = color;
        Pivot = pivot;
        transform.parent = parentTransform;

        Enabled = isEnabled;
        if (withBackground)
            _background.pivot = pivot;
        _background.enabled = withBackground;
    }

    public void SetAfter(OnScreenMessage onScreenMessage)
    {
        var localPosition = CachedTransform.localPosition;
        var y = onScreenMessage.CachedTransform.localPosition.y;
        // Places this message one background height further out along the other message's y sign.
        // With y = -40 and a height of 20 the new y is -60. Mathf.Sign(0) is 1, so y = 0 gives
        // +20.
        localPosition.y = y + Mathf.Sign(y) * _background.height;
        CachedTransform.localPosition = localPosition;
    }
}
