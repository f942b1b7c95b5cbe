/*
 * Extends the input window with a third, middle button. Clicking it closes the window with
 * Result.MiddleButton, while Close closes it with Result.RightButton.
 */
using UnityEngine;

public class ParentalControlInputWnd : InputWnd {
    public UIButtonAdv MiddleButton;

    #region UnityMethods

    protected override void Awake() {
        base.Awake();
        MiddleButton.Clicked += MiddleButtonOnClick;
    }

    #endregion

    #region PrivateMembers

    private void MiddleButtonOnClick() {
        OnClosed(Result.MiddleButton);
    }

    #endregion

    #region PublicMembers

    public void ShowWnd(string wndName, string message, string inputText, bool showText, string leftBtn, string rightBtn, string middleButton, bool isPassword = false) {
        MiddleButton.Label.text = middleButton;
        var pass = isPassword;
        // Passes 0 in the numeric slot and the default keyboard, and forwards isPassword
        // unchanged.
        Show(wndName, message, inputText, showText, leftBtn, rightBtn, 0, UIInput.KeyboardType.Default, pass, false, false);
    }

    public void Close() {
        OnClosed(Result.RightButton);
    }

    #endregion
}
