/*
 * Converts FingerGestures touch callbacks into gameplay events. Dragging the look finger rotates
 * the view through Look, holding a finger still selects and then starts and repeats digging, and a
 * tap builds. Each handler first rejects touches that fall in the screen areas stored by
 * SetBorders, and in split control mode it aims at the screen centre instead of the finger. The
 * flags _isMoving, _isDigging, _isSelecting and _isBuilding are shared between handlers and are
 * reset after a finger lifts. Only one instance may exist, because a second Awake throws.
 */
using System;
using UnityEngine;

public class PlayerInput : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Seconds a finger must stay still, counted from the last dig stroke, before DigStart fires.
    /// </summary>
    private const float DigTimeDelay = 0.45f;

    private const int XSpeed = 100;
    private const int YSpeed = 50;

    public Camera PlayerCamera;

    /// <summary>
    /// Seconds per dig stroke for the targeted block. DoDigStart sets it, DoDigStop sets it back to
    /// 0, and the stationary handler divides by it to count strokes.
    /// </summary>
    private float _breakTime;
    /// <summary>
    /// -1 means no finger is currently held still; the same convention is used for _dragLookFinger.
    /// </summary>
    private int _digFinger = -1;

    private int _dragLookFinger = -1;

    /// <summary>
    /// A drag step longer than 3% of screen height counts as movement and cancels digging, e.g.
    /// 32.4 px on a 1080-px-high screen.
    /// </summary>
    private float _digBlockLimit;

    private float _hotbarsTop;
    private float _lastDigTime;
    private Map _map;

    private bool _isMoving; //Is player moving
    private bool _isDigging;
    private bool _isSelecting;
    private bool _isFlyMode;
    private double _jumpBtnPressedTime;
    private bool _isBuilding;

    private Vector2 _oldValue = Vector2.zero;

    private Vector2 _rotationAngle = Vector2.zero;
    private Vector2 _screenCenter;

    private bool _enabled;

    public static PlayerInput Instance { get; private set; }
	
	
	public event Action<Vector2> Move;
    public event Action Jump;
    public event Action<Quaternion, int> Look;

    public event Action<Ray> Build;
    public event Action<Ray> DigStart;
    public event Action<Ray> Dig;
    public event Action<Ray?> DigStop;
    public event Action<bool> MoveModeChanged;
    public event Action<bool, Ray> Select;

    public event Action EscapePressed;
    public event Action ReturnBtnPressed;

    /// <summary>
    /// Disabling also ends any dig in progress, so DigStop listeners get a null ray.
    /// </summary>
    public virtual bool Enabled
    {
        get { return _enabled; }
        set
        {
            _enabled = value;
            if (!value)
            {
                _isDigging = false;
                DoDigStop();
            }
        }
    }
    public bool Lock { get; set; }

    /// <summary>
    /// x accumulates yaw and y accumulates pitch, in degrees. DoLook adds scaled drag deltas to it
    /// and clamps y.
    /// </summary>
    public Vector2 RotationAngle
    {
        get { return _rotationAngle; }
        set { _rotationAngle = value; }
    }

    /// <summary>
    /// Registers the singleton, enables input, finds the Map used for dig raycasts and caches the
    /// screen centre for split control mode.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            throw new InvalidOperationException();
        }

        Enabled = true;
        _map = (Map) FindObjectOfType(typeof (Map));
        _screenCenter = new Vector2(Screen.width*0.5f, Screen.height*0.5f);
        _digBlockLimit = Screen.height*0.03f;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Gesture subscriptions follow the component's enabled state, so a disabled component receives
    /// no touch callbacks.
    /// </summary>
    private void OnDisable()
    {
        FingerGestures.OnFingerDragBegin -= FingerGesturesOnFingerDragBegin;
        FingerGestures.OnFingerDragMove -= FingerGesturesOnFingerDragMove;
        FingerGestures.OnFingerDragEnd -= FingerGesturesOnFingerDragEnd;

        FingerGestures.OnFingerStationaryBegin -= FingerGesturesOnFingerStationaryBegin;
        FingerGestures.OnFingerStationary -= FingerGesturesOnFingerStationary;
        FingerGestures.OnFingerStationaryEnd -= FingerGesturesOnFingerStationaryEnd;
        FingerGestures.OnFingerTap -= FingerGesturesOnFingerTap;

        FingerGestures.OnFingerUp -= FingerGesturesOnFingerUp;
    }

    private void OnEnable()
    {
        FingerGestures.OnFingerDragBegin += FingerGesturesOnFingerDragBegin;
        FingerGestures.OnFingerDragMove += FingerGesturesOnFingerDragMove;
        FingerGestures.OnFingerDragEnd += FingerGesturesOnFingerDragEnd;

        FingerGestures.OnFingerStationaryBegin += FingerGesturesOnFingerStationaryBegin;
        FingerGestures.OnFingerStationary += FingerGesturesOnFingerStationary;
        FingerGestures.OnFingerStationaryEnd += FingerGesturesOnFingerStationaryEnd;
        FingerGestures.OnFingerTap += FingerGesturesOnFingerTap;

        FingerGestures.OnFingerUp += FingerGesturesOnFingerUp;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            EscapeBtnOnPress();
        }
    }

    /// <summary>
    /// In split control mode the screen centre is selected again every frame, so the selection
    /// follows the camera even when no finger is on the target.
    /// </summary>
    private void LateUpdate()
    {
        if (!Enabled)
        {
            return;
        }

        if (OptionsStorage.IsSplitControlMode)
        {
            DoSelect(true, new Vector2(Screen.width*0.5f, Screen.height*0.5f));
        }
    }

    Vector2 _topRightCorner;
    private float _topButtonsBottom;
    Vector2 _topLeftCorner;
    Rect[] _rects = new Rect[0];
    /// <summary>
    /// The stored values only matter in CantAction. Each call replaces the previous rects array.
    /// </summary>
    public void SetBorders(Vector2 topRightCorner, float hotbarsTop, Vector2 topLeftCorner, float topButtonsBottom, params Rect[] rects)
    {
        _topRightCorner = topRightCorner;
        _hotbarsTop = hotbarsTop;
        _topButtonsBottom = topButtonsBottom;
        _topLeftCorner = topLeftCorner;
        _rects = rects;
    }

    /// <summary>
    /// A drag that starts outside the reserved areas becomes the look finger. Outside split mode it
    /// also stops any dig at the drag position.
    /// </summary>
    private void FingerGesturesOnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
        if (!Enabled)
        {
            return;
        }

       if(CantAction(fingerPos))
            return; 

        _dragLookFinger = fingerIndex;
        if (!OptionsStorage.IsSplitControlMode)
        {
            DoDigStop(fingerPos);
        }
        _isDigging = false;
    }

    private void FingerGesturesOnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
    {
        if (!Enabled)
        {
            return;
        }

        if (_dragLookFinger == fingerIndex)
        {
            _dragLookFinger = -1;
        }
        if (!OptionsStorage.IsSplitControlMode)
        {
            DoSelect(false, Vector2.zero);
            DoDigStop(fingerPos);
        }
        _isDigging = false;
    }

    private void FingerGesturesOnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        if (!Enabled)
        {
            return;
        }
        
        // Once a step passes the limit, _isMoving stays true until the finger lifts, which blocks
        // stationary digging and tap building.
        if (delta.magnitude > _digBlockLimit)
        {
            _isMoving = true;

            if (_isDigging)
            {
                if (!OptionsStorage.IsSplitControlMode)
                {
                    DoDigStop(fingerPos);
                }
                _isDigging = false;
            }
        }

        // Screen y is negated and then scaled, so a 30-px drag becomes 15 degrees on a phone and
        // 9.9 degrees on a tablet.
        if (fingerIndex == _dragLookFinger)
        {
            delta.y = -delta.y;

            if (DeviceInfo.IsTablet)
            {
                delta *= 0.33f;
            }
            else
            {
                delta *= 0.5f;
            }
            
            DoLook(delta, fingerIndex);

            if (!_isDigging && !OptionsStorage.IsSplitControlMode)
            {
               DoSelect(true, fingerPos);
            }
        }
    }

    /// <summary>
    /// Returns true when input is disabled, when the point matches one of the three corner or band
    /// tests against the SetBorders values, or when it lies inside any extra rect. Passing true to
    /// Contains also accepts rects with negative width or height.
    /// </summary>
    private bool CantAction(Vector2 fingerPos)
    {
        if(!Enabled) 
            return true;

       
        bool cantAction = (fingerPos.x > _topLeftCorner.x && fingerPos.y < _topLeftCorner.y) || //левый верхний угол
                          (fingerPos.y < _hotbarsTop || fingerPos.y > _topButtonsBottom) ||
                          (fingerPos.x < _topRightCorner.x && fingerPos.y < _topRightCorner.y); 

        for (int i = 0; i < _rects.Length; i++)
        {
            if (_rects[i].Contains(fingerPos, true)) {
                cantAction = true;
                break;
            }
        }

        return cantAction;
    }

	/// <summary>
	/// Called repeatedly while a finger stays still. With _breakTime 1 and _lastDigTime 0, DigStart
	/// fires once elapsed exceeds 0.45. At 1.45 digTimes reaches 1, so Dig fires and _lastDigTime
	/// becomes 1.45, and the next DigStart needs elapsed above 1.9.
	/// </summary>
	private void FingerGesturesOnFingerStationary(int fingerIndex, Vector2 fingerPos, float elapsedTime)
	{
        if(!Enabled) 
            return;

	    if (CantAction(fingerPos))
	    {
	        return;
	    }

        if (OptionsStorage.IsSplitControlMode)
        {
            fingerPos = _screenCenter;
        }

	    // A finger that has dragged past the limit cannot dig until it lifts and _isMoving is
	    // cleared.
	    if (_isMoving)
	    {
	        return;
	    }

		if(fingerIndex == _digFinger)
		{
            if (!_isSelecting)
            {

                _isSelecting = true;
                
                DoSelect(true, fingerPos);
            }

            if (!_isDigging && elapsedTime - _lastDigTime > DigTimeDelay)
            {
                _isDigging = true;
                
                DoDigStart(fingerPos);
            }

            int digTimes = _breakTime > 0 ? (int)((elapsedTime - _lastDigTime - DigTimeDelay) / _breakTime) : elapsedTime - _lastDigTime > DigTimeDelay ? 1 : 0;

            if (digTimes > 0)
            {
                
                DoDig(fingerPos);
                _isDigging = false;
                _lastDigTime = elapsedTime;
            }
		}
       
	}

	/// <summary>
	/// Marks this finger as the dig finger and sets _lastDigTime to 0, so dig timing starts from
	/// the beginning of this hold.
	/// </summary>
	private void FingerGesturesOnFingerStationaryBegin(int fingerIndex, Vector2 fingerPos)
	{
        if(!Enabled) 
            return;

        if (CantAction(fingerPos))
        {
            return;
        }

        if (OptionsStorage.IsSplitControlMode)
        {
            fingerPos = _screenCenter;
        }
		_digFinger = fingerIndex;
	    _lastDigTime = 0;

        DoSelect(true, fingerPos);
	}

	private void FingerGesturesOnFingerStationaryEnd(int fingerIndex, Vector2 fingerPos, float elapsedTime)
    {
		// Cleared before the enabled and border checks, so a hold that ends over a reserved area
		// still releases the dig finger.
		_digFinger = -1;

        if(!Enabled) 
            return;

        if (CantAction(fingerPos))
        {
            return;
        }

        if (OptionsStorage.IsSplitControlMode)
        {
            fingerPos = _screenCenter;
        }

        if (_isDigging)
        {
            
            DoDigStop(fingerPos);
            _isDigging = false;
        }
        DoSelect(false, fingerPos);
    }

    /// <summary>
    /// Builds only when the finger has not moved and no dig is active. It then sets _isBuilding so
    /// the finger-up reset skips its own DigStop.
    /// </summary>
    private void FingerGesturesOnFingerTap(int fingerIndex, Vector2 fingerPos)
    {
        if (!Enabled)
        {
            return;
        }

        if (CantAction(fingerPos))
        {
            return;
        }

        if (OptionsStorage.IsSplitControlMode)
        {
            fingerPos = _screenCenter;
        }

        if (!_isMoving && !_isDigging)
        {
            DoBuild(fingerPos);
            _isBuilding = true;
            DoDigStop();
        }
    }

	private void FingerGesturesOnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
        if(!Enabled) 
            return;

        // The flag reset is handed to DelayedStart with a WaitForFixedUpdate instead of running
        // inside this callback.
        this.DelayedStart(
            () =>
            {
                if (!_isBuilding)
                {
                    DoDigStop();
                    _isDigging = false;
                }
                _isMoving = false;

                _isSelecting = false;

                _isBuilding = false;
            }, new WaitForFixedUpdate());
        
    }

    private void JumpBtnOnClick()
    {
        if (!Enabled)
        {
            return;
        }

        DoJump();
    }

    private void FlyBtnOnClick()
    {
        if (!Enabled)
        {
            return;
        }

        _isFlyMode = !_isFlyMode;

        DoMoveModeChanged(_isFlyMode);
    }

    private void EscapeBtnOnPress()
    {
        OnEscapePressed();
    }

    private void ReturnBtnPress()
    {
        OnReturnBtnPress();
    }

    private void DoMove(Vector2 position)
    {
        if (Move != null)
        {
            Move(position);
        }
    }

    private void DoJump()
    {
        if (Jump != null)
        {
            Jump();
        }
    }

    /// <summary>
    /// The angle accumulates only while a Look listener exists. Pitch is clamped to ±89 degrees and
    /// negated when InvertYAxis is set.
    /// </summary>
    private void DoLook(Vector2 delta, int fingerIndex)
    {
        if (Look != null)
        {
            _rotationAngle += delta;
            _rotationAngle.y = Mathf.Clamp(_rotationAngle.y, -89, 89);

            var rotation = Quaternion.Euler((!OptionsStorage.InvertYAxis ? 1 : -1)*_rotationAngle.y, _rotationAngle.x, 0);

            Look(rotation, fingerIndex);
        }
    }



    private void DoBuild(Vector2 pos)
    {
        if (Build != null)
        {
            var ray = PlayerCamera.ScreenPointToRay(pos);

            // Draw selection direction
            Debug.DrawRay(ray.origin, ray.direction, Color.green, 1);

            Build(ray);
        }
    }

    /// <summary>
    /// When the ray hits a block, the break time comes from the current tool. When it hits nothing,
    /// DigStart still fires with a 2-second break time if the player is hungry and holding food, or
    /// holds item 158.
    /// </summary>
    private void DoDigStart(Vector2 pos)
    {
        if (DigStart != null)
        {
            var ray = PlayerCamera.ScreenPointToRay(pos);
            
            var pickPoint = RayBoxCollision.Raycast(_map, true, ray);

            if (pickPoint.HasValue)
            {
                var data = _map.GetBlockData(pickPoint.Value);

                if (data.Block != null)
                {
                    _breakTime = Player.Instance.Inventory.GetCurrentToolDigTime(data.Block);

                    DigStart(ray);
                }
            }
            else if (Player.Instance.IsFoodInHand() && Player.Instance.IsHungry ||
                     Player.Instance.Inventory.CurrentItem != null && Player.Instance.Inventory.CurrentItem.ItemId == BlockSet.BucketMilk)
            {
                 //block air, but potential for breaking (food or item)
                 _breakTime = 2f;

                 DigStart(ray);
            }
        }
    }

    private void DoDig(Vector2 pos)
    {
        if (Dig != null)
        {
            var ray = PlayerCamera.ScreenPointToRay(pos);

            // Draw selection direction
            Debug.DrawRay(ray.origin, ray.direction, Color.red, 1);

            Dig(ray);
        }
    }

    /// <summary>
    /// Without a position, listeners get a null ray. _breakTime is reset only when a DigStop
    /// listener exists.
    /// </summary>
    private void DoDigStop(Vector2? fingerPos = null)
    {
        if (DigStop != null)
        {
            DigStop(fingerPos != null ? (Ray?)PlayerCamera.ScreenPointToRay(fingerPos.Value) : null);

            _breakTime = 0;
        }
    }

    private void DoMoveModeChanged(bool mode)
    {
        if (MoveModeChanged != null)
        {
            MoveModeChanged(mode);
        }
    }

    /// <summary>
    /// state true marks the block under pos as selected, and false clears the selection.
    /// </summary>
    private void DoSelect(bool state, Vector2 pos)
    {
        if (Select != null)
        {
            var ray = PlayerCamera.ScreenPointToRay(pos);

            Select(state, ray);
        }
    }

    private void OnEscapePressed()
    {
        if (EscapePressed != null)
        {
            EscapePressed();
        }
    }

    private void OnReturnBtnPress()
    {
        if (ReturnBtnPressed != null)
        {
            ReturnBtnPressed();
        }
    }
}
