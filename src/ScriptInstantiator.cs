using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

/// <summary>
/// Helper slass to test scripts.
/// </summary>
public class ScriptInstantiator
{
    public ScriptInstantiator()
    {
        GameObjects = new List<GameObject>();
    }

    private List<GameObject> GameObjects { get; set; }

    /// <summary>
    /// Instantiates the script since a prefab (if it is exist) or just in Empty game object.
    /// </summary>
    /// <typeparam name="T">Type of component</typeparam>
    /// <param name="runInitCode">Call Awake and Start (if its is exist)</param>
    /// <returns>Script component</returns>
    public T InstantiateScript<T>(bool runInitCode = true) where T : MonoBehaviour
    {
        GameObject go;
        string resName = typeof(T).Name;

        if (Resources.Load(resName) == null)
        {
            go = new GameObject();
        }
        else
        {
            go = Object.Instantiate(Resources.Load(resName)) as GameObject;
        }

        go.name = typeof(T).Name + " (Test)";
        var script = go.GetComponent<T>();
        if (script == null)
        {
            script = go.AddComponent<T>();
        }

        if (runInitCode)
        {
            MethodInfo mi = typeof(T).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);
            if (mi != null)
            {
                mi.Invoke(script, null);
            }

            mi = typeof(T).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance);
            if (mi != null)
            {
                mi.Invoke(script, null);
            }
        }

        GameObjects.Add(go);
        return script;
    }

    public void CleanUp()
    {
        foreach (GameObject go in GameObjects)
        {
            Object.DestroyImmediate(go);
        }

        GameObjects.Clear();
    }
}
