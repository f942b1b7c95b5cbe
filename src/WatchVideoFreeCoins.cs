/*
 * Sponsored-video free-coins entry whose reward depends on the stored view count: the config
 * description is parsed into a key/value map, UpdateInfo picks the amount for the next view, and
 * Purchased bumps the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Tools.FileProcessing;
using UnityEngine;

class WatchVideoFreeCoins : FreeCoinsItem
{
    private const int MaxShowCountPerDay = 5;
    private readonly int _defaultPurchasedAmount;
    private Dictionary<string, string> _additionalParams;

    public WatchVideoFreeCoins(string id, string name, float price, string description, StoreItemType type,
        bool consumable, int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
        _defaultPurchasedAmount = purchasedAmount;
        
        _additionalParams = JsonUtils.ParseAdditionalParams(Description);
    }

    public override void Purchased(Account account, bool isRestored = false)
    {
        base.Purchased(account, isRestored);

        // The count goes up after the base call, so coins for this view are credited before the
        // next lookup uses the new count.
        OptionsStorage.SponsoredVideoShowCount++;
    }

    public override void GetFreeCoins(string data = "")
    {
        FreeCoinsManager.Instance.WatchVideo(this);
    }

    public override void UpdateInfo()
    {
        try
        {
            var amountStr = string.Empty;
            // The key is the next view number as text, so after 2 views it looks up "3".
            _additionalParams.TryGetValue(string.Empty + (OptionsStorage.SponsoredVideoShowCount + 1), out amountStr);
            if (!string.IsNullOrEmpty(amountStr))
            {
                var amount = int.Parse(amountStr);
                PurchasedAmount = amount;
            }   
            else
            {
                // A missing key falls back to the last entry; an empty map or a bad number throws,
                // which leaves PurchasedAmount unchanged.
                var lastItem = _additionalParams.Last().Value;
                PurchasedAmount = int.Parse(lastItem);
            }
            
        }
        catch (Exception)
        {
            Logger.Log(Logger.LogComponents.StoreItems, new[] { "Problem with parsing additional params for free coins by watching video" });
        }
    }
}
