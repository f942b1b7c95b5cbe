/*
 * Shows and hides the in-game pieces that sit around a banner ad: the remove-ads button and the
 * spacing left for an Appodeal banner. Awake subscribes to the static AdsManager banner events,
 * but only when AdsManager.ShowAds is true, and OnDestroy removes those handlers. When a banner is
 * displayed, the button is enabled and placed beside it, if the StoreManager config allows
 * remove-ads. If that config has not loaded yet, the work waits for ConfigLoaded. The pivot and
 * provider stored by the cover handler decide later button placement and whether CoverChanged is
 * raised on hide.
 */
using System;
using Assets.Scripts.Tools;
using UnityEngine;

public class AdsService : MonoBehaviour
{
  public UIButtonAdv RemoveAdsButton;
  public Camera CurrentCamera;
  public UISprite TopBannerField;
  public UISprite BottomBannerField;

  public event Action RemoveAdsBtnClick;
  public event Action<bool, AdPivot, int> CoverChanged;

  /// <summary>
  /// Holds the single pending ConfigLoaded handler so it can be removed later. Each early banner
  /// display replaces it, so at most one handler waits at a time.
  /// </summary>
  private Action _configLoaded;
  private StoreManager _storeManager;

  private AdPivot _adPivot;
  private AdProvider _adProvider;


  void Awake ()
  {
    _storeManager = StoreManager.Instance;

    // Starts with both anchors at zero and the button disabled, even when ads are off.
    Hide();

    if (AdsManager.ShowAds)
    {
      AdsManager.BannerAdDisplayed += AdsManagerOnBannerAdDisplayed;
      AdsManager.BannerAdHide += AdsManagerOnBannerAdHide;
      AdsManager.ShowBannerCover += OnShowBannerCover;
      RemoveAdsButton.Clicked += OnRemoveAdsBtnClick;  
    }
  }

  void OnDestroy()
  {
    Hide();
    AdsManager.BannerAdDisplayed -= AdsManagerOnBannerAdDisplayed;
    AdsManager.BannerAdHide -= AdsManagerOnBannerAdHide;
    AdsManager.ShowBannerCover -= OnShowBannerCover;   
    if (_configLoaded != null) _storeManager.ConfigLoaded -= _configLoaded;
  }

  private void OnShowBannerCover(AdProvider adProvider, AdPivot adPivot, int height)
  {
    // Stored for every provider, because button placement and hide read these fields later. Only
    // Appodeal gets the offset and the event.
    _adPivot    = adPivot;
    _adProvider = adProvider;

    if (adProvider == AdProvider.Appodeal)
    {
      SetCoverOffset(adPivot, height);
      // Set after SetCoverOffset, so the flag ends true even for the left and right pivots, where
      // SetCoverOffset calls Hide and clears it.
      AdsManager.IsBanneCoverShoven = true;
      if (CoverChanged != null) CoverChanged(true, adPivot, height);
    }
  }

  private void AdsManagerOnBannerAdDisplayed(Vector2 buttonPos)
  {
    if (_storeManager.IsConfigLoaded)
    {
      if (_storeManager.IsRemoveAdsAvailable)
      {
        RemoveAdsButton.Enabled = true;
        // buttonPos is captured now, but _adPivot is read when the delayed call runs 0.01 s later,
        // so a pivot change in between is used.
        this.DelayedStart(() => { ChangeButtonPos(_adPivot, buttonPos); }, 0.01f);
      }
    }
    else
    {
      if (_configLoaded != null) _storeManager.ConfigLoaded -= _configLoaded;
      // The lambda reads _adPivot when ConfigLoaded fires, not when it is subscribed.
      _configLoaded = () => OnStoreConfigLoaded(_adPivot, buttonPos);
      _storeManager.ConfigLoaded += _configLoaded;
    }
  }

  private void OnStoreConfigLoaded(AdPivot adPivot, Vector2 buttonPos)
  {
    // Unsubscribes itself so the handler runs once per pending display.
    _storeManager.ConfigLoaded -= _configLoaded;
    if (_storeManager.IsRemoveAdsAvailable)
    {
      RemoveAdsButton.Enabled = true;
      this.DelayedStart(() => { ChangeButtonPos(adPivot, buttonPos); }, 0.01f);
    }
  }

  /// <summary>
  /// Offsets the banner-edge point by half the button width in screen pixels, so the button's
  /// centre sits inside the banner edge. Example: width 100 NGUI units, NGUIScreenRatio 2, gives 50
  /// px. For TopLeft with buttonPos (300,40), pos becomes (325,40). A pivot not listed leaves pos
  /// at (0,0).
  /// </summary>
  private void ChangeButtonPos(AdPivot adPivot, Vector2 buttonPos)
  {
    Vector2 pos = new Vector2();
    float width = RemoveAdsButton.Background.width / Tools.NGUIScreenRatio;
    switch (adPivot)
    {
      case AdPivot.TopCentered:
        pos = buttonPos + new Vector2(width * 0.5f, 0);
        break;
      case AdPivot.TopLeft:
        pos = buttonPos + new Vector2(width * 0.5f, 0);
        break;
      case AdPivot.BottomCentered:
        pos = buttonPos + new Vector2(width * 0.5f, 0);
        break;
      case AdPivot.BottomLeft:
        pos = buttonPos + new Vector2(width * 0.5f, 0);
        break;
      case AdPivot.TopRight:
        pos = buttonPos - new Vector2(width * 0.5f, 0);
        break;
      case AdPivot.BottomRight:
        pos = buttonPos - new Vector2(width * 0.5f, 0);
        break;
    }

    // The Vector2 becomes a Vector3 with z = 0, so the point is converted at zero distance from
    // the camera.
    RemoveAdsButton.transform.position = CurrentCamera.ScreenToWorldPoint(pos);
  }


  /// <summary>
  /// Converts the banner height from screen pixels to NGUI virtual units before moving an anchor.
  /// Example: 50 px, activeHeight 720, Screen.height 1440 gives ratio 0.5, so the offset is 25. The
  /// int cast truncates any fraction.
  /// </summary>
  void SetCoverOffset(AdPivot pivot, int offset)
  {
    var uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
    var ratio  = (float) uiRoot.activeHeight / Screen.height;
    offset = (int) (offset * ratio);

    switch (pivot)
    {
      case AdPivot.TopCentered:
        TopBannerField.bottomAnchor.absolute = -offset;
        break;
      case AdPivot.BottomCentered:
        BottomBannerField.topAnchor.absolute = +offset;
        break;
      case AdPivot.TopLeft:
        // Only the centred pivots reserve space. Every other pivot resets both anchors and
        // disables the button through Hide.
        Hide();
        break;
      case AdPivot.TopRight:
        Hide();
        break;
      default:
        Hide();
        break;
    }
  }

  private void AdsManagerOnBannerAdHide(bool hideCover)
  {
    // With hideCover false, the anchors and the cover flag stay as they are; only the button is
    // disabled.
    Hide(hideCover);
    if (_adProvider == AdProvider.Appodeal)
    {
      if (hideCover && CoverChanged != null)
        CoverChanged(false, AdPivot.TopCentered, 0);
    }
  }

  private void Hide(bool hideCover = true)
  {
    if (hideCover)
    {
      AdsManager.IsBanneCoverShoven        = false;
      TopBannerField.bottomAnchor.absolute = 0;
      BottomBannerField.topAnchor.absolute = 0;
    }
    RemoveAdsButton.Enabled = false;
  }

  protected virtual void OnRemoveAdsBtnClick()
  {
    Audio.PlayButtonClick();
    if (RemoveAdsBtnClick != null) RemoveAdsBtnClick();
  }
}
