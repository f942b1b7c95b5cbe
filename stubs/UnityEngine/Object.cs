// Stand-in for the game engine's Object (UnityEngine): the base of everything the engine owns.
// Name, instantiation (deep copy of a GameObject hierarchy), destruction and the engine's null rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        int _instanceId = ++_nextId;
        string _name = "";
        internal bool _destroyed;
        internal bool _keepOnLoad;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public override int GetHashCode() => _instanceId;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);

        public override string ToString() => Alive(this) ? name + " (" + GetType().FullName + ")" : "null";

        internal static bool Alive(Object o) => (object)o != null && !o._destroyed;

        public static implicit operator bool(Object o) => Alive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !Alive(a), bNull = !Alive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        #region Instantiate

        public static Object Instantiate(Object original) => Clone(original, null, null);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

        static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent = null)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                // A plain Object is copied field by field here, so its reference fields, such as
                // lists or arrays, stay shared with the original. Unity copies it through
                // serialization, which gives the clone its own copies.
                var copy = (Object)original.MemberwiseClone();
                copy._instanceId = ++_nextId;
                copy._keepOnLoad = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneHierarchy(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component src && !(src is Transform))
                    CopyFields(src, (Component)pair.Value, map);
            }
            if (parent != null) clone.transform.SetParentRaw(parent);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            clone.transform.ApplyActivity();
            return (Object)map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, true);
            go.transform._activeInHierarchy = false;
            go._activeSelf = source._activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            Transform st = source.transform, ct = go.transform;
            ct._localPosition = st._localPosition;
            ct._localRotation = st._localRotation;
            ct._localScale = st._localScale;
            map[st] = ct;
            foreach (Component c in source._components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
                map[c] = copy;
                go.Attach(copy);
            }
            foreach (Transform child in st._children.ToArray())
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.SetParentRaw(ct);
            }
            return go;
        }

        static readonly HashSet<Type> _engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        // Fields that the engine serializes: of engine-side components every field, of the scripts the
        // public and [SerializeField] ones.
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            bool engineSide = type.Assembly == typeof(Object).Assembly;
            for (Type t = type; t != null && !_engineBases.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (engineSide || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        yield return f;
                }
            }
        }

        internal static IEnumerable<FieldInfo> ScriptFields(Type type) => SerializedFields(type);

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value = f.GetValue(source), copy = CopyValue(value, map);
                // An object of a class the engine does not serialize is not copied: the clone keeps the one it made itself.
                if (copy != null && copy == value && !copy.GetType().IsValueType && !(copy is Object || copy is string || copy is Delegate)) continue;
                f.SetValue(target, copy);
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null field of a [Serializable] class type stays null in the clone here, whereas
            // Unity's serializer fills such a field with a new instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null && type.Namespace?.StartsWith("System") != true)
            {
                object copy = Activator.CreateInstance(type);
                // Every instance field of the nested object is copied here, private and
                // [NonSerialized] ones included. Unity copies only the serialized fields and
                // leaves the rest as the constructor sets them.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, CopyValue(f.GetValue(value), map));
                return copy;
            }
            return value;
        }

        #endregion

        #region Destroy and find

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            Host.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!Alive(obj)) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow() => _destroyed = true;

        public static void DontDestroyOnLoad(Object target)
        {
            if (!Alive(target)) return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For an object under a parent, this stub keeps its whole root. Unity accepts only
            // root objects or components on them, and gives a warning for any other object.
            if (go != null) go.transform.root.gameObject._keepOnLoad = true;
            else target._keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in Host.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go._components)
                    if (type.IsInstanceOfType(c)) result.Add(c);
            }
            // An array of the type asked for, as the engine gives, so callers may cast it to T[].
            var typed = (Object[])Array.CreateInstance(type, result.Count);
            result.CopyTo(typed);
            return typed;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            var result = new T[found.Length];
            for (int i = 0; i < found.Length; i++) result[i] = (T)found[i];
            return result;
        }

        #endregion
    }
}
