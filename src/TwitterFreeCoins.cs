/*
 * Two Twitter free-coins entries, one to follow and one to post; both show an input window with
 * the same check message and pass the entered text to FreeCoinsManager.
 */
using static Assets.Scripts.Enums.LangResources;
using UnityEngine;

public class TwitterFollowFreeCoins : FreeCoinsItem
{
    public TwitterFollowFreeCoins(string id, string name, float price, string description, StoreItemType type,
        bool consumable, int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
    	// Turns on the input window that FreeCoinsItem leaves off.
    	ShowInputWnd = true;
    }

    public override void GetFreeCoins(string data = "")
    {
        // data is whatever text the caller passes, and it is empty by default.
        FreeCoinsManager.Instance.FollowOnTwitter(this, data);
    }

    public override string GetInputWndMessage()
    {
        return Store.CheckTwitterMessage;
    }
}

public class TwitterPostFreeCoins : FreeCoinsItem
{
    public TwitterPostFreeCoins(string id, string name, float price, string description, StoreItemType type,
        bool consumable, int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
        ShowInputWnd = true;
    }

    public override void GetFreeCoins(string data = "")
    {
        FreeCoinsManager.Instance.PostOnTwitter(this, data);
    }

    public override string GetInputWndMessage()
    {
        return Store.CheckTwitterMessage;
    }
}
