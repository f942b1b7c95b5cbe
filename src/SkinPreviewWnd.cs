
/// <summary>
/// Previews one skin from SkinPackSet with its name, its price and a player icon the mouse can
/// rotate. Buy hides the window, raises Closed and then purchases the skin by Id. Close only hides
/// the window and raises Closed.
/// </summary>
public class SkinPreviewWnd : UnityEngine.MonoBehaviour
{
    private Skin _skin;
    private StoreManager _storeManager;

    public UIButtonAdv BuyBtn;
    public UIButtonAdv CloseBtn;
    public UILabel Name;
    public PlayerIcon PlayerIcon;
    public UILabel Price;

    public event System.Action Closed;

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public void Init(int skinIndx, int skinPackIndx)
    {
        _skin = SkinPackSet.SkinPacks[skinPackIndx].Skins[skinIndx];
        // _storeManager is set only here, so Init must run before Buy is clicked.
        _storeManager = StoreManager.Instance;
        Name.text = _skin.Name;
        Price.text = _skin.Price.ToString();
        PlayerIcon.Init(skinIndx, skinPackIndx, false);
        PlayerIcon.RotationByMouse(true);
    }

    private void OnBuyBtnClicked()
    {
        Enabled = false;
        OnClose();
        _storeManager.Purchase(_skin.Id);
    }

    private void OnCloseBtnClicked()
    {
        Enabled = false;
        OnClose();
    }

    void Awake()
    {
        BuyBtn.Clicked += OnBuyBtnClicked;
        CloseBtn.Clicked += OnCloseBtnClicked;
        BuyBtn.Label.text = Language.Get("Store_BUY");
        CloseBtn.Label.text = Language.Get("Common.Close");
    }

    void OnDestroy()
    {
        Destroy();
    }

    /// <summary>
    /// Removes the button handlers that Awake added, when the object is destroyed.
    /// </summary>
    void Destroy()
    {
        BuyBtn.Clicked -= OnBuyBtnClicked;
        CloseBtn.Clicked -= OnCloseBtnClicked;
    }

    private void OnClose()
    {
        if(Closed != null) Closed();
    }
}
