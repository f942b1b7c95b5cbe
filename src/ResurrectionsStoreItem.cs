
/// <summary>
/// Game-market entry that adds PurchasedAmount resurrections to the account.
/// </summary>
class ResurrectionsStoreItem : StoreItem
{
    public ResurrectionsStoreItem(string id, string name, float price, string description, StoreItemType type,
        bool consumable, int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
        IsGameMarketItem = true;
    }

    public override string Name
    {
        // The amount replaces the [X] placeholder in the localized template.
        get { return Language.Get("Store_Resurrections").Replace("[X]", PurchasedAmount.ToString()); }
    }

    public override string Description
    {
        get { return Language.Get("Store_Resurrections_DESCRIPTION"); }
    }

    public override void Purchased(Account account, bool isRestored = false)
    {
        // Passing false means a restore also logs analytics and adds the resurrections again.
        base.Purchased(account, false);
        account.Resurrections += PurchasedAmount;
    }
}
