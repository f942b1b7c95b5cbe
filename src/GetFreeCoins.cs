
/// <summary>
/// Game-market entry with a localized name whose purchase changes nothing on the account.
/// </summary>
class GetFreeCoins : StoreItem
{
    public GetFreeCoins(string id, string name, float price, string description, StoreItemType type, bool consumable,
        int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
        IsGameMarketItem = true;
    }

    public override string Name
    {
        get { return Language.Get("Store_GET_FREE_COINS"); }
    }

    /// <summary>
    /// Left empty: it skips even the base call, so neither analytics nor sound fire.
    /// </summary>
    public override void Purchased(Account account, bool isRestored = false)
    {
       
    }
}
