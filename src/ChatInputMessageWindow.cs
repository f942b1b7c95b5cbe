/*
 * Chat message input window with a colour picker. Three sliders, or a click on the preview sprite
 * for a random colour, set the text colour, which is saved to OptionsStorage as a bracketed hex
 * string. Show clears the input and enables the window, which hooks Escape and Return from
 * PlayerInput. OK, Cancel, Escape and Return all go through OnClosed, which disables the window,
 * unhooks those keys and raises Closed with the typed text and the button kind. On Start the saved
 * hex colour is parsed and applied to the sliders, the preview and the input.
 */
using System;
using Assets.Scripts.Enums;
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class ChatInputMessageWindow : MonoBehaviour
{
    #region Consts

    public enum WindowButtonType
    {
        OkButton,
        CancelButton
    }

    #endregion

    #region Public fields

    public UISlider RedSlider;
    public UISlider GreenSlider;
    public UISlider BlueSlider;

    public UISprite ColorPreviewSpite;

    public UIButtonAdv CancelButton;
    public UIButtonAdv OkButton;
    public UIInput Input;
    public UISprite Background;
    public UILabel Label;
    public event Action<string, WindowButtonType> Closed;

    #endregion Public fields

    #region Private fields

    /// <summary>
    /// Current chat colour, kept in step with the sliders, the preview and the input text by
    /// SetColor.
    /// </summary>
    private Color _color = Color.white;

    #endregion Private fields

    public bool Enable
    {
        get { return gameObject.activeSelf; }
        set
        {
            // Each true adds one subscription and each false removes one, so calls should
            // alternate or a key will be handled twice.
            if (value)
            {
                PlayerInput.Instance.EscapePressed += PlayerInputOnEscapePressed;
                PlayerInput.Instance.ReturnBtnPressed += PlayerInputOnReturnBtnPressed;
            }
            else
            {
                PlayerInput.Instance.EscapePressed -= PlayerInputOnEscapePressed;
                PlayerInput.Instance.ReturnBtnPressed -= PlayerInputOnReturnBtnPressed;
            }
            gameObject.SetActive(value);
        }
    }

    public Vector3 Position
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    public Vector3 Scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    public int Height
    {
        // Background height scaled by the x scale, for example 80 at scale 0.5 gives 40.
        get { return (int) (Background.height*Scale.x); }
    }

    public void Show(string inputText, int maxChars)
    {
        // Clearing value lets defaultText show as a placeholder, and characterLimit caps what the
        // user can type.
        Input.value = string.Empty;
        Input.defaultText = inputText;
        Input.characterLimit = maxChars;
        Enable = true;
        SetFocusOnInput();
    }

    #region Unity methods

    private void Start()
    {
        // The return value is ignored. A string without exactly six hex digits leaves _color at
        // its initial white and applies nothing to the controls.
        HexStringToColor(OptionsStorage.ChatColorHex);

        EventDelegate.Add(RedSlider.onChange, RedSliderOnChange);
        EventDelegate.Add(GreenSlider.onChange, GreenSliderOnChange);
        EventDelegate.Add(BlueSlider.onChange, BlueSliderOnChange);

        // Clicking the preview picks a random opaque colour.
        UIEventListener.Get(ColorPreviewSpite.gameObject).onClick +=
            (go) => { ColorPreviewSpriteOnClick(); };

        OkButton.Text = LangResources.Windows.Ok;
        OkButton.Clicked += OnOkButtonCliked;

        CancelButton.Text = LangResources.Windows.Cancel;
        CancelButton.Clicked += OnCancelButtonCliked;
        Input.defaultText = Language.Get(LangResources.MultiplayerGame.ENTER_MESSAGE);
        Input.label.multiLine = false;

        Label.text = Language.Get(LangResources.MultiplayerGame.YOUR_MESSAGE);

        transform.ChangeLabelFont();
    }

    #endregion Unity methods

    #region Color

    public string ColorHex
    {
        get
        {
            // Each channel is scaled to 0..255, truncated and printed as two upper-case hex
            // digits, so r=1, g=0.5, b=0 gives [FF7F00], because 127.5 truncates to 127.
            return string.Format("[{0}{1}{2}]",
                ((int) (_color.r*255f)).ToString("X").PadLeft(2, '0'),
                ((int) (_color.g*255f)).ToString("X").PadLeft(2, '0'),
                ((int) (_color.b*255f)).ToString("X").PadLeft(2, '0'));
        }
    }


    protected void SetFocusOnInput()
    {
        // Focus is requested through DelayedStartPause rather than at once, after Enable has
        // activated the object.
        this.DelayedStartPause(() =>
        {
            Input.isSelected = true;
        }, 0.1f);
    }

    private void BlueSliderOnChange()
    {
        // UIProgressBar.current is the slider raising the callback, and its 0..1 value matches the
        // range of a Color channel.
        _color.b = UIProgressBar.current.value;
        SetColor();
    }

    private void ColorPreviewSpriteOnClick()
    {
        _color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 1);
        SetColor();
    }

    private void GreenSliderOnChange()
    {
        _color.g = UIProgressBar.current.value;
        SetColor();
    }

    private void RedSliderOnChange()
    {
        _color.r = UIProgressBar.current.value;
        SetColor();
    }

    /// <summary>
    /// Pushes _color to the preview and all three sliders, then to the input and storage through
    /// OnColorChanged, so a change from any source keeps every control in step.
    /// </summary>
    private void SetColor()
    {
        ColorPreviewSpite.color = _color;
        RedSlider.value = _color.r;
        GreenSlider.value = _color.g;
        BlueSlider.value = _color.b;
        
        OnColorChanged();
    }

    /// <summary>
    /// Replaces the whole colour, alpha included, and spreads it like a slider change.
    /// </summary>
    public void SetColor(Color color)
    {
        _color = color;
        SetColor();
    }

    private void OnColorChanged()
    {
        Input.activeTextColor = _color;
        Input.label.color = _color;
        // Each change overwrites the stored chat colour, so the last colour picked is the one
        // restored on the next Start.
        OptionsStorage.ChatColorHex = ColorHex;
    }

    #endregion Color

    #region Handles Events

    /// <summary>
    /// Called when ok button clicked.
    /// </summary>
    private void OnOkButtonCliked()
    {
        OnClosed(Input.value, WindowButtonType.OkButton);
    }

    /// <summary>
    /// Called when cancel button clicked.
    /// </summary>
    private void OnCancelButtonCliked()
    {
        OnClosed(Input.value, WindowButtonType.CancelButton);
    }

    /// <summary>
    /// Disabling first unhooks Escape and Return before listeners run. Closed is null when nobody
    /// has subscribed.
    /// </summary>
    private void OnClosed(string msg, WindowButtonType windowButtonType)
    {
        Enable = false;

        if (Closed != null)
            Closed(msg, windowButtonType);
    }


    protected void PlayerInputOnEscapePressed()
    {
        OnClosed(Input.value, WindowButtonType.CancelButton);
    }

    protected void PlayerInputOnReturnBtnPressed()
    {
        OnClosed(Input.value, WindowButtonType.OkButton);
    }

    /// <summary>
    /// Submit behaves like Return and closes with the OK kind.
    /// </summary>
    protected void OnSubmit()
    {
        PlayerInputOnReturnBtnPressed();
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Non-hex characters are stripped, so "#FF8000" and "FF8000" both parse as RRGGBB into 1,
    /// 128/255 and 0. Only exactly six digits are accepted. On success _color is overwritten (alpha
    /// kept) and applied through SetColor; otherwise white is returned and _color is left
    /// untouched.
    /// </summary>
    public Color HexStringToColor(string hexColor)
    {
        string hc = ExtractHexDigits(hexColor);
        if (hc.Length != 6)
        {
            // Hex color is not 6 digits long, so return the default color
            return Color.white;
        }

        string r = hc.Substring(0, 2);
        string g = hc.Substring(2, 2);
        string b = hc.Substring(4, 2);
        try
        {
            // Convert the hex numbers into numeric values
            _color.r = int.Parse(r, System.Globalization.NumberStyles.HexNumber)/255f;
            _color.g = int.Parse(g, System.Globalization.NumberStyles.HexNumber)/255f;
            _color.b = int.Parse(b, System.Globalization.NumberStyles.HexNumber)/255f;
            
            SetColor();
        }
        catch
        {
            // Conversion of hex to numeric failed - return default color
            return Color.white;
        }
        return _color;
    }

    /// <summary>
    /// Each character is tested alone against the hex pattern and the matches are appended in
    /// order, so "[a1-B2]" yields "a1B2".
    /// </summary>
    public static string ExtractHexDigits(string input)
    {
        // remove any characters that are not hex digits (like #)
        var isHexDigit
            = new System.Text.RegularExpressions.Regex("[abcdefABCDEF\\d]+");
        string newnum = string.Empty;
        foreach (char c in input)
        {
            if (isHexDigit.IsMatch(c.ToString()))
                newnum += c.ToString();
        }
        return newnum;
    }

    #endregion
}
