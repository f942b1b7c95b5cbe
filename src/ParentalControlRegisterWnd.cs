/*
 * Collects a password and its confirmation, then reports both with the pressed button through its
 * own Closed event, which hides the base event. While shown, it follows the ad banner cover:
 * ShowWnd subscribes to CoverChanged and Hide unsubscribes. OnClosed remembers the password,
 * raises Closed, clears both inputs and hides the window.
 */
using System;
using UnityEngine;

public class ParentalControlRegisterWnd : DefaultWnd  {
    private AdsService _adsService;

    public UIInput PasswordInput;
    public UILabel PasswordMassage;

    public UIInput ConfirmPasswordInput;
    public UILabel ConfirmPassworMessage;

    private string _lastPassword = string.Empty;
    private string _lastEmail = string.Empty;

    #region Events

    public new event Action<Result, string, string> Closed;

    #endregion

    #region UnityMethods

    protected override void Awake() {
        _adsService = FindObjectOfType<AdsService>();
        base.Awake();
        
        // Init Passwor Input

        //Password info lable
        PasswordMassage.text = Assets.Scripts.Enums.LangResources.ParentalControlMessages.SetPasswordMsg;
        PasswordInput.label.multiLine = false;
        PasswordInput.characterLimit = 16;

        // init Confirm Password
        ConfirmPassworMessage.text = Assets.Scripts.Enums.LangResources.ParentalControlMessages.ConfirmPasswordMsg;
        ConfirmPasswordInput.label.multiLine = false;
        ConfirmPasswordInput.characterLimit = 16;
    }

    #endregion

    public void ShowWnd(bool showLastInputs = false) {
        _adsService.CoverChanged += OnBannerCoverShowenChanged;
        // Applies the current cover state right away instead of waiting for the next CoverChanged
        // call.
        OnBannerCoverShowenChanged(AdsManager.IsBanneCoverShoven, AdPivot.TopCentered, 0);

        PasswordInput.value = !showLastInputs ? string.Empty : _lastPassword;

        Show(Assets.Scripts.Enums.LangResources.ParentalControlMessages.ParentalControl, Assets.Scripts.Enums.LangResources.Windows.Ok, Assets.Scripts.Enums.LangResources.Windows.Cancel);
    }

    #region PrivateMambers

    public void Close() {
        OnClosed(Result.RightButton);
    }


    protected override void OnClosed(Result result) {
        Audio.PlayButtonClick();
        // Captured before the inputs are cleared below, so that ShowWnd(true) can put it back.
        _lastPassword = PasswordInput.value;

        if (Closed != null) {
            Closed(result, PasswordInput.value, ConfirmPasswordInput.value);
        }

        // Cleared after Closed has been raised, so the next ShowWnd starts empty unless it
        // restores the remembered password.
        PasswordInput.value = string.Empty;
        ConfirmPasswordInput.value = string.Empty;

        Hide();
    }

    public override void Hide() {
        _adsService.CoverChanged -= OnBannerCoverShowenChanged;

        base.Hide();
    }

    #endregion

    private void OnBannerCoverShowenChanged(bool isShoven, AdPivot adPivot, int height) {
        // Example: when a cover is shown the scale becomes (0.8, 0.8, 0.8); otherwise it is (1, 1,
        // 1).
        transform.localScale = !isShoven ? Vector3.one : Vector3.one*0.8f;
    }
}
