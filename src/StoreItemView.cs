/*
 * Fills one store tile from a StoreItem and applies a uniform scale. The tile shows a formatted
 * price with either the coin icon or a currency symbol, a discount badge and the item icon named
 * by its Id. After scaling, an enclosing UITablePositioned is laid out again. A click on Button
 * raises Clicked with the stored item.
 */
using UnityEngine;

public class StoreItemView : MonoBehaviour
{
    public UIButtonAdv Button;
    public UISprite CurrencyIcon;
    public UISprite Icon;
    public UILabel NameLabel;
    public UILabel PriceLabel;
    public Transform FreeGroup;
    public UILabel FreeLabel;

    public event System.Action<StoreItem> Clicked;
    
    public StoreItem StoreItem { get; private set; }

    /// <summary>
    /// Init only hides objects, except FreeGroup in the IsUndegroundBuild branch. Reusing a view
    /// for another item therefore keeps any elements hidden by earlier calls.
    /// </summary>
    public void Init(StoreItem storeItem, float scale)
    {
        StoreItem = storeItem;
        NameLabel.text = storeItem.Name;

        if (storeItem.IsGameMarketItem)
        {
           // Game-market prices use grouped digits; for example, 12500 becomes 12,500 with a comma
           // group separator.
           PriceLabel.text = storeItem.Price.ToString("##,###");
        }
        else
        {
            string currencySymbol = GetCurrencySymbol(storeItem.CurrencyISO);
            PriceLabel.text = string.Format(currencySymbol + " {0}", storeItem.Price);
            CurrencyIcon.gameObject.SetActive(false);
        }

        if (storeItem.DiscountPercent > 0)
        {
            // A discount of 25 shows "25%" with "FREE" on the next line.
            FreeLabel.text = StoreItem.DiscountPercent + "%\nFREE";
        }
        else
        {
            FreeGroup.gameObject.SetActive(false);
        }

        if (storeItem.Price == 0)
        {
            CurrencyIcon.gameObject.SetActive(false);
        }

        if (Constants.IsUndegroundBuild)
        {
            if (storeItem.Type == StoreItemType.Skin)
            {
                FreeGroup.gameObject.SetActive(true);
                FreeLabel.text = "FREE";
                // The [s] and [/s] tags are NGUI strikethrough markup placed around the price text
                // already set.
                PriceLabel.text = string.Format("{0}{1}{2}", "[s]", PriceLabel.text, "[/s]");
            }
        }

        Icon.spriteName = storeItem.Id;

        SetScale(new Vector3(scale, scale, scale));
    }

    void OnItemClicked()
    {
        if (Clicked != null) Clicked(StoreItem);
    }

    void Awake()
    {
        Button.Clicked += OnItemClicked;
    }

    /// <summary>
    /// Unknown codes are returned unchanged; for example, "SEK" with a price of 10 gives "SEK 10".
    /// </summary>
    string GetCurrencySymbol(string currencyISO)
    {
        switch (currencyISO)
        {
            case "USD":
                return "$";
            case "EUR":
                return "€";
            case "GBP":
                return "£";
            case "CHF":
                return "¥";
            default:
                return currencyISO;
        }
    }

    public void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
        UITablePositioned parentTable = PriceLabel.GetComponentInParent<UITablePositioned>();
        if (parentTable)
        {
            parentTable.Reposition();
        }
    }
}
