/*
 * Lazily created singleton over OptionsStorage. Coins, resurrections and the compass flag are read
 * and written straight through it, and only coin writes raise an event. Purchase queries split the
 * stored string again on every call. AddPurchase appends an id only when it is not already listed
 * and then writes the whole string back. The unlock methods record or set their flag first and
 * raise their event afterwards, so handlers already see the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The player's account: the coin balance, resurrections and the owned store items, all kept in OptionsStorage.
/// Owned ids are listed in OptionsStorage.Purchases, separated by ';'.
/// </summary>
public class Account
{
    private const char PurchasesSeparator = ';';

    private static Account _instance;

    public static Account Instance
    {
        // Created on first access, then the same instance is returned for the rest of the run.
        get { return _instance ?? (_instance = new Account()); }
    }

    #region Events

    public event Action<int> CoinsValueChanged;
    public event Action<string> SkinUnlocked;
    public event Action<string> SkinPackUnlocked;
    public event Action CompassUnlocked;
    public event Action AdsRemoved;
    public event Action<ItemStack> ResourcePurchased;

    #endregion

    #region Properties

    public int Coins
    {
        get { return OptionsStorage.Coins; }
        set
        {
            OptionsStorage.Coins = value;
            // Raised on every assignment, including one that leaves the value as it was, and only
            // after storage is updated.
            OnCoinsValueChanged(value);
        }
    }

    public int Resurrections
    {
        get { return OptionsStorage.Resurrections; }
        set { OptionsStorage.Resurrections = value; }
    }

    public bool IsCompassUnlocked
    {
        get { return OptionsStorage.ShowCompass; }
    }

    #endregion

    #region Purchases

    private List<string> PurchasedIds()
    {
        // Empty pieces are dropped, so "a;;b;" yields [a, b] and an empty string yields an empty
        // list.
        return OptionsStorage.Purchases.Split(new[] {PurchasesSeparator}, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    public bool IsItemAlreadyBought(string id)
    {
        // Matches whole ids only, so "a" is not found in "ab;c".
        return PurchasedIds().Contains(id);
    }

    public void AddPurchase(string id)
    {
        var ids = PurchasedIds();
        if (ids.Contains(id))
            return;
        ids.Add(id);
        // Rejoins the full list, e.g. "a;b" plus "c" is stored as "a;b;c".
        OptionsStorage.Purchases = string.Join(PurchasesSeparator.ToString(), ids.ToArray());
    }

    /// <summary>
    /// Merges ids from another ';'-joined string. Ids already owned are skipped by AddPurchase, and
    /// each new id rewrites storage once.
    /// </summary>
    public void DecodePurchases(string purchases)
    {
        if (string.IsNullOrEmpty(purchases))
            return;
        foreach (var id in purchases.Split(new[] {PurchasesSeparator}, StringSplitOptions.RemoveEmptyEntries))
            AddPurchase(id);
    }

    public void UnlockSkin(string id)
    {
        AddPurchase(id);
        OnSkinUnlocked(id);
    }

    public void UnlockSkinPack(string id)
    {
        // If no pack has this id, the purchase is still recorded and the event is still raised.
        var skinPack = SkinPackSet.GetSkinPackById(id);
        if (skinPack != null)
            skinPack.OnUnlockSkinPack();
        AddPurchase(id);
        OnSkinPackUnlocked(id);
    }

    public void UnlockCompass()
    {
        OptionsStorage.ShowCompass = true;
        OnCompassUnlocked();
    }

    public void RemoveAds()
    {
        // Clears the stored flag before calling AdsManager, and raises the event last.
        OptionsStorage.ShowAds = false;
        AdsManager.RemoveAds();
        OnAdsRemoved();
    }

    public void OnResourcePurchased(ItemStack itemStack)
    {
        if (ResourcePurchased != null)
            ResourcePurchased(itemStack);
    }

    /// <summary>
    /// With zero or fewer resurrections it returns false and changes nothing; otherwise it spends
    /// exactly one.
    /// </summary>
    public bool ResurrectPlayer()
    {
        if (Resurrections <= 0)
            return false;
        Resurrections--;
        return true;
    }

    #endregion

    #region Event raisers

    private void OnCoinsValueChanged(int coins)
    {
        if (CoinsValueChanged != null)
            CoinsValueChanged(coins);
    }

    private void OnSkinUnlocked(string id)
    {
        if (SkinUnlocked != null)
            SkinUnlocked(id);
    }

    private void OnSkinPackUnlocked(string id)
    {
        if (SkinPackUnlocked != null)
            SkinPackUnlocked(id);
    }

    private void OnCompassUnlocked()
    {
        if (CompassUnlocked != null)
            CompassUnlocked();
    }

    private void OnAdsRemoved()
    {
        if (AdsRemoved != null)
            AdsRemoved();
    }

    #endregion
}
