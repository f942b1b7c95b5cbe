/*
 * Builds and runs the toolbox UI. This covers a row of hotkeys, an inventory window and, in
 * survival mode, craft, furnace, chest and armor windows spawned from prefabs. Init must run
 * first, and only while the object is active: it spawns the windows, builds two runtime sprite
 * atlases from the item set, creates palette and hotkey buttons wired to handlers, then starts a
 * coroutine that lays everything out over several frames and raises Initialized. Button events
 * flow into handlers that move stacks or equip armor and raise Select, LongPress or ArmorChanged.
 * SyncWithInventory and OnAtlasUpdate later refresh the buttons from Player.Instance.Inventory's
 * hot bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Tools;
using UnityEngine;

[AddComponentMenu("Scripts/GUI/Toolbox")]
public class Toolbox : MonoBehaviour
{
    /// <summary>
    /// Window kinds matched against ToolboxWnd.WindowType to pick prefabs and to choose the visible
    /// window; None shows no window.
    /// </summary>
    public enum WindowType : byte
    {
        None,
        Inventory,
        Craft,
        Furnace,
        Chest,
        Armor
    }

    /// <summary>
    /// Init looks prefabs up by WindowType with First, which throws if a needed type is absent:
    /// Inventory is always needed, and survival needs all five.
    /// </summary>
    public ToolboxWnd[] PrefabWindows;
    /// <summary>
    /// Windows actually spawned: only Inventory outside survival, five in survival. Layout and
    /// ShowToolboxWindow iterate exactly this array.
    /// </summary>
    private ToolboxWnd[] _windows;

    public ToolBtn BlockBtnPrefab;

    public Shader ButtonsShader;

    public Hotkeys Hotkeys;
    /// <summary>
    /// One button per Hotkeys.Count, index-aligned with the inventory HotBar array; SetHotkeys,
    /// SyncHudWithHotBar and OnAtlasUpdate all rely on button i showing slot i.
    /// </summary>
    public List<ToolBtn> HotkeysItems { get; private set; }
    public InventoryWnd Inventory { get; private set; }
    public CraftWnd Craft { get; private set; }
    public FurnaceWnd Furnace { get; private set; }
    public ChestWnd Chest { get; private set; }
    public ArmorWnd Armor { get; private set; }

    public event Action ArmorChanged;
    public event Action<ItemStack, bool> Select;
    public event Action<ItemStack> LongPress;
    /// <summary>
    /// Carries the hotbar's top Y in screen space, computed from CurrentCamera.
    /// </summary>
    public event Action<float> Initialized;

    /// <summary>
    /// Tied to the object's own activeSelf flag; while false, click, select and long-press handlers
    /// ignore input.
    /// </summary>
    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public UIWidget Container;
    private ItemSet _itemSet;
    private UIAtlas _blockAtlas;
    private UIAtlas _itemAtlas;
    /// <summary>
    /// Copy of the map's item set, sorted by ascending Id in Init.
    /// </summary>
    private Item[] _items;
    public Camera CurrentCamera;

    public void Init(float availableLength, float leftIndent)
    {
        // When inactive nothing is built, so windows, atlases and HotkeysItems stay null.
        if (!Enabled)
            return;
        // Hooks atlas changes so both button atlas materials are rebuilt from the shared atlases.
        AtlasResources.Instance.UpdateAtlas += OnAtlasUpdate;

        // Static hooks shared by all ToolboxWnd instances, set before any window is spawned.
        ToolboxWnd.GetAtlasFunc = GetAtlas;
        ToolboxWnd.InventoryPlayer = Player.Instance.Inventory;

        Inventory =
            NGUITools.AddChild(this.gameObject,
                               PrefabWindows.First(w => w.WindowType == WindowType.Inventory).gameObject).GetComponent
                <InventoryWnd>();
        if (Globals.IsSurvival)
        {
            Furnace =
                NGUITools.AddChild(this.gameObject,
                                   PrefabWindows.First(w => w.WindowType == WindowType.Furnace).gameObject).GetComponent
                    <FurnaceWnd>();
            Craft =
                NGUITools.AddChild(this.gameObject,
                                   PrefabWindows.First(w => w.WindowType == WindowType.Craft).gameObject).GetComponent
                    <CraftWnd>();
            Chest =
                NGUITools.AddChild(this.gameObject,
                                   PrefabWindows.First(w => w.WindowType == WindowType.Chest).gameObject).GetComponent
                    <ChestWnd>();
            Armor =
                NGUITools.AddChild(this.gameObject,
                                   PrefabWindows.First(w => w.WindowType == WindowType.Armor).gameObject).GetComponent
                    <ArmorWnd>();
            // Clicking an icon of worn armor removes that piece.
            Armor.ArmorIcons.IconClicked += ArmorIconsOnIconClicked;

            _windows = new ToolboxWnd[5] {Inventory, Craft, Furnace, Chest, Armor};
        }
        else
        {
            _windows = new ToolboxWnd[1] {Inventory};
        }
        _itemSet = Map.Instance.ItemSet;

        _items = _itemSet.ToArray();
        // Explicit three-way comparison on Id; for example Ids 7, 2, 5 become 2, 5, 7.
        Array.Sort(_items, (item, item1) =>
                                item.Id > item1.Id ? 1 : item.Id < item1.Id ? -1 : 0);

        // new Material copies the opaque atlas material, so assigning ButtonsShader changes only
        // the copy used by buttons.
        _blockAtlas = gameObject.AddComponent<UIAtlas>();
        _blockAtlas.spriteMaterial = new Material(AtlasResources.Instance.OpaqueAtlas.GetMaterial());
        _blockAtlas.spriteMaterial.shader = ButtonsShader;
        
        var blockSpriteList = new List<UISpriteData>(_items.Length);
        _itemAtlas = gameObject.AddComponent<UIAtlas>();
        _itemAtlas.spriteMaterial = new Material(AtlasResources.Instance.ItemAtlas.GetMaterial());
        _itemAtlas.spriteMaterial.shader = ButtonsShader;

        var itemSpriteList = new List<UISpriteData>(_items.Length);
        _blockAtlas.spriteList = blockSpriteList;
        _itemAtlas.spriteList = itemSpriteList;
        // Block sprite rectangles are converted with the block atlas texture size; non-block items
        // use the item atlas texture size.
        var width = _blockAtlas.texture.width;
        var height = _blockAtlas.texture.height;
        for (var i = 0; i < _items.Length; i++)
        {
            var item = _items[i];
            if (item == null)
                continue;
            Rect rectInPixels;
            // Non-block items get one sprite, named after the item, from the Front preview face in
            // the item atlas.
            if (!item.IsBlock)
            {
                rectInPixels = NGUIMath.ConvertToPixels(item.GetPreviewFace(CubeFace.Front), _itemAtlas.texture.width,
                                      _itemAtlas.texture.height, false);

                var spriteData = new UISpriteData()
                {
                    x = (int) rectInPixels.x,
                    y = (int) rectInPixels.y,
                    width = (int) rectInPixels.width,
                    height = (int) rectInPixels.height,
                    name = item.Name
                };
                itemSpriteList.Add(spriteData);
                continue;
            }

            // Blocks get three sprites from the Front, Top and Left faces, named Name, Name +
            // "Top" and Name + "Left"; lookups by those names depend on this suffix scheme.
            rectInPixels = NGUIMath.ConvertToPixels(item.GetPreviewFace(CubeFace.Front), width, height, false);
            var uiSpriteData = new UISpriteData()
            {
                x = (int) rectInPixels.x,
                y = (int) rectInPixels.y,
                width = (int) rectInPixels.width,
                height = (int) rectInPixels.height,
                name = item.Name
            };
            blockSpriteList.Add(uiSpriteData);
            rectInPixels = NGUIMath.ConvertToPixels(item.GetPreviewFace(CubeFace.Top), width, height, false);

            uiSpriteData = new UISpriteData()
            {
                x = (int) rectInPixels.x,
                y = (int) rectInPixels.y,
                width = (int) rectInPixels.width,
                height = (int) rectInPixels.height,
                name = item.Name + "Top"
            };
            blockSpriteList.Add(uiSpriteData);
            rectInPixels = NGUIMath.ConvertToPixels(item.GetPreviewFace(CubeFace.Left), width, height, false);

            uiSpriteData = new UISpriteData()
            {
                x = (int) rectInPixels.x,
                y = (int) rectInPixels.y,
                width = (int) rectInPixels.width,
                height = (int) rectInPixels.height,
                name = item.Name + "Left"
            };
            blockSpriteList.Add(uiSpriteData);
        }

        var inventory = Player.Instance.Inventory;
        for (var i = 0; i < inventory.MaxSize; i++)
        {
            // Outside survival only occupied slots get a palette button; survival creates one for
            // every slot, empty ones included.
            if (!Globals.IsSurvival && inventory[i] == null)
                continue;
            var btn = CreateButton(Inventory.Palette, i);

            btn.Clicked += PaletteOnClick;
            btn.LongPress += OnLongPress;
            
        }

        var hotbar = inventory.HotBar;
        HotkeysItems = new List<ToolBtn>(Hotkeys.Count);
        for (var i = 0; i < Hotkeys.Count; i++)
        {
            ToolBtn hotkey = CreateEmptyBtn(Hotkeys.Items.gameObject, i);
            ItemStack itemStack = hotbar[i];
            // A missing stack or a stack without an Item leaves the hotkey blank apart from
            // clearing its count label.
            if (itemStack != null && itemStack.Item != null)
            {
                hotkey.Init(itemStack, GetAtlas(itemStack), itemStack.StackSize, 1);
            }
            else
            {
                hotkey.CountLbl.text = string.Empty;
            }

            hotkey.Clicked += HotkeyOnClick;
            hotkey.LongPress += OnLongPress;
            HotkeysItems.Add(hotkey);
        }
        if (Globals.IsSurvival)
        {
            for (var i = 0; i < inventory.MaxSize; i++)
            {  
                var fbtn = CreateButton(Furnace.Palette, i);
                fbtn.Pressed += FurnaceOnPressed;
                fbtn.Pressing += FurnaceOnPressing;
            }

            // The chest's own palette has a fixed 27 buttons, while the inventory-side palettes
            // use MaxSize.
            for (var i = 0; i < 27; i++)
            {
                var btn = CreateButton(Chest.ChestPalette, i);
                // The lambdas fix the direction flag: false for buttons in the chest palette, true
                // for the player's inventory side.
                btn.Pressed += (toolBtn, state) => ChestOnPressed(toolBtn, state, false);
                btn.Pressing += ChestOnPressing;
               
            }
            for (var i = 0; i < inventory.MaxSize; i++)
            {
                var btn = CreateButton(Chest.InventoryPalette, i);
                btn.Pressed += (toolBtn, state) => ChestOnPressed(toolBtn, state, true);
                btn.Pressing += ChestOnPressing;

            }

           for (var i = 0; i < inventory.MaxSize; i++)
           {
               var btn = CreateButton(Armor.Palette, i);
               btn.Clicked += ArmorBtnOnClicked;
           }
        }

        Reposition(availableLength, leftIndent);
    }

    /// <summary>
    /// Hold progress shared by furnace and chest buttons: Pressing events set it, and the release
    /// handler reads it and resets it to 0.
    /// </summary>
    private float _pressingProgress;
    private void FurnaceOnPressed(ToolBtn toolBtn, bool state)
    {
        if (state == false && toolBtn.ItemStack != null)
        {
            // The amount moved is the stack size times hold progress, rounded up and at least 1;
            // for example a stack of 64 at progress 0.3 gives ceil(19.2) = 20, and progress 0
            // gives 1.
            var count = (byte)Mathf.CeilToInt(toolBtn.ItemStack.StackSize*_pressingProgress);
            if (count == 0)
                count = 1;
            Furnace.SetSourceOrFuel(toolBtn.ItemStack, count);
            // After the stack goes to the furnace, the inventory is rechecked and the furnace
            // palette rebuilt to show what remains.
            Player.Instance.Inventory.CheckInventoryItems();
            Furnace.InitPalette();
            _pressingProgress = 0;
        }
    }
    private void FurnaceOnPressing(ToolBtn toolBtn, float progress)
    {
        _pressingProgress = progress;
    }
    private void ChestOnPressed(ToolBtn toolBtn, bool state, bool isInventoryPalette)
    {
        if (state == false && toolBtn.ItemStack != null)
        {
            var count = (byte)Mathf.CeilToInt(toolBtn.ItemStack.StackSize * _pressingProgress);
            if (count == 0)
                count = 1;
            // Reset before MoveItem, with the same rounding rule as the furnace.
            _pressingProgress = 0;
            
            Chest.MoveItem(toolBtn.ItemStack, count,isInventoryPalette);
        }
    }
    private void ChestOnPressing(ToolBtn toolBtn, float progress)
    {
        _pressingProgress = progress;
    }

    private void OnArmorChanged()
    {
        if (ArmorChanged != null)
            ArmorChanged();
    }
    
    /// <summary>
    /// Equips from the armor palette; empty buttons are ignored, and the window is reinitialized
    /// before ArmorChanged fires.
    /// </summary>
    private void ArmorBtnOnClicked(ToolBtn toolBtn)
    {
        if (toolBtn.ItemStack == null)
            return;
        Armor.SetArmor(toolBtn.ItemStack);
        Armor.Initialize();
        OnArmorChanged();
    }
    private void ArmorIconsOnIconClicked(ToolBtn toolBtn)
    {
        if (toolBtn.ItemStack == null)
            return;
        Armor.ClearArmorIcon(toolBtn);
        Armor.Initialize();
        OnArmorChanged();
    }
    private void Reposition(float availableLenght, float leftIndent)
    {
        StartCoroutine(RepositionCoroutine(availableLenght, leftIndent));
       
    }

    /// <summary>
    /// The steps are split across frames by WaitForEndOfFrame: lay out hotkeys and size the outer
    /// background, then size the inner background and place windows, then initialize windows one
    /// after another and report the hotbar top.
    /// </summary>
    private IEnumerator RepositionCoroutine(float availableLenght, float leftIndent)
    {
        Hotkeys.Items.Reposition();
        yield return new WaitForEndOfFrame();

        var hotkeysItemsSize = NGUIMath.CalculateRelativeWidgetBounds(Hotkeys.Items.transform).size;
        // The outer background is the hotkey bounds plus 3% of NGUI screen width and 5% of its
        // height; for example bounds of 600x80 on 1280x720 give 638.4x116.
        var scale = new Vector2(hotkeysItemsSize.x + Tools.NGUIScreenResolution.x*0.03f, hotkeysItemsSize.y + Tools.NGUIScreenResolution.y * 0.05f);
        Hotkeys.BackOuter.SetVector2Scale(scale);
        yield return new WaitForEndOfFrame();

        var hotkeysBackLocalScale = Hotkeys.BackOuter.GetVector2Scale();
        // The inner background is 10 units smaller on each axis, and the items are lifted to the
        // background's height.
        Hotkeys.BackInner.SetVector2Scale(new Vector2(hotkeysBackLocalScale.x - 10, hotkeysBackLocalScale.y - 10));
        Hotkeys.Items.transform.localPosition = new Vector3(Hotkeys.Items.transform.localPosition.x, hotkeysBackLocalScale.y, Hotkeys.Items.transform.localPosition.z);
        SetHotbarPosition(availableLenght, leftIndent);


        var hotkeyBackPosition = Hotkeys.BackOuter.cachedTransform.localPosition;
        // Top edge of the outer background, its local Y plus half its height; for example Y -300
        // with height 116 gives -242. Every window's bottom is set to this value.
        var hotkeysSize = hotkeyBackPosition.y + hotkeysBackLocalScale.y*0.5f;
        for (var i = 0; i < _windows.Length; i++)
        {
            var w = _windows[i];
            var pos = w.transform.localPosition;
            pos.y = hotkeysSize;
            w.transform.localPosition = pos;
        }

        yield return new WaitForEndOfFrame();

        // Free height above the hotbar in this transform's unscaled units; each window's
        // InitCoroutine gets it with the full unscaled screen width.
        var freeSpace = Tools.NGUIScreenResolution.y/transform.localScale.y - hotkeysSize;
        var fullScale = new Vector2(Tools.NGUIScreenResolution.x/transform.localScale.x, freeSpace);
        yield return StartCoroutine(Inventory.InitCoroutine(fullScale));
        if (Globals.IsSurvival)
        {
            yield return StartCoroutine(Craft.InitCoroutine(fullScale, CraftingFactory.Instance.AllRecipes));
            yield return StartCoroutine(Armor.InitCoroutine(fullScale, Player.Instance.Inventory.MaxSize));
            yield return StartCoroutine(Furnace.InitCoroutine(fullScale, Player.Instance.Inventory.MaxSize));
            yield return StartCoroutine(Chest.InitCoroutine(fullScale));            
        }

        var topScreenPos = CurrentCamera.WorldToScreenPoint(Hotkeys.BackOuter.cachedTransform.position);
        // The hotbar top in screen space is the background centre's screen Y plus half its height,
        // converted by local scale and NGUIScreenRatio.
        var hotbarsTopY = topScreenPos.y + hotkeysBackLocalScale.y*transform.localScale.y/Tools.NGUIScreenRatio*0.5f;
      
      
        // UIAnchor components under the hotbar are destroyed only after all measurements above are
        // taken.
        Hotkeys.transform.DestroyComponentRecursively<UIAnchor>();
        OnInitialized(hotbarsTopY);
    }

    public void SetHotbarPosition(float availableLength, float leftIndent)
    {
        // Centres the hotbar in the span starting at leftIndent, measured from the screen centre;
        // for example indent 200, length 800 and width 1280 give 200 + 400 - 640 = -40.
        var posX = leftIndent + availableLength*0.5f - Tools.NGUIScreenResolution.x*0.5f;
        Hotkeys.Position = new Vector3(posX, Hotkeys.transform.localPosition.y, Hotkeys.transform.localPosition.z);
    }

    /// <summary>
    /// Fires only while enabled; isHotkeys tells listeners whether the choice came from the hotbar.
    /// </summary>
    private void DoSelect(ItemStack itemStack, bool isHotkeys = false)
    {
        if (Select != null && Enabled)
        {
            Select(itemStack, isHotkeys);
        }
    }

    private void OnLongPress(ToolBtn btn)
    {
        if (LongPress != null && Enabled)
        {
            LongPress(btn.ItemStack);
        }
    }

    protected virtual void OnInitialized(float hotbarsTop)
    {
        if (Initialized != null)
            Initialized(hotbarsTop);
    }

    private void HotkeyOnClick(ToolBtn btn)
    {
        if (!Enabled)
            return;
        Audio.PlayButtonClick();
        SetActiveHotkey(btn);
        DoSelect(btn.ItemStack, true);
    }

    private void PaletteOnClick(ToolBtn btn)
    {
        if (!Enabled)
            return;
        Audio.PlayButtonClick();
        DoSelect(btn.ItemStack);
        // Stacks are compared by reference to decide whether this exact stack is already on the
        // hotbar.
        var isNotOnHotbar = HotkeysItems.All(h => h.ItemStack != btn.ItemStack);
        if (isNotOnHotbar)
        {
            var itemStacks = HotkeysItems.Select(h => h.ItemStack).ToList();
            var index = itemStacks.FirstEmpty(itemStacks.Count - 1);
            // When FirstEmpty reports -1 the stack is inserted at slot 0 and the last one dropped,
            // shifting the rest right; for example [A, B, C] plus D becomes [D, A, B].
            if (index == -1)
            {
                index = 0;
                itemStacks.Insert(index, btn.ItemStack);
                itemStacks.RemoveAt(itemStacks.Count - 1);
            }
            else
            {
                itemStacks[index] = btn.ItemStack;
            }
            SetHotkeys(itemStacks);
        }
        // The stack is on the hotbar by now, either already or through SetHotkeys, so First finds
        // its button, which is then highlighted and blinked.
        var activeBtn = HotkeysItems.First(hk => hk.ItemStack == btn.ItemStack);
        SetActiveHotkey(activeBtn);
        activeBtn.Blink();
    }


    /// <summary>
    /// Requires a non-null Item: blocks use the block atlas, everything else the item atlas.
    /// </summary>
    public UIAtlas GetAtlas(ItemStack itemStack)
    {
        return itemStack.Item.IsBlock ? _blockAtlas : _itemAtlas;
    }


    private ToolBtn CreateEmptyBtn(GameObject parent, int i)
    {
        var btn = NGUITools.AddChild(parent, BlockBtnPrefab.gameObject).GetComponent<ToolBtn>();
        btn.Selected = false;
        // Button names are zero-padded to three digits, for example 7 becomes "007".
        btn.name = i.ToString("000");
        return btn;
    }

    private ToolBtn CreateButton(Palette palette, int i)
    {
        var btn = CreateEmptyBtn(palette.Items.gameObject, i);
        // Lets dragging on a button scroll its palette's scroll view.
        btn.gameObject.AddComponent<UIDragScrollView>().scrollView = palette.UIScrollView;
        palette.AddButton(btn);
        return btn;
    }

    public void HideAllHotkeysFrames()
    {
        for (int i = 0; i < HotkeysItems.Count; i++)
        {
            HotkeysItems[i].Selected = false;
        }
    }

    public void SetActiveHotkey(ToolBtn btn)
    {
        for (int i = 0; i < HotkeysItems.Count; i++)
        {
            HotkeysItems[i].Selected = false;
        }
        btn.Selected = true;
    }
    /// <summary>
    /// A negative index selects the first empty hotkey; an index past the end resolves to the last
    /// one through GetHotkey. Only a negative index with no empty hotkey logs the warning.
    /// </summary>
    public void SetActiveHotkey(int index)
    {
        var btn = index <= -1 
            ? HotkeysItems.FirstOrDefault(h => h.ItemStack == null) 
            : GetHotkey(index);
        
        if (btn!= null)            
            SetActiveHotkey(btn);
        else
            Logger.LogWarning("Invalid hotkey index");
    }
    /// <summary>
    /// Writes the stacks to hotkeys in list order, clearing a button for each null entry; the list
    /// must not be longer than HotkeysItems.
    /// </summary>
    private void SetHotkeys(List<ItemStack> itemStacks)
    {
        var i = 0;
        for (var j = 0; j < itemStacks.Count; j++)
        {
            var itemStack = itemStacks[j];
            var hotKey = HotkeysItems[i++];
            if (itemStack == null)
            {
                hotKey.Clear();
                continue;
            }
            hotKey.Init(itemStack, itemStack.Item.IsBlock ? _blockAtlas : _itemAtlas, itemStack.StackSize, 1);
        }
    }

    public ToolBtn GetHotkey(int pos)
    {
        // Indexes past the end resolve to the last hotkey; negative positions are not handled
        // here.
        if (pos > HotkeysItems.Count - 1)
            return HotkeysItems.Last();
        return HotkeysItems[pos];
    }

    /// <summary>
    /// Refreshes the hotbar, then reinitializes only the window that ToolboxWnd.ActiveWindow names;
    /// unknown enum values throw.
    /// </summary>
    public void SyncWithInventory()
    {
        SyncHudWithHotBar();
        switch (ToolboxWnd.ActiveWindow)
        {
            case WindowType.Inventory:
                Inventory.Initialize();
                break;
            case WindowType.Craft:
                Craft.Initialize();
                break;
            case WindowType.Furnace:
                Furnace.Initialize(null);
                break;
            case WindowType.Chest:
                Chest.Initialize(null);
                break;
            case WindowType.Armor:
                Armor.Initialize();
                break;
            case WindowType.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Stops at the shorter of the hot bar and HotkeysItems, and does nothing if the hotkeys were
    /// never created. A selected hotkey raises Select again with its slot's current stack, while
    /// emptied slots lose their selection.
    /// </summary>
    private void SyncHudWithHotBar()
    {
        var inventoryHotbar = Player.Instance.Inventory.HotBar;
        for (int i = 0; i < inventoryHotbar.Length; i++)
        {
            if (HotkeysItems == null)
                continue;
            if (i > HotkeysItems.Count - 1)
                break;
            ToolBtn hotKey = HotkeysItems[i];
            ItemStack iStack = inventoryHotbar[i];
            if (iStack == null)
            {
                hotKey.Clear();
                hotKey.Selected = false;
                continue;
            }
            if (hotKey.Selected)
                DoSelect(iStack);
            hotKey.Init(iStack, iStack.Item.IsBlock ? _blockAtlas : _itemAtlas, iStack.StackSize, 1);
        }
        // If the inventory no longer has a current item, the player's current item is set to null
        // to match.
        if (Player.Instance.Inventory.CurrentItem == null)
        {
            Player.Instance.SetCurrentItem(null);
        }
    }

    /// <summary>
    /// Fills furnace palette buttons from the list in order; extra buttons are cleared and extra
    /// items are ignored.
    /// </summary>
    public void InitFurnace(List<ItemStack> items)
    {
        for (var i = 0; i < Furnace.Palette.ToolButtons.Count; i++)
        {
            var fbtn = Furnace.Palette.ToolButtons[i];
            if (i > items.Count - 1)
            {
                fbtn.Clear();
                continue;
            }
            var itemStack = items[i];
            fbtn.Init(itemStack, GetAtlas(itemStack), itemStack.StackSize, 1);
        }
    }

    /// <summary>
    /// Hides the block name label and enables only the window whose type matches; None disables
    /// them all.
    /// </summary>
    public void ShowToolboxWindow(WindowType type)
    {
        Hotkeys.BlockNameLabel.Enabled = false;
        ToolboxWnd.ActiveWindow = type;
        for (var i = 0; i < _windows.Length; i++)
        {
            var w = _windows[i];
            w.Enabled = w.WindowType == type;
        }
    }

    /// <summary>
    /// Swaps in fresh copies of both atlas materials, destroying each old material only after its
    /// replacement is assigned, then reinitializes the hotkeys. It indexes the hot bar by hotkey
    /// count, so the hot bar must be at least that long.
    /// </summary>
    private void OnAtlasUpdate()
    {
        var oldBlockMaterial = _blockAtlas.spriteMaterial;
        _blockAtlas.spriteMaterial = new Material(AtlasResources.Instance.OpaqueAtlas.GetMaterial());
        _blockAtlas.spriteMaterial.shader = ButtonsShader;
        if (oldBlockMaterial != null)
            Destroy(oldBlockMaterial);

        var oldItemMaterial = _itemAtlas.spriteMaterial;
        _itemAtlas.spriteMaterial = new Material(AtlasResources.Instance.ItemAtlas.GetMaterial());
        _itemAtlas.spriteMaterial.shader = ButtonsShader;
        if (oldItemMaterial != null)
            Destroy(oldItemMaterial);

        var inventory = Player.Instance.Inventory;
        var hotbar = inventory.HotBar;
        for (int i = 0; i < HotkeysItems.Count; i++)
        {
            ToolBtn hotkey = HotkeysItems[i];
            ItemStack itemStack = hotbar[i];
            if (itemStack != null && itemStack.Item != null)
            {
                hotkey.Init(itemStack, GetAtlas(itemStack), itemStack.StackSize, 1);
            }
            else
            {
                hotkey.CountLbl.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Recomputes the hotbar top with the coroutine's formula after invalidating Container, and
    /// raises Initialized again without rerunning the layout.
    /// </summary>
    public void UpdatePosition()
    {
        Container.Invalidate(true);
        var hotkeysBackLocalScale = Hotkeys.BackOuter.GetVector2Scale();
        float hotbarsTopY;
        var topScreenPos = CurrentCamera.WorldToScreenPoint(Hotkeys.BackOuter.cachedTransform.position);
        hotbarsTopY = topScreenPos.y + hotkeysBackLocalScale.y * transform.localScale.y / Tools.NGUIScreenRatio * 0.5f;
        OnInitialized(hotbarsTopY);
    }
}
