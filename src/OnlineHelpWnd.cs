/*
 * Shows a help menu whose buttons open external pages. Awake maps each button to a HelpType by
 * parsing its GameObject name, labels it from a key built from that type, and wires it to open the
 * matching URL. The back button and Escape both close through OnClosed, which hides the window and
 * raises Closed. Enabled keeps the static IsShowing flag, the banner and the Escape subscription
 * in step with visibility.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class OnlineHelpWnd : MonoBehaviour
{
    public enum HelpType { Wiki, Forum, Videos, WebSite, Updates, Facebook, Twitter, Support }

    /// <summary>
    /// There is one entry for each of the eight HelpType values, so the lookup in HelpButtonClicked
    /// finds every parsed type.
    /// </summary>
    private readonly Dictionary<HelpType, string> _buttonsActions = new Dictionary<HelpType, string>()
    {
        { HelpType.Wiki,     "http://examplegame.wikia.com/wiki/Example_Game_Wiki" },
        { HelpType.Forum,    "http://game.studio.example/forum" },
        { HelpType.Videos,   "http://www.youtube.com/user/ExampleGameStudio/feed" },
        { HelpType.WebSite,  "http://game.studio.example/" },
        { HelpType.Updates,  "http://game.studio.example/content/updates" },
        { HelpType.Facebook, "https://www.facebook.com/examplegameonline" },
        { HelpType.Twitter,  "https://twitter.com/ExampleGameStudio" },
        { HelpType.Support,  "http://game.studio.example/content/support-form?platform=googleplay" }
    };

    public event Action Closed;

    [SerializeField]
    private UILabel _label;
    [SerializeField]
    private UIButtonAdv _backBtn;
    [SerializeField]
    private List<UIButtonAdv> _buttons;

    public UISprite TopPoint;

    public UIAnchor BottomPoint;

    private AdsService _adsService;

    public static bool IsShowing { get; private set; }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set
        {
            IsShowing = value;
            gameObject.SetActive(value);
            if (value)
                AdsManager.ShowBannerAd(LocationType.Help);

            if (value)
                PlayerInput.Instance.EscapePressed += OnClosed;
            else
                PlayerInput.Instance.EscapePressed -= OnClosed;
        }
    }

    private void Start()
    {
        transform.ChangeLabelFont();
    }

    private void Awake()
    {
        _label.text = Language.Get("OptionsWnd_HELP");
        _backBtn.Label.text = Language.Get("HelpWnd_BACK");
        _backBtn.Clicked += OnClosed;

        foreach (var button in _buttons)
        {
            // Enum.Parse is case-sensitive and throws if a button's name is not a HelpType name.
            // For example, "Forum" gives HelpType.Forum and the key "OnlineHelpWnd_Forum".
            var type = (HelpType)Enum.Parse(typeof(HelpType), button.name);
            button.Label.text = Language.Get(string.Format("OnlineHelpWnd_{0}", type));
            // type is declared inside the loop, so each lambda captures its own button's value.
            button.Clicked += () => HelpButtonClicked(type);
            //hack for icons on buttons
            button.transform.FindChild("Background/IconBg").GetComponent<UISprite>().enabled = false;
        }

        // Without an AdsService, TopPoint and BottomPoint keep their scene settings.
        _adsService = FindObjectOfType<AdsService>();
        if (_adsService != null)
        {
            TopPoint.topAnchor.Set(_adsService.TopBannerField.transform, 0, 0);
            BottomPoint.container = _adsService.BottomBannerField.gameObject;
        }
    }

    private void HelpButtonClicked(HelpType helpType)
    {
        Audio.PlayButtonClick();
        Application.OpenURL(_buttonsActions[helpType]);
    }

    /// <summary>
    /// Shared by the back button and Escape, so both play the click sound before hiding.
    /// </summary>
    private void OnClosed()
    {
        Audio.PlayButtonClick();
        Enabled = false;
        if (Closed != null)
            Closed();
    }

    public void Close()
    {
        OnClosed();
    }
}
