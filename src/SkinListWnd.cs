/*
 * Drives the skin shop window. It lists the available skins of the pack chosen in the drop-down,
 * lets the player select unlocked skins, and opens preview and purchase popups for locked skins
 * and packs, while keeping the coin balance current. Show turns the window on through the Enabled
 * setter, which subscribes every button, account, store, ad and input handler on enable and
 * removes them on disable. If the store manager is not initialized yet, Show displays the loader,
 * restores purchases once the config is loaded, and waits for MarketUpdated before selecting the
 * pending pack. Popups are created lazily by the properties and placed next to this window, and
 * their close events lead back to SetButtonsState so input returns to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Enums;
using Valdavio;
using UnityEngine;

public class SkinListWnd : MonoBehaviour 
{
    private Account _account;
    private StoreWnd _coinsStoreWnd;
    private FreeCoinsWnd _freeCoinsWnd;
    private DialogWnd _dialogWnd;
    /// <summary>
    /// Views of the current grid, keyed by skin Index rather than by list position; ShowSkins
    /// rebuilds it, and it is used to deselect and refresh views.
    /// </summary>
    private readonly Dictionary<int, SkinItemView> _skinsViews = new Dictionary<int, SkinItemView>();

    /// <summary>
    /// Endpoints of the fade tween, captured in Awake before any change; SetFadeSpriteState swaps
    /// them to fade in or out and only rewrites the alpha of _fadeTo.
    /// </summary>
    private Color _fadeFrom;
    private Color _fadeTo;

    private SkinPreviewWnd _skinPreviewWnd;
    private BuyItemWnd _storeItemPreviewWnd;
    private StoreManager _storeManager;
	private Loader _loader;

	public UIButtonAdv BackButton;
	public UIButtonAdv BuySkinPackBtn;
	public UILabel CoinsCount;
	public StoreWnd CoinsStoreWndPrefab;
    public FreeCoinsWnd FreeCoinsWndPrefab;
    public DialogWnd DialogWndPrefab;
	public TweenColor FadeSprite;
	public UIButtonAdv MoreCoinsButton;
	public SkinItemView SkinItem;
	public SkinPackDropDownMenu SkinPackDropDownMenu;
    public SkinPreviewWnd SkinPreviewWndPrefab;
    public UIGrid SkinsContainer;
    public BuyItemWnd StoreItemPreviewPrefab;
	public Loader LoaderPrefab;
	public Transform FreeGroup;
	public UILabel FreeLabel;
	public UIScrollView UiScrollView;
	public UILabel NameLabel;
	public GameObject CoinsGo;

    public event Action<bool> Closed;
    public UIWidget TopAnchor;
    public UIAnchor BottomAnchor;

    private AdsService _adsService;

    /// <summary>
    /// Creates the coins store next to this window on first use; when it closes, this window is
    /// shown again on _selectedSkinPack, so a pack must have been selected before the store is
    /// opened.
    /// </summary>
    public StoreWnd CoinsStoreWnd
    {
        get
        {
            if (_coinsStoreWnd == null)
            {
                _coinsStoreWnd = Instantiate(CoinsStoreWndPrefab);
                _coinsStoreWnd.transform.parent = transform.parent;
                _coinsStoreWnd.transform.localScale = Vector3.one;
                _coinsStoreWnd.Closed += inGame => CoinsStoreWndOnClosed();
                _coinsStoreWnd.Closed += inGame => Audio.PlaySounds();
            }
            return _coinsStoreWnd;
        }
    }

    /// <summary>
    /// Created lazily like the coins store, and its close handler likewise reopens this window on
    /// the last selected pack.
    /// </summary>
    public FreeCoinsWnd FreeCoinsWnd
    {
        get
        {
            if (_freeCoinsWnd == null)
            {
                _freeCoinsWnd = Instantiate(FreeCoinsWndPrefab);
                _freeCoinsWnd.transform.parent = transform.parent;
                _freeCoinsWnd.transform.localScale = Vector3.one;
                _freeCoinsWnd.Closed += FreeCoinsWndClosed;
                _freeCoinsWnd.Closed += Audio.PlayButtonClick;
            }
            return _freeCoinsWnd;
        }
    }

    public SkinPreviewWnd SkinPreviewWnd
    {
        get
        {
            if (_skinPreviewWnd == null)
            {
                _skinPreviewWnd = Instantiate(SkinPreviewWndPrefab);
                _skinPreviewWnd.transform.parent = transform.parent;
                _skinPreviewWnd.transform.localScale = Vector3.one;
                // Closing the skin preview turns list input back on.
                _skinPreviewWnd.Closed += OnSkinPreviewClosed;
            }
            return _skinPreviewWnd;
        }
    }

    public BuyItemWnd StoreItemPreviewWnd
    {
        get
        {
            if (_storeItemPreviewWnd == null)
            {
                _storeItemPreviewWnd = Instantiate(StoreItemPreviewPrefab);
                _storeItemPreviewWnd.transform.parent = transform.parent;
                _storeItemPreviewWnd.transform.localScale = Vector3.one;
                // The buy popup reports back in two ways: Closed restores input, and
                // DialogBuyPressed leads to the coin windows.
                _storeItemPreviewWnd.Closed += OnStoreItemPreviewWndClosed;
                _storeItemPreviewWnd.DialogBuyPressed += OnDialogBuyPressed;
            }
            return _storeItemPreviewWnd;
        }
    }

	public Loader Loader
	{
		get
		{
			if (_loader == null)
			{
				// The loader is added as a child of this window, unlike the popups, which are
				// parented beside it.
				_loader = NGUITools.AddChild(gameObject, LoaderPrefab.gameObject).GetComponent<Loader>();
			}
			return _loader;
		}
	}

    /// <summary>
    /// No events are wired here; OnUpdateAvailable adds its Closed handler for each dialog it shows
    /// and removes it again in that handler.
    /// </summary>
    private DialogWnd DialogWnd
    {
        get
        {
            if (_dialogWnd == null)
            {
                _dialogWnd = Instantiate(DialogWndPrefab);
                _dialogWnd.transform.parent = transform.parent;
                _dialogWnd.transform.localScale = Vector3.one;
                _dialogWnd.transform.localPosition = Vector3.one;
            }
            return _dialogWnd;
        }
    }

    /// <summary>
    /// Static, so it reports whether a skin list is showing without a reference to one; only the
    /// Enabled setter changes it.
    /// </summary>
    public static bool IsShowing { get; private set; }
	public bool Enabled
	{
		get
		{
			return gameObject.activeSelf;
		}
		// On every call, on or off, the setter refreshes the coin label, hides both popups
		// (creating them if needed) and hides the loader, which turns input back on. Each true
		// adds every handler again, so calls must alternate between true and false.
		private set
		{
			IsShowing = value;
			gameObject.SetActive(value);
			CoinsCount.text = Account.Instance.Coins.ToString();

			SkinPreviewWnd.Enabled = false;
			StoreItemPreviewWnd.Enabled = false;
			SkinPackDropDownMenu.SetEnabled(value);

			SetLoaderState(false);
			if (value)
			{
				BackButton.Clicked += OnBackButtonOnClicked;
				SkinPackDropDownMenu.ItemSelected += OnSkinPackItemSelected;
				BuySkinPackBtn.Clicked += OnBuySkinPackBtnClicked;
				MoreCoinsButton.Clicked += MoreCoinsBtnClicked;

				_account.CoinsValueChanged += OnCoinsValueChanged;
				_account.SkinUnlocked += OnSkinUnlocked;
				_account.SkinPackUnlocked += OnSkinPackUnlocked;

				_storeManager.PurchaseFailed += OnPurchaseFailed;
				_storeManager.UpdateAvailable += OnUpdateAvailable;
				SkinPackDropDownMenu.HideDropDown();
			    if (_adsService)
			        _adsService.CoverChanged += OnBannerCoverChanged;
			    // Applies the banner cover state current at enable time, so the grid scale is
			    // correct before any CoverChanged event.
			    OnBannerCoverChanged(AdsManager.IsBanneCoverShoven, AdPivot.TopCentered, 0);
			}
			else
			{
				BackButton.Clicked -= OnBackButtonOnClicked;
				SkinPackDropDownMenu.ItemSelected -= OnSkinPackItemSelected;
				BuySkinPackBtn.Clicked -= OnBuySkinPackBtnClicked;
				MoreCoinsButton.Clicked -= MoreCoinsBtnClicked;

				_account.CoinsValueChanged -= OnCoinsValueChanged;
				_account.SkinUnlocked -= OnSkinUnlocked;
				_account.SkinPackUnlocked -= OnSkinPackUnlocked;

				_storeManager.PurchaseFailed -= OnPurchaseFailed;
				// MarketUpdated is only subscribed by Show while the store is uninitialized;
				// removing it here keeps a late market update from selecting a pack after the
				// window closed.
				_storeManager.MarketUpdated -= OnMarketUpdated;
				_storeManager.UpdateAvailable -= OnUpdateAvailable;
			    if (_adsService)
			        _adsService.CoverChanged -= OnBannerCoverChanged;
			}
            

		    if (value)
		    {
		        PlayerInput.Instance.EscapePressed += OnBackButtonOnClicked;
		    }
		    else
		    {
		        PlayerInput.Instance.EscapePressed -= OnBackButtonOnClicked;
		    }

            // The coin display and the drop-down are forced visible on both enable and disable.
            CoinsGo.SetActive(true);
			SkinPackDropDownMenu.SetVisible(true);
		}
	}

	/// <summary>
	/// Saved skin index within the saved pack; ShowSkins compares it with the loop position in the
	/// pack's skin list.
	/// </summary>
	private int SelectedSkinId
	{
		get { return SkinHelper.GetCurrentSkinIndx();}
	}

	private bool _inGame;
	/// <summary>
	/// Pack to select once the deferred market update arrives.
	/// </summary>
	private string _pendingSkinPackId = string.Empty;
	/// <summary>
	/// Kept while the player leaves to buy coins, so ShowSelectedItem can reopen the preview for
	/// this item when the window is shown again; back and the more-coins button clear it.
	/// </summary>
	private StoreItem _lastClickedStoreItem;
	/// <summary>
	/// Read by the coin windows' close handlers to reopen on the same pack.
	/// </summary>
	private SkinPack _selectedSkinPack;
	private Vector3 _selectedItemPosition = Vector3.zero;

	/// <summary>
	/// Установка состояния для вью попапа (при захождении в попап или выхода с него)
	/// </summary>
	/// <param name="state">True - вошли в попап, False - вышли.</param>
	/// <param name="inGame">Находимся ли в игре в данный момент</param>
	public void SetEnabledState(bool state, bool inGame = false)
	{
		Enabled = state;
		_inGame = inGame;
	}

	private UISprite _background;
	private UITablePositioned _buttonsTable;
	public void SetButtonsState(bool state)
	{
		// Toggles the colliders of the background, every button and each skin cell, which must
		// carry a BoxCollider; the fade runs the opposite way, darkening while input is off.
		_background.GetComponent<Collider>().enabled = state;
		BuySkinPackBtn.Collider.enabled = state;
		SkinPackDropDownMenu.SetButtonsState(state);
		MoreCoinsButton.Collider.enabled = state;
		
		BackButton.Collider.enabled = state;

		foreach (var skinTransform in SkinsContainer.GetChildList())
		{
			skinTransform.GetComponent<BoxCollider>().enabled = state;
		}

		SetFadeSpriteState(!state);
	}

	/// <summary>
	/// Отображение магазина в определенном состоянии
	/// </summary>
	/// <param name="skinPackId">Id набора скинов, на котором должен открыться магазин.</param>
	/// <param name="inGame">Находимся ли мы в игре в данный момент?</param>
	public void Show(string skinPackId = "", bool inGame = false)
	{
		SetEnabledState(true, inGame);
	    // Selection needs store data, so when the manager is not ready it is deferred to
	    // OnMarketUpdated behind the loader.
	    if (_storeManager.IsInitialized)
	    {
            ShowSelectedItem(skinPackId);
        }
		else
		{
			_pendingSkinPackId = skinPackId;
			_storeManager.MarketUpdated += OnMarketUpdated;
			SetLoaderState(true);
			RestorePurchases();
		}
	}

	private void RestorePurchases()
	{
		// Purchases are restored only after the store config is loaded; OnConfigLoaded removes
		// itself, so a wait starts the restore once.
		if (_storeManager.IsConfigLoaded)
		{
			OnConfigLoaded();
		}
		else
		{
			_storeManager.ConfigLoaded += OnConfigLoaded;
		}
	}

	private void OnConfigLoaded()
	{
		_storeManager.ConfigLoaded -= OnConfigLoaded;
		_storeManager.RestorePurchaseCoroutine();
	}

	/// <summary>
	/// Закрыть магазин.
	/// </summary>
	public void Close()
	{
		Enabled = false;
		OnClosed();
	}

	private void OnMarketUpdated()
	{
		// One-shot handler: it unsubscribes first, so later market updates do not reselect the
		// pack.
		_storeManager.MarketUpdated -= OnMarketUpdated;
		SetLoaderState(false);
		// Guards against a null id, since ShowSelectedItem compares the id to the empty string to
		// choose the saved pack.
		ShowSelectedItem(_pendingSkinPackId ?? string.Empty);
	}

	private void OnBackButtonOnClicked()
	{
		_lastClickedStoreItem = null;
		Close();
	}

	private void OnPurchaseFailed(StoreManager.FailedReason reason, object parameter)
	{
		// Input is turned off before the switch; the NotEnoughCoins popup's close or buy handlers
		// turn it back on. The parameter is formatted as the number of coins needed.
		SetButtonsState(false);

		switch (reason)
		{
			case StoreManager.FailedReason.NotEnoughCoins:
				StoreItemPreviewWnd.Init(
					LangResources.Store.NotEnoughCoinsTitle,
					String.Format(LangResources.Store.NeedXCoins, Convert.ToInt32(parameter)),
					"coins3",
					BuyItemWnd.DialogType.MoreCoins);
				StoreItemPreviewWnd.Enabled = true;
				break;

			default:
				/* ignore */
				break;
		}
	}

	private void OnBuySkinPackBtnClicked()
	{
		SkinPackDropDownMenu.HideDropDown();
		// Looks up the store item by the selected pack's Id; when there is none, no popup opens
		// and input is unchanged.
		_lastClickedStoreItem = _storeManager.GetItem(SkinPackDropDownMenu.SelectedItem.SkinPack.Id);
		if ( !_lastClickedStoreItem.IsNull() )
		{
			StoreItemPreviewWnd.Init( _lastClickedStoreItem );
			StoreItemPreviewWnd.Enabled = true;
			SetButtonsState(false);
            Valdavio.Logger.Log( Valdavio.Logger.LogComponents.SkinListWnd, "OnBuySkinPackBtnClicked " + _lastClickedStoreItem.Name);
		}

	    ActiveUserAction();
	}

    private void OnUpdateAvailable(sbyte errorId = 0, string clientVersion = "")
    {
        var download = Language.Get("MainMenu_DOWNLOAD");
        var cancel = Language.Get("Common_CANCEL");
        var title = Language.Get("MainMenu_UPDATE_AVAILABLE");

        var idx = (int) errorId;
        // Only errorId -2 is handled; a non-empty clientVersion replaces the default
        // critical-update text.
        switch (idx)
        {
            case -2:
                DialogWnd.Closed += CriticalUpdateGameOnClosed;
                DialogWnd.Show(title, string.IsNullOrEmpty(clientVersion) ? LangResources.Messages.CriticalUpdateAvailable : clientVersion, download, cancel);
                break;
        }
    }

    private void CriticalUpdateGameOnClosed(DefaultWnd.Result btn)
    {
        DialogWnd.Closed -= CriticalUpdateGameOnClosed;

        // The left button opens the store page; with either button this window closes afterwards.
        if (btn == DefaultWnd.Result.LeftButton)
            Application.OpenURL("market://details?id=com.example.skinsgame");

        Close();
    }
	
	private void MoreCoinsBtnClicked()
	{
	    // The coins store is preferred over free coins; when neither is available, the method
	    // returns without hiding the window.
	    if (_storeManager.IsCoinsStoreAvailable)
	    {
	        CoinsStoreWnd.SetEnableState(true, false, StoreItemType.None);
	    }
        else if (_storeManager.IsFreeCoinsStoreAvailable)
	    {
	        FreeCoinsWnd.Show();
	    }
	    else return;

	    // Clears the remembered item so that returning from the coin window opens no preview; the
	    // coin window's close handler calls Show again.
	    _lastClickedStoreItem = null;
		Enabled = false;
	    ActiveUserAction();
	}

    /// <summary>
    /// Показать выбранный скин.
    /// </summary>
    /// <param name="skinPackId">Id набора скинов.</param>
    private void ShowSelectedItem(string skinPackId = "")
    {
		SkinPackSet.UpdateSkins();
		
		// An empty id selects the pack that holds the saved skin; otherwise the pack with the
		// given id.
		if (skinPackId == string.Empty)
		{
			SkinPackDropDownMenu.SetSelectedItemIndex(SkinHelper.GetCurrentSkinPackIndx());
		}
		else
		{
			SkinPackDropDownMenu.SetSelectedItem(skinPackId);
		}

		// After returning from a coin purchase, this reopens the preview for the item that needed
		// the coins: a skin opens the skin preview in the selected pack, and any other item opens
		// the buy popup.
		if (_lastClickedStoreItem != null)
		{
			if (_lastClickedStoreItem.Type == StoreItemType.Skin)
			{
				var skinPack = SkinPackDropDownMenu.SelectedItem.SkinPack;
				var skinIndx = skinPack.GetSkinIndx(_lastClickedStoreItem.Id);

				if (skinIndx > 0)
				{
					SkinPreviewWnd.Init(skinIndx, SkinPackDropDownMenu.SelectedIndex);
					SkinPreviewWnd.Enabled = true;
					SetButtonsState(false);
				}
			}
			else
			{
				StoreItemPreviewWnd.Init(_lastClickedStoreItem);
				StoreItemPreviewWnd.Enabled = true;
				SetButtonsState(false);
			}
		}
	}

	private void ShowSkins(SkinPack skinPack)
	{
		// Rebuilds the grid from scratch. Only skins with IsAvailable get a view, so grid slots
		// can differ from list indices. A view is marked selected only when its list position
		// equals the saved skin index and the shown pack is the saved pack.
		_skinsViews.Clear();
		
		var needSetToCurrent = false;
		ClearGrid(SkinsContainer);

		for (var i = 0; i < skinPack.Skins.Count; i++)
		{
			var skin = skinPack.Skins[i];

			if (!skin.IsAvailable)
			{
				continue;
			}

			var skinItemView = NGUITools.AddChild(SkinsContainer.gameObject, SkinItem.gameObject).GetComponent<SkinItemView>();
			skinItemView.Init(skin, skinPack);
			skinItemView.Clicked += OnSkinItemSelected;

			var isSelected = i == SelectedSkinId &&
				SkinPackDropDownMenu.SelectedIndex == SkinHelper.GetCurrentSkinPackIndx();
            
			skinItemView.IsSelected = isSelected;
			_skinsViews.Add(skin.Index, skinItemView);

			// Layout is refreshed after each add, so the selected view's world position read below
			// is its final grid slot.
			UiScrollView.ResetPosition();
			SkinsContainer.Reposition();

			if (!isSelected)
				continue;

			needSetToCurrent = true;
			_selectedItemPosition = skinItemView.gameObject.transform.position;
		}
		
		CalculateDiscount(skinPack);
		
		if (needSetToCurrent)
		{
			// Scrolls to the selected skin through SetToCurrent after a 0.1 second delay.
			this.DelayedStart(SetToCurrent, 0.1f);
		}
	}

	private void OnSkinPackItemSelected(SkinPackItemView selectedSkinPackItem)
	{
		// The buy button shows only for locked packs; the surrounding table is repositioned to fit
		// the change.
		BuySkinPackBtn.Enabled = !selectedSkinPackItem.SkinPack.IsUnlocked;
		_buttonsTable = BuySkinPackBtn.GetComponentInParent<UITablePositioned>();
		if (_buttonsTable)
		{
			_buttonsTable.Reposition();
		}

		ShowSkins(selectedSkinPackItem.SkinPack);
		// Stored for the coin windows, which reopen the window on this pack.
		_selectedSkinPack = selectedSkinPackItem.SkinPack;

	    ActiveUserAction();
	}

	private void OnSkinItemSelected(SkinItemView skinItemView)
	{
		Audio.PlayButtonClick();
		var skin = skinItemView.Skin;
		// An unlocked skin is selected and saved, and every other view with a different Name is
		// deselected. A locked skin remembers its store item, so a coin purchase can return to it,
		// and opens the preview.
		if (skin.IsUnlocked)
		{
			skinItemView.IsSelected = true;
			_selectedItemPosition = skinItemView.gameObject.transform.position;
			
			foreach (var view in _skinsViews)
			{
				if (view.Value.Name != skinItemView.Name)
				{
					view.Value.IsSelected = false;
				}
			}

			SkinHelper.SaveSkin(SkinPackDropDownMenu.SelectedIndex, skin.Index);
		}
		else
		{
			_lastClickedStoreItem = _storeManager.GetItem(skinItemView.Skin.Id);
			SkinPreviewWnd.Init(skinItemView.Skin.Index, SkinPackDropDownMenu.SelectedIndex);
			SkinPreviewWnd.Enabled = true;
			SetButtonsState(false);
		}

		SkinPackDropDownMenu.HideDropDown();
	    ActiveUserAction();
	}

	private void SetFadeSpriteState(bool state, float alpha = 0.4f)
	{
		// Only the alpha of the target color changes; with the default 0.4 the darkened color has
		// alpha 0.4 whatever the prefab set. True fades from the original color to it, false fades
		// back.
		_fadeTo = new Color(_fadeTo.r, _fadeTo.g, _fadeTo.b, alpha);

		if (state)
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

	private void ClearGrid(UIGrid grid)
	{
		foreach (var transform in grid.GetChildList())
		{
			// Destroys every existing cell so ShowSkins starts from an empty grid.
			NGUITools.Destroy(transform.gameObject);
		}
	}

	private void CalculateDiscount(SkinPack skinPack)
	{
		// Sums the prices of locked skins that have store items and compares the total with the
		// pack price. Example: locked skins total 200 and the pack costs 150, so (1 - 150/200) *
		// 100 = 25 and the label shows 25; below 10 the group is hidden.
		float skinsPriceTotal = 0f;
		for (var i = 0; i < skinPack.Skins.Count; i++)
		{
			var skin = skinPack.Skins[i];
			var skinStoreItem = _storeManager.GetItem(skin.Id);
			if ( !skinStoreItem.IsNull() && !skin.IsUnlocked )
			{
				skinsPriceTotal += skinStoreItem.Price;
			}
		}

		var skinPackItem = _storeManager.GetItem(skinPack.Id);

		var percentage = 0;
		if ( !skinPackItem.IsNull() )
		{
			percentage = (int)((1f - skinPackItem.Price/ skinsPriceTotal)*100);
			if (percentage >= 10)
			{
				FreeLabel.text = String.Format(LangResources.Store.Free, percentage);
			}
		}

		FreeGroup.gameObject.SetActive(percentage >= 10 &&  !skinPackItem.IsNull() );
	}

	private void OnClosed()
	{
		Audio.PlayButtonClick();
		if (Closed != null)
		{
			// Reports the in-game flag recorded by SetEnabledState, not the current state.
			Closed(_inGame);
		}
	}

	private void OnCoinsValueChanged(int coins)
	{
		CoinsCount.text = coins.ToString();
	}

	private void OnSkinUnlocked(string id)
	{
		// Searches only the selected pack. The matched skin is marked unlocked, its view is
		// refreshed and selected as if clicked, which saves it; the buy button and discount are
		// then updated because fewer skins remain locked.
		var skinPack = SkinPackDropDownMenu.SelectedItem.SkinPack;
		foreach (var skin in skinPack.Skins)
		{
			if (skin.Id == id)
			{
				skin.IsUnlocked = true;
				var skinItemView = _skinsViews[skin.Index];
				skinItemView.Update();
				OnSkinItemSelected(skinItemView);
			}
		}
		BuySkinPackBtn.Enabled = !SkinPackDropDownMenu.SelectedItem.SkinPack.IsUnlocked;
		_buttonsTable = BuySkinPackBtn.GetComponentInParent<UITablePositioned>();
		if (_buttonsTable)
		{
			_buttonsTable.Reposition();
		}
		CalculateDiscount(skinPack);
	}

	private void OnSkinPackUnlocked(string id)
	{
		// A bought pack hides the buy button, turns input back on after the buy popup and
		// recomputes the discount.
		BuySkinPackBtn.Enabled = false;
		_buttonsTable = BuySkinPackBtn.GetComponentInParent<UITablePositioned>();
		if (_buttonsTable)
		{
			_buttonsTable.Reposition();
		}

		SetButtonsState(true);
		var skinPack = SkinPackDropDownMenu.SelectedItem.SkinPack;
		CalculateDiscount(skinPack);
	}

	private void CoinsStoreWndOnClosed()
	{
		Show(_selectedSkinPack.Id);
	}

	private void FreeCoinsWndClosed()
	{
		Show(_selectedSkinPack.Id);
	}

    private void OnSkinPreviewClosed()
    {
        SetButtonsState(true);
        ActiveUserAction();
    }
    
	private void OnStoreItemPreviewWndClosed(BuyItemWnd.Result result)
	{
		// Only the Close result hides the popup and restores input; the buy path is handled by
		// OnDialogBuyPressed.
		if (result == BuyItemWnd.Result.Close)
		{
			StoreItemPreviewWnd.Enabled = false;
			SetButtonsState(true);
		}
	    ActiveUserAction();
	}

	private void OnDialogBuyPressed(BuyItemWnd.DialogType type)
	{
		SetButtonsState(true);

		switch (type)
		{
			// Hides this window and opens a coin window with the same preference as
			// MoreCoinsBtnClicked; if neither store is available the window stays hidden.
			case BuyItemWnd.DialogType.MoreCoins:
				Enabled = false;
				ActiveUserAction();
			    if (_storeManager.IsCoinsStoreAvailable)
			    {
			        CoinsStoreWnd.SetEnableState(true, false, StoreItemType.None);
			    }
			    else if (_storeManager.IsFreeCoinsStoreAvailable)
			    {
			        FreeCoinsWnd.Show();
			    }
			    else return;
				break;
		}

	    ActiveUserAction();
	}

	private void Awake()
	{
		// Caches the singletons, localizes labels and captures the fade endpoints before
		// SetFadeSpriteState first changes the tween. _background must be found before
		// SetButtonsState, which uses its collider.
		_account = Account.Instance;
		_storeManager = StoreManager.Instance;

		NameLabel.text = Language.Get("OptionsWnd_SKIN");
		BackButton.Label.text = Language.Get("HelpWnd_BACK");
		BuySkinPackBtn.Label.text = Language.Get("SkinListWnd_BuySkinPack");

		_fadeTo = FadeSprite.to;
		_fadeFrom = FadeSprite.from;
		_background = transform.FindChild("SkinsGroup/Background").GetComponent<UISprite>();
		SetButtonsState(true);
	    _adsService = FindObjectOfType<AdsService>();
        // When an ads service exists, the top edge anchors just under its top banner field and the
        // bottom anchor uses its bottom banner field.
        if (_adsService)
        {
            TopAnchor.topAnchor.Set(_adsService.TopBannerField.transform, 0f, -5f);
            BottomAnchor.container = _adsService.BottomBannerField.gameObject;
        }

	    ChangeFontParams();
	}

	private void SetLoaderState(bool state, bool withFade = true, Action action = null, float alpha = 0.4f)
	{
		// With withFade, input is the inverse of the loader state, so a shown loader blocks the
		// list; an action runs after the fade duration plus 0.1 seconds.
		Loader.Enabled = state;

		if (withFade)
		{
			SetButtonsState(!state);
		}

		if (action != null)
		{
			this.DelayedStart(action, FadeSprite.duration + 0.1f);
		}
	}



    private void ActiveUserAction()
    {
        // Each handled interaction marks the user active in the multiplayer singleton.
        Multiplayer.Instance.IsUserActive = true;
    }

	private void SetToCurrent()
	{
		// Bounds restriction, momentum and spring are suspended, so MoveAbsolute by the background
		// position minus the item position brings the selected skin to the background's position;
		// restoring the restriction then clamps at the scroll edges.
		UiScrollView.RestrictWithinBounds(false);
		UiScrollView.currentMomentum = Vector3.zero;
		UiScrollView.DisableSpring();
		var offset = _background.cachedTransform.position - _selectedItemPosition;
		UiScrollView.MoveAbsolute(offset);
		UiScrollView.UpdatePosition();
		UiScrollView.RestrictWithinBounds(true);
        Valdavio.Logger.Log( Valdavio.Logger.LogComponents.SkinListWnd, " selectedItemPosition " +  _selectedItemPosition);
	}

    private void OnBannerCoverChanged(bool isShoven, AdPivot adPivot, int height)
    {
        Debug.Log("OnBannerCoverChanged " + isShoven);
        // While a banner covers the screen, the grid is scaled to 75 percent; otherwise it is at
        // full size.
        SkinsContainer.transform.localScale = isShoven ? new Vector3(0.75f, 0.75f, 0.75f) : Vector3.one;
    }

    private void ChangeFontParams()
    {
    }
}
