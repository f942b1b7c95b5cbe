/*
 * Shows the game's options and writes each change back to OptionsStorage. Awake labels the items
 * and wires their handlers once. Setting Enabled to true subscribes Close to Escape and runs Init,
 * which redraws every item from storage. Each toggle click flips its stored value and calls
 * OnItemChanged, while the sliders write on every move. Parental control is a chain of window
 * callbacks: register or type the password, show an error and retry, and on success open
 * ParentalControlWnd.
 */
using System;
using Assets.Scripts.Enums;
using UnityEngine;

/// <summary>
/// The options window: each item shows one OptionsStorage setting and a click (or its slider) changes it.
/// The parental control settings open only after the parental password is set, or typed correctly.
/// </summary>
public class OptionsWnd : MonoBehaviour
{
    /// <summary>
    /// The view distance slider runs from 0 to 1 and maps linearly onto radii 2 to 6, so radius 4
    /// shows as (4 - 2) / 4 = 0.5.
    /// </summary>
    private const int MinChunkLoadRadius = 2;
    private const int MaxChunkLoadRadius = 6;
    /// <summary>
    /// A new parental password shorter than this is refused with a message before the confirmation
    /// is compared.
    /// </summary>
    private const int MinPasswordLength = 4;

    private readonly Color _darkBg = new Color(1, 1, 1, 1);

    public OptionWndItem Music;
    public OptionWndItem InvertYAxis;
    public OptionWndItem ViewDistance;
    public OptionWndItem LeftHandedMode;
    public OptionWndItem SplitControls;
    public OptionWndItem HideMovePad;
    public OptionWndItem Autojump;
    public OptionWndItem LockScreenOrientation;
    public OptionWndItem DarkAreaBrightness;
    public OptionWndItem Clouds;
    public TextureOptionWndItem TexturePack;
    public OptionWndItem Help;
    public OptionWndItem ParentalControl;

    public UISlider ChunkLoadRadius;
    public UIButtonAdv BackBtn;
    public UISprite Background;

    public ParentalControlWnd ParentalControlWnd;
    public ParentalControlRegisterWnd ParentalControlRegisterWnd;
    public ParentalControlInputWnd ParentalControlInputWnd;
    public MessageWnd MessageWnd;
    public OnlineHelpWnd OnlineHelpWnd;

    /// <summary>
    /// Set by EnableBackground and passed on to ParentalControlWnd.Show when the parental window
    /// opens.
    /// </summary>
    private bool _enableBackground;

    #region Events

    public event Action Closed;

    #endregion

    #region Properties

    /// <summary>
    /// Static, so every instance shares it, and it holds the last value set through Enabled.
    /// </summary>
    public static bool IsShowing { get; private set; }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set
        {
            // Skips a repeat of the current state, so Init does not rerun and Close is not
            // subscribed to Escape twice. A second subscription would call Close twice for each
            // press.
            if (value == IsShowing && value == gameObject.activeSelf)
                return;
            IsShowing = value;
            gameObject.SetActive(value);
            if (value)
            {
                PlayerInput.Instance.EscapePressed += Close;
                Init();
            }
            else
            {
                PlayerInput.Instance.EscapePressed -= Close;
                // Clears the highlight that OpenViewDistanceSlider sets, so the next ordinary
                // opening shows none.
                if (ViewDistance != null)
                    ViewDistance.IsHighlighted = false;
            }
        }
    }

    #endregion

    #region UnityMethods

    private void Awake()
    {
        Music.Name = Language.Get("OptionsWnd_MUSIC");
        InvertYAxis.Name = Language.Get("OptionsWnd_INVERTY");
        LeftHandedMode.Name = Language.Get("OptionsWnd_LEFTHANDED");
        SplitControls.Name = Language.Get("OptionsWnd_SPLITCONTROLS");
        HideMovePad.Name = Language.Get("OptionsWnd_HIDEMOVEPAD");
        Autojump.Name = Language.Get("OptionsWnd_AUTOJUMP");
        LockScreenOrientation.Name = Language.Get("OptionsWnd_LOCKORIENTATION");
        DarkAreaBrightness.Name = Language.Get("OptionsWnd_BRIGHTNESS");
        Clouds.Name = Language.Get("OptionsWnd_CLOUDS");
        TexturePack.Name = Language.Get("OptionsWnd_TEXTUREPACK");
        Help.Name = Language.Get("OptionsWnd_HELP");
        ParentalControl.Name = LangResources.ParentalControlMessages.ParentalControl;
        BackBtn.Label.text = Language.Get("SinglePlayerWnd_BACK");

        InvertYAxis.Clicked += () => { OptionsStorage.InvertYAxis = !OptionsStorage.InvertYAxis; OnItemChanged(); };
        LeftHandedMode.Clicked += () => { OptionsStorage.IsLeftHandedMode = !OptionsStorage.IsLeftHandedMode; OnItemChanged(); };
        SplitControls.Clicked += () => { OptionsStorage.IsSplitControlMode = !OptionsStorage.IsSplitControlMode; OnItemChanged(); };
        HideMovePad.Clicked += () => { OptionsStorage.HideMovePad = !OptionsStorage.HideMovePad; OnItemChanged(); };
        Autojump.Clicked += () => { OptionsStorage.Autojump = !OptionsStorage.Autojump; OnItemChanged(); };
        LockScreenOrientation.Clicked += () => { OptionsStorage.LockScreenOrientation = !OptionsStorage.LockScreenOrientation; OnItemChanged(); };
        Clouds.Clicked += () => { OptionsStorage.EnableClouds = !OptionsStorage.EnableClouds; OnItemChanged(); };
        // Toggles between 1 and 0; any stored value other than 1 becomes 1.
        TexturePack.Clicked += () => { OptionsStorage.TexturePack = OptionsStorage.TexturePack == 1 ? 0 : 1; OnItemChanged(); };
        Help.Clicked += OnHelpClicked;
        ParentalControl.Clicked += OnParentalControlClicked;
        BackBtn.Clicked += Close;

        // Each slider move writes straight to OptionsStorage, with no click sound and no
        // PlayerPrefs.Save. UIProgressBar.current is the slider raising the change.
        Music.Value.GetComponent<UISlider>().onChange.Add(new EventDelegate(() => OptionsStorage.MusicVolume = UIProgressBar.current.value));
        DarkAreaBrightness.Value.GetComponent<UISlider>().onChange.Add(new EventDelegate(() => OptionsStorage.DarkAreaBrightness = UIProgressBar.current.value));
        ChunkLoadRadius.onChange.Add(new EventDelegate(OnChunkLoadRadiusChanged));
    }

    #endregion

    #region PublicMembers

    public void OpenViewDistanceSlider()
    {
        Enabled = true;
        ViewDistance.IsHighlighted = true;
    }

    public void EnableBackground()
    {
        _enableBackground = true;
        Background.color = _darkBg;
    }

    public void Close()
    {
        // Escape and the Back button are ignored while a DefaultWnd or the parental window is
        // showing. Closed fires only after this window is hidden.
        if (DefaultWnd.IsShowing || ParentalControlWnd.IsShowing)
            return;
        Enabled = false;
        if (Closed != null)
            Closed();
    }

    #endregion

    #region PrivateMembers

    private void Init()
    {
        Music.SetValue(OptionsStorage.MusicVolume);
        InvertYAxis.SetValue(OptionsStorage.InvertYAxis);
        // Skipped when no slider is assigned; radius 2 gives 0 and radius 6 gives 1.
        if (ChunkLoadRadius != null)
            ChunkLoadRadius.value = (OptionsStorage.ChunkletLookRadius - MinChunkLoadRadius) / (float) (MaxChunkLoadRadius - MinChunkLoadRadius);
        LeftHandedMode.SetValue(OptionsStorage.IsLeftHandedMode);
        SplitControls.SetValue(OptionsStorage.IsSplitControlMode);
        HideMovePad.SetValue(OptionsStorage.HideMovePad);
        Autojump.SetValue(OptionsStorage.Autojump);
        LockScreenOrientation.SetValue(OptionsStorage.LockScreenOrientation);
        DarkAreaBrightness.SetValue(OptionsStorage.DarkAreaBrightness);
        Clouds.SetValue(OptionsStorage.EnableClouds);
        TexturePack.SetValue(OptionsStorage.TexturePack == 1);
    }

    private void OnItemChanged()
    {
        // The order is click sound, then saving the flipped option to PlayerPrefs, then redrawing
        // every item so the shown values match storage.
        Audio.PlayButtonClick();
        PlayerPrefs.Save();
        Init();
    }

    private void OnChunkLoadRadiusChanged()
    {
        // This reverses the mapping in Init and rounds to a whole radius. Slider 0.6 gives 2 +
        // RoundToInt(2.4) = 4, slider 0 gives 2 and slider 1 gives 6.
        OptionsStorage.ChunkletLookRadius = MinChunkLoadRadius + Mathf.RoundToInt(ChunkLoadRadius.value * (MaxChunkLoadRadius - MinChunkLoadRadius));
    }

    private void OnHelpClicked()
    {
        Audio.PlayButtonClick();
        OnlineHelpWnd.Enabled = true;
    }

    private void OnParentalControlClicked()
    {
        Audio.PlayButtonClick();
        // A null or empty stored password means none is registered yet, so the register window
        // opens instead of the password prompt.
        if (string.IsNullOrEmpty(OptionsStorage.ParentalControlPassword))
        {
            ParentalControlRegisterWnd.Closed += OnRegisterWndClosed;
            ParentalControlRegisterWnd.Enabled = true; // wakes it first: ShowWnd uses what its Awake finds
            ParentalControlRegisterWnd.ShowWnd();
        }
        else
        {
            ShowPasswordWnd();
        }
    }

    /// <summary>
    /// The default result lets this run both as a direct call and as a MessageWnd.Closed handler.
    /// It first removes itself from that event so that retries do not stack handlers.
    /// </summary>
    private void ShowPasswordWnd(DefaultWnd.Result result = DefaultWnd.Result.LeftButton)
    {
        MessageWnd.Closed -= ShowPasswordWnd;
        ParentalControlInputWnd.Closed += OnPasswordWndClosed;
        ParentalControlInputWnd.ShowWnd(LangResources.ParentalControlMessages.ParentalControl, LangResources.Messages.EnterPassword,
            string.Empty, true, LangResources.Windows.Ok, LangResources.Windows.Cancel, LangResources.Windows.Cancel, true);
    }

    private void OnRegisterWndClosed(DefaultWnd.Result result, string password, string confirmPassword)
    {
        // Each handler unsubscribes on entry and is added again only when its window reopens, so
        // only one subscription exists at a time. Any result but LeftButton ends the flow.
        ParentalControlRegisterWnd.Closed -= OnRegisterWndClosed;
        if (result != DefaultWnd.Result.LeftButton)
            return;

        // Length is checked before the match, so "abc" typed twice gets the too-short message.
        if (password.Length < MinPasswordLength)
        {
            ShowRegisterMessage(LangResources.ParentalControlMessages.TooShortPasswordMsg);
        }
        else if (password != confirmPassword)
        {
            ShowRegisterMessage(LangResources.ParentalControlMessages.ConfirmPasswordMsg);
        }
        else
        {
            OptionsStorage.ParentalControlPassword = password;
            PlayerPrefs.Save();
            ParentalControlWnd.Show(_enableBackground);
        }
    }

    private void ShowRegisterMessage(string message)
    {
        MessageWnd.Show(LangResources.ParentalControlMessages.ParentalControl, message);
        MessageWnd.Closed += OnRegisterMessageClosed;
    }

    /// <summary>
    /// After the error message closes, the register window reopens with a fresh subscription. The
    /// player retries until the passwords pass or they cancel.
    /// </summary>
    private void OnRegisterMessageClosed(DefaultWnd.Result result)
    {
        MessageWnd.Closed -= OnRegisterMessageClosed;
        ParentalControlRegisterWnd.Closed += OnRegisterWndClosed;
        ParentalControlRegisterWnd.ShowWnd(true);
    }

    private void OnPasswordWndClosed(DefaultWnd.Result result, string password)
    {
        ParentalControlInputWnd.Closed -= OnPasswordWndClosed;
        if (result != DefaultWnd.Result.LeftButton)
            return;

        // Plain string comparison with the stored password. A mismatch shows an error, and once
        // that closes ShowPasswordWnd prompts again.
        if (password == OptionsStorage.ParentalControlPassword)
        {
            ParentalControlWnd.Show(_enableBackground);
        }
        else
        {
            MessageWnd.Show(LangResources.ParentalControlMessages.ParentalControl, LangResources.Errors.EnterRoomFailedWrongPassword);
            MessageWnd.Closed += ShowPasswordWnd;
        }
    }

    #endregion
}
