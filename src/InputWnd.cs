/*
 * A dialog with a text input. Show sets the font, keyboard, character limit, password mode and
 * starting text, then opens the base dialog. It focuses the input after a short delay and scales
 * the window to 0.8 while a banner cover is shown. Closing saves the typed text for SetPrevText,
 * hides the window when HideOnClose is set, and raises Closed with the result and the text. Hide
 * undoes the panel depth, the banner subscription and the submit hook.
 */
using System;
using System.Collections;
using UnityEngine;
using Assets.Scripts.Enums;

public class InputWnd : DialogWnd
{
    [SerializeField]
    private UIFont _nguiFont;
    [SerializeField]
    private Font _ttfFont;

    public UIInput Input;

    /// <summary>
    /// The input text at the last close, which SetPrevText puts back.
    /// </summary>
    private string _prevText;

    private UIPanel _uiPanel;
    /// <summary>
    /// The panel depth found in Awake. Hide restores it after Show has raised it to 100.
    /// </summary>
    private int _initialPanelDepth;

    protected AdsService AdsService;


    public event Action<Result, string> Closed;

    void Start()
    {
        transform.ChangeLabelFont();
    }

    protected override void Awake()
    {
        AdsService = FindObjectOfType<AdsService>();

        UIEventListener.Get(Input.gameObject).onSelect += (go, state) => OnInputSelect(state);

        _uiPanel = UIPanel.Find(Input.label.cachedTransform, true, Input.label.cachedGameObject.layer);
        _initialPanelDepth = _uiPanel.depth;

        base.Awake();
    }

    protected virtual void OnInputSelect(bool state)
    {
        
    }

    protected virtual void OnSubmit()
    {
        PlayerInputOnReturnBtnPressed();
    }

    public virtual void Show(string wndName, string message, string inputText, bool showText, string leftBtn, string rightBtn,
        int maxChars = 0, UIInput.KeyboardType type = UIInput.KeyboardType.Default, bool isPassword = false, bool focus = false,
        bool multiLine = false, bool changePanelDepth = false, bool trueTypeFont = true)
    {
        if (changePanelDepth)
        {
            _uiPanel.depth = 100;
        }

        // TrueType is the default. The cast gives both branches the common type
        // UnityEngine.Object.
        Input.label.ambigiousFont = trueTypeFont ? (UnityEngine.Object)_ttfFont : _nguiFont;
        // A password field is forced to a single line whatever multiLine says.
        Input.label.multiLine = isPassword ? false : multiLine;

        Input.keyboardType = type;
        
        if (Message != null)
            Message.gameObject.SetActive(!string.IsNullOrEmpty(message));

        Input.characterLimit = maxChars;
        Input.inputType = isPassword ? UIInput.InputType.Password : UIInput.InputType.Standard;

        // Cleared first, so text from an earlier Show doesn't remain when showText is false.
        Input.value = string.Empty;
        if (showText)
        {
            Input.value = inputText;
        }

        Show(wndName, message, leftBtn, rightBtn);
        SetFocusOnInput(focus);

        if (AdsService)
            AdsService.CoverChanged += OnBannerCoverShowenChanged;
        // Applies the current banner state at once: 0.8 scale while covered, full scale otherwise.
        OnBannerCoverShowenChanged(AdsManager.IsBanneCoverShoven, AdPivot.TopCentered, 0);
    }

    /// <summary>
    /// Content repositioning and window positioning each wait one frame, in that order.
    /// </summary>
    protected override IEnumerator Reposition()
    {
        yield return null;
        Content.Reposition();
        yield return null;
        ChangePosition();
    }

    private void OnBannerCoverShowenChanged(bool isShoven, AdPivot adPivot, int height)
    {
        transform.localScale = !isShoven ? Vector3.one : Vector3.one * 0.8f;
    }

    protected override void ChangePosition()
    {
        base.ChangePosition();

        if (Background != null)
        {
            // With a background, the window's y is set to 0 while x and z are kept.
            Position = new Vector3(Position.x, 0, Position.z);
        }

        // Below API level 14, submit is hooked to OnSubmit here. Hide removes it under the same
        // check.
        if (DeviceInfo.ApiLevel < 14)
        {
            EventDelegate.Add(Input.onSubmit, OnSubmit);
        }
    }

    public void SetPrevText()
    {
        Input.value = _prevText;
    }

    public void SubscribeOnVirtualSubmit()
    {
        EventDelegate.Add(Input.onSubmit, OnSubmit);
        SetFocusOnInput(true);
    }

    protected void SetFocusOnInput(bool focus)
    {
        // After 0.1 s the input is always re-enabled, but it is selected only when focus is true.
        this.DelayedStartPause(() =>
        {
            Input.enabled = true;

            if (focus)
            {
                Input.isSelected = focus;
            }
        }, 0.1f);
        
    }

    protected override void OnClosed(Result result)
    {
        Audio.PlayButtonClick();

        // An empty left-button input is only logged. The dialog still closes, and Closed still
        // fires with the empty text.
        if (result == Result.LeftButton && string.IsNullOrEmpty(Input.value))
        {
            Logger.LogWarning(Logger.LogComponents.Game, "Input is empty");
        }

        if (HideOnClose)
        {
            Hide();
        }

        _prevText = Input.value;

        if (Closed != null)
        {
            Closed(result, Input.value);
        }
    }

    public override void Hide()
    {
        if (AdsService)
            AdsService.CoverChanged -= OnBannerCoverShowenChanged;
        
        _uiPanel.depth = _initialPanelDepth;

        if (DeviceInfo.ApiLevel < 14)
        {
            EventDelegate.Remove(Input.onSubmit, OnSubmit);
        }

        base.Hide();
    }
}
