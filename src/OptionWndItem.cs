/*
 * Drives one row of an options window: an icon, a name label and a Value object whose component
 * depends on the setting's type. The Name setter can resize the BoxCollider to cover the icon and
 * the label. Enabled and IsHighlighted recolour all three parts, and clearing the highlight falls
 * back to the enabled or disabled colour. SetValue picks the component on Value by the argument's
 * runtime type. A private OnClick, which Unity messaging can invoke by name, raises Clicked.
 */
using System;
using Assets.Scripts.Multiplayer;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class OptionWndItem : MonoBehaviour
{
    public GameObject Value;

    /// <summary>
    /// When false, setting Name changes only the text and leaves the collider as set in the scene.
    /// </summary>
    public bool ChangeColliderSize = true;

    public UISprite Icon;

    public UILabel Label;

    private bool _enabled = true;

    private BoxCollider _collider;

    private readonly Color _disabledColor = new Color(0.5f, 0.5f, 0.5f);
    private readonly Color _enabledColor = new Color(1f, 1f, 1f);

    private readonly Color _hightlightedColor = Color.green;

    public event Action Clicked;

    public string Name
    {
        get { return Label.text; }
        set
        {
            Label.text = value;
            if (!ChangeColliderSize)
                return;
            // Example: a label of 100x20 at scale 1 placed at x=50, with a 40x40 icon, gives space
            // 10 and a box of 150x40 centred at (75,-20). The box therefore extends right and down
            // from the row's origin.
            var size = Label.GetVector2Scale();
            Transform labelTransform = Label.cachedTransform;
            size.x *= labelTransform.localScale.x;
            size.y *= labelTransform.localScale.y;
            var labelPosition = labelTransform.localPosition;
            var space = Mathf.Abs(labelPosition.x) - Icon.width;
            Collider.size = new Vector2(size.x + Icon.width + space, Icon.height);
            Collider.center = new Vector3(Collider.size.x * 0.5f, Collider.size.y * -0.5f); 
        }
    }

    public bool Enabled
    {
        get { return _enabled; }
        set
        {
            _enabled = value;
            // Disabling also turns off the collider, so the row stops receiving clicks.
            Color color = value ? _enabledColor : _disabledColor;
            Icon.color = color;
            Label.color = color;
            SetValueColor(color);
            Collider.enabled = value;
        }
    }

    public bool IsHighlighted
    {
        set
        {
            // A highlight is green, and clearing it restores the colour from _enabled rather than
            // always white.
            Color color = _hightlightedColor;
            if (!value)
                color = _enabled ? _enabledColor : _disabledColor;

            Icon.color = color;
            Label.color = color;
            SetValueColor(color);
        }
    }

    public virtual void SetValue<T>(T value)
    {
        // This checks the MonoBehaviour's enabled flag, which is distinct from the Enabled
        // property backed by _enabled.
        if (!enabled)
            return;
        // A short value is not read; it only initialises the PlayerIcon with true. Both int and
        // float go to the slider as a float, so 3 becomes 3f. A bool becomes localized enabled or
        // disabled text, and any other type throws ArgumentException.
        if (value is short)
        {
            var s = Value.GetComponent<PlayerIcon>();
            s.Init(true);
        }
        else if (value is string)
            Value.GetComponent<UILabel>().text = value.ToString();
        else if (value is float || value is int)
            Value.GetComponent<UISlider>().value = Convert.ToSingle(value);
        else if (value is bool)
        {
            bool b = Convert.ToBoolean(value);
            Value.GetComponent<UILabel>().text = b
                ? Language.Get("OptionWndItem_ENABLED")
                : Language.Get("OptionWndItem_DISABLED");
        }
        else
            throw new ArgumentException("Invalid type of parameter");
    }

    /// <summary>
    /// A UISprite on Value takes the colour first, then a UILabel; if neither exists, nothing
    /// changes.
    /// </summary>
    private void SetValueColor(Color color)
    {
        var s = Value.GetComponent<UISprite>();
        if (s != null)
            s.color = color;
        else
        {
            var l = Value.GetComponent<UILabel>();
            if (l)
                l.color = color;
        }
    }

    public void SetIcon(string spriteName)
    {
        Icon.spriteName = spriteName;
    }

    private void OnClick()
    {
        OnClicked();
    }

    private void OnClicked()
    {
        if (Clicked != null)
            Clicked();
    }

    /// <summary>
    /// Looked up lazily and cached, and RequireComponent ensures a BoxCollider is present on the
    /// object.
    /// </summary>
    public BoxCollider Collider
    {
        get
        {
            if (_collider != null)
            {
                return _collider;
            }

            return _collider = (BoxCollider)GetComponent<Collider>();
        }
        set { _collider = value; }
    }
}
