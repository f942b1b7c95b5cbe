/*
 * Furnace window that lets the player move items between their inventory and a furnace's source,
 * fuel and result slots. InitCoroutine lays the window out once, sizing the right-hand slot
 * section and the item palette, then hides it. Initialize binds a FurnaceTileEntity, subscribes to
 * its burn-time and smelt-state events and redraws the slots. The palette lists inventory items
 * that are valid for whichever of Source or Fuel is selected, and SetSourceOrFuel moves items from
 * a given stack into that slot. Changes to the furnace's contents raise NotifyChunkChanged with
 * the furnace's chunk, and disabling the window drops the furnace subscriptions.
 */
using System;
using Assets.Scripts.Multiplayer;
using Tools = Assets.Scripts.Tools;

public class FurnaceWnd : ToolboxWnd
{
	public ToolBtn Source;
	public ToolBtn Fuel;
	public FireIcon FireIcon;
	public ProgressArrow ProgressArrow;
	
	public Palette Palette;
	
	public UnityEngine.Transform RightSection;
	
	public ToolBtn Result;
	
	public CraftDescriptionSection Description;

	/// <summary>
	/// Furnace bound by Initialize; it stays set after the window is hidden, so Initialize()
	/// without an argument reuses it.
	/// </summary>
	private FurnaceTileEntity _furnaceTileEntity;

	/// <summary>
	/// Raised with the bound furnace's chunk whenever the window changes the furnace's slot
	/// contents.
	/// </summary>
	public event Action<Chunk> NotifyChunkChanged;

	private enum ToolBtnType
	{
		Source,
		Fuel,
		Result
    }

	public override bool Enabled
	{
		get
		{
			return base.Enabled;
		}
		set
		{
			// Hiding the window unsubscribes from the furnace so it stops getting burn and smelt
			// updates; showing it does not resubscribe, because Initialize does that.
			if (!value)
			{
				UnsubscribeOnEvent();
			}
			base.Enabled = value;
		}
	}

	public override LocationType LocationType
	{
		get
		{
			return LocationType.Furnace;
		}
	}

	/// <summary>
	/// Reads and writes whichever furnace slot is selected: Source when its button is selected,
	/// otherwise Fuel, so a state with neither selected acts on Fuel.
	/// </summary>
	private ItemStack SelectedFurnaceItem
	{
		get
		{
			return !Source.Selected ? _furnaceTileEntity.Fuel : _furnaceTileEntity.Source;
		}
		set
		{
			if (Source.Selected)
			{
				_furnaceTileEntity.Source = value;
			}
			else
			{
				_furnaceTileEntity.Fuel = value;
			}
		}
	}

	public override Toolbox.WindowType WindowType
	{
		get
		{
			return Toolbox.WindowType.Furnace;
		}
	}

	protected override void Awake()
	{
		Fuel.Clicked += t => ToolButtonOnClicked(ToolBtnType.Fuel);
		Source.Clicked += t => ToolButtonOnClicked(ToolBtnType.Source);
		Label.text = Language.Get("Common_Furnace");
		base.Awake();
	}

	public System.Collections.IEnumerator InitCoroutine(UnityEngine.Vector2 scale, int maxItems)
	{
		var additionallyBackOuterScale = new UnityEngine.Vector2(2, 1);
		// The outer background is 2 units wider and 1 taller than the requested scale; the inner
		// one is a big margin smaller on each axis.
		BackgroundOuter.SetVector2Scale(scale + additionallyBackOuterScale);
		BackgroundInner.SetVector2Scale(scale.x - Tools.Tools.BigMargin, scale.y - Tools.Tools.BigMargin);
		// Waits a frame so the new background sizes are in place before they are read back.
		yield return new UnityEngine.WaitForEndOfFrame();
		var topStripScale = TopStrip.GetVector2Scale();
		var backgroundInnerScale = BackgroundInner.GetVector2Scale();
		var uiPanelScaleY = backgroundInnerScale.y - (topStripScale.y + 2f*Tools.Tools.SmallMargin);
		var rightSectionSize = NGUIMath.CalculateRelativeWidgetBounds(RightSection.transform).size;
		// Scales the right section so its height is 60% of the panel height; for a 500-high panel
		// and a 150-high section the factor is 2, making it 300 high.
		var multiplayer = (uiPanelScaleY*0.6F)/rightSectionSize.y;
		RightSection.transform.localScale *= multiplayer;
		rightSectionSize *= multiplayer;
		var availableSpace = new UnityEngine.Vector2(
			backgroundInnerScale.x - (2f*Tools.Tools.SmallMargin + rightSectionSize.x + Tools.Tools.BigMargin + Palette.ScrollBarScale.x),
			uiPanelScaleY);
		// Side of a square cell that would fit every palette button into the free area; 600 by 300
		// with 50 buttons gives sqrt(3600) = 60.
		var cellSize = UnityEngine.Mathf.Sqrt(availableSpace.x*availableSpace.y/Palette.ToolButtons.Count);
		if (cellSize > Palette.CellSize)
		{
			// Cells only grow: a larger computed size replaces the palette's, otherwise the
			// existing cell size is used to count columns.
			Palette.CellSize = Palette.CellSize = cellSize;
		}
		else
		{
			cellSize = Palette.CellSize;
		}
		var itemsCount = UnityEngine.Mathf.FloorToInt(availableSpace.x/cellSize);
		RightSection.localPosition = new UnityEngine.Vector2(
			backgroundInnerScale.x*0.5f - Tools.Tools.SmallMargin,
			(BackgroundInner.height + Tools.Tools.BigMargin - topStripScale.y)*0.5f);
		var palettesPosY = RightSection.transform.localPosition.y + (uiPanelScaleY - Palette.CellSize + Tools.Tools.SmallMargin)*0.5f;
		// When not even one column fits beside the right section, the section is shrunk to the
		// width left after one cell, three small margins and the scroll bars, and the column count
		// is recomputed.
		if (itemsCount < 1)
		{
			var freeWidthForRightSection = backgroundInnerScale.x - Palette.CellSize - 3*Tools.Tools.SmallMargin - Palette.ScrollBarsXScale;
			var rightSectionScale = freeWidthForRightSection / rightSectionSize.x;
			RightSection.transform.localScale *= rightSectionScale;
			rightSectionSize.x = rightSectionSize.x*rightSectionScale;
			availableSpace = new UnityEngine.Vector2(scale.x - (rightSectionSize.x + Tools.Tools.SmallMargin), availableSpace.y);
			itemsCount = UnityEngine.Mathf.FloorToInt(availableSpace.x/Palette.CellSize);
		}
		var fuelLocalPosition = Fuel.transform.localPosition;
		// The description box takes the section's width and half the height left beside it, less
		// two small margins, and sits just below the Fuel button's bottom-left corner.
		Description.Scale = new UnityEngine.Vector2(
			rightSectionSize.x,
			(BackgroundInner.height + Tools.Tools.BigMargin - topStripScale.y - rightSectionSize.y)*0.5f - 2f*Tools.Tools.SmallMargin);
		Description.transform.parent = RightSection;
		Description.transform.localPosition = new UnityEngine.Vector2(
			fuelLocalPosition.x - Fuel.Scale.x*0.5f,
			fuelLocalPosition.y - Fuel.Scale.y*0.5f - Tools.Tools.SmallMargin);
		Description.Background.enabled = false;
		Description.Text = string.Empty;
		var palettesPosX = -backgroundInnerScale.x*0.5f + Tools.Tools.SmallMargin;
		Palette.InitCoroutine(uiPanelScaleY, itemsCount, new UnityEngine.Vector2(palettesPosX, palettesPosY));
		// Two more frames pass before the anchors are removed; the window is then hidden through
		// Enabled, which also drops any furnace subscriptions.
		yield return null;
		yield return null;
		DestroyAnchors(transform);
		Enabled = false;
	}

	public void InitPalette()
	{
		InitPalette(GetItemList(Source.Selected), Palette);
	}

	/// <summary>
	/// Collects the player's main inventory stacks that FurnaceFactory accepts as smelting sources,
	/// or as fuel when isForSource is false.
	/// </summary>
	private static ItemStack[] GetItemList(bool isForSource)
	{
		var itemList = new System.Collections.Generic.List<ItemStack>();
		for (var i = 0; i < InventoryPlayer.MainInventory.Length; i++)
		{
			var itStack = InventoryPlayer[i];
			if (isForSource ? FurnaceFactory.Instance.ItemIsSource(itStack) : FurnaceFactory.ItemIsFuel(itStack))
			{
				itemList.Add(itStack);
			}
		}
		return itemList.ToArray();

	}

	/// <summary>
	/// With a furnace, resets the slots to Source selected, subscribes to it and redraws from its
	/// state; with none, reuses the furnace already bound and throws if there is none yet. The
	/// palette is refilled in both cases.
	/// </summary>
	public void Initialize(FurnaceTileEntity furnaceTileEntity = null)
	{
		if (furnaceTileEntity != null)
		{
			_furnaceTileEntity = furnaceTileEntity;
			RemoveAllSelections();
			Source.Selected = true;
			Result.Clear();
			Description.Text = string.Empty;
			SubscribeOnEvent();
			RefreshFurnace();
			OnChangeBurnTime(_furnaceTileEntity.FurnaceBurnTime, _furnaceTileEntity.CurrentItemBurnTime,
				_furnaceTileEntity.FurnaceCookTime);
		}
		else if (_furnaceTileEntity == null)
		{
			throw new InvalidOperationException("FurnaceTileEntity must be provided!");
		}

		InitPalette();
	}

	public void OnChangeBurnTime(int furnaceBurnTime, int currentItemBurnTime, int furnaceCookTime)
	{
		if (furnaceBurnTime > 0)
		{
			// The arrow fills as cook time falls from 200: a cook time of 50 gives (200 - 50) /
			// 200 = 0.75. The fire shows the fraction of the current item's burn time left.
			ProgressArrow.SetProgress((200f - furnaceCookTime) / 200f);
			FireIcon.SetProgress(furnaceBurnTime / (float)currentItemBurnTime);
		}
		else
		{
			// No burn time left means the furnace is idle, so both indicators go back to their
			// initial look.
			FireIcon.Reset();
			ProgressArrow.Reset();
		}
	}

	private void OnResultOnClicked(ToolBtn obj)
	{
		ToolButtonOnClicked(ToolBtnType.Result);
	}

	public void OnSmeltChangeState()
	{
		RefreshFurnace();
		DoNotifyChunkChanged();
	}

	private void RefreshFurnace()
	{
		// An empty or zero-size stack clears the slot button rather than showing a zero count.
		if (_furnaceTileEntity.Source == null || _furnaceTileEntity.Source.StackSize == 0)
		{
			Source.Clear();
		}
		else
		{
			Source.Init(_furnaceTileEntity.Source, GetAtlasFunc(_furnaceTileEntity.Source),
				_furnaceTileEntity.Source.StackSize);
			// While no output has been made yet, the Result button previews what the source will
			// smelt into and shows that recipe's description.
			if (_furnaceTileEntity.Source != null && _furnaceTileEntity.Result == null)
			{
				var result = FurnaceFactory.Instance.GetSmeltingResult(_furnaceTileEntity.Source);
				Result.Init(result, GetAtlasFunc(result), result.StackSize, 0.33f);
				Description.Text = FurnaceFactory.Instance.GetSmeltingRecipe(_furnaceTileEntity.Source).Description;
			}
		}
		if (_furnaceTileEntity.Fuel == null || _furnaceTileEntity.Fuel.StackSize == 0)
		{
			Fuel.Clear();
		}
		else
		{
			Fuel.Init(_furnaceTileEntity.Fuel, GetAtlasFunc(_furnaceTileEntity.Fuel), _furnaceTileEntity.Fuel.StackSize);
		}
		if (_furnaceTileEntity.Result != null)
		{
			// Removing before adding keeps exactly one handler no matter how often the furnace is
			// refreshed; with no result, clicks on Result do nothing.
			Result.Clicked -= OnResultOnClicked;
			Result.Clicked += OnResultOnClicked;
			Result.Init(_furnaceTileEntity.Result, GetAtlasFunc(_furnaceTileEntity.Result),
				_furnaceTileEntity.Result.StackSize);
			Description.Text = FurnaceFactory.Instance.GetDescriptionRecipe(_furnaceTileEntity.Result.ItemId);
		}
		else
		{
			Result.Clicked -= OnResultOnClicked;
		}
	}

	private void RemoveAllSelections()
	{
		Source.Selected = false;
		Fuel.Selected = false;
	}

	/// <summary>
	/// Moves count items from itemStack into the selected slot, then redraws that slot, the result
	/// preview and the description and raises NotifyChunkChanged.
	/// </summary>
	public void SetSourceOrFuel(ItemStack itemStack, byte count = 1)
	{
		var somethin_changed_in_stack = false;
		// A different source cannot be swapped in while the furnace is burning, and a different
		// fuel is never accepted while one is present.
		if (Source.Selected && _furnaceTileEntity.Source != null && !_furnaceTileEntity.Source.IsItemEqual(itemStack) && _furnaceTileEntity.IsBurning)
		{
			return;
		}
		if (Fuel.Selected && _furnaceTileEntity.Fuel != null && !_furnaceTileEntity.Fuel.IsItemEqual(itemStack))
		{
			return;
		}
		var newStack = itemStack.Copy();
		// An empty slot takes a copy of the stack sized to count.
		if (SelectedFurnaceItem == null)
		{
			newStack.SetStackSize(count);
			SelectedFurnaceItem = newStack;
			somethin_changed_in_stack = true;
		}
		else if (SelectedFurnaceItem.ItemId == itemStack.ItemId)
		{
			var oldStackSize = SelectedFurnaceItem.StackSize;
			// Clamps the amount to the room left: 60 held with a max of 64 and count 8 adds only
			// 4.
			if (count + SelectedFurnaceItem.StackSize > SelectedFurnaceItem.MaxStackSize)
			{
				count = (byte)(SelectedFurnaceItem.MaxStackSize - SelectedFurnaceItem.StackSize);
			}
			SelectedFurnaceItem.IncreaseItemCount(count);
			if (oldStackSize != SelectedFurnaceItem.StackSize)
			{
				somethin_changed_in_stack = true;
			}
		}
		else
		{
			// A different item replaces the slot's stack, and the old stack goes back to the
			// player's inventory.
			newStack.SetStackSize(count);
			InventoryPlayer.AddItemStackToInventory(SelectedFurnaceItem);
			SelectedFurnaceItem = newStack;
			somethin_changed_in_stack = true;
		}
		// The source stack is reduced only by what the slot actually gained, using the clamped
		// count.
		if (somethin_changed_in_stack)
		{
			itemStack.DecreaseItemCount(count);
		}
		if (Source.Selected)
		{
			Source.Init(SelectedFurnaceItem, GetAtlasFunc(itemStack), SelectedFurnaceItem.StackSize);
			if (_furnaceTileEntity.Result == null)
			{
				var result = FurnaceFactory.Instance.GetSmeltingResult(_furnaceTileEntity.Source);
				// Preview of the smelting output with a count of zero, since nothing has been made
				// yet.
				Result.Init(result, GetAtlasFunc(result), 0, 0.33f);
				Description.Text = FurnaceFactory.Instance.GetSmeltingRecipe(_furnaceTileEntity.Source).Description;
			}
			else
			{
				Result.Init(_furnaceTileEntity.Result, GetAtlasFunc(_furnaceTileEntity.Result), _furnaceTileEntity.Result.StackSize);
			}
		}
		else if (_furnaceTileEntity.Fuel != null)
		{
			Fuel.Init(_furnaceTileEntity.Fuel, GetAtlasFunc(itemStack), _furnaceTileEntity.Fuel.StackSize);
		}
		DoNotifyChunkChanged();
	}

	private void SubscribeOnEvent()
	{
		if (_furnaceTileEntity != null)
		{
			_furnaceTileEntity.NotifyChangeBurnTime += OnChangeBurnTime;
			_furnaceTileEntity.NotifySmeltChangeState += OnSmeltChangeState;
		}
		else
		{
			Sylania.FLog.Logger.LogWarning("This should not be");
		}
	}

	/// <summary>
	/// Clicking a selected Source or Fuel slot that holds items returns them to the inventory; any
	/// click then selects that slot and refills the palette for it. Clicking Result collects the
	/// output and reselects Source.
	/// </summary>
	private void ToolButtonOnClicked(ToolBtnType result)
	{
		switch (result)
		{
			case ToolBtnType.Source:
				if (Source.ItemStack != null && Source.Selected)
				{
					InventoryPlayer.AddItemStackToInventory(_furnaceTileEntity.Source);
					_furnaceTileEntity.Source = null;
					Source.Clear();
					DoNotifyChunkChanged();
					if (_furnaceTileEntity.Result == null)
					{
						// The result preview only belongs to a source, so it goes when the source
						// is removed and nothing has been made.
						Result.Clear();
						Description.Text = string.Empty;
					}
				}
				RemoveAllSelections();
				Source.Selected = true;
				InitPalette();
				break;
			case ToolBtnType.Fuel:
				if (Fuel.ItemStack != null && Fuel.Selected)
				{
					InventoryPlayer.AddItemStackToInventory(_furnaceTileEntity.Fuel);
					_furnaceTileEntity.Fuel = null;
					Fuel.Clear();
					DoNotifyChunkChanged();
				}
				RemoveAllSelections();
				Fuel.Selected = true;
				InitPalette();
				break;
			case ToolBtnType.Result:
				if (_furnaceTileEntity.Result != null)
				{
					InventoryPlayer.AddItemStackToInventory(_furnaceTileEntity.Result);
					_furnaceTileEntity.Result = null;
					Result.Clear();
					// Redrawing after collecting the output brings back the result preview if a
					// source remains.
					RefreshFurnace();
					DoNotifyChunkChanged();
					RemoveAllSelections();
					Source.Selected = true;
					if (Source.ItemStack == null)
					{
						Description.Text = string.Empty;
					}
					InitPalette();
				}
				break;
			default:
				throw new ArgumentOutOfRangeException("result");
		}
		// Runs after every button type so the inventory is rechecked after any items moved.
		InventoryPlayer.CheckInventoryItems();
	}

	private void UnsubscribeOnEvent()
	{
		if (_furnaceTileEntity == null)
		{
			return;
		}
		_furnaceTileEntity.NotifyChangeBurnTime -= OnChangeBurnTime;
		_furnaceTileEntity.NotifySmeltChangeState -= OnSmeltChangeState;
	}

	private void DoNotifyChunkChanged()
	{
		// With no subscriber the change is not reported and nothing fails.
		if (NotifyChunkChanged != null)
		{
			NotifyChunkChanged(_furnaceTileEntity.Chunk);
		}
	}
}
