/*
 * Collects new-world settings on top of the name-input window. A creative/survival toggle pair
 * shows either the map popup (creative) or the mob popup (survival). Popup choices are kept as
 * localized strings in PopupListValue and PopupListMobValue. OnClosed compares these strings with
 * Language.Get texts to set GameType plus either Map or Mob before the base close runs. Several
 * handlers switch the input field's collider back on, while clicking the map popup flips it.
 */
using UnityEngine;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Enums;

public class NewGameWnd : InputWnd
{
    public UIPopupList PopupList;

    public UIPopupList PopupListMobs;

    public UIToggle CreativeChkBx;

    public UIToggle SurvivalChkBx;

    public UIAnchor ButtonsAnchor;

    /// <summary>
    /// Records the creative state at the last handled toggle click, and lets SurvivalChkBxOnClick
    /// skip clicks that did not change the mode. It starts false, as if survival were selected.
    /// </summary>
    private bool _creativeWasChecked;

    public GameType GameType { get; private set; }

    /// <summary>
    /// Map is assigned only in creative mode and Mob only in survival mode, so the other keeps
    /// whatever value it had before.
    /// </summary>
    public MapType Map { get; set; }

    public MobType Mob { get; set; }

    /// <summary>
    /// Hold the localized display text of the current choice, not an enum, and are updated by the
    /// onChange handlers.
    /// </summary>
    public string PopupListValue;
    public string PopupListMobValue;

    public override bool Enabled
    {
        get
        {
            return base.Enabled;
        }
        set
        {
            base.Enabled = value;
            if (value)
                AdsManager.ShowBannerAd(LocationType.CreateWorld);
        }
    }

    protected override void OnClosed(Result result)
    {
        // Example: in creative with PopupListValue equal to the FLATMAP text, Map becomes Flat.
        // Any other text, including null, that matches neither FLATMAP nor PREDEFINED_MAP gives
        // Random. In survival, only the exact PEACEFUL text gives Peaceful.
        if (CreativeChkBx.value)
        {
            GameType = GameType.Creative;
            if (PopupListValue == Language.Get("NewGameWnd_FLATMAP"))
                Map = MapType.Flat;
            else if (PopupListValue == Language.Get("NewGameWnd_PREDEFINED_MAP"))
                Map = MapType.Saved;
            else
                Map = MapType.Random;
        }
        else
        {
            GameType = GameType.Survival;
            if (PopupListMobValue == Language.Get("NewGameWnd_PEACEFUL"))
                Mob = MobType.Peaceful;
            else
                Mob = MobType.Normal;
        }
        // The fields are set before base.OnClosed runs, so anything it triggers sees the chosen
        // settings.
        base.OnClosed(result);
    }

    private void Start()
    {
        transform.ChangeLabelFont();
    }

    protected override void Awake()
    {
        CreativeChkBx.GetComponentInChildren<UILabel>().text = Language.Get("NewGameWnd_CREATIVE");
        SurvivalChkBx.GetComponentInChildren<UILabel>().text = Language.Get("NewGameWnd_SURVIVAL");
        Input.GetComponentInChildren<UILabel>().text = LangResources.Messages.EnterWorldName;

        // The scene items are cleared, so the popups hold exactly the entries added below, in the
        // order shown.
        PopupList.items.Clear();
        PopupListMobs.items.Clear();

        EventDelegate.Add(PopupList.onChange, OnSelectionChange);
        PopupList.items.Add(Language.Get("NewGameWnd_RANDOM_MAP"));
        PopupList.items.Add(Language.Get("NewGameWnd_FLATMAP"));
        PopupList.items.Add(Language.Get("NewGameWnd_PREDEFINED_MAP"));
        PopupList.value = Language.Get("NewGameWnd_RANDOM_MAP");
        PopupList.fontSize = 40;

        EventDelegate.Add(PopupListMobs.onChange, OnSelectionChangeMobs);
        PopupListMobs.items.Add(Language.Get("NewGameWnd_NORMAL"));
        PopupListMobs.items.Add(Language.Get("NewGameWnd_PEACEFUL"));
        PopupListMobs.value = Language.Get("NewGameWnd_NORMAL");
        PopupListMobs.fontSize = 40;

        // Both toggles share one handler, which works out from the toggle states whether the mode
        // actually changed.
        UIEventListener.Get(CreativeChkBx.gameObject).onClick += delegate { SurvivalChkBxOnClick(); };
        UIEventListener.Get(SurvivalChkBx.gameObject).onClick += delegate { SurvivalChkBxOnClick(); };
        UIEventListener.Get(PopupList.gameObject).onClick += delegate { PopupListOnClick(); };
        MainMenu.FadeClicked += MainMenuOnFadeClicked;

        // Pressing OK or Cancel turns the input collider back on in case a map-popup click left it
        // off.
        UIEventListener.Get(CancelButton.gameObject).onPress += delegate { Input.GetComponent<Collider>().enabled = true; };
        UIEventListener.Get(OkButton.gameObject).onPress += delegate { Input.GetComponent<Collider>().enabled = true; };
        // ButtonsAnchor is bound to the top side of the bottom banner field only when AdsService
        // is non-null after base.Awake.
        base.Awake();
        if (AdsService != null)
        {
            ButtonsAnchor.container = AdsService.BottomBannerField.gameObject;
            ButtonsAnchor.side = UIAnchor.Side.Top;
        }
    }

    /// <summary>
    /// Whatever the caller passes, changePanelDepth is forced to false and trueTypeFont to true,
    /// and the label is then made single-line.
    /// </summary>
    public override void Show(string wndName, string message, string inputText, bool showText, string leftBtn, string rightBtn, int maxChars = 0, UIInput.KeyboardType type = UIInput.KeyboardType.Default, bool isPassword = false, bool focus = false, bool multiLine = true, bool changePanelDepth = false, bool trueTypeFont = true)
    {
        base.Show(wndName, message, inputText, showText, leftBtn, rightBtn, maxChars, type, isPassword, focus, multiLine, false, true);
        Input.label.multiLine = false;
    }

    /// <summary>
    /// MainMenu.FadeClicked is static and holds a delegate to this instance, so it must be detached
    /// here.
    /// </summary>
    private void OnDestroy()
    {
        MainMenu.FadeClicked -= MainMenuOnFadeClicked;
    }

    private void OnSelectionChangeMobs()
    {
        PopupListMobValue = PopupListMobs.value;
        Audio.PlayButtonClick();
        Input.GetComponent<Collider>().enabled = true;
    }

    private void OnSelectionChange()
    {
        PopupListValue = PopupList.value;
        Audio.PlayButtonClick();
        Input.GetComponent<Collider>().enabled = true;
    }

    private void MainMenuOnFadeClicked()
    {
        Input.GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Example: if the last state was creative and CreativeChkBx is still on, the method returns.
    /// The same happens if the last state was survival and SurvivalChkBx is still on. Only a real
    /// mode switch passes.
    /// </summary>
    private void SurvivalChkBxOnClick()
    {
        if ((_creativeWasChecked && CreativeChkBx.value) || (!_creativeWasChecked && SurvivalChkBx.value))
        {
            return;
        }

        Audio.PlayButtonClick();
        Input.GetComponent<Collider>().enabled = true;

        PopupList.gameObject.SetActive(CreativeChkBx.value);
        PopupListMobs.gameObject.SetActive(SurvivalChkBx.value);
        // When switching to survival, a sibling named "Drop-down List" under the popup's parent is
        // destroyed if one exists.
        if (!CreativeChkBx.value)
        {
            var spinner = PopupList.transform.parent.FindChild("Drop-down List");
            if (spinner != null)
                Destroy(spinner.gameObject);
        }

        StartCoroutine(Reposition());
        // Recorded after the layout work so the next click compares against the new mode.
        _creativeWasChecked = CreativeChkBx.value;
    }

    /// <summary>
    /// Each click flips the collider, so the first click turns it off and the next turns it on
    /// again.
    /// </summary>
    private void PopupListOnClick()
    {
        Audio.PlayButtonClick();
        Input.GetComponent<Collider>().enabled = !Input.GetComponent<Collider>().enabled;
    }

    /// <summary>
    /// The background is sized to the content height plus Border; for example, 300 + 40 = 340. The
    /// content's y position is half its height plus padding.y; for example, 150 + padding.y.
    /// </summary>
    protected override void ChangePosition()
    {
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(Content.transform);
        float height = bounds.size.y + Border;
        Background.SetVector2Scale(Background.width, height);
        Content.transform.localPosition = new Vector2(Content.transform.localPosition.x, bounds.extents.y + Content.padding.y);                
    }
}
