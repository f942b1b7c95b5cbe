// Stand-in for the game engine's Component and Behaviour (UnityEngine): what is attached to a GameObject;
// a Behaviour can be enabled or disabled.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awake;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public bool CompareTag(string tag) => _gameObject.tag == tag;

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(string type) => _gameObject.GetComponent(type);

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public Component[] GetComponents(Type type) => _gameObject.GetComponents(type);

        public Component GetComponentInChildren(Type type) => _gameObject.GetComponentInChildren(type);

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => _gameObject.GetComponentsInChildren(type, includeInactive);

        public Component GetComponentInParent(Type type) => _gameObject.GetComponentInParent(type);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName) => _gameObject.SendMessage(methodName);

        public void SendMessage(string methodName, object value) => _gameObject.SendMessage(methodName, value);

        public void SendMessage(string methodName, object value, SendMessageOptions options) => _gameObject.SendMessage(methodName, value, options);

        public void SendMessage(string methodName, SendMessageOptions options) => _gameObject.SendMessage(methodName, options);

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _gameObject.SendMessageUpwards(methodName, value, options);

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _gameObject.BroadcastMessage(methodName, value, options);

        public void BroadcastMessage(string methodName, SendMessageOptions options) => _gameObject.BroadcastMessage(methodName, options);

        internal override void DestroyNow() => Host.DestroyComponent(this);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && _awake && !_destroyed && _gameObject != null && _gameObject.activeInHierarchy)
                {
                    if (value) mb.DoEnable();
                    else mb.DoDisable();
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }
}
