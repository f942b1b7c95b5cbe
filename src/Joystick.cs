/*
 * Turns touch input into a normalized joystick direction and raises PositionChanged when that
 * direction changes. While enabled it listens to FingerGestures. A finger that lands inside the
 * circle claims the joystick. Later move and stationary events from that finger feed
 * UpdatePosition, and lifting it recenters the stick and frees the claim. Arrow buttons write unit
 * vectors into the same Position and set _buttonPressed, which blocks finger updates until release
 * or a drag. Banner changes rescale the control and recompute the circle.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Tools;
using UnityEngine;
using Object = UnityEngine.Object;

public class Joystick : MonoBehaviour
{
    /// <summary>
    /// Factor applied to the stored default scale while a banner covers a phone screen; the circle
    /// is recomputed from the shrunken scale.
    /// </summary>
    private const float ShowBannerScale = 0.75f;

    private const float TransparencyLevel = 0.6f;

    public event Action<Vector2> PositionChanged;

    /// <summary>
    /// Index of the finger that owns the joystick, or -1 when none does; IsWorking and
    /// WorkingFinger both read it.
    /// </summary>
    private int _finger = -1;

    /// <summary>
    /// Diameter, centre and radius are derived together in SetJoystickColliderRadius and must be
    /// refreshed whenever the scale changes.
    /// </summary>
    private float _circleDiameter;
    public UIButtonAdv CenterButton;
    public UIButtonAdv ForwardButton, BackwardButton, LeftButton, RightButton;
    public UISprite Background;

    private float _radius;

    public Camera UICamera;

    private Vector2 _center;
    /// <summary>
    /// Scale to return to when the banner goes away; SetScale keeps it in step with the real scale.
    /// </summary>
    private Vector3 _defaultScale = Vector3.one;
    /// <summary>
    /// True while an arrow or centre button is held; UpdatePosition ignores finger input then, so
    /// the button's vector is not overwritten.
    /// </summary>
    private bool _buttonPressed;

    private Vector3 _initialBackgroundPos;

    private List<UISprite> _uiSprites;

    private void Awake()
    {
        CenterButton.Pressed += OnJumpButtonPressed;
        UIEventListener.Get(CenterButton.gameObject).onPress +=
            (go, state) => ButtonOnPress(state, Button.Center);
        UIEventListener.Get(CenterButton.gameObject).onDrag +=
            (a,b) => ButtonOnDrag();

		UIEventListener.Get(ForwardButton.gameObject).onPress +=
            (go, state) => ButtonOnPress(state, Button.Forward);
        UIEventListener.Get(ForwardButton.gameObject).onDrag +=
            (go,val) => ButtonOnDrag();

        UIEventListener.Get(BackwardButton.gameObject).onPress +=
            (go, state) => ButtonOnPress(state, Button.Backward);
        UIEventListener.Get(BackwardButton.gameObject).onDrag +=
            (go,val) => ButtonOnDrag();

        UIEventListener.Get(RightButton.gameObject).onPress +=
            (go, state) => ButtonOnPress(state, Button.Right);
        UIEventListener.Get(RightButton.gameObject).onDrag +=
            (go,val) => ButtonOnDrag();

        UIEventListener.Get(LeftButton.gameObject).onPress +=
            (go, state) => ButtonOnPress(state, Button.Left);
        UIEventListener.Get(LeftButton.gameObject).onDrag +=
            (go,val) => ButtonOnDrag();

        // These seven sprites are faded below and shown or hidden together by Visible, so any new
        // visual part belongs in this list.
        _uiSprites = new List<UISprite>
                         {
                             Background,
                             transform.FindChild("CrossBackground").GetComponent<UISprite>(),
                             CenterButton.transform.GetComponentInChildren<UISprite>(),
                             ForwardButton.transform.GetComponentInChildren<UISprite>(),
                             BackwardButton.transform.GetComponentInChildren<UISprite>(),
                             RightButton.transform.GetComponentInChildren<UISprite>(),
                             LeftButton.transform.GetComponentInChildren<UISprite>()
                         };

        foreach (var uiSprite in _uiSprites)
        {
            var color = uiSprite.color;
            color.a = TransparencyLevel;
            uiSprite.color = color;
        }

        this._initialBackgroundPos = Background.cachedTransform.localPosition;

    }

    private void Start()
    {
        SetJoystickColliderRadius();
    }

    private void SetJoystickColliderRadius(int offset = 0)
    {
        // The Buttons child's x offset, doubled and scaled, gives the diameter; the cast truncates
        // before dividing by the screen ratio. Example: offset 100, scale 1, ratio 2 gives 200 / 2
        // = 100, so radius 50 and centre (50, 50 + offset).
        _circleDiameter = (int) (transform.FindChild("Buttons").transform.localPosition.x * 2 * transform.localScale.x) /
                          Tools.NGUIScreenRatio;

        _center = new Vector2((_circleDiameter) * 0.5f, (_circleDiameter) * 0.5f + offset);
        _radius = _circleDiameter * 0.5f;
    }

    /// <summary>
    /// FingerGestures events are static, so the handlers are removed here to stop a disabled or
    /// destroyed joystick from reacting to touches.
    /// </summary>
    private void OnDisable()
    {
        FingerGestures.OnFingerDown -= FingerGesturesOnFingerDown;
        FingerGestures.OnFingerUp -= FingerGesturesOnFingerUp;
        FingerGestures.OnFingerStationary -= FingerGesturesOnFingerStationary;
        FingerGestures.OnFingerMove -= FingerGesturesOnFingerMove;
    }

    private void OnEnable()
    {
        FingerGestures.OnFingerDown += FingerGesturesOnFingerDown;
        FingerGestures.OnFingerStationary += FingerGesturesOnFingerStationary;
        FingerGestures.OnFingerUp += FingerGesturesOnFingerUp;
        FingerGestures.OnFingerMove += FingerGesturesOnFingerMove;
    }

    private void FingerGesturesOnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        // Only one finger drives the joystick; any other finger that lands while it is claimed is
        // ignored.
        if (_finger != -1)
        {
            return;
        }

        fingerPos = ShiftPosition(fingerPos);

        // Touches at or past StartLimit on either axis never claim the joystick; its default (0,
        // 0) rejects every non-negative position, so it must be set first.
        if (fingerPos.x >= StartLimit.x)
        {
            return;
        }

        if (fingerPos.y >= StartLimit.y)
        {
            return;
        }

        // The touch must be strictly inside the circle; the finger is claimed only after its first
        // position has been applied.
        var dist = Vector2.Distance(fingerPos, _center);

        if (dist >= _radius)
        {
            return;
        }

        UpdatePosition(fingerPos);
        _finger = fingerIndex;
    }

    /// <summary>
    /// Shift the position when left-handed mode is on.
    /// </summary>
    /// <param name="fingerPos"> The original finger position</param>
    /// <returns> The position relative to the joystick</returns>
    private Vector2 ShiftPosition(Vector2 fingerPos)
    {
        if (OptionsStorage.IsLeftHandedMode)
        {
            // When the joystick is anchored on the right, the gap between the screen's left edge
            // and the joystick is subtracted so the same circle test works. Example: width 1280,
            // Size.x 200, ratio 2 shifts x left by 540.
            fingerPos = new Vector2(fingerPos.x - (Tools.NGUIScreenResolution.x - Size.x)/Tools.NGUIScreenRatio,
                                    fingerPos.y);
        }
        return fingerPos;
    }


    private void FingerGesturesOnFingerMove(int fingerIndex, Vector2 fingerPos)
    {
        if (fingerIndex != _finger)
        {
            return;
        }

        fingerPos = ShiftPosition(fingerPos);

        UpdatePosition(fingerPos);
    }

    private void FingerGesturesOnFingerStationary(int fingerIndex, Vector2 fingerPos, float elapsedTime)
    {
        if (fingerIndex != _finger)
        {
            return;
        }
        fingerPos = ShiftPosition(fingerPos);

        UpdatePosition(fingerPos);
    }

    private void FingerGesturesOnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
        if (fingerIndex != _finger)
        {
            return;
        }

        // Recentering through UpdatePosition yields (0, 0); if a button is held, Position keeps
        // the button's value but the finger is still released.
        UpdatePosition(_center);
        _finger = -1;
    }

    public Vector2 Position { get; private set; }

    public int WorkingFinger
    {
        get { return _finger; }
    }

    public Vector2 Size
    {
        get { return Background.GetVector2Scale()*transform.localScale.x; }
    }

    public Vector2 StartLimit { get; set; }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public bool IsLeftHandedMode
    {
        // Moves the anchor to the opposite top corner and mirrors the background's x; false
        // restores the captured original position.
        set
        {
            GetComponent<UIAnchor>().side = !value ? UIAnchor.Side.TopLeft : UIAnchor.Side.TopRight;

            var newBackgroundPos = _initialBackgroundPos;
            if (value)
            {
                newBackgroundPos.x = newBackgroundPos.x * -1;
            }
            Background.cachedTransform.localPosition = newBackgroundPos;
        }
    }

    public void SetScale(Vector3 scale)
    {
        _defaultScale = scale;
        transform.localScale = scale;
    }

    /// <summary>
    /// Hiding the banner restores the default scale and geometry, and tablets keep full size.
    /// Otherwise the control shrinks to 0.75 of the default, and the circle is raised by the banner
    /// height only for a bottom-centred banner.
    /// </summary>
    public void OnBannerCoverChanged(bool isShoven, AdPivot adPivot, int height)
    {
        if (!isShoven)
        {
            transform.localScale = _defaultScale;
            SetJoystickColliderRadius();
            return;
        }

        if (DeviceInfo.IsTablet)
        {
            return;
        }

        transform.localScale = _defaultScale * ShowBannerScale;

        SetJoystickColliderRadius(adPivot == AdPivot.BottomCentered ? height : 0);
    }

    public bool Visible
    {
        // Only the sprites are toggled; the touch and button handlers keep working while hidden.
        set
        {
            foreach (var uiSprite in _uiSprites)
            {
                uiSprite.enabled = value;
            }
        }
    }

    public bool IsWorking
    {
        get { return _finger != -1; }
    }

    private void DoPositionChanged(Vector2 position)
    {
        if (PositionChanged != null)
        {
            PositionChanged(position);
        }
    }

    protected virtual void OnJumpButtonClicked()
    {
        if (!Enabled)
        {
            return;
        }

        if (JumpButtonClicked != null)
        {
            JumpButtonClicked();
        }
    }

    public event Action JumpButtonClicked;

    protected virtual void OnJumpButtonPressed(bool state)
    {
        if (!Enabled)
        {
            return;
        }

        if (JumpButtonPressed != null)
        {
            JumpButtonPressed(state);
        }
    }

    public event Action<bool> JumpButtonPressed;

    private void UpdatePosition(Vector2 fingerPos)
    {
        if (_buttonPressed)
        {
            return;
        }

        // Offset from the centre in radii, clamped per axis. Example: centre (50, 50), radius 50,
        // finger (120, 25) gives (1.4, -0.5), which is clamped to (1, -0.5). Because each axis is
        // clamped on its own, a diagonal can reach (1, 1).
        var newPos = (fingerPos - _center)/_radius;
        var newPos2 = new Vector2(Mathf.Clamp(newPos.x, -1, 1),
                                  Mathf.Clamp(newPos.y, -1, 1));

        ChangePosition(newPos2);
    }

    private void ChangePosition(Vector2 newPosition)
    {
        if (newPosition == Position)
        {
            return;
        }
        Position = newPosition;
        DoPositionChanged(newPosition);
    }

    private enum Button
    {
        Center,
        Forward,
        Backward,
        Left,
        Right
    }

    /// <summary>
    /// Releasing an arrow button resets the direction to zero and pressing writes a unit vector;
    /// releasing the centre button changes nothing.
    /// </summary>
    private void ButtonOnPress(bool state, Button button)
    {
        if (!Enabled)
        {
            return;
        }

        switch (button)
        {
            case Button.Center:
                if (state)
                {   
                    // Center button is working only on press
                    UpdatePosition(_center);
                }
                break;
            case Button.Forward:
                ChangePosition(!state ? Vector2.zero : Vector2.up);
                break;
            case Button.Backward:
                ChangePosition(!state ? Vector2.zero : -Vector2.up);
                break;
            case Button.Left:
                ChangePosition(!state ? Vector2.zero : -Vector2.right);
                break;
            case Button.Right:
                ChangePosition(!state ? Vector2.zero : Vector2.right);
                break;
            default:
                throw new ArgumentOutOfRangeException("button");
        }

        // Set after the switch so a centre press can still recenter through UpdatePosition before
        // finger input is blocked.
        _buttonPressed = state;
    }

    /// <summary>
    /// A drag starting on any button hands control back to finger input without resetting Position.
    /// </summary>
    private void ButtonOnDrag()
    {
        _buttonPressed = false;
    }
}
