/*
 * Free-coins entry that only hands itself to FreeCoinsManager.VisitCommunity and ignores the data
 * argument.
 */
using UnityEngine;

class VisiCommunityFreeCoins : FreeCoinsItem
{
    public VisiCommunityFreeCoins(string id, string name, float price, string description, StoreItemType type,
        bool consumable, int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
    }

    public override void GetFreeCoins(string data = "")
    {
        FreeCoinsManager.Instance.VisitCommunity(this);
    }
}
