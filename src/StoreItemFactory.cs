/*
 * Builds one StoreItem from a string dictionary. Missing keys read as empty strings. The price is
 * parsed with the invariant culture, and amount and consumable fall back to 0 and false when they
 * do not parse. The type text then picks the concrete item class. The result is null when the id
 * is empty or missing, or when the type does not parse or has no case in the switch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Makes the store item of one price-list entry (as JsonUtils.ParsePurchaesList gives it):
/// keys id, name, price, description, type (a StoreItemType name or code), consumable (true/false), amount.
/// An entry without an id or with a type the store does not sell gives null.
/// </summary>
public static class StoreItemFactory
{
    public static StoreItem GetStoreItem(Dictionary<string, string> item)
    {
        var id = GetValue(item, "id");
        // The id is checked before anything else is parsed, so an entry with an empty or missing
        // id costs no further work.
        if (string.IsNullOrEmpty(id))
            return null;

        var name = GetValue(item, "name");
        var description = GetValue(item, "description");
        float price;
        // With the invariant culture, "1.99" reads as 1.99 whatever the device locale is. A
        // missing or malformed price leaves price at 0.
        float.TryParse(GetValue(item, "price"), NumberStyles.Float, CultureInfo.InvariantCulture, out price);
        int amount;
        int.TryParse(GetValue(item, "amount"), out amount);
        bool consumable;
        bool.TryParse(GetValue(item, "consumable"), out consumable);
        StoreItemType type;
        // Names match in any case, and a numeric string also parses. A number with no case below
        // falls to default and gives null, as does an empty type.
        if (!Enum.TryParse(GetValue(item, "type"), true, out type))
            return null;

        switch (type)
        {
            case StoreItemType.Coins:
                return new CoinsStoreItem(id, name, price, description, type, consumable, amount);
            case StoreItemType.GetFreeCoins:
                return new GetFreeCoins(id, name, price, description, type, consumable, amount);
            case StoreItemType.FreeCoinsItem:
                // This type is not built here but by FreeCoinsItemFactory, which gets the same
                // seven values.
                return FreeCoinsItemFactory.GetFreeCoinsItem(id, name, price, description, type, consumable, amount);
            case StoreItemType.Skin:
                return new SkinStoreItem(id, name, price, description, type, consumable, amount);
            case StoreItemType.SkinPack:
                return new SkinPackStoreItem(id, name, price, description, type, consumable, amount);
            case StoreItemType.Resources:
                return new ResourcesStoreItem(id, name, price, description, type, consumable, amount);
            case StoreItemType.RemoveAds:
                return new RemoveAdsStoreItem(id, name, price, description, type, consumable, amount);
            case StoreItemType.Compass:
                return new CompassStoreItem(id, name, price, description, type, consumable, amount);
            case StoreItemType.Resurrections:
                return new ResurrectionsStoreItem(id, name, price, description, type, consumable, amount);
            default:
                return null;
        }
    }

    private static string GetValue(Dictionary<string, string> item, string key)
    {
        string value;
        // An absent key gives an empty string rather than null, so the TryParse calls above just
        // fail and keep their defaults.
        return item.TryGetValue(key, out value) ? value : string.Empty;
    }
}
