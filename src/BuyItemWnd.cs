
/// <summary>
/// Shows a purchase window in one of two modes. Init with a StoreItem fills in the name, price,
/// currency icon and description for a real purchase. The string overload turns the window into an
/// unpriced prompt whose StoreItem is null, which is what IsDialog tests. Both buy buttons route to
/// OnBuyBtnClicked, which either passes the item to StoreManager or raises DialogBuyPressed, and
/// then raises Closed. Setting Enabled starts the fade tween before it toggles the GameObject.
/// </summary>
public class BuyItemWnd : UnityEngine.MonoBehaviour
{
    public enum DialogType
    {
            MoreCoins,
            MoreResources,
    }

    /// <summary>
    /// Tween end colours are read from FadeSprite in Start. Until Start runs, both hold the default
    /// colour, so the fade in Enabled depends on Start having run first.
    /// </summary>
    private UnityEngine.Color _fadeFrom;
    private UnityEngine.Color _fadeTo;

    public UIButtonAdv BuyBtn;
    public UIButtonAdv CloseBtn;
    public UIButtonAdv BuyMoreCoinsBtn;
    public UISprite CurrencyIcon;
    public UILabel Description;
    public UISprite ItemIcon;
    public UILabel Name;
    public UILabel Price;
    public TweenColor FadeSprite;

    public event System.Action<Result> Closed;
    public event System.Action<DialogType> DialogBuyPressed;
  
    public StoreItem StoreItem { get; private set; }

    public bool IsDialog
    {
        get { return StoreItem == null; }
    }

    public DialogType PreviewDialogType { get; private set; }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set
        {
            SetFadeSpriteState(value);
            gameObject.SetActive(value);
        }
    }

    public void Init(StoreItem item)
    {
        CurrencyIcon.enabled = true;
        Price.enabled = true;
        Name.text = item.Name;
        Price.text = item.Price.ToString();
        Description.text = item.Description;
        ItemIcon.spriteName = item.Id;
        CurrencyIcon.spriteName = item.IsGameMarketItem ? "coins_icon" : "dollar";
        StoreItem = item;
        // In item mode Close and Buy are usable and the more-coins button is off, which reverses
        // whatever a MoreCoins prompt set earlier.
        CloseBtn.Enabled = BuyBtn.Enabled = true;
        BuyMoreCoinsBtn.Enabled = false;
        BuyMoreCoinsBtn.Label.text = Language.Get("Store_BUY_MORE_COINS");
        BuyBtn.Label.text = Language.Get("Store_BUY");
        CloseBtn.Label.text = Language.Get("Common.Close");
    }

    public void Init(string title, string message, string spriteName, DialogType type)
    {
        CurrencyIcon.enabled = false;
        Price.enabled = false;
        Name.text = title;
        Description.text = message;
        ItemIcon.spriteName = spriteName;
        StoreItem = null;
        PreviewDialogType = type;
        // MoreCoins leaves only BuyMoreCoinsBtn usable. MoreResources enables Close and Buy and
        // disables BuyMoreCoinsBtn.
        CloseBtn.Enabled = BuyBtn.Enabled = type != DialogType.MoreCoins;
        BuyMoreCoinsBtn.Enabled = type == DialogType.MoreCoins;
    }

    public void OnBuyBtnClicked()
    {
        // Hides the window first, which also starts the fade-out, then acts according to the mode.
        // In both modes it raises Closed with BuyItem.
        Enabled = false;
        if (!IsDialog)
        {
            StoreManager.Instance.Purchase(StoreItem);
        }
        else
        {
            if (DialogBuyPressed != null) DialogBuyPressed(PreviewDialogType);
        }
        OnClose(Result.BuyItem);
    }

    public void OnClose(Result result)
    {
        if (Closed != null) Closed(result);
    }

    public enum Result
    {
        Close,
        BuyItem
    }

    void Start()
    {
        BuyBtn.Clicked += OnBuyBtnClicked;
        BuyMoreCoinsBtn.Clicked += OnBuyBtnClicked;

        // Close only raises Closed with Result.Close. Unlike the buy path, it does not change
        // Enabled.
        CloseBtn.Clicked += () => { OnClose(Result.Close); };
        _fadeTo = FadeSprite.to;
        _fadeFrom = FadeSprite.from;
      
    }

    private void SetFadeSpriteState(bool state, float alpha = 0.4f)
    {
        // Only the alpha of the target colour is replaced (0.4 by default), so each call keeps the
        // inspector's RGB. Showing tweens from the original colour to the faded one. Hiding swaps
        // the two ends and tweens back. Either way the tween restarts from the beginning.
        _fadeTo = new UnityEngine.Color(_fadeTo.r, _fadeTo.g, _fadeTo.b, alpha);
        if(state)
        {
            FadeSprite.to = _fadeTo;
            FadeSprite.from = _fadeFrom;
            FadeSprite.ResetToBeginning();
            FadeSprite.Play(true);
        }
        else
        {
            FadeSprite.to = _fadeFrom;
            FadeSprite.from = _fadeTo;
            FadeSprite.ResetToBeginning();
            FadeSprite.Play(true);
        }
    }
}
