/*
 * Wraps five store buttons and turns each click into its own parameterless event, raised only when
 * the event has a subscriber. Awake subscribes to every button's Clicked event, so only clicks
 * after Awake are forwarded. Awake also turns off the Mac button.
 */
using System;

using UnityEngine;

public class PromoButtons : MonoBehaviour {

    public UIButtonAdv Amazon;
    public UIButtonAdv AppStore;
    public UIButtonAdv Mac;
    public UIButtonAdv WindowStore;
    public UIButtonAdv GooglePlay;

    #region Events

    public event Action AmazonButtonClicked;
    public event Action AppStoreButtonClicked;
    public event Action GooglePlayButtonClicked;
    public event Action MacButtonClicked;
    public event Action WindowsStoreButtonClicked;

    #endregion

    /// <summary>
    /// Reads and writes this GameObject's own active flag, which does not reflect whether its
    /// parents are active.
    /// </summary>
    public bool Enabled {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    #region PrivateMethods

    private void AmazonOnClick() {
        if (AmazonButtonClicked != null)
        {
            AmazonButtonClicked();
        }
    }

    private void AppStoreOnClick() {
        if (AppStoreButtonClicked != null)
        {
            AppStoreButtonClicked();
        }
    }

    private void MacOnClick() {
        if (MacButtonClicked != null)
        {
            MacButtonClicked();
        }
    }

    private void WindowsStoreOnClick() {
        if (WindowsStoreButtonClicked != null) {
            WindowsStoreButtonClicked();
        }
    }

    private void GooglePlayOnClick()
    {
        if (GooglePlayButtonClicked != null)
        {
            GooglePlayButtonClicked();
        }
    }
    #endregion

    #region UnityMethods

    private void Awake() {
        AppStore.Clicked += AppStoreOnClick;
        Amazon.Clicked += AmazonOnClick;
        Mac.Clicked += MacOnClick;
        WindowStore.Clicked += WindowsStoreOnClick;
        GooglePlay.Clicked += GooglePlayOnClick;

        // Turned off at start whatever the scene sets, so MacButtonClicked can only fire after
        // something enables the button again.
        Mac.Enabled = false;
    }

    #endregion
}
