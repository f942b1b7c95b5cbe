/*
 * Sells gold or diamond resources: the Id decides the resource kind, a purchase delivers the
 * amount as item stacks and then schedules a background save, and StoreItemSet supplies a ratio
 * for each kind that sets the bonus percentage.
 */
using System.Linq;
using Assets.Scripts.Tools.FileProcessing;

class ResourcesStoreItem : StoreItem
{
    private const string GoldKey = "gold";
    private const string DiamondKey = "diamond";
    public ResourcesStoreItem(string id, string name, float price, string description, StoreItemType type,
        bool consumable, int purchasedAmount) : base(id, name, price, description, type, consumable, purchasedAmount)
    {
        IsGameMarketItem = true;
    }

    public override string Name
    {
        get { return Language.Get("RESOURCES_" + Id.ToUpper()).Replace("[X]", PurchasedAmount.ToString()); }
    }
    public override string Description
    {
        get {
                // Only gold ids get a description; this check lowercases Id, while Purchased and
                // GetResourceType match it case-sensitively.
                return Id.ToLower().Contains(GoldKey)
                ? Language.Get("RESOURCES_" + Id.ToUpper() + "_DESCRIPTION")
                : string.Empty;
        }
    }

    public override void Purchased(Account account, bool isRestored = false)
    {
        // isRestored is forced to false, so analytics and sound fire on restores too.
        base.Purchased(account, false);

        var amount = PurchasedAmount;
        byte type;
        // Gold is checked first, so an id that contains both keys counts as gold; an id with
        // neither key grants nothing and skips the save.
        if (Id.Contains(GoldKey))
        {
            type = 108;
        }
        else if (Id.Contains(DiamondKey))
        {
            type = 111;
        }
        else
        {
            return;
        }
        
        while (amount > 0)
        {
            // Splits the amount into stacks no larger than MaxStackSize: 150 with a stack size of
            // 64 goes out as 64, 64 and 22.
            int count = amount >= ItemSet.Instance[type].MaxStackSize ? ItemSet.Instance[type].MaxStackSize : amount;
            var itemStack = new ItemStack(type, (byte)count);
            account.OnResourcePurchased(itemStack);
            amount -= count;
        }

        ThreadProcessor.AddTask(SaveGame, ThreadProcessor.Priority.BelowNormal, null, ThreadProcessor.TaskType.Default);
    }

    private void SaveGame()
    {
        // Saves only the non-null chunks that are flagged as changed and are not stubs.
        FileProcessor.Instance.Save(Map.Instance.Where(c => c != null && (c.WasChanged && !(c is StubChunk))).ToList());
        Logger.Log(Logger.LogComponents.GameExit, new[] { "Game saved" });
    }
    
    public byte GetResourceType()
    {
        if (Id.Contains(GoldKey))
            return 108;
        if (Id.Contains(DiamondKey))
            return 111;
        return 0;
    }

    public override void CalculateFreeCoinsPercent(float ratio)
    {
        var price = MathUtils.RoundToInt(Price);

        var disc = PurchasedAmount - price*ratio;

        if (disc > 0)
        {
            var discountPercent = disc/(price*ratio)*100;
            if (discountPercent > 0)
                DiscountPercent = (int) discountPercent;
        }
    }

    public override string FlurryId()
    {
        return "RESOURCES_" + base.FlurryId();
    }
}
