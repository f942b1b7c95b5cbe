/*
 * Allows one loader in the scene, throwing if a second one wakes, and on Start begins loading the
 * Game scene additively and asynchronously so the current scene stays loaded. The static Destroy
 * removes the loader's object, or logs an exception when there is none.
 */
using System;
using UnityEngine;

/// <summary>
/// Loading scene
/// </summary>
public class GameSceneLoader : MonoBehaviour
{
    private static GameSceneLoader _instance;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            throw new InvalidOperationException("GameSceneLoader");
        }
    }

    private void Start()
    {
        Application.LoadLevelAdditiveAsync("Game");
    }


    #region Statics

    /// <summary>
    /// Destroys the object.
    /// </summary>
    public static void Destroy()
    {
        if (_instance != null)
        {
            Destroy(_instance.gameObject);
        }
        else
        {
            Logger.LogException(new MissingComponentException("Missing GameSceneLoader object"));
        }
    }
    #endregion
}
