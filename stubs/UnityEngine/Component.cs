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

        public bool CompareTag(string tag) => _gameObject.tag == tag;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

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
    }
}
