// Stand-in for the game engine's Transform (UnityEngine): parent and children, local and world
// position, rotation and scale, and the conversions between the spaces.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 _localPosition = new Vector3(0f, 0f, 0f);
        internal Quaternion _localRotation = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 _localScale = new Vector3(1f, 1f, 1f);
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal bool _activeInHierarchy = true;

        internal Transform() { }

        public bool hasChanged { get; set; }

        #region Hierarchy

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == _parent) return;
            for (Transform t = newParent; t != null; t = t._parent)
                if (t == this) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            SetParentRaw(newParent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = _parent != null ? _parent.lossyScale : new Vector3(1f, 1f, 1f);
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            ApplyActivity();
        }

        internal void SetParentRaw(Transform newParent)
        {
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null) t = t._parent;
                return t;
            }
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        // A child by name, or a path of names "a/b/c" below this transform.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in t._children)
                    if (child.gameObject.name == part) { next = child; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name) => Find(name);

        // Recomputes activeInHierarchy below here; objects that become active wake and enable, the others disable.
        // The whole hierarchy takes its new activity first, then its objects hear of it, parents first: an Awake
        // or OnEnable finds the object's active children, as in the engine.
        internal void ApplyActivity()
        {
            var changed = new List<(Transform t, bool now)>();
            Propagate(_parent == null || _parent._activeInHierarchy, changed);
            foreach (var (t, now) in changed)
            {
                if (t._activeInHierarchy != now) continue;
                if (now) Host.Activated(t._gameObject);
                else Host.Deactivated(t._gameObject);
            }
        }

        void Propagate(bool parentActive, List<(Transform, bool)> changed)
        {
            bool now = parentActive && _gameObject._activeSelf;
            if (now != _activeInHierarchy) changed.Add((this, now));
            _activeInHierarchy = now;
            foreach (Transform child in _children.ToArray())
                if (child._parent == this) child.Propagate(_activeInHierarchy, changed);
        }

        #endregion

        #region Spaces

        public Vector3 localPosition
        {
            get => _localPosition;
            set { _localPosition = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set { _localRotation = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get => _localScale;
            set { _localScale = value; hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => localRotation = _parent == null ? value : Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get
            {
                // Multiplies the scales axis by axis and ignores rotation. Unity derives it from
                // the world matrix, which gives a different result when a rotated child sits under
                // a non-uniformly scaled parent.
                if (_parent == null) return _localScale;
                Vector3 p = _parent.lossyScale;
                return new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
            }
        }

        public Vector3 forward
        {
            get => rotation * new Vector3(0f, 0f, 1f);
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 up
        {
            get => rotation * new Vector3(0f, 1f, 0f);
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                return _parent == null ? local : _parent.localToWorldMatrix * local;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = _localPosition + _localRotation * Scale(_localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = _parent == null ? p : _parent.InverseTransformPoint(p);
            Vector3 r = Inverse(_localRotation) * (q - _localPosition);
            return new Vector3(Div(r.x, _localScale.x), Div(r.y, _localScale.y), Div(r.z, _localScale.z));
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Vector3 InverseTransformDirection(Vector3 d) => Inverse(rotation) * d;

        #endregion

        #region Moves

        public void LookAt(Transform target) => LookAt(target.position, new Vector3(0f, 1f, 0f));

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, new Vector3(0f, 1f, 0f));

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.x == 0f && dir.y == 0f && dir.z == 0f) return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);

        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self) localRotation = _localRotation * q;
            else rotation = q * rotation;
        }

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
        }

        #endregion

        static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        internal override void DestroyNow() => Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
    }

    public enum Space { World = 0, Self = 1 }
}
