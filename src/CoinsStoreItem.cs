/*
 * A real-money coin pack: a purchase credits PurchasedAmount coins, and StoreItemSet passes in a
 * coins-per-price ratio so the pack can show a bonus percentage.
 */
using Assets.Scripts.Tools.FileProcessing;

public class CoinsStoreItem : StoreItem
{
    public CoinsStoreItem(string id, string name, float price, string description, StoreItemType type, bool consumable,
        int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
        IsGameMarketItem = false;
    }

    public override string Name
    {
        get { return PurchasedAmount + " " + Language.Get("Store_COINS"); }
    }

    public override void Purchased(Account account, bool isRestored = false)
    {
        // The base call gets no isRestored, so analytics and sound always fire, and coins are
        // added on every call, restores included.
        base.Purchased(account);
        account.Coins += PurchasedAmount;
    }

    public override void CalculateFreeCoinsPercent(float ratio)
    {
        var price = MathUtils.RoundToInt(Price);
        
        // The bonus is the share of coins above what the base ratio would give: price 4, ratio 100
        // and 500 coins leave 100 extra, which is 25 percent.
        var disc = PurchasedAmount - price*ratio;
        
        if (disc > 0)
        {
            var discountPercent = disc/(price*ratio)*100;
            if (discountPercent > 0)
                DiscountPercent = (int) discountPercent;
        }
    }

    public override string InAppId()
    {
        return "com.dorletix.wrld2." + Id;
    }
}
