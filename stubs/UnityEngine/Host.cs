// The host loop of the engine stand-in (stands in for the engine's player loop, renderer and touch screen):
// it keeps the scene's objects, ticks frames (a fixed 1/30 s each) calling the scripts' messages, coroutines,
// and destroys, loads the registered scenes, and reads the user's input as lines:
// click PATH [N], type PATH TEXT, press X Y (or press PATH [N]: hold a button), move X Y, release, key NAME,
// message OBJECT METHOD (what the device's own side sends to a script), wait N, screen, quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> _destroys = new List<(Object, float)>();
        static readonly List<(string name, bool additive, AsyncOperation op)> _loads = new List<(string, bool, AsyncOperation)>();
        static readonly List<Component> _held = new List<Component>();
        static int _hold;
        static bool _inFrame;
        static float _fixedAccumulator;
        static int _waitFrames;
        static GameObject _pressedObject;

        /// <summary>What a click on an object does (set by the UI toolkit). Default: OnPress(true), OnPress(false), OnClick.</summary>
        public static Action<GameObject> ClickHandler;

        /// <summary>What typing text into an object does (set by the UI toolkit).</summary>
        public static Action<GameObject, string> TypeHandler;

        /// <summary>What a scene file gives a script's object beyond its fields (children found by name, arrays):
        /// set by the start, called for each component of a loading scene before its null fields are filled.</summary>
        public static Action<Component> Shaping;

        /// <summary>Raised by the `screen` command after its header: each part of the UI adds what it shows.</summary>
        public static event Action<TextWriter> ScreenPrinting;

        public static event Action<Vector2> FingerDown;

        public static event Action<Vector2> FingerMoved;

        public static event Action FingerUp;

        #region Scene objects

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>(_objects.Count);
            foreach (GameObject go in _objects)
                if (!go._destroyed) list.Add(go);
            return list;
        }

        /// <summary>A scene object by its path "Root/Child/Grandchild", active or not.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in SceneObjects())
            {
                if (go.transform._parent != null || go.name != parts[0]) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.Find(parts[1]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        // "PATH" or "PATH N": the N-th (from 1) of the shown objects at PATH, in the order `screen` lists them.
        static GameObject FindNth(string arg)
        {
            string[] pn = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (pn.Length != 2 || !int.TryParse(pn[1], out int n)) return Find(arg);
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy && PathOf(go) == pn[0].Trim('/') && --n == 0) return go;
            return null;
        }

        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform._parent; t != null; t = t._parent)
                path = t.gameObject.name + "/" + path;
            return path;
        }

        public static void RegisterScene(string name, Action build) => _scenes[name] = build;

        #endregion

        #region Life cycle

        // A new component: awake now if its object is active, held back while a scene builds.
        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (_hold > 0) { if (!_held.Contains(c)) _held.Add(c); return; }
            if (mb._gameObject.activeInHierarchy) mb.DoAwake();
        }

        internal static void Activated(GameObject go)
        {
            if (go._isAsset) return;
            foreach (Component c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed || !go.activeInHierarchy) continue;
                if (!mb._awake) Wake(mb);
                else if (mb._enabled) mb.DoEnable();
            }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                mb.DoDisable();
                StopCoroutines(mb, co => true);
            }
        }

        internal static void QueueDestroy(Object obj, float delay) => _destroys.Add((obj, Time.time + delay));

        internal static void DestroyGameObject(GameObject go)
        {
            // The object stays usable in its scripts' OnDisable/OnDestroy; it reads as null afterwards.
            if (go._destroyed || go._dying) return;
            go._dying = true;
            foreach (Component c in go._components.ToArray())
                if (c is MonoBehaviour mb) mb.DoDisable();
            foreach (Component c in go._components.ToArray())
                if (!(c is Transform)) DestroyComponent(c);
            foreach (Transform child in go.transform._children.ToArray())
                DestroyGameObject(child.gameObject);
            go._destroyed = true;
            go.transform._destroyed = true;
            go.transform._parent?._children.Remove(go.transform);
            _objects.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour mb)
            {
                mb.DoDisable();
                if (mb._awake) mb.CallMessage("OnDestroy");
                StopCoroutines(mb, co => true);
            }
            c._destroyed = true;
            c._gameObject._components.Remove(c);
        }

        static List<MonoBehaviour> LiveBehaviours(string message)
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in _objects.ToArray())
            {
                if (go._destroyed || !go.transform._activeInHierarchy) continue;
                foreach (Component c in go._components)
                    if (c is MonoBehaviour mb && mb._live && (message == null || mb.HasMessage(message))) list.Add(mb);
            }
            return list;
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours(message))
                if (mb._live && !mb._destroyed) mb.CallMessage(message);
        }

        #endregion

        #region Coroutines

        internal static void AddCoroutine(Coroutine co) => _coroutines.Add(co);

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in _coroutines)
                if (co._owner == owner && which(co)) co._done = true;
            _coroutines.RemoveAll(co => co._done);
        }

        static void RunCoroutines(Coroutine.Wait phase)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._done || co._owner._destroyed) continue;
                bool ready = phase == Coroutine.Wait.Frame ? co.ReadyInUpdate() : co._wait == phase;
                if (ready) co.Step();
            }
            _coroutines.RemoveAll(co => co._done || co._owner._destroyed);
        }

        #endregion

        #region Frames

        /// <summary>One frame: input, FixedUpdate, Start, Update, coroutines, LateUpdate, end of frame, destroys, level loads.</summary>
        public static void Frame()
        {
            _inFrame = true;
            try
            {
                Time.Advance(FrameTime);
                Input.BeginFrame();

                _fixedAccumulator += Time.deltaTime;
                while (_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
                {
                    _fixedAccumulator -= Time.fixedDeltaTime;
                    CallAll("FixedUpdate");
                    RunCoroutines(Coroutine.Wait.FixedUpdate);
                }

                foreach (MonoBehaviour mb in LiveBehaviours(null))
                {
                    if (mb._started || !mb._live || mb._destroyed) continue;
                    mb._started = true;
                    mb.CallMessage("Start");
                }
                CallAll("Update");
                RunCoroutines(Coroutine.Wait.Frame);
                CallAll("LateUpdate");
                RunCoroutines(Coroutine.Wait.EndOfFrame);

                RunDestroys();
                RunLoads();
                RunDestroys(); // what a loaded scene's Awake destroyed is gone before its first Start
                Input.EndFrame();
            }
            finally
            {
                _inFrame = false;
            }
        }

        static void RunDestroys()
        {
            foreach (var d in _destroys.ToArray())
            {
                if (d.time > Time.time) continue;
                _destroys.Remove(d);
                if (Object.Alive(d.obj)) d.obj.DestroyNow();
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Application._quitRequested; i++) Frame();
        }

        /// <summary>Runs frames, taking the lines of standard input as the user's input, until Application.Quit.</summary>
        public static void Run()
        {
            var lines = new ConcurrentQueue<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Enqueue(line);
            }) { IsBackground = true, Name = "stdin" };
            reader.Start();
            var clock = Stopwatch.StartNew();
            long frame = 0;
            while (!Application._quitRequested)
            {
                if (_waitFrames > 0) _waitFrames--;
                else
                {
                    while (_waitFrames == 0 && !Application._quitRequested && lines.TryDequeue(out string line))
                    {
                        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 2 && parts[0] == "wait" && int.TryParse(parts[1], out int n)) _waitFrames = n;
                        else Execute(line);
                    }
                }
                if (Application._quitRequested) break;
                Frame();
                frame++;
                int sleep = (int)(frame * 1000 / 30 - clock.ElapsedMilliseconds);
                if (sleep > 0) Thread.Sleep(sleep);
                else if (sleep < -1000) frame = clock.ElapsedMilliseconds * 30 / 1000;
            }
            Shutdown();
        }

        // What the engine does when the application quits: OnApplicationQuit, then the objects go, prefs are saved.
        static void Shutdown()
        {
            CallAll("OnApplicationQuit");
            foreach (GameObject go in SceneObjects())
                if (go.transform._parent == null) DestroyGameObject(go);
            PlayerPrefs.Save();
        }

        #endregion

        #region Input lines

        /// <summary>Carries out one line of user input.</summary>
        public static void Execute(string line)
        {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "click":
                {
                    GameObject go = FindNth(arg);
                    if (go == null) { Console.WriteLine("click: no object " + arg); return; }
                    if (ClickHandler != null) { ClickHandler(go); return; }
                    go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                    go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                    go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    return;
                }
                case "type":
                {
                    // The path ends at the first blank; the rest of the line is the text.
                    string[] pt = arg.Split(' ', 2);
                    GameObject go = Find(pt[0]);
                    if (go == null) { Console.WriteLine("type: no object " + pt[0]); return; }
                    string text = pt.Length > 1 ? pt[1] : "";
                    if (TypeHandler != null) TypeHandler(go, text);
                    else Console.WriteLine("type: nothing takes text at " + pt[0]);
                    return;
                }
                case "press":
                case "move":
                {
                    string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (xy.Length < 2 || !float.TryParse(xy[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float x)
                        || !float.TryParse(xy[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float y))
                    {
                        // press PATH: a finger held on that object (a button kept down) until `release`.
                        GameObject held = parts[0] == "press" ? FindNth(arg) : null;
                        if (held == null) { Console.WriteLine(parts[0] + ": X Y or an object's path expected"); return; }
                        _pressedObject = held;
                        held.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                        return;
                    }
                    var pos = new Vector2(x, y);
                    // A gesture handler's exception is logged and the game goes on, as the engine does for a script's.
                    try
                    {
                        if (parts[0] == "press") { Input.Press(pos); FingerDown?.Invoke(pos); }
                        else { Input.Move(pos); FingerMoved?.Invoke(pos); }
                    }
                    catch (Exception e) { Debug.LogException(e); }
                    return;
                }
                case "release":
                    if (_pressedObject != null)
                    {
                        GameObject held = _pressedObject;
                        _pressedObject = null;
                        if (!held._destroyed) held.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                        return;
                    }
                    Input.Release();
                    try { FingerUp?.Invoke(); }
                    catch (Exception e) { Debug.LogException(e); }
                    return;
                case "key":
                    if (Enum.TryParse(arg, true, out KeyCode key)) Input.PressKey(key);
                    else Console.WriteLine("key: unknown key " + arg);
                    return;
                case "message":
                {
                    string[] om = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                    GameObject go = om.Length == 2 ? Find(om[0]) : null;
                    if (go == null) { Console.WriteLine("message: OBJECT METHOD expected, an object's path and its scripts' method"); return; }
                    go.SendMessage(om[1].Trim());
                    return;
                }
                case "wait":
                    Frames(int.TryParse(arg, out int n) ? n : 1);
                    return;
                case "screen":
                    Console.WriteLine("--- screen " + Screen.width + "x" + Screen.height + ", frame " + Time.frameCount + ", level " + Application.loadedLevelName + " ---");
                    ScreenPrinting?.Invoke(Console.Out);
                    Console.Out.Flush();
                    return;
                case "quit":
                    Application.Quit();
                    return;
                default:
                    Console.WriteLine("unknown command: " + parts[0] + " (click PATH [N], type PATH TEXT, press X Y, move X Y, release, key NAME, message OBJECT METHOD, wait N, screen, quit)");
                    return;
            }
        }

        #endregion

        #region Scenes

        internal static void QueueLoad(string name, bool additive, AsyncOperation op)
        {
            if (op == null && !_inFrame) LoadNow(name, additive);
            else _loads.Add((name, additive, op));
        }

        internal static bool HasScene(string name) => _scenes.ContainsKey(name);

        static void RunLoads()
        {
            foreach (var load in _loads.ToArray())
            {
                if (load.op != null && !load.op.allowSceneActivation) continue;
                _loads.Remove(load);
                LoadNow(load.name, load.additive);
                if (load.op != null) load.op._isDone = true;
            }
        }

        // Loads a scene as the engine does: a single load first destroys what is not kept; while the builder
        // runs, Awake is held back; then the serialized fields left null get blank objects, then all wake.
        static void LoadNow(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in SceneObjects())
                    if (go.transform._parent == null && !go._keepOnLoad) DestroyGameObject(go);
            }
            Application._loadedLevelName = name;
            _hold++;
            try
            {
                _scenes[name]();
                // A field's object is filled in turn, unless its type is already on the way to it (a loop) or it
                // lies behind more than three prefab fields.
                var way = new Dictionary<Component, (int prefabs, Type[] types)>();
                for (int i = 0; i < _held.Count; i++)
                {
                    Component c = _held[i];
                    way.TryGetValue(c, out var w);
                    Type[] types = w.types ?? Type.EmptyTypes;
                    int before = _held.Count;
                    if (w.prefabs <= 3 && Array.IndexOf(types, c.GetType()) < 0 && !c._destroyed) { Shaping?.Invoke(c); FillSerializedFields(c); }
                    var next = new Type[types.Length + 1];
                    types.CopyTo(next, 0);
                    next[types.Length] = c.GetType();
                    for (int j = before; j < _held.Count; j++)
                        if (!way.ContainsKey(_held[j]))
                            way[_held[j]] = (w.prefabs + (_held[j]._gameObject._isAsset && _held[j].transform._parent == null ? 1 : 0), next);
                }
            }
            finally
            {
                _hold--;
            }
            if (_hold > 0) return;
            Component[] held = _held.ToArray();
            _held.Clear();
            foreach (Component c in held)
                if (c is MonoBehaviour mb && !mb._destroyed && mb._gameObject.activeInHierarchy) mb.DoAwake();
        }

        // What a scene file would have given: each serialized reference field of a script that is still null
        // gets a blank object holding that component (a prefab field: a blank prefab, outside the scene).
        static void FillSerializedFields(Component c)
        {
            Type type = c.GetType();
            if (type.Assembly == typeof(Object).Assembly) return;
            foreach (FieldInfo f in Object.ScriptFields(type))
            {
                if (f.IsDefined(typeof(HideInInspector), false)) continue;
                Type ft = f.FieldType;
                if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
                if (ft.IsAbstract || f.GetValue(c) != null) continue;
                bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
                GameObject go = prefab ? GameObject.CreateAsset(f.Name) : AddChild(c._gameObject, f.Name);
                object value = ft == typeof(GameObject) ? go : ft == typeof(Transform) ? go.transform : (object)go.AddComponent(ft);
                f.SetValue(c, value);
            }
        }

        /// <summary>A prefab as a scene refers to it: outside the scene, never awake, the source of clones.</summary>
        public static GameObject NewPrefab(string name) => GameObject.CreateAsset(name);

        /// <summary>A new child object of a scene object or of a prefab (then part of the prefab).</summary>
        public static GameObject AddChild(GameObject parent, string name)
        {
            GameObject go = parent._isAsset ? GameObject.CreateAsset(name) : new GameObject(name);
            go.transform.SetParentRaw(parent.transform);
            go.transform._activeInHierarchy = parent.transform._activeInHierarchy;
            return go;
        }

        #endregion

        /// <summary>For tests: destroys every object at once and clears coroutines, time and input (the scene registry stays).</summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects())
                if (go.transform._parent == null) DestroyGameObject(go);
            _objects.Clear();
            _coroutines.Clear();
            _destroys.Clear();
            _loads.Clear();
            _held.Clear();
            _hold = 0;
            _inFrame = false;
            _fixedAccumulator = 0f;
            _waitFrames = 0;
            _pressedObject = null;
            Application._quitRequested = false;
            Application._loadedLevelName = "";
            Time.Reset();
            Input.Reset();
        }
    }
}
