/*
 * Runs the crafting window, which shows recipes for one craft group at a time in a scrolling list
 * built from pooled list items. InitCoroutine lays out the window once from measured label widths,
 * builds the Block list, then hides the window. SetRecipesList, the group buttons and enabling the
 * window each rebuild the list through InitRecipesListCoroutine. Clicking a list item makes its
 * recipe the one the craft button and description show. Pressing the craft button raises
 * CraftButtonClicked and refreshes counts when the inventory suffices, or CraftShortageRsources
 * with the missing stacks otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Tools;
using UnityEngine;

public class CraftWnd : ToolboxWnd
{
    #region Fields

    /// <summary>
    /// Maps each craft group to its selector button; filled in Awake so that Start and
    /// SetSelectedCraftTypeButton can walk it.
    /// </summary>
    private Dictionary<CraftGroup, UIButtonAdv> _buttons;

    /// <summary>
    /// Width and height left for the recipe list, computed in InitCoroutine; the width is also
    /// passed to every list item when the list is built.
    /// </summary>
    private Vector2 _freeSpaceForList;
    private List<Recipe> _recipes;
    /// <summary>
    /// Recipe shown on the craft button; null when the current group has no recipes, in which case
    /// the craft button only plays its sound.
    /// </summary>
    private Recipe _selectedRecipe = null;
    private CraftGroup _selectedCraftGroup;
    /// <summary>
    /// List items are taken from and put back into this pool on every list rebuild.
    /// </summary>
    private GameObjectPool<CraftListItem> _craftListItemsCache;

    #endregion

    public event Action<Recipe> CraftButtonClicked;
    public event Action<List<ItemStack>> CraftShortageRsources;

    public UIButtonAdv ArmorCraftButton;
    public UIButtonAdv BlockCraftButton;
    public CraftButton CraftButton;
    public CraftDescriptionSection CraftDescriptionSection;
    public CraftListItem CraftListItemPrefab;
    public CraftRecipesList CraftRecipesList;
    public UIButtonAdv OtherCraftButton;
    public UIButtonAdv WeaponCraftButton;

    #region Events

    private void OnCraftButtonClicked(Recipe craftType)
    {
        Action<Recipe> handler = CraftButtonClicked;
        if (handler != null) handler(craftType);
    }

    #endregion

    #region Overrides

    public override bool Enabled
    {
        get { return base.Enabled; }
        // Enabling always refreshes the craft button for the current recipe, but the list is
        // rebuilt only when a group other than Block was selected, so reopening on Block keeps the
        // existing list.
        set
        {
            base.Enabled = value;
            if (value)
            {
                if (_selectedCraftGroup != CraftGroup.Block)
                {
                    _selectedCraftGroup = CraftGroup.Block;
                    SetSelectedCraftTypeButton(CraftGroup.Block);
                    StartCoroutine(InitRecipesListCoroutine(CraftGroup.Block));
                }
                CraftButton.Init(_selectedRecipe, GetAtlasFunc, InventoryPlayer);
            }
        }
    }

    public override LocationType LocationType { get { return LocationType.Craft; } }
    public override Toolbox.WindowType WindowType { get { return Toolbox.WindowType.Craft; } }

    #endregion

    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();
        _recipes = new List<Recipe>();
        _buttons = new Dictionary<CraftGroup, UIButtonAdv>
        {
            { CraftGroup.Armor, ArmorCraftButton },
            { CraftGroup.Block, BlockCraftButton },
            { CraftGroup.Other, OtherCraftButton },
            { CraftGroup.Weapon, WeaponCraftButton }
        };
        CraftButton.Clicked += CraftButtonOnClicked;
        Label.text = Language.Get("Game_CRAFT");
        _craftListItemsCache = new GameObjectPool<CraftListItem>(CraftListItemPrefab.gameObject,
            CraftRecipesList.Table.gameObject, 0, 50);
    }

    private void Start()
    {
        foreach (var button in _buttons)
        {
            // Copying the pair into a local gives each click lambda its own key to capture.
            var currentButton = button;
            currentButton.Value.Clicked += () => CraftTypeButtonOnClick(currentButton.Key);
            // Block starts highlighted, matching the group InitCoroutine builds first.
            currentButton.Value.SetSelectedState(currentButton.Key == CraftGroup.Block);
        }
    }

    #endregion

    #region Coroutines

    public IEnumerator InitCoroutine(Vector2 scale, List<Recipe> recipes)
    {
        // A throwaway list item used only to measure recipe names; it is destroyed once the widths
        // are known.
        var recipeListItem = NGUITools.AddChild(CraftRecipesList.Table.gameObject, CraftListItemPrefab.gameObject)
            .GetComponent<CraftListItem>();
        var add = new Vector2(2f, 1f);
        BackgroundOuter.SetVector2Scale(scale + add);
        BackgroundInner.SetVector2Scale(scale.x - Tools.BigMargin, scale.y - Tools.BigMargin);
        // The sizes read below are taken two frames after the backgrounds were resized.
        yield return null;
        yield return null;
        var backgroundScale = BackgroundInner.GetVector2Scale();
        var buttonSize = BlockCraftButton.Background.GetVector2Scale();
        float prevLength = 0;
        // Finds the widest printed name among all recipes, rounded up to whole units; with no
        // recipes it stays 0.
        for (var i = 0; i < recipes.Count; ++i)
        {
            var recipe = recipes[i];
            recipeListItem.Label.text = recipe.CraftingResult.Item.Name;
            var value = recipeListItem.Label.printedSize;
            var length = Mathf.CeilToInt(value.x);
            if (length > prevLength)
            {
                prevLength = length;
            }
        }
        // Rescales the widest name by the label's height over its font size; e.g. a printed width
        // of 120 with font size 20 and height 40 gives 120 / 0.5 = 240.
        float labelWidth = Mathf.CeilToInt(prevLength / ((float)recipeListItem.Label.fontSize / recipeListItem.Label.height));
        float resultItemWidth = recipeListItem.CalculateResultWidth(labelWidth);
        // Half the inner width left after the group button column, three small margins, one big
        // margin and the scroll bar; the result column is made at least this wide.
        var halfOfFreeSize = (backgroundScale.x - (buttonSize.x + Tools.SmallMargin * 3 + Tools.BigMargin + CraftRecipesList.ScrollBarScale.x)) * 0.5f;
        if (resultItemWidth < halfOfFreeSize)
        {
            resultItemWidth = halfOfFreeSize;
        }
        Destroy(recipeListItem.gameObject);

        var topStripLocScale = TopStrip.GetVector2Scale();
        var topStripLocPos = TopStrip.cachedTransform.localPosition;
        var topStripBottomLeftCorner = new Vector2(topStripLocPos.x - topStripLocScale.x / 2 + Tools.BigMargin, topStripLocPos.y - topStripLocScale.y - Tools.SmallMargin);
        var topStripBottomRightCorner = new Vector2(topStripLocPos.x + topStripLocScale.x / 2 - Tools.BigMargin, topStripLocPos.y - topStripLocScale.y - Tools.SmallMargin);
        CraftButton.transform.localPosition = topStripBottomLeftCorner;
        // Spreads the four group buttons over the height below the top strip; e.g. height 400,
        // strip 40, buttons 50 and SmallMargin 10 give (400-40-200-10)/3 = 50, which exceeds 40
        // (0.8 × 50), so BigMargin is used instead.
        var buttonsMargin = (backgroundScale.y - topStripLocScale.y - 4 * buttonSize.y - Tools.SmallMargin) / 3;
        if (buttonsMargin > buttonSize.y * 0.8f)
        {
            buttonsMargin = Tools.BigMargin;
        }
        BlockCraftButton.transform.localPosition = topStripBottomRightCorner;
        // Each following button sits one button height plus the margin below the previous one, in
        // the order Block, Weapon, Armor, Other.
        WeaponCraftButton.transform.localPosition = new Vector3(topStripBottomRightCorner.x, BlockCraftButton.transform.localPosition.y - (buttonSize.y + buttonsMargin));
        ArmorCraftButton.transform.localPosition = new Vector3(topStripBottomRightCorner.x, WeaponCraftButton.transform.localPosition.y - (buttonSize.y + buttonsMargin));
        OtherCraftButton.transform.localPosition = new Vector3(topStripBottomRightCorner.x, ArmorCraftButton.transform.localPosition.y - (buttonSize.y + buttonsMargin));
        yield return null;
        // The list width is what remains after the craft button, group buttons, margins and scroll
        // bar.
        _freeSpaceForList = new Vector2(backgroundScale.x - (CraftButton.Scale.x + buttonSize.x + Tools.SmallMargin * 3 + Tools.BigMargin + CraftRecipesList.ScrollBarScale.x), backgroundScale.y - topStripLocScale.y - Tools.SmallMargin);
        // When the measured result column is narrower, the list shrinks to it and the craft button
        // grows to take the rest, with its height divided by the parent's vertical scale.
        if (resultItemWidth < _freeSpaceForList.x)
        {
            _freeSpaceForList = new Vector2(resultItemWidth, _freeSpaceForList.y);
            CraftButton.Scale = new Vector2(backgroundScale.x - (resultItemWidth + buttonSize.x + Tools.SmallMargin * 3 + Tools.BigMargin + CraftRecipesList.ScrollBarScale.x), CraftButton.Scale.y / transform.parent.localScale.y);
        }
        else
        {
            CraftButton.Scale = CraftButton.Scale;
        }
        // The craft button's final size must be set before this line, because the description is
        // placed under its bottom-left corner and the list beside its top-right corner.
        CraftDescriptionSection.transform.localPosition = new Vector2(CraftButton.BottomLeftCorner.x, CraftButton.BottomLeftCorner.y - Tools.SmallMargin);
        var craftDescScale = new Vector3(CraftButton.Background.width, scale.y - topStripLocScale.y - CraftButton.Scale.y - 20);
        CraftDescriptionSection.Scale = craftDescScale;
        // Waits for the Block list to be built before repositioning the craft button table and
        // sizing the list.
        yield return StartCoroutine(InitRecipesListCoroutine(CraftGroup.Block));
        CraftButton.Table.Reposition();
        CraftButton.HideToolButtonsBackgrounds();
        CraftRecipesList.Scale = new Vector2(_freeSpaceForList.x, _freeSpaceForList.y);
        CraftRecipesList.Center = new Vector2(0, -CraftRecipesList.Scale.y * 0.5f);
        // Places the list to the right of the craft button with a small margin, with its top edge
        // level with the button's top.
        CraftRecipesList.transform.localPosition = new Vector2(CraftButton.TopRightCorner.x + CraftRecipesList.Scale.x / 2 + Tools.SmallMargin, CraftButton.TopRightCorner.y - CraftRecipesList.Scale.y / 2);
        DestroyAnchors(transform);
        // The window starts hidden once laid out; enabling it later runs the Enabled setter above.
        Enabled = false;
    }

    /// <summary>
    /// Rebuilds the list for one group from _recipes. Pooled items are put back, then one item is
    /// taken per matching recipe and initialised with its owned count and craftability. After two
    /// frames the list is repositioned and the first item is selected.
    /// </summary>
    private IEnumerator InitRecipesListCoroutine(CraftGroup craftGroup)
    {
        var i = 0;
        _craftListItemsCache.PutAll();
        var recipesForGroup = _recipes.Where(r => r.CraftGroup == craftGroup).ToList();
        for (var j = 0; j < recipesForGroup.Count; ++j)
        {
            var recipe = recipesForGroup[j];
            var recipeListItem = _craftListItemsCache.Get();
            // Zero-padded names keep text order equal to build order, e.g. "0009" comes before
            // "0010".
            recipeListItem.name = (i++).ToString("0000");
            recipeListItem.Init(recipe, GetAtlasFunc, _freeSpaceForList.x, InventoryPlayer.GetItemCount(recipe.CraftingResult.ItemId, recipe.CraftingResult.ItemDurability), recipe.CanBeCrafted(InventoryPlayer));
            recipeListItem.DragScrollView.scrollView = CraftRecipesList.UIScrollView;
            recipeListItem.OnClick += RecipeListItemOnOnClick;
        }
        yield return null;
        yield return null;
        CraftRecipesList.Reposition();
        var firstElement = _craftListItemsCache.FirstOrDefault();
        // An empty group clears the selection and the description, leaving the craft button inert.
        if (firstElement != null)
        {
            RecipeListItemOnOnClick(firstElement);
        }
        else
        {
            _selectedRecipe = null;
            CraftDescriptionSection.Text = string.Empty;
        }
        CraftRecipesList.ResetDraggablePanel();
        DestroyAnchors(CraftRecipesList.Table.transform);
    }

    #endregion

    /// <summary>
    /// Refreshes the craftability and owned counts of the pooled items; a count of zero hides the
    /// count label instead of showing 0.
    /// </summary>
    private void ReInitRecipesList()
    {
        foreach (var listItem in _craftListItemsCache)
        {
            var recipe = listItem.GetValue<Recipe>();
            listItem.CanBeCrafted = recipe.CanBeCrafted(InventoryPlayer);
            var itemCount = InventoryPlayer.GetItemCount(recipe.CraftingResult.ItemId,
                recipe.CraftingResult.ItemDurability);
            if (itemCount > 0)
            {
                listItem.ToolBtn.SetCountLabelText(itemCount.ToString());
            }
            else
            {
                listItem.ToolBtn.CountLbl.gameObject.SetActive(false);
            }
        }
    }

    public void SetRecipesList(List<Recipe> recipes)
    {
        // The list is kept by reference, and the view resets to the Block group.
        _recipes = recipes;
        SetSelectedCraftTypeButton(CraftGroup.Block);
        StartCoroutine(InitRecipesListCoroutine(CraftGroup.Block));
    }

    private void CraftButtonOnClicked()
    {
        // The click sound plays even when nothing is selected.
        Audio.PlayButtonClick();
        if (_selectedRecipe == null)
            return;
        if (_selectedRecipe.CanBeCrafted(InventoryPlayer))
        {
            OnCraftButtonClicked(_selectedRecipe);
            // After a craft, Initialize refreshes counts and the craft button for the same recipe.
            Initialize();
        }
        else
        {
            var onShortageRssources = _selectedRecipe.GetShortageRsources(InventoryPlayer);
            // When ingredients are missing, the shortage list goes to CraftShortageRsources
            // instead; with no handler, nothing happens.
            if (CraftShortageRsources != null)
            {
                CraftShortageRsources(onShortageRssources);
            }
        }
    }

    public void Initialize()
    {
        ReInitRecipesList();
        CraftButton.Init(_selectedRecipe, GetAtlasFunc, InventoryPlayer);
    }

    private void CraftTypeButtonOnClick(CraftGroup craftGroup)
    {
        // Clicking the active group again is ignored, so the list is not rebuilt.
        if (_selectedCraftGroup == craftGroup)
            return;
        _selectedCraftGroup = craftGroup;
        SetSelectedCraftTypeButton(craftGroup);
        StartCoroutine(InitRecipesListCoroutine(craftGroup));
    }

    private void SetSelectedCraftTypeButton(CraftGroup craftGroup)
    {
        foreach (var button in _buttons)
        {
            button.Value.SetSelectedState(button.Key == craftGroup);
        }
    }

    private void RecipeListItemOnOnClick(ListItem listItem)
    {
        // The cast throws if an item other than a CraftListItem is passed.
        var craftListItem = (CraftListItem)listItem;
        _selectedRecipe = craftListItem.GetValue<Recipe>();
        Audio.PlayButtonClick();
        CraftDescriptionSection.Text = _selectedRecipe.Description;
        CraftButton.Init(_selectedRecipe, GetAtlasFunc, InventoryPlayer);
        // Clearing every item before marking the clicked one leaves a single selected item.
        foreach (var item in _craftListItemsCache)
        {
            item.Selected = false;
        }
        craftListItem.Selected = true;
    }
}
