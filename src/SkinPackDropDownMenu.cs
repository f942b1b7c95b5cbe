
/// <summary>
/// Shows a drop-down selector of skin packs: a header button with the chosen pack's icon and name,
/// above a hidden grid of SkinPackItemView rows. SetEnabled(true) hooks the header button. It
/// builds the rows at once if StoreManager is initialized, and otherwise builds them once on
/// MarketUpdated. Clicking the header toggles the list and refreshes each row's counts. Picking a
/// row, by a click or through SetSelectedItem or SetSelectedItemIndex, marks that row, copies its
/// icon and name to the header, hides the list and raises ItemSelected.
/// </summary>
public class SkinPackDropDownMenu : UnityEngine.MonoBehaviour
{
    public UIButtonAdv Button;
    public UISprite Icon;
    public UILabel Name;
    public UISprite Arrow;
    public UnityEngine.GameObject DropDownList;
    public UIGrid Container;
    public SkinPackItemView SkinPackItemView;

    private StoreManager _storeManager;
    /// <summary>
    /// Records whether the list is open. Set it through IsShoving so the arrow sprite stays in
    /// step.
    /// </summary>
    private bool _isShoving = false;

    public event System.Action<SkinPackItemView> ItemSelected;
    
    public int SelectedIndex { get; set; }
    public SkinPackItemView SelectedItem { get; private set; }

    public bool IsShoving 
    {
        get { return _isShoving; }
        set
        {
            _isShoving = value;
            Arrow.spriteName = value ? "dropbox_arrow_up" : "dropbox_arrow_down";
        }
    }

    void Awake()
    {
        _storeManager = StoreManager.Instance;
    }
    
    public void SetEnabled(bool enabled)
    {
        // The menu always starts closed here, but the list GameObject itself is not touched.
        IsShoving = false;

        if (enabled)
        {

            SelectedIndex = SkinHelper.GetCurrentSkinPackIndx();

            Button.Clicked += OnButtonClicked;

            if (_storeManager.IsInitialized)
            {
                InitItems();
                Logger.Log(Logger.LogComponents.Community, new []{"Initialized skin pack"});
            }
            else
            {
                // Builds the rows once the market arrives. OnMarketUpdated unsubscribes itself, so
                // later market updates do not rebuild the list.
                _storeManager.MarketUpdated += OnMarketUpdated;
                Logger.Log(Logger.LogComponents.Community, new []{" MarketUpdated skin pack"});
            }
        }
        else
        {
            Button.Clicked -= OnButtonClicked;

            // Removing a handler that was never added has no effect on a C# event, so this line
            // runs the same whichever enable branch was taken.
            _storeManager.MarketUpdated -= OnMarketUpdated;
        }
    }

    public void SetVisible(bool visible)
    {
        Button.Enabled = visible;
        Icon.enabled = visible;
        Name.enabled = visible;
        Arrow.enabled = visible;
    }

    private void InitItems()
    {
        // The list is made active while rows are created and the grid is repositioned, then hidden
        // again. It therefore ends closed whatever state it was in before.
        DropDownList.SetActive(true);

        ClearGrid(Container);

        for (int i = 0; i < SkinPackSet.SkinPacks.Length; i++)
        {
            SkinPack skinPack = SkinPackSet.SkinPacks[i];

            StoreItem item = _storeManager.GetItem(skinPack.Id);

            // A pack found in the store takes the store's name. A pack missing from the store is
            // listed only if it is already unlocked.
            if (item != null)
            {
                skinPack.Name = item.Name;
            }
            else
            {
                if (!skinPack.IsUnlocked)
                {
                    continue;
                }
            }

            SkinPackItemView skinPackItemView = NGUITools.AddChild(Container.gameObject, SkinPackItemView.gameObject)
                .GetComponent<SkinPackItemView>();

            // i is the pack's index in SkinPackSet, not its grid position. When packs are skipped,
            // the background parity of each row follows the set index.
            skinPackItemView.Init(skinPack, i);

            skinPackItemView.Clicked += OnItemSelected;
        }

        Container.Reposition();

        DropDownList.SetActive(false);
    }

    private void UpdateItems()
    {
        foreach (UnityEngine.Transform child in Container.GetChildList())
        {
            SkinPackItemView sp = child.GetComponent<SkinPackItemView>();
            if (sp != null)
            {
                sp.UpdateSkinPackAppearance();
            }
        }
    }

    void OnMarketUpdated()
    {
        _storeManager.MarketUpdated -= OnMarketUpdated;

        InitItems();
    }

    void ClearGrid(UIGrid grid)
    {
        foreach (UnityEngine.Transform child in grid.GetChildList())
        {
            NGUITools.Destroy(child.gameObject);
        }
    }

    public void SetButtonsState(bool state)
    {
        Button.Collider.enabled = state;
    }

    public void SetSelectedItemIndex(int indx)
    {
        DropDownList.SetActive(true);

        SkinPackItemView skinItem = null;
        foreach (UnityEngine.Transform child in Container.GetChildList())
        {
            SkinPackItemView sp = child.GetComponent<SkinPackItemView>();
            // Matches by reference against the pack at indx in the full set. An indx outside
            // SkinPacks throws.
            if (SkinPackSet.SkinPacks[indx] == sp.SkinPack)
            {
                skinItem = sp;
            }
        }

        // There is no row for that pack, for example because InitItems skipped it. The list
        // returns to its open or closed state and nothing is selected.
        if (skinItem == null)
        {
            DropDownList.SetActive(IsShoving);
            return;
        }

        skinItem.IsSelected = true;

        OnItemSelected(skinItem);

        DropDownList.SetActive(false);
    }

    public void SetSelectedItem(string id)
    {
        DropDownList.SetActive(true);

        foreach (UnityEngine.Transform child in Container.GetChildList())
        {
            SkinPackItemView sp = child.GetComponent<SkinPackItemView>();
            // The first row whose pack Id matches is selected.
            if (sp.SkinPack.Id == id)
            {
                sp.IsSelected = true;
                OnItemSelected(sp);
                DropDownList.SetActive(false);
                return;
            }
        }

        DropDownList.SetActive(IsShoving);
    }

    private void OnButtonClicked()
    {
        IsShoving = !IsShoving;
        DropDownList.SetActive(IsShoving);
        UpdateItems();
        Audio.PlayButtonClick();
    }

    private void OnItemSelected(SkinPackItemView skinPackItemView)
    {
        // SelectedIndex is the pack's position in SkinPackSet, looked up from the pack. It
        // therefore stays correct even when some rows were skipped.
        SelectedIndex = SkinPackSet.GetSkinPackIndex(skinPackItemView.SkinPack);
        SelectedItem = skinPackItemView;
        foreach (UnityEngine.Transform child in Container.GetChildList())
        {
            SkinPackItemView sp = child.GetComponent<SkinPackItemView>();
            // Other rows are deselected by comparing their displayed name text with the chosen
            // row's name text.
            if(sp.Name.text != skinPackItemView.Name.text) sp.IsSelected = false;
        }

        skinPackItemView.IsSelected = true;
        // Closing the list here means every selection path ends with the list hidden.
        HideDropDown();
        Icon.spriteName = skinPackItemView.Icon.spriteName;
        Name.text = skinPackItemView.Name.text;
        Audio.PlayButtonClick();
        if (ItemSelected != null) ItemSelected(skinPackItemView);
    }

    public void HideDropDown()
    {
        IsShoving = false;
        DropDownList.SetActive(false);
    }
}
