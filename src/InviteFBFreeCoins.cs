/*
 * Free-coins entry for a Facebook invite that routes through FreeCoinsManager.ProcessFBAction with
 * the Invite action.
 */
using UnityEngine;

class InviteFBFreeCoins : FreeCoinsItem
{
    public InviteFBFreeCoins(string id, string name, float price, string description, StoreItemType type,
        bool consumable, int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
    }

    /// <summary>
    /// Uses a fixed localized text instead of the config description.
    /// </summary>
    public override string Description
    {
        get { return Language.Get("FREE_COINS_FACEBOOK_INVITE_DESCRIPTION"); }
    }
    public override void GetFreeCoins(string data = "")
    {
        FreeCoinsManager.Instance.ProcessFBAction(FreeCoinsManager.FBAction.Invite, this);
    }
}
