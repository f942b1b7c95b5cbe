/*
 * Shows a small recording-in-progress window with a stop-recording button and a back-to-game
 * button. Showing the window also shows a banner ad for the game-menu location, and hiding it
 * hides all banner ads. Awake fills in the localized labels and wires the buttons. The
 * back-to-game button hides the window and reports the choice to Closed subscribers.
 */
using System;
using Assets.Scripts.Enums;
using UnityEngine;

public class EveryPlayMenuWnd : MonoBehaviour
{
    public enum Result
    {
        StopRecording,
        BackToGame
    }

    public UIButtonAdv StopRecordingButton;
    public UIButtonAdv BackToGameButton;
    public UILabel Label;

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        // Private, so only Show and Close change visibility, which keeps the banner ad in step
        // with the window.
        private set
        {
            gameObject.SetActive(value);

            if (value)
                AdsManager.ShowBannerAd(LocationType.GameMenu);
            else
                AdsManager.HideAllBannerAds(false);
        }
    }

    public event Action<Result> Closed;

    void Awake()
    {
        Label.text = LangResources.Windows.RecordInProgress;

        StopRecordingButton.Clicked += OnStopRecordingButtonClicked;
        StopRecordingButton.Label.text = LangResources.Windows.StopRecord;
        BackToGameButton.Clicked += OnBackToGameButtonClicked;
        BackToGameButton.Label.text = Language.Get("GameMenuWnd_BACK_GAME");
        transform.ChangeLabelFont();
    }

    void OnBackToGameButtonClicked()
    {
        Audio.PlayButtonClick();
        Close(Result.BackToGame);
    }

    void OnStopRecordingButtonClicked()
    {
        
    }

    /// <summary>
    /// Hides the window before raising Closed, so handlers already see Enabled as false. The event
    /// is skipped when nothing is subscribed.
    /// </summary>
    void Close(Result result)
    {
        Enabled = false;

        if (Closed != null)
            Closed(result);
    }

    public void SetEveryplayMetadata(string key, object val)
    {
        
    }

    public void Show()
    {
        Enabled = true;
    }
}
