/*
 * Shows the player's main inventory and a chest's contents side by side as two palettes, and moves
 * item stacks between them. InitCoroutine scales the backgrounds and waits two frames before
 * reading sizes back. It then sizes and places both palettes and their labels, and leaves the
 * window disabled. Initialize binds a ChestTileEntity and fills both palettes. MoveItem transfers
 * a stack in either direction; on success it rechecks both inventories, refills the palettes and
 * raises NotifyChunkChanged with the chest's chunk.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Tools;

public class ChestWnd : ToolboxWnd
{
    public Palette ChestPalette;
    public Palette InventoryPalette;
    public UILabel ChestLabel;

    /// <summary>
    /// Kept between Initialize calls, so a later Initialize() with no argument reuses it;
    /// InitPalettes and MoveItem need it set.
    /// </summary>
    private ChestTileEntity _chestTileEntity;

    /// <summary>
    /// Raised only after a successful move, with the bound chest's chunk.
    /// </summary>
    public event System.Action<Chunk> NotifyChunkChanged;

    public override LocationType LocationType
    {
        get { return LocationType.Chest; }
    }

    public override Toolbox.WindowType WindowType
    {
        get { return Toolbox.WindowType.Chest; }
    }

    private void Start()
    {
        Label.text = Language.Get("HelpWnd_INVENTORY");
        ChestLabel.text = Language.Get("COMMON_CHEST");
    }

    public IEnumerator InitCoroutine(Vector2 scale)
    {

        Vector2 add = new Vector2(2f, 1f);
        BackgroundOuter.SetVector2Scale(scale + add);
        BackgroundInner.SetVector2Scale(scale.x - Tools.BigMargin, scale.y - Tools.BigMargin);

        // Sizes are read back only after two end-of-frame waits, so the background scaling set
        // above is in place before the layout below uses it.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();


        var topStripScale = TopStrip.GetVector2Scale();
        var topStripPos = (Vector2)TopStrip.cachedTransform.localPosition;

        var backgroundInnerScale = BackgroundInner.GetVector2Scale();
        float uiPanelScaleY = backgroundInnerScale.y - (topStripScale.y + 2f * Tools.SmallMargin);

        Vector2 availableSpace = new Vector2(backgroundInnerScale.x - 2f * Tools.SmallMargin - Tools.BigMargin, uiPanelScaleY );
        int buttonsCount = InventoryPalette.ToolButtons.Count + ChestPalette.ToolButtons.Count;
        // Side of a square cell whose area is the available area split over all buttons, e.g.
        // 400x300 with 12 buttons gives sqrt(10000) = 100; cells only ever grow here, never
        // shrink.
        float cellSize = Mathf.Sqrt(availableSpace.x * availableSpace.y / buttonsCount);
        if (cellSize > InventoryPalette.CellSize)
        {
            InventoryPalette.CellSize = ChestPalette.CellSize = cellSize;
        }

        // Columns that fit across the width, halved below so each palette gets half; e.g. width
        // 700 at cell 100 gives 7, so each palette gets 3 and the odd remainder adds a
        // third-of-a-cell padding to both.
        int itemsCount = Mathf.FloorToInt(availableSpace.x / Mathf.Max(InventoryPalette.CellSize, ChestPalette.CellSize));

        int remainder = itemsCount % 2;

        itemsCount = Mathf.FloorToInt(itemsCount * 0.5f);

        Vector3 t = TopStrip.transform.localPosition;
        float topLeftCornerY = t.y - topStripScale.y;
        // Top of the palettes: below the strip by half a cell plus 1% of the NGUI screen height.
        float palettePosY = topLeftCornerY - InventoryPalette.CellSize * 0.5f - Tools.NGUIScreenResolution.y * 0.01f;
        float additionalPadding = 0f;

        if (remainder > 0)
            additionalPadding = ChestPalette.CellSize * 0.33f; 


        Vector3 t1 = TopStrip.transform.localPosition;
        // The inventory palette starts at the strip's left edge and the chest palette at the
        // strip's centre, each offset by the same margin and padding.
        float inventoryPalettePosX = t1.x - (topStripScale.x) * 0.5f + Tools.BigMargin + additionalPadding;

        InventoryPalette.InitCoroutine(uiPanelScaleY, itemsCount, new Vector2(inventoryPalettePosX, palettePosY));
        Vector3 t2 = TopStrip.transform.localPosition;
        float chestPalettePosX = t2.x + Tools.BigMargin + additionalPadding;
        ChestPalette.InitCoroutine(uiPanelScaleY, itemsCount, new Vector2(chestPalettePosX, palettePosY));
        // Each label sits over its palette at left position plus half the palette width, less half
        // a cell.
        Label.cachedTransform.localPosition = new Vector2(InventoryPalette.transform.localPosition.x + InventoryPalette.Size.x * 0.5f - InventoryPalette.CellSize * 0.5f, topStripPos.y - topStripScale.y * 0.5f);
        ChestLabel.cachedTransform.localPosition = new Vector2(ChestPalette.transform.localPosition.x + ChestPalette.Size.x * 0.5f - ChestPalette.CellSize * 0.5f, topStripPos.y - topStripScale.y * 0.5f);

        yield return null;
        DestroyAnchors(transform);

        Enabled = false;
    }

    public void Initialize(ChestTileEntity chestTileEntity = null)
    {
        // A null argument keeps the previously bound chest; the method throws only when no chest
        // was ever bound.
        if (chestTileEntity != null)
        {
            _chestTileEntity = chestTileEntity;
        }
        else if (_chestTileEntity == null)
        {
            throw new System.InvalidOperationException("ChestTileEntity must be provided!");
        }

        InitPalettes();
    }

    private void InitPalettes()
    {
        // Empty inventory slots are dropped, so the inventory palette shows only occupied stacks.
        var tempInventory = new List<ItemStack>();

        foreach (var itemStack in InventoryPlayer.MainInventory)
        {
            if (itemStack != null)
                tempInventory.Add(itemStack);
        }

        InitPalette(tempInventory.ToArray(), InventoryPalette);
        InitPalette(_chestTileEntity.Contents, ChestPalette);
    }

    public void MoveItem(ItemStack itemStack, byte itemStackSize, bool isInventoryPalette)
    {
        bool isMovingComplete = false;

        // True means the stack comes from the inventory palette and goes into the chest.
        if (isInventoryPalette)
        {
            if (_chestTileEntity.AddItemStack(itemStack, itemStackSize))
            {
                isMovingComplete = true;
            }
        }
        else
        {
            // A copy holding the requested amount is offered to the inventory. The chest stack
            // then loses itemStackSize minus what is left on the copy, e.g. moving 10 with 4 left
            // on the copy removes 6.
            var similarItemStack = itemStack.Copy();
            similarItemStack.SetStackSize(itemStackSize);

            if (InventoryPlayer.AddItemStackToInventory(similarItemStack))
            {
                isMovingComplete = true;
                itemStack.DecreaseItemCount((byte)(itemStackSize - similarItemStack.StackSize));
            }
        }

        // When nothing moved, there is no refresh and no notification.
        if (!isMovingComplete)
            return;

        // Both inventories are rechecked before the palettes are rebuilt from them.
        InventoryPlayer.CheckInventoryItems();
        _chestTileEntity.CheckInventoryItems();
        InitPalettes();

        DoNotifyChunkChanged();
    }

    private void DoNotifyChunkChanged()
    {
        if (NotifyChunkChanged != null)
        {
            NotifyChunkChanged(_chestTileEntity.Chunk);
        }
    }
}
