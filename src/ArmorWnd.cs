/*
 * Builds the armor window: a player preview, the armor slot column and a palette of the player's
 * armor items. InitCoroutine lays these out over several frames from the window scale. It may grow
 * the palette cell or shrink the preview so at least one column fits, and it leaves the window
 * disabled. Initialize then fills the preview, slots and palette from InventoryPlayer. SetArmor
 * and ClearArmorIcon keep the preview, the slot icons and the inventory in step when one item is
 * equipped or removed.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Tools;
using UnityEngine;
using Tools = Assets.Scripts.Tools.Tools;

public class ArmorWnd : ToolboxWnd
{
	public Palette Palette;
	public PlayerIcon PlayerIcon;
	public ArmorIcons ArmorIcons;

	public override LocationType LocationType
	{
		get { return LocationType.Armor; }
	}

	public override Toolbox.WindowType WindowType
	{
		get { return Toolbox.WindowType.Armor; }
	}

	public IEnumerator InitCoroutine(Vector2 scale, int maxItems)
	{
		Vector2 playerIconSize = PlayerIcon.Size;
		// The left section holds the preview, the slot column and three small margins, and the
		// palette gets the remaining width.
		float leftSectionSizeX = playerIconSize.x + ArmorIcons.Size.x + Tools.SmallMargin*3;
		float freeWidth = scale.x - (leftSectionSizeX + Tools.SmallMargin);

		PlayerIcon.Init(true);

		var add = new Vector2(2, 1);
		BackgroundOuter.SetVector2Scale(scale + add);
		BackgroundInner.SetVector2Scale(new Vector2(scale.x - Tools.BigMargin, scale.y - Tools.BigMargin));

		// Waits so the resized background sprites have taken effect before their scales are read
		// back below.
		yield return new WaitForEndOfFrame();

		Vector2 backgroundInnerScale = BackgroundInner.GetVector2Scale();
		Vector2 topStripScale = TopStrip.GetVector2Scale();

		Vector2 availableSpace = AvailableSpace(freeWidth, backgroundInnerScale, topStripScale.y);

		int horizontalItemsCount = Mathf.FloorToInt(availableSpace.x/Palette.CellSize);

		float freeHeightOuter = BackgroundOuter.height - topStripScale.y;

		PlayerIcon.Position = new Vector2(
			-backgroundInnerScale.x*0.5f + Tools.SmallMargin + PlayerIcon.Size.x*0.5f,
			freeHeightOuter*0.5f);

		float freeHeightInner = BackgroundOuter.height - topStripScale.y - Tools.BigMargin*0.5f;

		ArmorIcons.ScaleY = (int) (freeHeightInner - 2*Tools.SmallMargin);
		ArmorIcons.Position = new Vector2(PlayerIcon.Position.x + Tools.SmallMargin + PlayerIcon.Size.x*0.5f,
			freeHeightOuter*0.5f);

		float palettesPosY = freeHeightOuter - Tools.SmallMargin - Palette.CellSize*0.5f;

		// Handles the case where not even one palette column fits. The preview is shrunk by the
		// ratio of the width left after one cell, three margins and the scroll bar to the left
		// section's width. For example, an inner width of 300 minus 60, 15 and 25 leaves 200, and
		// a 250-wide section scales by 0.8. The column count is then recomputed.
		if (horizontalItemsCount < 1)
		{
			float freeWidthForRightSection = backgroundInnerScale.x - Palette.CellSize - Tools.SmallMargin*3 -
			                                 Palette.ScrollBarsXScale;
			float rightSectionScale = freeWidthForRightSection/leftSectionSizeX;
			PlayerIcon.Scale *= rightSectionScale;
			leftSectionSizeX *= rightSectionScale;

			freeWidth = scale.x - (leftSectionSizeX + Tools.SmallMargin);
			horizontalItemsCount = Mathf.FloorToInt(freeWidth/Palette.CellSize);
		}

		float leftItemsSize = Tools.BigMargin + PlayerIcon.Size.x + Tools.SmallMargin + ArmorIcons.Size.x;
		float palettesSizeX = horizontalItemsCount*Palette.CellSize + Tools.BigMargin + Palette.ScrollBarScale.x;
		// Offsets the palette by half the width difference; for example, 200 of left items against
		// a 300-wide palette gives -50.
		float palettesPosX = (leftItemsSize - palettesSizeX)*0.5f;

		Palette.InitCoroutine(
			availableSpace.y,
			horizontalItemsCount,
			new Vector2(palettesPosX, palettesPosY));

		// Waits two frames so the palette setup and anchors settle before the anchors are
		// destroyed and the positions become fixed.
		yield return null;
		yield return null;
		DestroyAnchors(transform);
		Enabled = false;
	}

	private Vector2 AvailableSpace(float freeWidth, Vector2 backgroundInnerScale, float topStripScaleY)
	{
		var availableSpace = new Vector2(
			freeWidth,
			backgroundInnerScale.y - (topStripScaleY + Tools.SmallMargin*2f));

		// Computes the side of the square cell that would divide the free area evenly among the
		// palette buttons. For example, 400×300 with 12 buttons gives 100. The cell is only ever
		// enlarged, never shrunk.
		float a = Mathf.Sqrt(availableSpace.x*availableSpace.y/Palette.ToolButtons.Count);

		if (a > Palette.CellSize)
		{
			Palette.CellSize = a;
		}

		return availableSpace;
	}

	public void Initialize()
	{
		PlayerIcon.Init(true);
		PlayerIcon.SetItemGO(InventoryPlayer.CurrentItem);

		// The index of each empty slot is cast to ArmorType, which relies on ArmorContents being
		// ordered like the enum values.
		for (int i = 0; i < InventoryPlayer.ArmorContents.Length; i++)
		{
			ItemStack itemStack = InventoryPlayer.ArmorContents[i];
			if (itemStack == null)
			{
				var armorType = (ItemArmor.ArmorType)((byte)i);
				ClearArmorIcon(armorType);
				continue;
			}

			ItemArmor.ArmorType slot = InventoryPlayer.GetArmorType(itemStack.Item);

			// Items with Id 86 are worn through the ItemStack overload; all others need the
			// ItemArmor cast for their material type.
			if (itemStack.Item.Id == 86)
			{
				PlayerIcon.WearArmor(itemStack);
			}
			else
			{
				PlayerIcon.WearArmor(slot, ((ItemArmor)itemStack.Item).Material.Type);
			}
			ArmorIcons.SetArmor(itemStack, GetAtlasFunc(itemStack), slot);
		}


		// The palette lists only inventory stacks that are ItemArmor or have Id 86.
		ItemStack[] items = InventoryPlayer.Contents
			.Where(c => c != null && (c.Item is ItemArmor || c.Item.Id == 86))
			.ToArray();
		InitPalette(items, Palette);
	}

	public void SetArmor(ItemStack itemStack)
	{
		ItemArmor.ArmorType armorType = InventoryPlayer.GetArmorType(itemStack.Item);

		if (itemStack.Item.Id == 86)
		{
			PlayerIcon.WearArmor(itemStack);
		}
		else
		{
			PlayerIcon.WearArmor(armorType, ((ItemArmor)itemStack.Item).Material.Type);
		}
		ArmorIcons.SetArmor(itemStack, GetAtlasFunc(itemStack), armorType);
		// Wears exactly one unit: a one-item copy goes to the armor slot and the source stack
		// drops by one. A stack of 3 leaves 2 in the inventory.
		ItemStack itemStackCopy = itemStack.Copy();
		itemStackCopy.SetStackSize(1);
		InventoryPlayer.WearArmor(itemStackCopy);
		itemStack.DecreaseItemCount(1);
		InventoryPlayer.CheckInventoryItems();
	}

	public void ClearArmorIcon(ToolBtn toolBtn)
	{
		// Leaves everything unchanged when the inventory has no room to take the stack back.
		if (!InventoryPlayer.CanPutToInventory(toolBtn.ItemStack))
		{
			return;
		}
		ItemStack itemStack = toolBtn.ItemStack;
		ItemArmor.ArmorType type = InventoryPlayer.GetArmorType(itemStack.Item);

		InventoryPlayer.RemoveArmor(itemStack, type);

		ClearArmorIcon(type);
	}

	public void ClearArmorIcon(ItemArmor.ArmorType armorType)
	{
		PlayerIcon.RemoveArmor(armorType);
		ArmorIcons.ClearIcon(armorType);
	}
}
