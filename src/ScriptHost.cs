/*
 * A singleton that relays Unity's per-frame Update to OnUpdate subscribers and raises OnDestroying
 * before clearing Instance. A second instance throws in Awake.
 */
using System;
using UnityEngine;

public class ScriptHost : MonoBehaviour
{
    public Font Arial;

    public static ScriptHost Instance { get; private set; }


    public event Action OnUpdate;
    public event Action OnDestroying;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            throw new InvalidOperationException("ScriptHost must be singletone");
        }
    }

    private void OnDestroy()
    {
        if (OnDestroying != null)
        {
            OnDestroying();
        }
        Instance = null;
    }

    private void Update()
    {
        // Handlers run while holding this object's monitor, so code on other threads that locks
        // the same object waits until the frame's handlers finish.
        lock (this)
        {
            if (OnUpdate != null)
            {
                OnUpdate();
            }

        }

    }
}
