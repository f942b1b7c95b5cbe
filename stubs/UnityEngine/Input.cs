// Stand-in for the game engine's Input (UnityEngine): keys and the mouse button (one finger), fed by the
// host's input lines (key NAME, press X Y, move X Y, release).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        static bool _touching, _pressPending, _pressed;
        static Vector2 _position, _framePosition, _delta;

        internal static void PressKey(KeyCode key) => _pendingKeys.Add(key);

        internal static void Press(Vector2 pos)
        {
            _touching = true;
            _pressPending = true;
            _position = pos;
        }

        internal static void Move(Vector2 pos) => _position = pos;

        internal static void Release() => _touching = false;

        // A key line presses the key for one frame; it is up again the frame after.
        internal static void BeginFrame()
        {
            _keysDown.Clear();
            _keysDown.UnionWith(_pendingKeys);
            _pendingKeys.Clear();
            _pressed = _pressPending;
            _pressPending = false;
            _delta = _pressed ? new Vector2(0f, 0f) : new Vector2(_position.x - _framePosition.x, _position.y - _framePosition.y);
            _framePosition = _position;
        }

        internal static void EndFrame()
        {
            _keysDown.Clear();
            _pressed = false;
            _delta = new Vector2(0f, 0f);
        }

        internal static void Reset()
        {
            _pendingKeys.Clear();
            _keysDown.Clear();
            _touching = _pressPending = _pressed = false;
            _position = _framePosition = _delta = new Vector2(0f, 0f);
        }

        public static bool GetKey(KeyCode key) => _keysDown.Contains(key);

        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        public static bool GetMouseButton(int button) => button == 0 && (_touching || _pressed);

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
    }
}
