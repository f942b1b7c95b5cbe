
/// <summary>
/// Game-market entry that unlocks the compass on the account; its name and description come from
/// localized strings instead of the config.
/// </summary>
class CompassStoreItem : StoreItem
{
    public CompassStoreItem(string id, string name, float price, string description, StoreItemType type,
        bool consumable, int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
        IsGameMarketItem = true;
    }

    public override string Name
    {
        get { return Language.Get("Store_COMPASS"); }
    }

    public override string Description
    {
        get { return Language.Get("Store_COMPASS_DESCRIPTION"); }
    }

    public override void Purchased(Account account, bool isRestored = false)
    {
        // The base call logs analytics and plays the sound only when this is not a restore.
        base.Purchased(account, isRestored);
        account.UnlockCompass();
    }
}
