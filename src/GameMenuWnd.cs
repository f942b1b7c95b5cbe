/*
 * Runs a pause-menu window that turns each button press into a Result value sent through the
 * Closed event and leaves the response to subscribers. Awake always removes the report-abuse
 * button, and outside multiplayer it also removes the players-list and clear-chat buttons. Setting
 * Enabled shows the banner ad, toggles the window and the static IsShowing flag. On the first
 * showing it starts a coroutine that lays out the content and sizes the background to fit. Raising
 * Closed does not hide the window itself.
 */
using System;
using System.Collections;
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class GameMenuWnd : MonoBehaviour
{
    public enum Result
    {
        BackToGame,
        PlayersList,
        Options,
        QuitToTitle,
        ReportAbuse,
        ClearChat
    }

    public UIButtonAdv BackToGameBtn;
    public UISprite Background;
    public UITablePositioned Content;
    public UIButtonAdv PlayersListBtn;
    public UIButtonAdv QuitBtn;
    public UIButtonAdv OptionsBtn;
    public UIButtonAdv ReportAbuseBtn;
    public UIButtonAdv ClearChatBtn;
    /// <summary>
    /// Set once Recalc has sized the background, so later showings skip the layout pass.
    /// </summary>
    private bool _recalculated;
    /// <summary>
    /// Extra height added to the measured content height when sizing the background.
    /// </summary>
    public int Border = 7;


    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set
        {
            // Hiding the window leaves the banner ad untouched here.
            if (value)
                AdsManager.ShowBannerAd(LocationType.GameMenu);
            transform.ChangeLabelFont();
            gameObject.SetActive(value);
            IsShowing = value;
            if (value && !_recalculated)
                StartCoroutine(Recalc());
        }
    }

    /// <summary>
    /// Static, so it holds the last value given to Enabled by any instance.
    /// </summary>
    public static bool IsShowing { get; private set; }

    void Awake()
    {
        // Unity defers Destroy until the end of the frame, so the handler and label assignments
        // below still reach these buttons without error.
        Destroy(ReportAbuseBtn.gameObject);
        if (Globals.IsMultiplayerMode)
        {
            PlayersListBtn.Clicked += PlayersListBtnOnClick;
            ReportAbuseBtn.Clicked += ReportAbuseBtnOnClick;
        }
        else
        {
            Destroy(PlayersListBtn.gameObject);
            Destroy(ClearChatBtn.gameObject);
        }
        BackToGameBtn.Clicked += OnBackToGameBtnClick;
        QuitBtn.Clicked += QuitBtnOnClick;
        OptionsBtn.Clicked += OptionsBtnOnClick;
        ClearChatBtn.Clicked += ClearChatBtnOnClicked;

        QuitBtn.Label.text = Language.Get("GameMenuWnd_QUIT_TITLE");
        OptionsBtn.Label.text = Language.Get("MainMenu_OPTIONS");
        BackToGameBtn.Label.text = Language.Get("GameMenuWnd_BACK_GAME");
        PlayersListBtn.Label.text = Language.Get("GameMenuWnd_PLAYERS_LIST");
        ReportAbuseBtn.Label.text = Language.Get("HUD_REPORT_ABUSE");
        ClearChatBtn.Label.text = Language.Get("GameMenuWnd_ClearChat");

        // The title label is found by its child name under Content. If that child is missing, Find
        // returns null and this line throws.
        Content.transform.Find("0.Label").GetComponent<UILabel>().text = Language.Get("GameMenuWnd_GAME_MENU");
        transform.ChangeLabelFont();
    }

    void OnBackToGameBtnClick()
    {
        OnClosed(Result.BackToGame);
    }

    public event Action<Result> Closed;

    /// <summary>
    /// Plays the click sound, then raises Closed. The window stays visible.
    /// </summary>
    void OnClosed(Result result)
    {
        Audio.PlayButtonClick();

        if (Closed != null)
            Closed(result);
    }

    void ReportAbuseBtnOnClick()
    {
        OnClosed(Result.ReportAbuse);
    }

    void PlayersListBtnOnClick()
    {
        OnClosed(Result.PlayersList);
    }

    void QuitBtnOnClick()
    {
        OnClosed(Result.QuitToTitle);
    }

    void OptionsBtnOnClick()
    {
        OnClosed(Result.Options);
    }

    void ClearChatBtnOnClicked()
    {
        OnClosed(Result.ClearChat);
    }

    IEnumerator Recalc()
    {
        // The first frame lets the destroyed buttons disappear before the table is repositioned.
        // The second frame lets the bounds reflect the new positions.
        yield return null;
        Content.Reposition();

        yield return null;
        // For example, content 200 units tall with Border 7 gives a background 207 high at its
        // current width.
        float height = NGUIMath.CalculateRelativeWidgetBounds(Content.transform).size.y + Border;
        Background.SetVector2Scale(Background.width, height);
        _recalculated = true;
    }

    /// <summary>
    /// Reports BackToGame exactly as the button does, including the click sound.
    /// </summary>
    public void Close()
    {
        OnClosed(Result.BackToGame);
    }
    
}
