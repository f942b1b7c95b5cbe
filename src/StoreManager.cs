/*
 * Runs the store as a lazily created singleton over StoreItemSet. Init asks the set to load the
 * price list. When the list arrives, OnPriceListLoaded refreshes the coin items, sets
 * IsConfigLoaded, and raises ConfigLoaded and then MarketUpdated. Purchase rejects non-consumables
 * that are already owned, then either requires billing for real-money items or pays from the
 * Account balance and calls item.Purchased. OnValidatePurchase settles the items that
 * OptionsStorage.DeferredPurchases holds under a receipt. Every failure goes out through
 * PurchaseFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The store: the price list (StoreItemSet) and the purchases. Items priced in coins are paid from the
/// account's balance; real-money items go through the billing plug-in and, when the server asks for it,
/// its receipt is validated by the server before the item is given.
/// </summary>
public class StoreManager
{
    /// <summary>
    /// The PurchaseFailed parameter depends on the reason. ItemNotFound passes the requested id
    /// string, and NotEnoughCoins passes the missing coin count as an int. AlreadyBought and
    /// BillingUnavailable pass the StoreItem. PurchaseNotValid passes the item, which is null when
    /// the id is not in the price list.
    /// </summary>
    public enum FailedReason
    {
        NotEnoughCoins,
        AlreadyBought,
        ItemNotFound,
        BillingUnavailable,
        PurchaseNotValid
    }

    public enum ValidatePurchaseStatus
    {
        Error = -1,
        NotValid = 0,
        Valid = 1
    }

    private static StoreManager _instance;

    private readonly StoreItemSet _itemSet = new StoreItemSet();

    public static StoreManager Instance
    {
        get { return _instance ?? (_instance = new StoreManager()); }
    }

    #region Events

    public event Action ConfigLoaded;
    public event Action MarketUpdated;
    public event Action<sbyte, string> UpdateAvailable;
    public event Action<FailedReason, object> PurchaseFailed;

    #endregion

    #region Properties

    public bool IsConfigLoaded { get; private set; }

    public bool IsInitialized
    {
        get { return _itemSet.Initialized; }
    }

    public bool IsCoinsStoreAvailable
    {
        get { return _itemSet.CoinsStoreAvailable; }
    }

    public bool IsFreeCoinsStoreAvailable
    {
        get { return _itemSet.FreeCoinsStoreAvailable; }
    }

    public bool IsRemoveAdsAvailable
    {
        // Remove-ads is offered only while AdsManager.ShowAds is still true.
        get { return _itemSet.RemoveAdsAvailable && AdsManager.ShowAds; }
    }

    public bool IsCompassAvailable
    {
        get { return _itemSet.CompassAvailable; }
    }

    public bool IsResourcesAvailable
    {
        get { return _itemSet.ResourcesAvailable; }
    }

    public bool IsResurrectionsAvailable
    {
        get { return _itemSet.ResurrectionAvailable; }
    }

    #endregion

    #region Public methods

    public void Init()
    {
        _itemSet.InitItems(OnPriceListLoaded);
    }

    public StoreItem GetItem(string id)
    {
        return _itemSet.GetItem(id);
    }

    public Dictionary<string, StoreItem> AllItems()
    {
        return _itemSet.AllItems();
    }

    public void Purchase(string id)
    {
        var item = GetItem(id);
        if (item == null)
        {
            OnPurchaseFailed(FailedReason.ItemNotFound, id);
            return;
        }
        Purchase(item);
    }

    public void Purchase(StoreItem item)
    {
        var account = Account.Instance;
        // Consumables skip the ownership check, so they can be bought any number of times.
        if (!item.Consumable && account.IsItemAlreadyBought(item.Id))
        {
            OnPurchaseFailed(FailedReason.AlreadyBought, item);
            return;
        }

        if (!item.IsGameMarketItem)
        {
            // Real money: only the billing plug-in can take the payment.
            if (!Unibiller.Initialised)
            {
                Logger.Log(Logger.LogComponents.Purchases, "Billing is not available, " + item.Id + " not bought");
                OnPurchaseFailed(FailedReason.BillingUnavailable, item);
            }
            return;
        }

        // The price is truncated to whole coins: 9.99 charges 9.
        var price = (int) item.Price;
        if (account.Coins < price)
        {
            // The parameter is the shortfall. For example, a price of 50 with 30 coins passes 20.
            OnPurchaseFailed(FailedReason.NotEnoughCoins, price - account.Coins);
            return;
        }

        // Coins are taken first, then a non-consumable is recorded as owned, and only then does
        // the item apply its effect through Purchased.
        account.Coins -= price;
        if (!item.Consumable)
            account.AddPurchase(item.Id);
        item.Purchased(account);
    }

    public void RestorePurchaseCoroutine()
    {
        // Nothing bought with real money is restored without the billing plug-in.
        if (Unibiller.Initialised)
            _itemSet.UpdateCoinsItems();
        // MarketUpdated is raised even when billing is unavailable and the coin items were not
        // refreshed, so listeners still redraw.
        OnMarketUpdated();
    }

    public void OnValidatePurchase(ValidatePurchaseStatus status, string receipt)
    {
        // Several ids can share one receipt. The matches are copied with ToList because the loop
        // removes entries from DeferredPurchases.
        var deferred = OptionsStorage.DeferredPurchases.Where(p => p.Value == receipt).Select(p => p.Key).ToList();
        foreach (var id in deferred)
        {
            var item = GetItem(id);
            // A Valid status only delivers an item that is still in the price list. A valid
            // receipt for an unknown id falls to the last branch.
            if (status == ValidatePurchaseStatus.Valid && item != null)
            {
                OptionsStorage.RemoveDeferredPurchase(id);
                if (!item.Consumable)
                    Account.Instance.AddPurchase(item.Id);
                item.Purchased(Account.Instance);
            }
            else if (status == ValidatePurchaseStatus.NotValid)
            {
                OptionsStorage.RemoveDeferredPurchase(id);
                OnPurchaseFailed(FailedReason.PurchaseNotValid, item);
            }
            else
            {
                // This branch covers Error, and Valid with an unknown item. Failure is reported,
                // but the entry stays in DeferredPurchases for a later call.
                OnPurchaseFailed(FailedReason.PurchaseNotValid, item);
            }
        }
    }

    #endregion

    #region Private methods

    private void OnPriceListLoaded()
    {
        // The coin items are refreshed before the events fire, so ConfigLoaded and MarketUpdated
        // handlers see the updated set.
        _itemSet.UpdateCoinsItems();
        IsConfigLoaded = true;
        OnConfigLoaded();
        OnMarketUpdated();
    }

    private void OnConfigLoaded()
    {
        if (ConfigLoaded != null)
            ConfigLoaded();
    }

    private void OnMarketUpdated()
    {
        if (MarketUpdated != null)
            MarketUpdated();
    }

    private void OnPurchaseFailed(FailedReason reason, object parameter)
    {
        if (PurchaseFailed != null)
            PurchaseFailed(reason, parameter);
    }

    #endregion
}
