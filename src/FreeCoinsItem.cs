/*
 * Base for entries that grant coins for a social or video action: subclasses override GetFreeCoins
 * to hand themselves to FreeCoinsManager, and by default an entry shows no input window, can
 * always be shown and carries the config description.
 */
using static Assets.Scripts.Enums.LangResources;

public class FreeCoinsItem : StoreItem
{
    public FreeCoinsItem(string id, string name, float price, string description, StoreItemType type, bool consumable,
        int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
        IsFreeCoinsItem = true;
        ShowInputWnd = false;
    }

    public bool ShowInputWnd { get; protected set; }

    public override string Name
    {
        get { return Language.Get("FREE_COINS_" + Id.ToUpper()); }
    }

    public override string Description
    {
        get { return DescriptionFromStoreConfig; }
    }

    public override void Purchased(Account account, bool isRestored = false)
    {
        base.Purchased(account);
        // Coins are credited only for new grants and a restore adds nothing, while the base call
        // still logs analytics because isRestored is not passed on.
        if(!isRestored)
            account.Coins += PurchasedAmount;
    }

    public virtual void GetFreeCoins(string data = "")
    {
    }

    public virtual void UpdateInfo()
    {
        
    }

    public virtual bool CanBeShowen()
    {
        return true;
    }

    public virtual string GetInputWndMessage()
    {
        return string.Empty;
    }

    public override string FlurryId()
    {
        return "FREE_COINS_" + base.FlurryId();
    }
}
