/*
 * Shows the free-coins store window. It lists free-coins offers from the store manager, keeps the
 * coin label in step with the account, and runs the claim flow for each offer. A click dims the
 * window and disables its buttons through a delayed loader coroutine. The offer is then either
 * asked for coins directly or first gets text from a lazily created input window. A gain event
 * rebuilds the list. A failure shows a message window or reopens the input window; closing these
 * unlocks the UI. Coin and gain events are hooked in OnEnable, and Escape and banner events in the
 * Enabled setter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Tools;
using UnityEngine;
using Random = System.Random;
using Assets.Scripts.Enums;

public class FreeCoinsWnd : MonoBehaviour
{
    // set in inspector
    public UIButtonAdv BackButton;
    public UITable ContentContainer;
    public UIScrollView ScrollView;
    public UILabel CoinsLabel;
    public UILabel TitleLabel;
    public FreeCoinsItemView FreeCoinsItemView;
    public TweenColor FadeSprite;
    public UIWidget Widget;
    public MessageWnd MessageWndPrefab;
    public InputWnd InputWndPrefab;
    public Loader LoaderPrefab;
    public UIPanel ClippingPanel;
    public UISprite TopAnchor;
    public UIAnchor BottomAnchor;

    private StoreManager _storeManager;
    private Account _account;
    /// <summary>
    /// These are the tween endpoints captured in Awake. SetFadeSpriteState swaps them to fade in
    /// either direction and changes only the alpha of _fadeTo.
    /// </summary>
    private Color _fadeFrom;
    private Color _fadeTo;
    private MessageWnd _messageWnd;
    private InputWnd _inputWnd;
    private Loader _loader;
    private AdsService _adsService;

    /// <summary>
    /// Holds the lambda last attached to InputWnd.Closed, so OnInputWndClosed can detach that exact
    /// delegate. Each new subscription overwrites it.
    /// </summary>
    private Action<DefaultWnd.Result, string> _inputWndClosed;

    public event Action Closed;
    /// <summary>
    /// A static copy of the last value given to Enabled, readable without an instance.
    /// </summary>
    public static bool IsShowing { get; private set; }
    

    void Awake()
    {
        _storeManager = StoreManager.Instance;
        _account = Account.Instance;

        CoinsLabel.text = _account.Coins.ToString();

        BackButton.Clicked += OnClosed;
        _fadeTo = FadeSprite.to;
        _fadeFrom = FadeSprite.from;

        BackButton.Label.text = Language.Get("HelpWnd_BACK");
        TitleLabel.text = Language.Get("Store_FreeTitle");

        _adsService = FindObjectOfType<AdsService>();

        // When an AdsService is in the scene, the top sprite is anchored to the top banner field
        // with offsets -5 and -69. The bottom anchor's container becomes the bottom banner field.
        if (_adsService)
        {
            TopAnchor.topAnchor.Set(_adsService.TopBannerField.transform, 0f, -5f);
            TopAnchor.bottomAnchor.Set(_adsService.TopBannerField.transform, 0f, -69f);

            BottomAnchor.container = _adsService.BottomBannerField.gameObject;
        }

        ChangeFontParams();
    }

    void OnEnable()
    {
        _account.CoinsValueChanged += OnCoinsValueChanged;
        FreeCoinsManager.Instance.CoinsGained += OnItemCoinsGained;
        FreeCoinsManager.Instance.CoinsGainFailed += OnCoinsGainFailed;
    }

    void OnDisable()
    {
        _account.CoinsValueChanged -= OnCoinsValueChanged;
        FreeCoinsManager.Instance.CoinsGained -= OnItemCoinsGained;
        FreeCoinsManager.Instance.CoinsGainFailed -= OnCoinsGainFailed;
    }

    /// <summary>
    /// Created from the prefab on first access, placed under this window's parent with unit scale
    /// and hidden, then reused.
    /// </summary>
    private MessageWnd MessageWnd
    {
        get
        {
            if (_messageWnd == null)
            {
                _messageWnd = Instantiate(MessageWndPrefab);
                _messageWnd.transform.parent = transform.parent;
                _messageWnd.transform.localScale = (Vector3.one);
                _messageWnd.Enabled = false;
            }
            return _messageWnd;
        }
    }

    /// <summary>
    /// Created on first access the same way as MessageWnd and reused afterwards.
    /// </summary>
    private InputWnd InputWnd
    {
        get
        {
            if (_inputWnd == null)
            {
                _inputWnd = Instantiate(InputWndPrefab);
                _inputWnd.transform.parent = transform.parent;
                _inputWnd.transform.localScale = (Vector3.one);
                _inputWnd.Enabled = false;
            }
            return _inputWnd;
        }
    }

    public Loader Loader
    {
        // Spawned as a child of this window on first access and cached after that.
        get { return _loader ?? (_loader = NGUITools.AddChild(gameObject, LoaderPrefab.gameObject).GetComponent<Loader>()); }
    }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        // True activates the window and subscribes to Escape and banner-cover changes. False
        // deactivates it and unsubscribes both.
        set
        {
            IsShowing = value;
            gameObject.SetActive(value);

            if (value)
            {
                PlayerInput.Instance.EscapePressed += OnClosed;
                if (_adsService)
                    _adsService.CoverChanged += OnBannerCoverChanged;
            }
            else
            {
                PlayerInput.Instance.EscapePressed -= OnClosed;
                if (_adsService)
                    _adsService.CoverChanged -= OnBannerCoverChanged;
            }
        }
    }

    public void Show()
    {
        Enabled = true;
        // Activates the window before building the list. Building may be postponed until the store
        // is ready.
        InitItems();
    }
    
    private void InitItems()
    {
        // If the store isn't initialized, InitItems subscribes itself to MarketUpdated and runs
        // again on the next update. The unsubscribe below makes that a one-shot and removes a
        // pending subscription when InitItems is called directly.
        if (!_storeManager.IsInitialized)
        {
            _storeManager.MarketUpdated += InitItems;
            return;
        }

        _storeManager.MarketUpdated -= InitItems;

        // The coroutine runs on Immortal.Instance, not on this window, so deactivating this object
        // doesn't stop it.
        Immortal.Instance.StartCoroutine(AddItems());
    }

    /// <summary>
    /// Rebuilds the list in two delayed steps. The first destroys the old views and adds a view for
    /// each eligible offer. After another short wait, the second reapplies the banner layout,
    /// repositions the table, resets scrolling and unlocks the UI. Each step logs its own
    /// exceptions, so a failure in the first still lets the second run.
    /// </summary>
    private IEnumerator AddItems()
    {
        yield return new WaitForSeconds(0.01f);
        try
        {
            ClearItems();

            foreach (var item in _storeManager.AllItems())
            {
                var freeItem = item.Value as FreeCoinsItem;
                // Only FreeCoinsItem instances of type FreeCoinsItem are listed. Non-consumable
                // ones are skipped once bought or when CanBeShowen returns false; consumable ones
                // skip both checks.
                if (freeItem == null || freeItem.Type != StoreItemType.FreeCoinsItem)
                    continue;

                if (!freeItem.Consumable)
                {
                    if (_account.IsItemAlreadyBought(freeItem.Id))
                        continue;

                    if (!freeItem.CanBeShowen())
                        continue;
                }

                freeItem.UpdateInfo();

                var view = NGUITools.AddChild(ContentContainer.gameObject, FreeCoinsItemView.gameObject)
                    .GetComponent<FreeCoinsItemView>();

                view.Init(freeItem);
                view.Clicked += OnItemClicked;
            }
        }
        catch (Exception ex)
        {
            Logger.Log(Logger.LogComponents.Game, "Can`t add items in FreeCoins shop " + ex);
        }

        yield return new WaitForSeconds(0.01f);
        try
        {
            // Called with fixed arguments to re-anchor the clipping panel to the current banner
            // state.
            OnBannerCoverChanged(AdsManager.IsBanneCoverShoven, AdPivot.TopCentered, 0);
            ContentContainer.Reposition();
            ScrollView.ResetPosition();
            // This also re-enables the buttons that SetLoaderState(true) disabled when a claim
            // started.
            Immortal.Instance.StartCoroutine(SetLoaderState(false));
        }
        catch (Exception ex)
        {
            Logger.Log(Logger.LogComponents.Game, "Can`t reposition items in FreeCoins shop " + ex);
        }
    }

    private void ClearItems()
    {
        foreach (var item in ContentContainer.GetChildList())
        {
            Destroy(item.gameObject);
        }
   }

    /// <summary>
    /// After 0.01 s it does four things. It shows the spinner only when state and showSpinner are
    /// both true. It fades the dim sprite in for true and out for false. It schedules action for
    /// the fade duration plus 0.1 s. It sets the button colliders to the opposite of state. For
    /// example, SetLoaderState(true, showSpinner: false) dims and locks the window with no spinner.
    /// </summary>
    private IEnumerator SetLoaderState(bool state, bool withFade = true, Action action = null, bool showSpinner = true)
    {
        yield return new WaitForSeconds(0.01f);
        try
        {
            if (Loader != null)
            {
                Loader.Enabled = state && showSpinner;
            }

            if (withFade)
            {
                SetFadeSpriteState(state);
            }

            if (action != null)
            {
                this.DelayedStart(action, FadeSprite.duration + 0.1f);
            }

            SetButtonsState(!state);
        }

        catch (Exception)
        {
            Logger.Log(Logger.LogComponents.Game, "Failed to set fade sprite Free Coins Wnd");
        }
    }

    private void SetFadeSpriteState(bool state, float alpha = 0.4f)
    {
        // Only the alpha is replaced, 0.4 by default. Both branches swap the endpoints on the same
        // tween and replay it from the start.
        _fadeTo = new Color(_fadeTo.r, _fadeTo.g, _fadeTo.b, alpha);

        if(state)
        {
            FadeSprite.to = _fadeTo;
            FadeSprite.from = _fadeFrom;

            FadeSprite.ResetToBeginning();
            FadeSprite.Play(true);  
        }

        else
        {
            FadeSprite.to = _fadeFrom;
            FadeSprite.from = _fadeTo;

            FadeSprite.ResetToBeginning();
            FadeSprite.Play(true);      
        }
    }

    private void SetButtonsState(bool state)
    {
        // Toggles the Widget collider and the first BoxCollider found under each list child. Other
        // colliders inside a view keep their state.
        Widget.GetComponent<Collider>().enabled = state;

        foreach (var item in ContentContainer.GetChildList())
        {
            var collider = item.GetComponentInChildren<BoxCollider>();
            if (collider != null)
            {
                collider.enabled = state;
            }
        }
    }

    private void ActiveUserAction()
    {
        Multiplayer.Instance.IsUserActive = true;
    }

    private void OnItemClicked(FreeCoinsItem item)
    {
        if (item != null)
        {
            Audio.PlayButtonClick();
            ActiveUserAction();

            // The spinner is hidden when an input window will open, so only the dim and the button
            // lock apply while the user types.
            Immortal.Instance.StartCoroutine(SetLoaderState(true, showSpinner: !item.ShowInputWnd));

            if (!item.ShowInputWnd)
            {
                item.GetFreeCoins();
            }
            else
            {
                InputWnd.Show(item.GetInputWndMessage(), null, 1);
                // Assigning the lambda to _inputWndClosed in the same expression lets
                // OnInputWndClosed remove it later. The captured item ties the answer to the offer
                // that was clicked.
                InputWnd.Closed += _inputWndClosed = (res, text) => OnInputWndClosed(res, text, item);
            }
        }
    }

    private void OnInputWndClosed(DefaultWnd.Result result, string text, FreeCoinsItem item)
    {
        // Detached first, so the next Show attaches a single fresh handler.
        InputWnd.Closed -= _inputWndClosed;

        switch (result)
        {
            // The right button rebuilds the list and unlocks the UI. The left button passes the
            // typed text to the item and keeps the UI locked, now with the spinner, until a gain
            // or failure event arrives.
            case DefaultWnd.Result.RightButton:
                InitItems();
                Immortal.Instance.StartCoroutine(SetLoaderState(false));
                break;
            case DefaultWnd.Result.LeftButton:
                Immortal.Instance.StartCoroutine(SetLoaderState(true));
                item.GetFreeCoins(text);
                break;
        }
    }

    private void OnItemCoinsGained(FreeCoinsItem item)
    {
        ActiveUserAction();
        InitItems();
        Immortal.Instance.StartCoroutine(SetLoaderState(false));
    }

    private void OnCoinsGainFailed(FreeCoinsManager.CoinsGainFailedReason reason)
    {
        ActiveUserAction();

        string title = null, message = null;

        // Locks the window without a spinner before any dialog. The branches below either show a
        // dialog whose closing unlocks it, or unlock it directly when there is nothing to show.
        Immortal.Instance.StartCoroutine(SetLoaderState(true, showSpinner: false));

        switch (reason)
        {
            case FreeCoinsManager.CoinsGainFailedReason.NoRewardedAds:
                title = LangResources.Store.RewardedVideoPorblemTitle;
                message = LangResources.Store.TryAgainLater;
                break;
            // The tweet and follow check failures reopen the input window with the text entered
            // last time, bound to the manager's current item. When there is no current item, the
            // method returns without showing anything.
            case FreeCoinsManager.CoinsGainFailedReason.CheckTweetProblem:
                if (FreeCoinsManager.Instance.CurrentItem != null)
                {
                    InputWnd.Show(LangResources.Store.CheckTweetFailedMessage, null, 1);
                    InputWnd.SetPrevText();
                    InputWnd.Closed += _inputWndClosed = (res, text) => OnInputWndClosed(res, text, FreeCoinsManager.Instance.CurrentItem);
                }
                return;
            case FreeCoinsManager.CoinsGainFailedReason.CheckTwitterFollowProblem:
                if (FreeCoinsManager.Instance.CurrentItem != null)
                {
                    InputWnd.Show(LangResources.Store.CheckTwitterFollowFailedMessage, null, 1);
                    InputWnd.SetPrevText();
                    InputWnd.Closed += _inputWndClosed = (res, text) => OnInputWndClosed(res, text, FreeCoinsManager.Instance.CurrentItem);
                }
                return;
            case FreeCoinsManager.CoinsGainFailedReason.ProblemToVisitWebSite:
                message = LangResources.Store.TryAgainLater;
                break;
        }

        // Reasons not handled above leave both texts null, and the UI is unlocked with no dialog.
        // ProblemToVisitWebSite shows a message with no title.
        if (string.IsNullOrEmpty(message) && string.IsNullOrEmpty(title))
        {
            Immortal.Instance.StartCoroutine(SetLoaderState(false));
            return;
        }

        MessageWnd.Show(title, message);
        // Removing before adding keeps a single OnDialogClosed subscription on the reused message
        // window.
        MessageWnd.Closed -= OnDialogClosed;
        MessageWnd.Closed += OnDialogClosed;
    }

    private void OnDialogClosed(DefaultWnd.Result result)
    {
        Immortal.Instance.StartCoroutine(SetLoaderState(false));
    }

    private void OnCoinsValueChanged(int count)
    {
        CoinsLabel.text = count.ToString();
    }
    
    /// <summary>
    /// Shared by the Back button and Escape. It hides the window before notifying the Closed
    /// listeners.
    /// </summary>
    private void OnClosed()
    {
        Enabled = false;

        if (Closed != null)
            Closed();
    }

    private void OnBannerCoverChanged(bool isShoven, AdPivot adPivot, int height)
    {
        // Re-anchors the clipping panel 0.05 s after the banner cover changes.
        this.DelayedStart(() => ClippingPanel.ResetAndUpdateAnchors(), 0.05f);
    }

    private void ChangeFontParams()
    {
    }
}
