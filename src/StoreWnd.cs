/*
 * Shows the store window: one tile per item that passes the filter set by _type and _resType. The
 * Enabled setter attaches every handler on show and detaches it on hide. Tiles are built at once
 * if the store is initialized, otherwise on the next MarketUpdated. Clicking a tile opens the
 * preview. A NotEnoughCoins failure reuses the preview as a "more coins" dialog, whose button
 * reopens this window on the coin list. The static IsShowing and IsCoinsShowing report the
 * window's state.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Enums;
using UnityEngine;

/// <summary>
/// The store window: a tile for each store item of the kind asked for (all but skins and free-coin offers
/// when none is named); a tile opens its preview, whose Buy goes to StoreManager.Purchase.
/// </summary>
public class StoreWnd : MonoBehaviour
{
    public StoreItemView StoreItemViewPrefab;
    public UITable ItemsTable;
    public UILabel CoinsLabel;
    public UIButtonAdv BackBtn;
    public BuyItemWnd PreviewStoreItem;
    public SkinListWnd SkinListWnd;

    private readonly List<StoreItemView> _views = new List<StoreItemView>();
    private bool _inGame;
    private StoreItemType _type;
    private byte _resType;

    #region Events

    public event Action<bool> Closed;

    #endregion

    #region Properties

    public static bool IsShowing { get; private set; }

    public static bool IsCoinsShowing { get; private set; }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set
        {
            // This guard keeps handlers from being attached twice: showing a window that is
            // already shown, or hiding a hidden one, does nothing.
            if (value == IsShowing && value == gameObject.activeSelf)
                return;
            IsShowing = value;
            // IsCoinsShowing is true only while the window is open on the coin list.
            IsCoinsShowing = value && _type == StoreItemType.Coins;
            gameObject.SetActive(value);
            if (value)
            {
                BackBtn.Clicked += Close;
                PlayerInput.Instance.EscapePressed += Close;
                PreviewStoreItem.Closed += OnPreviewClosed;
                PreviewStoreItem.DialogBuyPressed += OnDialogBuyPressed;
                Account.Instance.CoinsValueChanged += OnCoinsValueChanged;
                StoreManager.Instance.PurchaseFailed += OnPurchaseFailed;
                // The label gets the current balance immediately rather than waiting for the next
                // change.
                OnCoinsValueChanged(Account.Instance.Coins);
                if (StoreManager.Instance.IsInitialized)
                    AddItems();
                else
                    StoreManager.Instance.MarketUpdated += AddItems;
            }
            else
            {
                BackBtn.Clicked -= Close;
                PlayerInput.Instance.EscapePressed -= Close;
                PreviewStoreItem.Closed -= OnPreviewClosed;
                PreviewStoreItem.DialogBuyPressed -= OnDialogBuyPressed;
                Account.Instance.CoinsValueChanged -= OnCoinsValueChanged;
                StoreManager.Instance.PurchaseFailed -= OnPurchaseFailed;
                // Detached here as well, for the case where the window closes before the store
                // finished loading.
                StoreManager.Instance.MarketUpdated -= AddItems;
                PreviewStoreItem.Enabled = false;
            }
        }
    }

    #endregion

    #region PublicMembers

    public void SetEnableState(bool state, bool inGame, StoreItemType type = StoreItemType.None, byte resType = 0)
    {
        // Re-showing an open window with a new filter first hides it. Without that, the Enabled
        // guard would return early and keep the old tiles.
        if (state && IsShowing)
            Enabled = false;
        _inGame = inGame;
        _type = type;
        _resType = resType;
        Enabled = state;
    }

    public void SetEnableState(bool state, bool inGame, StoreItemType type, int resType)
    {
        SetEnableState(state, inGame, type, (byte) resType);
    }

    public void Close()
    {
        // Back or Escape first closes an open preview. Only the next press closes the window and
        // raises Closed with the stored inGame flag.
        if (PreviewStoreItem.Enabled)
        {
            PreviewStoreItem.Enabled = false;
            return;
        }
        Enabled = false;
        if (Closed != null)
            Closed(_inGame);
    }

    #endregion

    #region PrivateMembers

    private bool IsShown(StoreItem item)
    {
        // With no type requested, everything is listed except skins, skin packs and free-coin
        // offers.
        if (_type == StoreItemType.None)
            return item.Type != StoreItemType.Skin && item.Type != StoreItemType.SkinPack &&
                   item.Type != StoreItemType.FreeCoinsItem && item.Type != StoreItemType.GetFreeCoins;
        if (item.Type != _type)
            return false;
        var resources = item as ResourcesStoreItem;
        // A _resType of 0 accepts every resource item. Items of the requested type that are not
        // ResourcesStoreItem always pass.
        return _resType == 0 || resources == null || resources.GetResourceType() == _resType;
    }

    private void AddItems()
    {
        // Old tiles are detached and destroyed before rebuilding, so repeated calls never leave
        // duplicate tiles or click handlers.
        StoreManager.Instance.MarketUpdated -= AddItems;
        foreach (var view in _views)
        {
            view.Clicked -= OnItemClicked;
            Destroy(view.gameObject);
        }
        _views.Clear();

        foreach (var item in StoreManager.Instance.AllItems().Values)
        {
            if (!IsShown(item))
                continue;
            var view = NGUITools.AddChild(ItemsTable.gameObject, StoreItemViewPrefab.gameObject).GetComponent<StoreItemView>();
            view.name = item.Id;
            view.Init(item, 1f);
            view.Clicked += OnItemClicked;
            _views.Add(view);
        }
        // This asks the table to lay out the new children again.
        ItemsTable.repositionNow = true;
    }

    private void OnItemClicked(StoreItem item)
    {
        Audio.PlayButtonClick();
        PreviewStoreItem.Init(item);
        PreviewStoreItem.Enabled = true;
    }

    private void OnPreviewClosed(BuyItemWnd.Result result)
    {
        // Only a plain Close result hides the preview here. Other results leave it to their own
        // handlers.
        if (result == BuyItemWnd.Result.Close)
            PreviewStoreItem.Enabled = false;
    }

    private void OnPurchaseFailed(StoreManager.FailedReason reason, object parameter)
    {
        // The window reacts only to a coin shortfall. Other failure reasons are left to other
        // listeners.
        if (reason != StoreManager.FailedReason.NotEnoughCoins)
            return;
        // The parameter is the shortfall int from StoreManager.Purchase, inserted into the "need X
        // coins" text.
        PreviewStoreItem.Init(LangResources.Store.NotEnoughCoinsTitle,
            string.Format(LangResources.Store.NeedXCoins, Convert.ToInt32(parameter)), "coins3", BuyItemWnd.DialogType.MoreCoins);
        PreviewStoreItem.Enabled = true;
    }

    private void OnDialogBuyPressed(BuyItemWnd.DialogType type)
    {
        // Buy in the "more coins" dialog goes through SetEnableState, which hides and reshows the
        // window filtered to coins.
        SetEnableState(true, _inGame, StoreItemType.Coins);
    }

    private void OnCoinsValueChanged(int coins)
    {
        CoinsLabel.text = coins.ToString();
    }

    #endregion
}
