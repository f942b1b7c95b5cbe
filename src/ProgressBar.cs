/*
 * A single scene-wide loading overlay with a slider, a percentage label, a title, a cancel button
 * and an ad banner placed relative to that button. Awake keeps the first instance as Instance,
 * destroys later copies and looks up child widgets by name, so those children must exist.
 * SetProgress and SetLabel switch the overlay on by themselves. Cancelling by button or Escape
 * hides it, zeroes Progress and raises CancelButtonClicked. Setting Enabled to false also hides
 * all banner ads.
 */
using System;
using System.Linq;

using Assets.Scripts.Tools;

using UnityEngine;

public class ProgressBar : MonoBehaviour {
    #region Props

    public static ProgressBar Instance {get; private set;}

    public int Progress {get; private set;}

    public virtual bool Enabled {
        get { return gameObject.activeSelf; }
        set {
            gameObject.SetActive(value);
            if (!value) {
                AdsManager.HideAllBannerAds();
            }
        }
    }

    public bool IsProgressVisible {
        set {
            // Sets the fading sprite's NGUI depth: -4 when true and 500 when false. Within a
            // panel, NGUI draws higher depths over lower ones.
            _fading.depth = value ? -4 : 500;
        }
    }

    public string TitleLabel {
        get { return _titleLabel.text; }
        set { _titleLabel.text = value; }
    }

    #endregion

    private UISlider _progressBarSlider;

    private UILabel _percentageLabel;
    private UILabel _titleLabel;
    
    private UIButtonAdv _cancelLoading;
    private UISprite _fading;

    private Camera _camera;


    #region Events

    public event Action CancelButtonClicked;

    #endregion

    #region UnityMethods

    private void Start() {
        transform.ChangeLabelFont();

        this.DelayedStart(ShowAdBanner, 0.5f);
    }

    private void Awake() {
        if (Instance != null)
        {
            // A duplicate destroys its whole GameObject and returns before any field is set, so
            // only the first overlay is wired up.
            Destroy(this.gameObject);
            return;
        }

        Instance = this;

        _progressBarSlider = transform.GetComponentInChildren<UISlider>();
        _percentageLabel = transform.FindChildRecursively("PercentageLabel").GetComponent<UILabel>();
        _titleLabel = transform.FindChildRecursively("TitleLabel").GetComponent<UILabel>();
        _cancelLoading = transform.FindChildRecursively("CancelLoading").GetComponent<UIButtonAdv>();
        _fading = transform.FindChildRecursively("Fading").GetComponent<UISprite>();
        _camera = transform.FindChild("Camera").GetComponent<Camera>();

        IsProgressVisible = true;

        InitLocalization();

        _cancelLoading.Clicked += CancelLoadingButtonOnClick;
        PlayerInput.Instance.EscapePressed += CancelLoadingButtonOnClick;
        _progressBarSlider.value = 0;
    }
 
    #endregion

    #region PublicMembers

    public void InitLocalization() {
        _cancelLoading.Label.text = Language.Get("Common_CANCEL");
    }

    public virtual void SetProgress(int value, string text = null) {
        if (!Enabled) {
            Enabled = true;
        }
        if (!_progressBarSlider.gameObject.activeSelf) {
            _progressBarSlider.gameObject.SetActive(true);
        }
        Progress = value;
        if (!string.IsNullOrEmpty(text)) {
            _titleLabel.text = text;
        }
        // The value is a percent: 45 gives a slider value of 0.45 and the label "45%". No clamping
        // is done here.
        _progressBarSlider.value = value*0.01f;
        _progressBarSlider.ForceUpdate();
        _percentageLabel.text = string.Format("{0}%", value);
    }

    private void CancelLoadingButtonOnClick() {
        // Returns early while a fullscreen ad is displayed or the overlay is already hidden, so a
        // stray Escape does not raise CancelButtonClicked.
        if (AdsManager.IsDisplayingFullscreenAds || !Enabled) { return; }

        Audio.PlayButtonClick();

        Enabled = false;
        Reset();
        OnCancelButtonClicked();
    }

    public void SetLabel(string text) {
        if (!Enabled) {
            Enabled = true;
        }
        _titleLabel.text = text;
        // Label-only mode hides the slider; the next SetProgress turns it back on.
        _progressBarSlider.gameObject.SetActive(false);
    }

    public void Reset() {
        Progress = 0;
    }

    #endregion

    #region ProtectedMembers

    protected virtual void OnCancelButtonClicked() {
        if (CancelButtonClicked != null) {
            CancelButtonClicked();
        }
    }

    #endregion

    #region Tests

    public static void SetTestInstance(ProgressBar instance) {
        Instance = instance;
    }

    #endregion

    #region Private Members

    private void ShowAdBanner() {
        var config = AdsManager.GetConfigByLocation(LocationType.ProgressBar, AdsTypes.Banner);

        if (config == null) { return; }

        // Without a ProgressBar location the banner is a top-centred 320x50 universal banner at
        // (0, 0) that refreshes every 120.
        var location = config.Locations.FirstOrDefault(l => l.LocationType == LocationType.ProgressBar);

        var pivot = AdPivot.TopCentered;
        var type = AdBannerType.UniversalBanner320X50; // default

        float y = 0f, x = 0f;
        var refreshFrequency = 120;
        if (location != null) {
            type = location.BannerType;
            // Location values are percentages. For example, X = 10 on a 1080-wide screen gives x =
            // 108. Y is also divided by 100, but it is scaled by Screen.width.
            x = Screen.width * location.X / 100f;

            var top = location.Y / 100f;
            y = Screen.width * top;
            pivot = location.AdPivot;
            refreshFrequency = location.RefreshFrequency;
            switch (location.Parent) {
                case Parent.None: break;

                case Parent.ProgressBarCancel:
                    // Cancel loading button geometry
                    var cS = (_cancelLoading.Background.height) / Tools.NGUIScreenRatio;
                    // Cancel Y - top and height of button. Ad - bottom and height of banner
                    var cY =  _camera.WorldToScreenPoint(_cancelLoading.Background.transform.position).y + cS/2;
                    // Unity screen Y grows upward and cY is the button's top edge, so aY is the
                    // distance from the top of the screen down to that edge.
                    var aY = Screen.height - cY;

                    // A Y of -200 pins a bottom-centred banner at the button's top edge (y = cY),
                    // and -100 uses aY. Any other Y adds cS*(1+top): for example, Y = 50 gives aY
                    // + 1.5*cS.
                    if (location.Y == -200) {
                        pivot = AdPivot.BottomCentered;
                        y = cY;
                    } else if (location.Y == -100) {                        
                        y = aY;
                    } else {
                        y = aY + cS * (1 + top);
                    }
                    break;
                case Parent.MenuButton:
                case Parent.ChatButton:
                case Parent.Hotbar:
                case Parent.PositionInfo:
                case Parent.Stats:
                    // These parents are only logged, and the banner is still shown with the
                    // coordinates computed so far.
                    Logger.LogError(Logger.LogComponents.ResolutionUi, "Inappropriate parent for this location");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        AdsManager.ShowBannerAd(config, pivot, type, Mathf.FloorToInt(x), Mathf.FloorToInt(y), refreshFrequency);
    }

    #endregion
}
