/*
 * Loads the store catalogue and exposes it by id. InitItems downloads the price list in a
 * coroutine, parses it on a worker task, and then, on the main thread, caches the text and runs
 * the callback; any failure falls back to the cached list. Parsing rebuilds the item map, sets the
 * availability flags and computes resource bonuses, while UpdateCoinsItems later applies platform
 * prices and coin bonuses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Tools.FileProcessing;
using UnityEngine;

public class StoreItemSet
{
    /// <summary>
    /// Keyed by Id; when two items share an Id, the first one wins.
    /// </summary>
    private readonly Dictionary<string, StoreItem> _items = new Dictionary<string, StoreItem>();
    public bool Initialized { get; private set; }
    public bool FreeCoinsStoreAvailable { get; private set; }
    public bool CoinsStoreAvailable { get; private set; }
    public bool RemoveAdsAvailable { get; private set; }
    public bool ResourcesAvailable { get; private set; }
    public bool CompassAvailable { get; private set; }
    public bool ResurrectionAvailable { get; private set; }

    /// <summary>
    /// Returns the live map rather than a copy, so changes made by callers affect the store.
    /// </summary>
    public Dictionary<string, StoreItem> AllItems()
    {
        return _items;
    }

    public StoreItem GetItem(string id)
    {
        if (_items.ContainsKey(id))
            return _items[id];
        return null;
    }

    public StoreItem GetCoinsItem(string id)
    {
        foreach (StoreItem item in AllItems().Values)
        {
            // Among the shown classes only CoinsStoreItem overrides InAppId; the others return an
            // empty string and never match a non-empty id.
            if (item.Type == StoreItemType.Coins && item.InAppId() == id)
                return item;
        }

        return null;
    }

    public void InitItems(Action priceListLoaded)
    {
        // Once the list is parsed, the callback runs at once without another download.
        if (Initialized)
        {
            priceListLoaded();
            return;
        }
        
        Immortal.Instance.StartCoroutine(DownloadMarket(priceListLoaded));
    }

    private void AddItem(StoreItem item)
    {
        if (_items.ContainsKey(item.Id))
            return;
        _items.Add(item.Id, item);
    }

    private void InitDefaultItems()
    {
        Logger.Log(Logger.LogComponents.StoreItems, new[] {"InitDefaultItems"});
        // The cached price list is used when the download fails; an empty cache leaves the store
        // uninitialized.
        var text = FileHelper.LoadPriceList();
        if (!string.IsNullOrEmpty(text))
            ParseItems(text);
    }
      
    private IEnumerator DownloadMarket(Action callback)
    {
        Logger.Log(Logger.LogComponents.StoreItems,
            new[] {"Start downloading Market config " + string.Format("http://pricelist.example:80/purchases-{0}.txt", "com.dorletix.wrld2")});
        var result = OpenURL(string.Format("http://pricelist.example:80/purchases-{0}.txt",
            "com.dorletix.wrld2"));
        if (result == null)
        {
            InitDefaultItems();
            if (callback != null)
                callback();
            yield break;
        }

        // Waits for the request to finish before reading its result.
        yield return result;

        if (!result.isDone || !string.IsNullOrEmpty(result.error))
        {
            Logger.Log(Logger.LogComponents.StoreItems, new[] {"ERROR DOWNLOADING MARKET"});
            InitDefaultItems();
            
            if (callback != null)
                callback();

            yield break;
        }

        string txt = result.text;
        
        // Parsing runs as a Normal-priority task, and the cache rewrite and callback are queued on
        // the main thread only after parsing finishes.
        ThreadProcessor.AddTask(() =>
        {
            ParseItems(txt);
            ThreadProcessor.AddTask(() =>
            {
                FileHelper.RewritePriceList(txt);
                if (callback != null)
                    callback();
            }, ThreadProcessor.Priority.MainThread, null, ThreadProcessor.TaskType.Default);
        }, ThreadProcessor.Priority.Normal, null, ThreadProcessor.TaskType.Default);
    }

    public WWW OpenURL(string url)
    {
        WWW www = null;
        try
        {
            www = new WWW(url);
        }
        catch (Exception exception)
        {
            // The error is logged and swallowed, so the caller sees null.
            Debug.LogError(exception.Message);
        }

        return www;
    }

    private void ParseItems(string text)
    {
        Logger.Log(Logger.LogComponents.StoreItems, new[] {"Parse"});
        // The map is cleared first, so a reparse replaces the old catalogue.
        _items.Clear();
        var items = JsonUtils.ParsePurchaesList(text);
        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i];
            var storeItem = StoreItemFactory.GetStoreItem(item);
            // Entries the factory cannot build, or whose type is None, are dropped.
            if (storeItem == null || storeItem.Type == StoreItemType.None) continue;
            AddItem(storeItem);
            UpdateValidInfo(storeItem);
        }
        
        // Bonus ratios are computed separately for the two resource kinds, using the same codes
        // that GetResourceType returns.
        CalculateResourceDiscount(108);
        CalculateResourceDiscount(111);
        Initialized = true;
    }

    /// <summary>
    /// These flags only ever turn on; clearing the map does not reset them.
    /// </summary>
    private void UpdateValidInfo(StoreItem item)
    {
        switch (item.Type)
        {
            case StoreItemType.Coins:
                CoinsStoreAvailable = true;
                break;
            case StoreItemType.FreeCoinsItem:
                FreeCoinsStoreAvailable = true;
                break;
            case StoreItemType.RemoveAds:
                RemoveAdsAvailable = true;
                break;
            case StoreItemType.Resources:
                ResourcesAvailable = true;
                break;
            case StoreItemType.Resurrections:
                ResurrectionAvailable = true;
                break;
            case StoreItemType.Compass:
                CompassAvailable = true;
                break;
        }
    }

    /// <summary>
    /// Copies platform prices onto the coin packs, then recomputes coin bonuses from those prices;
    /// it works on whatever ParseItems left in the map.
    /// </summary>
    public void UpdateCoinsItems()
    {
        foreach (StoreItem item in AllItems().Values)
        {
            if (item.Type != StoreItemType.Coins) continue;
            CheckCoinsItem(item);
        }

        CalcucalteCoinsDiscount();
    }

    private void CheckCoinsItem(StoreItem storeItem)
    {
        for (var i = 0; i < Unibiller.AllPurchasableItems.Length; i++)
        {
            var item = Unibiller.AllPurchasableItems[i];
            if (item.Id != storeItem.InAppId())
                continue;
            
            // The currency is copied even when the product cannot be bought.
            storeItem.CurrencyISO = item.isoCurrencySymbol;            
            
            if(!item.AvailableToPurchase)
                continue;
            
            var price = (float)item.priceInLocalCurrency;
            
            // The config price stays unless billing is initialised and reports a positive local
            // price.
            if(Unibiller.Initialised && price > 0)
                storeItem.Price = price;
        }
    }

    private void CalcucalteCoinsDiscount()
    {
        float ratio = 0;

        int min = int.MaxValue;
        foreach (StoreItem item in AllItems().Values)
        {
            // The coin pack with the fewest coins and a positive price sets the base ratio.
            if (item.Type != StoreItemType.Coins || item.Price <= 0 || item.PurchasedAmount >= min) continue;
            min = item.PurchasedAmount;
            // For example, 100 coins at 0.99 rounds to a price of 1, giving a ratio of 100.
            ratio = item.PurchasedAmount/MathUtils.RoundToInt(item.Price);
        }

        if (ratio > 0)
        {
            foreach (StoreItem item in AllItems().Values)
            {
                // Coin packs clear this flag and apply the ratio; free-coins items also pass the
                // check but keep the base no-op.
                if (!item.IsGameMarketItem)
                    item.CalculateFreeCoinsPercent(ratio);
            }
        }
    }

    private void CalculateResourceDiscount(int type)
    {
        float ratio = 0;

        int min = int.MaxValue;
        foreach (StoreItem item in AllItems().Values)
        {
            // The smallest pack of this resource kind sets the ratio, here with an unrounded
            // price: 100 gold for 1.00 gives 100, so 300 gold for 2.00 shows 50 percent.
            if (item is ResourcesStoreItem && ((ResourcesStoreItem) item).GetResourceType() == type &&
                item.PurchasedAmount < min)
            {
                min = item.PurchasedAmount;
                ratio = item.PurchasedAmount/item.Price;
            }
        }

        if (ratio > 0)
        {
            foreach (StoreItem item in AllItems().Values)
            {
                if (item is ResourcesStoreItem && ((ResourcesStoreItem) item).GetResourceType() == type)
                    item.CalculateFreeCoinsPercent(ratio);
            }
        }
    }
}
