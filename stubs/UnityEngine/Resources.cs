// Stand-in for the game engine's Resources (UnityEngine): a file under <app dir>/Resources/ (any extension)
// loads as a TextAsset; any other asset asked for is a blank placeholder of its type, never null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            lock (_loaded)
            {
                if (_loaded.TryGetValue((path, systemTypeInstance), out Object cached)) return cached;
                Object asset = Create(path, systemTypeInstance);
                _loaded[(path, systemTypeInstance)] = asset;
                return asset;
            }
        }

        /// <summary>
        /// Nothing is unloaded: every loaded asset stays in the cache, and the operation is already
        /// done. Unity frees the assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { _isDone = true };

        static Object Create(string path, Type type)
        {
            string file = FindFile(path);
            string name = Path.GetFileName(path);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (type == typeof(Object) || type == typeof(GameObject))
                return GameObject.CreateAsset(name);
            if (typeof(Component).IsAssignableFrom(type))
                return GameObject.CreateAsset(name).AddComponent(type);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return ScriptableObject.CreateInstance(type);
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(full);
            foreach (string f in Directory.GetFiles(dir))
                if (Path.GetFileNameWithoutExtension(f) == stem || Path.GetFileName(f) == stem) return f;
            return null;
        }
    }
}
