
/// <summary>
/// Game-market entry that unlocks a skin pack by Id; unlike the other entries, its name is the
/// config name kept exactly as given.
/// </summary>
class SkinPackStoreItem : StoreItem
{
    private readonly string _name;

    public SkinPackStoreItem(string id, string name, float price, string description, StoreItemType type,
        bool consumable, int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
        IsGameMarketItem = true;
        _name = name;
    }
    
    public override string Description
    {
        get { return Language.Get("SKIN_SKINPACK"); }
    }
    public override string Name
    {
        get { return _name; }
    }

    public override void Purchased(Account account, bool isRestored = false)
    {
        // The base call logs and plays sound only for new purchases, but the pack is unlocked in
        // both cases.
        base.Purchased(account, isRestored);

        account.UnlockSkinPack(Id);
    }

    public override string FlurryId()
    {
        return "SKIN_PACK_" + base.FlurryId();
    }
}
