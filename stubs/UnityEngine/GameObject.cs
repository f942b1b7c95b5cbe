// Stand-in for the game engine's GameObject (UnityEngine): a named node holding a Transform and components,
// active or not, found by name or path, receiving messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _dying;
        Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components) AddComponent(type);
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            if (inScene) Host.Register(this);
            else _isAsset = true;
        }

        // A prefab-like object outside the scene: never awake, found by nobody, the source of clones.
        internal static GameObject CreateAsset(string name) => new GameObject(name, false);

        /// <summary>
        /// Unity throws when a tag that is not defined in the project's tag list is assigned. This
        /// stub's setter accepts any string unchecked.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Unity accepts only layers 0 to 31 and refuses other values with an error. This stub
        /// stores any int unchecked.
        /// </summary>
        public int layer { get; set; }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => !_destroyed && !_isAsset && _transform._activeInHierarchy;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            _transform.ApplyActivity();
        }

        #region Components

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
        }

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            Host.Wake(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>() => Cast<T>(Collect(typeof(T), false, true));

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> found = Collect(type, true, includeInactive);
            return found.Count > 0 ? found[0] : null;
        }

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public T[] GetComponentsInChildren<T>() => Cast<T>(Collect(typeof(T), true, false));

        public T[] GetComponentsInChildren<T>(bool includeInactive) => Cast<T>(Collect(typeof(T), true, includeInactive));

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = _transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy && !_isAsset) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        List<Component> Collect(Type type, bool children, bool includeInactive)
        {
            var result = new List<Component>();
            CollectInto(type, children, includeInactive, result);
            return result;
        }

        void CollectInto(Type type, bool children, bool includeInactive, List<Component> result)
        {
            if (children && !includeInactive && !activeInHierarchy && !_isAsset) return;
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed) result.Add(c);
            if (!children) return;
            foreach (Transform child in _transform._children)
                child.gameObject.CollectInto(type, true, includeInactive, result);
        }

        static T[] Cast<T>(List<Component> list)
        {
            var result = new T[list.Count];
            for (int i = 0; i < list.Count; i++) result[i] = (T)(object)list[i];
            return result;
        }

        #endregion

        #region Messages

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Calls the method on every script of this object (a coroutine method starts as a coroutine).
        bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed)
                    received |= mb.CallMessage(methodName, value, true);
            }
            return received;
        }

        #endregion

        #region Finding

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                GameObject go = Host.Find(name.TrimStart('/'));
                return go != null && go.activeInHierarchy ? go : null;
            }
            foreach (GameObject go in Host.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        #endregion

        internal override void DestroyNow() => Host.DestroyGameObject(this);
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
