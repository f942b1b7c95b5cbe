
/// <summary>
/// Draws one row of the skin-pack list. Init stores the pack, shows its name and icon, hides one of
/// the alternating backgrounds and computes the unlock display. A click on the GameObject raises
/// Clicked with this row.
/// </summary>
public class SkinPackItemView : UnityEngine.MonoBehaviour
{
    private bool _isSelected;

    public UISprite[] Backgrounds;
    public UISprite Icon;
    public UILabel Name;
    public UISprite Selection;
    public UILabel SkinCountLabel;
    public UISprite ChechkIcon;

    public event System.Action<SkinPackItemView> Clicked;

    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            _isSelected = value;
            Selection.enabled = value;
        }
    }

    public SkinPack SkinPack { private set; get; }

    public void Init(SkinPack skinPack, int index = 0)
    {
        IsSelected = false;
        SkinPack = skinPack;
        Name.text = skinPack.Name;
        Icon.spriteName = skinPack.Id;
        // Index 3 disables Backgrounds[1], so the array needs at least two entries.
        Backgrounds[index%2].enabled = false;
        UpdateSkinPackAppearance();
    }

    public void UpdateSkinPackAppearance()
    {
        // Refreshes the pack before counting. The unlocked count includes every skin, not only
        // available ones. For example, 2 unlocked of 5 available shows "2/5". Both 5 of 5 and 0 of
        // 0 show the check icon, and 0 of 5 shows neither.
        SkinPack.Update();

        int unlockedCount = 0;
        int avaliableCount = 0;
        for (int i = 0; i < SkinPack.Skins.Count; i++)
        {
            Skin skin = SkinPack.Skins[i];
            if (skin.IsAvailable) avaliableCount++;
            if (skin.IsUnlocked) unlockedCount++;
        }
        if (unlockedCount > 0 && unlockedCount < avaliableCount)
        {
            ChechkIcon.gameObject.SetActive(false);
            SkinCountLabel.gameObject.SetActive(true);
            SkinCountLabel.text = unlockedCount + "/" + avaliableCount;
        }
        else if (unlockedCount == avaliableCount)
        {
            ChechkIcon.gameObject.SetActive(true);
            SkinCountLabel.gameObject.SetActive(false);
        }
        else
        {
            ChechkIcon.gameObject.SetActive(false);
            SkinCountLabel.gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        UIEventListener.Get(gameObject).onClick += go => { OnItemClicked(); }; 
    }

    private void OnItemClicked()
    {
        if (Clicked != null) Clicked(this);
    }
}
