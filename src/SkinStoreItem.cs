
/// <summary>
/// Game-market entry that unlocks one skin; its name key is the Id with spaces removed, in upper
/// case.
/// </summary>
class SkinStoreItem : StoreItem
{
    public SkinStoreItem(string id, string name, float price, string description, StoreItemType type,
        bool consumable, int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
        IsGameMarketItem = true;
    }

    public override string Name
    {
        get { return Language.Get("SKIN_" + Id.Replace(" ", string.Empty).ToUpper()); }
    }

    public override void Purchased(Account account, bool isRestored = false)
    {
        base.Purchased(account, isRestored);
        // Restores skip the unlock, and only new purchases call UnlockSkin.
        if (!isRestored)
            account.UnlockSkin(Id);
    }

    public override string FlurryId()
    {
        // The analytics id gets a SKIN_ prefix on top of the Id with underscores for spaces.
        return "SKIN_" + base.FlurryId();
    }
}
