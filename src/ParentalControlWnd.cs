/*
 * Shows the parental control screen, with rows for chat on or off, the password and the email, and
 * runs the dialogs that change them. Each edit goes through one of two child windows created on
 * first use, an input window and a message window. A handler is subscribed to the window's Closed
 * event just before the window is shown, and each handler unsubscribes itself first. A failed
 * check shows a message, and closing that message reopens the same prompt. A new email is stored
 * only after a confirmation code is requested for it and a typed code matches
 * OptionsStorage.ConfirmEmailCode. Init redraws all three rows from OptionsStorage after every
 * change.
 */
using System;

using Assets.Scripts.Enums;

using UnityEngine;

public class ParentalControlWnd : MonoBehaviour {
    /// <summary>
    /// Static flag that Show sets and Close clears, so other code can check it without a reference
    /// to this window.
    /// </summary>
    public static bool IsShowing;
    private AdsService _adsService;
    /// <summary>
    /// Full alpha, used when Show is asked for a background; otherwise the half-alpha colour below
    /// is used.
    /// </summary>
    private readonly Color _darkBg = new Color(1, 1, 1, 1);
    private readonly Color _lightBg = new Color(1, 1, 1, 0.5f);

    public OptionWndItem Chat;
    public OptionWndItem ChangePassword;
    public OptionWndItem ChangeEmail;

    public UILabel Label;
    public UIButtonAdv BackBtn;
    public UISprite Background;
    public UISprite TopAnchor;
    public UIWidget BottomAnchor;

    public InputWnd InputWndPrefab;
    private InputWnd _inputWnd;

    public MessageWnd MessageWndPrefab;
    private MessageWnd _messageWnd;

    /// <summary>
    /// Keeps the address between requesting the code and checking it, because the confirmation
    /// handler receives only the typed code.
    /// </summary>
    private string _newEmail;


    #region Events

    public event Action Closed;

    #endregion

    #region Properties

    public InputWnd InputWnd {
        get {
            if (_inputWnd == null) {
                // Created once, on first access, as a sibling under this window's parent and
                // reused afterwards. Both child windows are placed at local z -380.
                _inputWnd = NGUITools.AddChild(transform.parent.gameObject, InputWndPrefab.gameObject).GetComponent<InputWnd>();
                _inputWnd.transform.localPosition = new Vector3(0f, 0f, -380f);
                _inputWnd.Label.multiLine = false;
            }

            return _inputWnd;
        }
    }

    public MessageWnd MessageWnd {
        get {
            if (_messageWnd == null) {
                _messageWnd = NGUITools.AddChild(transform.parent.gameObject, MessageWndPrefab.gameObject).GetComponent<MessageWnd>();
                _messageWnd.transform.localPosition = new Vector3(0f, 0f, -380f);
                // Starts with Enabled set to false until a handler shows it.
                _messageWnd.Enabled = false;
            }

            return _messageWnd;
        }
    }

    #endregion

    #region UnityMethods

    private void Awake() {
        // Set localized lables
        Label.text = Assets.Scripts.Enums.LangResources.ParentalControlMessages.ParentalControl;
        Chat.Name = Language.Get("OptionsWnd_CHAT");
        ChangePassword.Name = Assets.Scripts.Enums.LangResources.ParentalControlMessages.ChangePasswordMsg;
        ChangeEmail.Name = Assets.Scripts.Enums.LangResources.ParentalControlMessages.ChangeEmailMsg;
        BackBtn.Label.text = Language.Get("SinglePlayerWnd_BACK");

        Chat.Clicked += OnChatClicked;
        ChangePassword.Clicked += OnChangePasswordClicked;
        ChangeEmail.Clicked += OnChangeEmailClicked;
        BackBtn.Clicked += Close;

        _adsService = FindObjectOfType<AdsService>();
        if (_adsService) {
            // With relative 0 both edges are measured from the bottom of the top banner field. The
            // top edge sits on it and the bottom edge sits 40 units lower, giving a 40-unit strip
            // just under the banner.
            TopAnchor.topAnchor.Set(_adsService.TopBannerField.transform, 0f, 0f);
            TopAnchor.bottomAnchor.Set(_adsService.TopBannerField.transform, 0, -40);

            // Relative 1 is the top of the bottom banner field, so the content stops where that
            // banner begins.
            BottomAnchor.bottomAnchor.Set(_adsService.BottomBannerField.transform, 1f, 0);
        }

        transform.ChangeLabelFont();
    }

    private void OnDestroy() {
        Chat.Clicked -= OnChatClicked;
        ChangePassword.Clicked -= OnChangePasswordClicked;
        ChangeEmail.Clicked -= OnChangeEmailClicked;
    }

    #endregion

    #region PublicMembers

    public void Show(bool enableBackground) {
        // On the first visit chat is turned off and the flag is cleared, so later visits keep
        // whatever the user chose.
        if (OptionsStorage.IsFirstEnterInParentalControl) {
            OptionsStorage.EnableChat = false;
            OptionsStorage.IsFirstEnterInParentalControl = false;
        }

        Background.color = !enableBackground ? _lightBg : _darkBg;
        // Lets Escape close the screen while it is shown; Close removes this subscription.
        PlayerInput.Instance.EscapePressed += Close;

        gameObject.SetActive(true);
        Init();
        IsShowing = true;
    }

    public void Close() {
        // While DefaultWnd.IsShowing is true, both Back and Escape do nothing and the screen stays
        // open.
        if (DefaultWnd.IsShowing) {
            return;
        }

        PlayerInput.Instance.EscapePressed -= Close;

        IsShowing = false;
        gameObject.SetActive(false);
        if (Closed != null) { Closed(); }
    }

    #endregion

    #region PrivateMembers

    private void Init() {
        Chat.SetValue(OptionsStorage.EnableChat);
        ChangePassword.SetValue(OptionsStorage.ParentalControlPassword);
        ChangeEmail.SetValue(OptionsStorage.ParentalControlEmail);
    }

    private void OnChatClicked() {
        Audio.PlayButtonClick();
        // Flips the stored flag, then Init redraws the row from the stored value.
        OptionsStorage.EnableChat = !OptionsStorage.EnableChat;
        Init();
    }

    private void OnChangeEmailClicked() {
        Audio.PlayButtonClick();
        ShowChangeEmailWnd();
    }

    /// <summary>
    /// The signature matches MessageWnd.Closed, so this method can reopen the prompt after an error
    /// message. The default argument lets the click handler call it directly. Dropping that
    /// subscription first means one error reopens the prompt only once.
    /// </summary>
    private void ShowChangeEmailWnd(DefaultWnd.Result result = DefaultWnd.Result.LeftButton) {
        MessageWnd.Closed -= ShowChangeEmailWnd;
        InputWnd.Show(Assets.Scripts.Enums.LangResources.ParentalControlMessages.ParentalControl, Assets.Scripts.Enums.LangResources.ParentalControlMessages.EnterNewEmailMsg, string.Empty, true,
            Assets.Scripts.Enums.LangResources.Windows.Ok, Assets.Scripts.Enums.LangResources.Windows.Cancel, 0, UIInput.KeyboardType.EmailAddress, false, false, false);
        InputWnd.Closed += OnChangeEmail;
    }

    private void OnChangeEmail(DefaultWnd.Result result, string res) {
        InputWnd.Closed -= OnChangeEmail;

        // Any button other than the left (Ok) button drops the change without a message.
        if (result != DefaultWnd.Result.LeftButton) { return; }
        ValidateEmail(res);
    }

    private void OnChangePasswordClicked() {
        Audio.PlayButtonClick();
        ShowChangePasswordWnd();
    }

    private void ShowChangePasswordWnd(DefaultWnd.Result result = DefaultWnd.Result.LeftButton) {
        MessageWnd.Closed -= ShowChangePasswordWnd;
        InputWnd.Show(Assets.Scripts.Enums.LangResources.ParentalControlMessages.ParentalControl, Assets.Scripts.Enums.LangResources.ParentalControlMessages.EnterNewPasswordMsg, string.Empty, true,
            Assets.Scripts.Enums.LangResources.Windows.Ok, Assets.Scripts.Enums.LangResources.Windows.Cancel, 16, UIInput.KeyboardType.Default, false, false, false);
        InputWnd.Closed += OnChangePassword;
    }

    private void OnChangePassword(DefaultWnd.Result result, string res) {
        InputWnd.Closed -= OnChangePassword;

        if (result != DefaultWnd.Result.LeftButton) { return; }
        ValidatePasswordLength(res);
    }

    private void ValidateEmail(string email) {
        // An empty entry and an address that fails IsEmailvalid each show their own message and
        // lead back to the email prompt. Only an address that passes both checks gets a code
        // requested.
        if (string.IsNullOrEmpty(email)) {
            MessageWnd.Show(Assets.Scripts.Enums.LangResources.ParentalControlMessages.ParentalControl, Assets.Scripts.Enums.LangResources.ParentalControlMessages.EmptyEmailFiledMsg);
            MessageWnd.Closed += ShowChangeEmailWnd;
        } else if (!ParentalControl.IsEmailvalid(email)) {
            MessageWnd.Show(Assets.Scripts.Enums.LangResources.ParentalControlMessages.ParentalControl, Assets.Scripts.Enums.LangResources.ParentalControlMessages.IncorrectEmailMsg);
            MessageWnd.Closed += ShowChangeEmailWnd;
        } else {
            _newEmail = email;
            // The code is requested before the notice appears. Closing the notice with any button
            // moves on to the code prompt.
            ParentalControl.SendConfirmationCode(_newEmail);
            MessageWnd.Show(Assets.Scripts.Enums.LangResources.ParentalControlMessages.ParentalControl, Assets.Scripts.Enums.LangResources.ParentalControlMessages.SendConfirmCodeMsg);
            MessageWnd.Closed += SendConfirmationCode;
        }
    }

    private void ValidatePasswordLength(string password) {
        // Example: "abc" (3 characters) shows the too-short message and then reopens the prompt,
        // while "abcd" is stored at once.
        if (password.Length < 4) {
            MessageWnd.Show(Assets.Scripts.Enums.LangResources.ParentalControlMessages.ParentalControl, Assets.Scripts.Enums.LangResources.ParentalControlMessages.TooShortPasswordMsg);
            MessageWnd.Closed += ShowChangePasswordWnd;
        } else {
            OptionsStorage.ParentalControlPassword = password;
            Init();
        }
    }

    #region ConfirmEmail

    private void SendConfirmationCode(DefaultWnd.Result result) {
        MessageWnd.Closed -= SendConfirmationCode;
        ShowConfirmEmailInput();
    }

    private void ShowConfirmEmailInput(DefaultWnd.Result result = DefaultWnd.Result.LeftButton) {
        MessageWnd.Closed -= ShowConfirmEmailInput;
        InputWnd.Show(Assets.Scripts.Enums.LangResources.ParentalControlMessages.ParentalControl, Assets.Scripts.Enums.LangResources.ParentalControlMessages.EnterConfirmCodeMsg, null, true,
            Assets.Scripts.Enums.LangResources.Windows.Ok, Assets.Scripts.Enums.LangResources.Windows.Cancel, 0, UIInput.KeyboardType.Default, false, false, false);
        InputWnd.Closed += OnConfirnEmailWndClosed;
    }

    private void OnConfirnEmailWndClosed(DefaultWnd.Result result, string code) {
        InputWnd.Closed -= OnConfirnEmailWndClosed;

        if (result != DefaultWnd.Result.LeftButton) { return; }
        // Equals is an exact, case-sensitive match. A wrong code reopens only the code prompt,
        // keeps _newEmail and requests no new code.
        if (code.Equals(OptionsStorage.ConfirmEmailCode)) {
            OptionsStorage.ParentalControlEmail = _newEmail;
            Init();
        } else {
            MessageWnd.Show(Assets.Scripts.Enums.LangResources.ParentalControlMessages.ParentalControl, Assets.Scripts.Enums.LangResources.ParentalControlMessages.WrongConfirmCodeMsg);
            MessageWnd.Closed += ShowConfirmEmailInput;
        }
    }

    #endregion

    #endregion
}
