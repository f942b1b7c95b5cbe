/*
 * Maps a config id to the matching free-coins subclass and forwards every constructor argument
 * unchanged.
 */
using UnityEngine;

class FreeCoinsItemFactory
{
    public static FreeCoinsItem GetFreeCoinsItem(string id, string name, float price, string description, StoreItemType type, bool consumable,
        int purchasedAmount)
    {
        // Matching is exact and case-sensitive.
        switch (id)
        {
            case "twitter_follow":
                return new TwitterFollowFreeCoins(id, name, price, description, type, consumable, purchasedAmount);
            case "twitter_post":
                return new TwitterPostFreeCoins(id, name, price, description, type, consumable, purchasedAmount);
            case "facebook_invite":
                return new InviteFBFreeCoins(id, name, price, description, type, consumable, purchasedAmount);
            case "facebook_post":
                return new PostFBFreeCoins(id, name, price, description, type, consumable, purchasedAmount);
            // This id builds the entry whose coin reward depends on how many videos were already
            // counted.
            case "sponsored_video":
                return new WatchVideoFreeCoins(id, name, price, description, type, consumable, purchasedAmount);
            // These six ids share one class; the id itself still selects the localized name
            // through FreeCoinsItem.Name.
            case "instagram":
            case "youtube":
            case "community_dorletix":
            case "community_briritec":
            case "google_plus":
            case "facebook_like":
                return new VisitWebSiteFreeCoins(id, name, price, description, type, consumable, purchasedAmount);
            // Unknown ids yield null, so callers must check the result before using it.
            default:
                return null;
        }
    }
}
