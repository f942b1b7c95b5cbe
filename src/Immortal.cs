/*
 * Keeps the first instance alive across scene loads and destroys later copies. It then initializes
 * the StoreManager and forwards application pause changes to OptionsStorage.
 */
using System.Collections;
using UnityEngine;

public class Immortal : MonoBehaviour
{
    public static Immortal Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        StoreManager.Instance.Init();
    }

    IEnumerator ChekedResolutionsForMacOs()
    {
        if (Screen.fullScreen)
        {
            var resolutions = Screen.resolutions;
            // Only when the last listed resolution is wider than 2048 pixels is fullscreen
            // switched off and on again, with one frame end between the two steps.
            if (resolutions.Length > 0 && resolutions[resolutions.Length - 1].width > 2048)
            {
                Screen.fullScreen = false;
                yield return new WaitForEndOfFrame();

                Screen.fullScreen = true;
                yield return new WaitForEndOfFrame();
            }
        }
    }

    private void OnApplicationPause(bool paused)
    {
        Debug.Log("Application paused "+ paused);
        OptionsStorage.OnApplicationPause(paused);
    }
}
