/*
 * The base list row. It wraps a label, background and widget, keeps one value of any type, and
 * raises OnClick when its game object is clicked. As a poolable object, it is activated when taken
 * from the pool. When returned, it is deactivated and drops all click handlers.
 */
using System;
using Assets.Scripts.Tools;
using UnityEngine;

public class ListItem : MonoBehaviour, IPoolable
{
    public UILabel Label;
    public UISprite Background;
    public UIWidget Widget;

    private object _value;
    private UIDragScrollView _dragScrollView;

    public UIDragScrollView DragScrollView
    {
        get { return _dragScrollView ?? (_dragScrollView = GetComponent<UIDragScrollView>()); }
    }

    public string Text
    {
        get { return Label.text; }
        set { Label.text = value; }
    }

    public Color TextColor
    {
        get { return Label.color; }
        set { Label.color = value; }
    }

    public event Action<ListItem> OnClick;

	protected virtual void Start () {
	    transform.ChangeLabelFont();
	}

    protected virtual void Awake()
    {
        UIEventListener.Get(gameObject).onClick += go => ButtonOnClick();
    }

    public void SetValue(object value)
    {
        _value = value;
    }

    public string GetValue()
    {
        return GetValue<string>();
    }

    public T GetValue<T>()
    {
        // Returns default(T) when the value is null or of another type. GetValue() uses string, so
        // a non-string value gives null.
        return _value is T ? (T) _value : default(T);
    }

    private void ButtonOnClick()
    {
        if (OnClick != null)
            OnClick(this);
    }

    public void OnGetFromPool()
    {
        Enabled = true;
    }

    public void OnPutToPool()
    {
        Enabled = false;
        // Clearing OnClick stops a reused row from calling an earlier owner's handlers.
        OnClick = null;
    }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public void EnableBackground(bool enabled)
    {
        Background.enabled = enabled;
    }

    /// <summary>
    /// Anchors both horizontal edges to the same transform with zero offsets, then applies them
    /// right away.
    /// </summary>
    public void SetAnchor(Transform anchor)
    {
        Widget.leftAnchor.target = anchor;
        Widget.leftAnchor.absolute = 0;
        Widget.rightAnchor.target = anchor;
        Widget.rightAnchor.absolute = 0;
        Widget.UpdateAnchors();
    }
}
