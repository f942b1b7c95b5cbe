/*
 * Base behaviour for toolbox windows. Concrete windows supply WindowType. During Awake this class
 * wires the outer background's press and the close button into events. It also toggles visibility
 * together with a banner-ad refresh, and offers helpers for filling palettes and for shifting
 * layout around the ad banner. The static members (close event, atlas lookup, inventory, active
 * window) are shared by every window, so GetAtlasFunc must be assigned before InitPalette runs.
 */
using System;
using Assets.Scripts.Tools;
using UnityEngine;

public abstract class ToolboxWnd : MonoBehaviour
{
    private static Action s_onCloseButtonClicked;
    private Action<bool> m_onBackgroundPressed;

    public UISprite BackgroundInner;
    public UISprite BackgroundOuter;
    public UIButtonAdv CloseButton;
    public UILabel Label;
    public UISprite TopStrip;

    public abstract Toolbox.WindowType WindowType { get; }

    public event Action<bool> BackgroundPressed
    {
        add { m_onBackgroundPressed += value; }
        remove { m_onBackgroundPressed -= value; }
    }

    /// <summary>
    /// Static, so one subscriber list serves every window, and any window's close button raises it.
    /// </summary>
    public static event Action CloseButtonClicked
    {
        add { s_onCloseButtonClicked += value; }
        remove { s_onCloseButtonClicked -= value; }
    }

    public virtual bool Enabled
    {
        get { return gameObject.activeSelf; }
        set
        {
            // Returning early means banner ads are only re-hidden when visibility actually
            // changes.
            if (gameObject.activeSelf == value) return;
            gameObject.SetActive(value);
            AdsManager.HideAllBannerAds(AdsManager.LastAdPivot == AdPivot.BottomCentered);
        }
    }

    public virtual LocationType LocationType
    {
        get { return LocationType.None; }
    }

    public static Func<ItemStack, UIAtlas> GetAtlasFunc { get; set; }

    public static InventoryPlayer InventoryPlayer { get; set; }

    public static Toolbox.WindowType ActiveWindow { get; set; }

    public static bool IsShowing
    {
        get { return ActiveWindow != Toolbox.WindowType.None; }
    }

    private void OnBackgroundPressed(bool state)
    {
        if (m_onBackgroundPressed != null)
            m_onBackgroundPressed(state);
    }

    private void OnCloseButtonClicked()
    {
        // The click sound plays even when nobody is subscribed.
        Audio.PlayButtonClick();
        if (s_onCloseButtonClicked != null)
            s_onCloseButtonClicked();
    }

    protected virtual void Awake()
    {
        UIEventListener.Get(BackgroundOuter.gameObject).onPress += (o, b) => OnBackgroundPressed(b);
        CloseButton.Clicked += OnCloseButtonClicked;
    }

    protected void InitPalette(ItemStack[] items, Palette palette)
    {
        // Buttons past the end of items, or with a null entry, are cleared. For example, 5 buttons
        // and 3 items clear buttons 3 and 4.
        for (var i = 0; i < palette.ToolButtons.Count; i++)
        {
            var toolBtn = palette.ToolButtons[i];
            if (i > items.Length - 1)
            {
                toolBtn.Clear();
                continue;
            }
            var item = items[i];
            if (item == null)
            {
                toolBtn.Clear();
                continue;
            }
            toolBtn.Init(item, GetAtlasFunc(item), item.StackSize, 1f);
        }
    }

    protected void DestroyAnchors(Transform trans)
    {
        trans.DestroyComponentRecursively<UIAnchor>();
    }

    protected virtual void MakeOffset(ref Vector2 scale, float itemSize, float offset = 0.5f)
    {
        // The shift applies only when the banner is at least as tall as the window. For example,
        // banner 100, window 80 and offset 0.5 lower scale.y by 100 - 40 = 60.
        var bannerHeight = AdsManager.GetBannerHeightInPx(AdBannerType.None)*Tools.NGUIScreenRatio;
        var windowHeight = itemSize + TopStrip.height + Tools.SmallMargin * Tools.NGUIScreenRatio;
        if (bannerHeight >= windowHeight)
            scale.y -= bannerHeight - windowHeight * offset;
    }
}
