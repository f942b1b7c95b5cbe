/*
 * Inventory window that shows the player's inventory in a palette and, in survival mode only,
 * Armor and Craft buttons whose clicks are raised again as events, Armor with a click sound.
 * InitCoroutine sizes the backgrounds, picks the palette cell size and column count from the space
 * under the top strip and buttons, places the palette and hides the window. Initialize fills the
 * palette from the inventory contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Tools;
using UnityEngine;

public class InventoryWnd : ToolboxWnd
{
	public Palette Palette;
	public UIButtonAdv ArmorButton;
	public UIButtonAdv CraftButton;

	public event Action ArmorButtonClicked;
	public event Action CraftButtonClicked;

	private void OnArmorButtonClicked()
	{
		Audio.PlayButtonClick();
		if (ArmorButtonClicked != null)
		{
			ArmorButtonClicked();
		}
	}

	private void OnCraftButtonClicked()
	{
		if (CraftButtonClicked != null)
		{
			CraftButtonClicked();
		}
	}

	public override LocationType LocationType { get { return LocationType.Inventory; } }

	public override Toolbox.WindowType WindowType { get { return Toolbox.WindowType.Inventory; } }

	private void Start()
	{
		Label.text = Language.Get("HelpWnd_INVENTORY");
		if (Globals.IsSurvival)
		{
			ArmorButton.Text = Language.Get("Game_ARMOR");
			CraftButton.Text = Language.Get("Game_CRAFT");
			ArmorButton.Clicked += OnArmorButtonClicked;
			CraftButton.Clicked += OnCraftButtonClicked;
		}
		else
		{
			// Outside survival the buttons are removed, so later layout code touches them only
			// under Globals.IsSurvival.
			Destroy(ArmorButton.gameObject);
			Destroy(CraftButton.gameObject);
		}
	}

	public IEnumerator InitCoroutine(Vector2 scale)
	{
		// The result is discarded; the call runs so the palette cell size can grow before
		// MakeOffset uses it.
		AvailableSpace(new Vector2(scale.x - Tools.BigMargin, scale.y - Tools.BigMargin), TopStrip.GetVector2Scale().y);
		MakeOffset(ref scale, Palette.CellSize * 0.5f);
		var backOuterOffset = new Vector2(2, 1);
		BackgroundOuter.SetVector2Scale(scale + backOuterOffset);
		BackgroundInner.SetVector2Scale(scale.x - Tools.BigMargin, scale.y - Tools.BigMargin);
		yield return new WaitForEndOfFrame();
		var backOuterScale = BackgroundInner.GetVector2Scale();
		var topStripScale = TopStrip.GetVector2Scale();
		var availableSpace = AvailableSpace(backOuterScale, topStripScale.y);
		var paletteItems = Mathf.FloorToInt(availableSpace.x / Palette.CellSize);
		var paletteScaleX = Palette.CellSize * paletteItems;
		var stripPosition = TopStrip.transform.localPosition;
		if (Globals.IsSurvival)
		{
			// Both buttons share the width left after three big margins (left, between and right),
			// split in half and floored.
			var armorButtonScaleX = Mathf.FloorToInt((scale.x - 3f * Tools.BigMargin) * 0.5f);
			ArmorButton.Scale = CraftButton.Scale = new Vector2(armorButtonScaleX, ArmorButton.Scale.y);
			var buttonsPosY = stripPosition.y - topStripScale.y - Tools.SmallMargin - ArmorButton.Scale.y * 0.5f;
			ArmorButton.Position = new Vector2(stripPosition.x - topStripScale.x * 0.5f + Tools.BigMargin + ArmorButton.Scale.x * 0.5f, buttonsPosY);
			CraftButton.Position = new Vector2(stripPosition.x + topStripScale.x * 0.5f - Tools.BigMargin - ArmorButton.Scale.x * 0.5f, buttonsPosY);
		}
		var paletteBottomPosY = !Globals.IsSurvival ? stripPosition.y - topStripScale.y : ArmorButton.BottomLeftPos.y;
		var palettePosY = paletteBottomPosY - Palette.CellSize * 0.5f - Tools.NGUIScreenResolution.y * .01f;
		// A scroll bar is needed when all rows exceed the free height: 45 items at 8 per row make
		// 6 rows, and 6 rows of 70 give 420, which exceeds 400.
		var hasScrollBar = Mathf.CeilToInt(availableSpace.y) < (Palette.CellSize * Mathf.CeilToInt((float)Palette.Items.transform.childCount / paletteItems));
		float palettePosX;
		if (hasScrollBar)
		{
			var rightPalettePoint1 = -paletteScaleX * 0.5f;
			var rightPalettePoint2 = (Tools.BigMargin + Palette.ScrollBar.foregroundWidget.width) * 0.5f;
			// With a scroll bar the palette shifts further left by half of a big margin plus the
			// bar's width.
			palettePosX = rightPalettePoint1 - rightPalettePoint2;
		}
		else
		{
			palettePosX = -paletteScaleX * 0.5f;
		}
		Palette.InitCoroutine(availableSpace.y, paletteItems, new Vector2(palettePosX, palettePosY));
		Palette.Reset();
		yield return null;
		DestroyAnchors(transform);
		Enabled = false;
	}

	private Vector2 AvailableSpace(Vector3 backgroundInnerScale, float topStripScaleY)
	{
		var availableHeight = backgroundInnerScale.y - topStripScaleY - 2f * Tools.SmallMargin;
		if (Globals.IsSurvival)
		{
			availableHeight -= ArmorButton.Scale.y + Tools.SmallMargin;
		}
		var availableSpace = new Vector2(backgroundInnerScale.x - 2f * Tools.SmallMargin, availableHeight);
		// Square cell that would fit every palette button into the free area, kept only when
		// larger than the current cell size.
		var tempCellSize = Mathf.Sqrt(availableSpace.x * availableSpace.y / Palette.ToolButtons.Count);
		if (tempCellSize > Palette.CellSize)
		{
			Palette.CellSize = tempCellSize;
		}
		return availableSpace;
	}

	public void Initialize()
	{
		var palettItems = new List<ItemStack>();
		for (var i = 0; i < InventoryPlayer.Contents.Length; i++)
		{
			var node = InventoryPlayer.Contents[i];
			if (node == null)
			{
				continue;
			}
			// Items with no block definition are kept as well; only blocks flagged
			// DontAddToPalette are left out.
			if (BlockSet.Instance[node.ItemId] == null || !BlockSet.Instance[node.ItemId].DontAddToPalette)
			{
				palettItems.Add(node);
			}
		}
		InitPalette(palettItems.ToArray(), Palette);
	}

	protected override void MakeOffset(ref Vector2 scale, float itemSize, float offset = 0.5f)
	{
		// Shrinks the height only when the ad banner is taller than the top area (cell, strip,
		// margin and, in survival, a button): a banner of 150 against 120 takes 30 off scale.y.
		var addBottomPanelHeight = AdsManager.GetBannerHeightInPx(AdBannerType.None) * Tools.NGUIScreenRatio;
		var addTopPanelHeight = itemSize + TopStrip.height + Tools.SmallMargin * Tools.NGUIScreenRatio;
		if (Globals.IsSurvival)
		{
			CraftButton.Label.alignment = NGUIText.Alignment.Right;
			ArmorButton.Label.alignment = NGUIText.Alignment.Left;
			addTopPanelHeight += CraftButton.Background.height;
		}
		if (addBottomPanelHeight >= addTopPanelHeight)
		{
			scale.y -= (addBottomPanelHeight - addTopPanelHeight);
		}
	}
}
