// Stand-in for the game engine's Input (UnityEngine): keys, the mouse and one touch finger, fed by the
// host's input lines (key NAME, press X Y, move X Y, release).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _lastKeys = new HashSet<KeyCode>();
        static bool _touching, _pressPending, _releasePending, _pressed, _released;
        static Vector2 _position, _framePosition, _delta;

        internal static void PressKey(KeyCode key) => _pendingKeys.Add(key);

        internal static void Press(Vector2 pos)
        {
            _touching = true;
            _pressPending = true;
            _position = pos;
        }

        internal static void Move(Vector2 pos) => _position = pos;

        internal static void Release()
        {
            if (!_touching && !_pressPending) return;
            _touching = false;
            _releasePending = true;
        }

        // A key line presses the key for one frame; it is up again the frame after.
        internal static void BeginFrame()
        {
            _keysUp.Clear();
            _keysUp.UnionWith(_lastKeys);
            _keysDown.Clear();
            _keysDown.UnionWith(_pendingKeys);
            _pendingKeys.Clear();
            _pressed = _pressPending;
            _released = _releasePending;
            _pressPending = _releasePending = false;
            _delta = _pressed ? new Vector2(0f, 0f) : new Vector2(_position.x - _framePosition.x, _position.y - _framePosition.y);
            _framePosition = _position;
        }

        internal static void EndFrame()
        {
            _lastKeys.Clear();
            _lastKeys.UnionWith(_keysDown);
            _keysDown.Clear();
            _keysUp.Clear();
            _pressed = _released = false;
            _delta = new Vector2(0f, 0f);
        }

        internal static void Reset()
        {
            _pendingKeys.Clear();
            _keysDown.Clear();
            _keysUp.Clear();
            _lastKeys.Clear();
            _touching = _pressPending = _releasePending = _pressed = _released = false;
            _position = _framePosition = _delta = new Vector2(0f, 0f);
        }

        public static bool GetKey(KeyCode key) => _keysDown.Contains(key);

        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        public static bool GetKeyUp(KeyCode key) => _keysUp.Contains(key);

        public static bool GetKey(string name) => System.Enum.TryParse(name, true, out KeyCode k) && GetKey(k);

        public static bool GetKeyDown(string name) => System.Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);

        public static bool anyKey => _keysDown.Count > 0 || _touching;

        public static bool anyKeyDown => _keysDown.Count > 0 || _pressed;

        public static bool GetMouseButton(int button) => button == 0 && (_touching || _pressed);

        public static bool GetMouseButtonDown(int button) => button == 0 && _pressed;

        public static bool GetMouseButtonUp(int button) => button == 0 && _released;

        public static Vector3 mousePosition => new Vector3(_position.x, _position.y, 0f);

        public static int touchCount => _touching || _pressed || _released ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new System.ArgumentException("Index out of bounds.");
            TouchPhase phase = _pressed ? TouchPhase.Began
                : _released ? TouchPhase.Ended
                : (_delta.x != 0f || _delta.y != 0f) ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { fingerId = 0, position = _position, deltaPosition = _delta, deltaTime = Time.deltaTime, tapCount = 1, phase = phase };
        }

        public static Touch[] touches => touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) };

        // The axes of the engine's default input settings: keys for Horizontal/Vertical, finger moves for the mouse.
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
                case "Mouse X": return _delta.x * 0.1f;
                case "Mouse Y": return _delta.y * 0.1f;
                case "Mouse ScrollWheel": return 0f;
                default: throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get => position; set => position = value; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
}
