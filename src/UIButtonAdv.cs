/*
 * Extends the NGUI button with Clicked and Pressed events, a selectable background tint, and a
 * Scale setter. The Scale setter resizes the background sprite and keeps the box collider, the
 * content widgets and any UIButtonScale in step. Background, Anchor, Label and Collider are looked
 * up on first access and cached. Awake and Start are private and delegate to the virtual
 * AwakeInternal and StartInternal, which subclasses override to add setup.
 */
using System;
using Assets.Scripts.Multiplayer;
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/ButtonAdv")]
public class UIButtonAdv : UIButton
{
    public event Action Clicked;
    public event Action<bool> Pressed;

    public Color SelectedColor = Color.gray;
    public UISprite BackgroundSprite;
    public UIWidget.Pivot Pivot;
    public UIWidget[] Content;
    public bool Selectable;

    /// <summary>
    /// Копирует цвет исходного спрайта, чтобы можно было выбирать любой спрайт и задизейблить
    /// его наполнение и сделать его активным.
    /// Должен делать только этот скрипт.
    /// </summary>
    private Color _unselectedColor;

    private UILabel _label;

    /// <summary>
    /// Collider centre used as the base for InvertCollidersCenter. It is stored on first Collider
    /// access and again after each Scale change.
    /// </summary>
    private Vector3 _initialColliderPos;

    public UISprite Background
    {
        get { return BackgroundSprite ?? (BackgroundSprite = GetComponentInChildren<UISprite>()); }
        set { BackgroundSprite = value; }
    }

    private UIAnchor _anchor;

    public UIAnchor Anchor
    {
        get { return _anchor ?? (_anchor = GetComponent<UIAnchor>()); }
        set { _anchor = value; }
    }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    /// <summary>
    /// Treats the local position as the button's centre and subtracts half the background size on
    /// both axes. For example, position (100, 50) with size 40x20 gives (80, 40).
    /// </summary>
    public Vector2 BottomLeftPos
    {
        get { return new Vector2(transform.localPosition.x - Scale.x * 0.5f, transform.localPosition.y - Scale.y * 0.5f); }
    }

    public UILabel Label
    {
        // Inactive children are included and the first label found is used. With no UILabel under
        // the button, indexing [0] throws.
        get { return _label ?? (_label = GetComponentsInChildren<UILabel>(true)[0]); }
        set { _label = value; }
    }

    public Vector2 Position
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    public new Vector2 Scale
    {
        get
        {
            return Background.GetVector2Scale();
        }
        set
        {
            // Ratio of the requested size to the current background size. For example, going from
            // 100x40 to 150x40 gives (1.5, 1), and the collider size and the content widget scales
            // are multiplied by it.
            var oldScale = new Vector2(value.x / Background.width, value.y / Background.height);
            Background.SetVector2Scale(value);

            Collider.size = (Vector2)Collider.size * oldScale;

            Vector2 pivotPoint;
            // Shifts the collider centre so the box stays anchored at the Pivot corner or edge.
            // For TopLeft with a 150x40 collider the centre becomes (75, -20), so the box spans x
            // 0..150 and y -40..0. The result also becomes the new InvertCollidersCenter base.
            switch (Pivot)
            {
                case UIWidget.Pivot.TopLeft:
                    pivotPoint = new Vector2(0.5f, -0.5f);
                    break;
                case UIWidget.Pivot.Top:
                    pivotPoint = new Vector2(0f, -0.5f);
                    break;
                case UIWidget.Pivot.TopRight:
                    pivotPoint = new Vector2(-0.5f, -0.5f);
                    break;
                case UIWidget.Pivot.BottomRight:
                    pivotPoint = new Vector2(-0.5f, 0.5f);
                    break;
                case UIWidget.Pivot.Left:
                    pivotPoint = new Vector2(0.5f, 0f);
                    break;
                case UIWidget.Pivot.Right:
                    pivotPoint = new Vector2(-0.5f, 0f);
                    break;
                case UIWidget.Pivot.Bottom:
                    pivotPoint = new Vector2(0f, 0.5f);
                    break;
                case UIWidget.Pivot.BottomLeft:
                    pivotPoint = new Vector2(0.5f, 0.5f);
                    break;
                case UIWidget.Pivot.Center:
                    pivotPoint = Vector2.zero;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            Collider.center = new Vector3(Collider.size.x * pivotPoint.x, Collider.size.y * pivotPoint.y, Collider.center.z);

            _initialColliderPos = _collider.center;

            foreach (var widget in Content)
            {
                if (widget == null)
                    continue;
                widget.cachedTransform.localScale = (Vector2) widget.cachedTransform.localScale*oldScale;
            }

            // An existing UIButtonScale is destroyed and replaced by a new one that carries over
            // its tween target and its hover and pressed values.
            var oldScaleComponent = gameObject.GetComponent<UIButtonScale>();
            if (oldScaleComponent)
            {
                var target = oldScaleComponent.tweenTarget;
                var hover = oldScaleComponent.hover;
                var pressed = oldScaleComponent.pressed;
                Destroy(oldScaleComponent);

                var newScaleComponent = gameObject.AddComponent<UIButtonScale>();
                newScaleComponent.tweenTarget = transform;
                newScaleComponent.hover = hover;
                newScaleComponent.pressed = pressed;
                newScaleComponent.tweenTarget = target;
            }
        }
    }

    private BoxCollider _collider;

    public BoxCollider Collider
    {
        get
        {
            if (_collider != null)
                return _collider;

            // Requires a BoxCollider on this object. Any other collider type fails the cast, and a
            // missing collider makes the next line throw.
            _collider = (BoxCollider) GetComponent<Collider>();
            _initialColliderPos = _collider.center;
            return _collider;
        }
    }

    private void OnClicked()
    {
        if (Clicked != null)
            Clicked();
    }

    protected virtual void OnPressed(bool state)
    {
        if (Pressed != null)
            Pressed(state);
    }

    public string Text
    {
        get { return Label.text; }
        set { Label.text = value; }
    }

    public Vector2 TopLeftPos
    {
        get { return new Vector2(transform.localPosition.x - Scale.x * 0.5f, transform.localPosition.y + Scale.y * 0.5f); }
    }

    protected override void OnClick()
    {
        base.OnClick();
        OnClicked();
    }

    /// <summary>
    /// Mirrors the stored centre horizontally when invert is true and restores it otherwise, so
    /// (75, -20, 0) becomes (-75, -20, 0). The Collider getter runs before the new vector is built,
    /// so the base is captured even on first use.
    /// </summary>
    public void InvertCollidersCenter(bool invert)
    {
        Collider.center = new Vector3(((!invert) ? 1 : -1) * _initialColliderPos.x, _initialColliderPos.y, _initialColliderPos.z);
    }

    void Awake()
    {
        AwakeInternal();
    }

    void Start()
    {
        StartInternal();
    }

    /// <summary>
    /// Does nothing unless Selectable. A false state restores the colour the background had in
    /// AwakeInternal.
    /// </summary>
    public void SetSelectedState(bool state)
    {
        if(Selectable)
            Background.color = state == true ? SelectedColor : _unselectedColor;
    }

    protected virtual void StartInternal()
    {
    }

    /// <summary>
    /// Forwards NGUI press events to OnPressed and records the starting background colour for
    /// SetSelectedState.
    /// </summary>
    protected virtual void AwakeInternal()
    {
        UIEventListener.Get(gameObject).onPress +=
            (o, b) => OnPressed(b);
        _unselectedColor = Background.color;
    }
}
