/*
 * Free-coins entry that the factory uses for several site and community ids; it hands itself to
 * FreeCoinsManager.VisitWebSite.
 */
using UnityEngine;

class VisitWebSiteFreeCoins : FreeCoinsItem
{
    public VisitWebSiteFreeCoins(string id, string name, float price, string description, StoreItemType type,
        bool consumable, int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
    }

    public override void GetFreeCoins(string data = "")
    {
        FreeCoinsManager.Instance.VisitWebSite(this);
    }
}
