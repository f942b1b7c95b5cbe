/*
 * Common base for every store entry: it holds the config values, defaults Name and Description to
 * placeholders, and on a new purchase logs a Shop analytics event and plays the coin sound;
 * subclasses override Purchased and change the account after calling it.
 */
using System.Collections.Generic;
using Assets.Scripts.Tools.FileProcessing;

public class StoreItem
{
    /// <summary>
    /// Raw description from the price list; each subclass decides whether to show it.
    /// </summary>
    protected string DescriptionFromStoreConfig;

    public StoreItem(string id, string name, float price, string description, StoreItemType type, bool consumable,
        int purchasedAmount)
    {
        Id = id;
        Price = price;
        Type = type;
        PurchasedAmount = purchasedAmount;
        Consumable = consumable;
        DescriptionFromStoreConfig = description;
    }

    public string Id { get; private set; }
    public float Price { get; set; }
    public virtual string Name { get { return "Item"; } }
    public virtual string Description { get { return "Description"; } }
    public bool IsGameMarketItem { get; protected set; }
    public bool IsFreeCoinsItem { get; protected set; }
    public StoreItemType Type { get; private set; }
    public int PurchasedAmount { get; protected set; }
    public bool Consumable { get; private set; }
    /// <summary>
    /// Stays 0 until a subclass's CalculateFreeCoinsPercent sets it.
    /// </summary>
    public int DiscountPercent { get; protected set; }
    public string CurrencyISO { get; set; }

    public virtual void Purchased(Account account, bool isRestored = false)
    {
        if (!isRestored)
        {
            const string key = "Shop";
            var properties = new Dictionary<string, string>
            {
                {"Purchase_Item", FlurryId()},
                {"Type", Type.ToString()}
            };
            AnalyticsWrapper.LogEventWithParameters(key, properties);

            Audio.PlayCoinsPurchase();
        }
    }

    public virtual void CalculateFreeCoinsPercent(float ratio)
    {
    }

    /// <summary>
    /// Analytics id in which spaces become underscores, so "gold pack" gives gold_pack; subclasses
    /// add prefixes.
    /// </summary>
    public virtual string FlurryId()
    {
        return Id.Replace(" ", "_");
    }

    /// <summary>
    /// Empty unless overridden; StoreItemSet matches billing ids against this value.
    /// </summary>
    public virtual string InAppId()
    {
        return string.Empty;
    }
}
