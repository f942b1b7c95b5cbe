// Stand-in for the game engine's MonoBehaviour (UnityEngine): the scripts' base class. Its messages
// (Awake, OnEnable, Start, Update...) are found by reflection and called by the host loop (Host.cs);
// coroutines run there too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _live;     // OnEnable called, OnDisable not yet
        internal bool _started;

        #region Messages

        static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Methods(Type type, string name)
        {
            lock (_methods)
            {
                if (_methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                        if (list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) continue;
                        list.Add(m);
                    }
                }
                found = list.ToArray();
                _methods[(type, name)] = found;
                return found;
            }
        }

        internal bool HasMessage(string name) => Methods(GetType(), name).Length > 0;

        // Calls a message by name as the engine does: a method with one parameter gets the value, one without
        // parameters is called without it; a method returning IEnumerator starts as a coroutine.
        internal bool CallMessage(string name, object value = null, bool withValue = false)
        {
            MethodInfo[] methods = Methods(GetType(), name);
            if (methods.Length == 0) return false;
            MethodInfo method = methods[0];
            foreach (MethodInfo m in methods)
                if (m.GetParameters().Length == (withValue ? 1 : 0)) { method = m; break; }
            object[] args = null;
            ParameterInfo[] ps = method.GetParameters();
            if (ps.Length == 1)
            {
                object arg = value;
                if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
                args = new[] { arg };
            }
            try
            {
                object result = method.Invoke(this, args);
                if (result is IEnumerator routine) StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal void DoAwake()
        {
            if (_awake) return;
            _awake = true;
            CallMessage("Awake");
            if (_enabled && !_destroyed && _gameObject.activeInHierarchy) DoEnable();
        }

        internal void DoEnable()
        {
            if (_live) return;
            _live = true;
            CallMessage("OnEnable");
        }

        internal void DoDisable()
        {
            if (!_live) return;
            _live = false;
            CallMessage("OnDisable");
        }

        #endregion

        #region Coroutines

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo[] methods = Methods(GetType(), methodName);
            if (methods.Length == 0)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            MethodInfo method = methods[0];
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            IEnumerator routine;
            try
            {
                routine = method.Invoke(this, args) as IEnumerator;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            return routine == null ? null : StartCoroutine(routine, methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (_gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            Host.AddCoroutine(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, c => c._root == routine);

        public void StopCoroutine(string methodName) => Host.StopCoroutines(this, c => c._methodName == methodName);

        public void StopCoroutine(Coroutine routine) => Host.StopCoroutines(this, c => c == routine);

        public void StopAllCoroutines() => Host.StopCoroutines(this, c => true);

        #endregion
    }
}
