/*
 * The three slots live in one array that the indexer, Contents and the Source, Fuel and Result
 * properties all share. UpdateEntity is one tick. It burns the fuel down and lights a new fuel
 * item only when the fire is out and the source can be smelted. It then advances or resets the
 * cook countdown and raises events. NotifyChangeBurnTime fires while burning or on the tick the
 * fire dies. NotifySmeltChangeState fires when fuel was used or an item was smelted.
 * NotifyFurnaceChangeState fires when burning switches on or off. FurnaceFactory supplies the
 * sources, results and burn times.
 */
using System;

/// <summary>
/// A furnace: the Source, Fuel and Result slots and the smelting advanced on each tick. The fuel
/// burns FurnaceBurnTime ticks down from CurrentItemBurnTime; while it burns and the source can be
/// smelted, FurnaceCookTime counts down from CookTime and at 0 one source item becomes its result.
/// </summary>
public class FurnaceTileEntity : TileEntity, IInventory
{
	private const string InventoryFurnaceName = "inventory.furnace";
	public const short CookTime = 200;
	private const int SourceSlot = 0;
	private const int FuelSlot = 1;
	private const int ResultSlot = 2;
	private readonly ItemStack[] _furnaceContents = new ItemStack[3];

	public event Action<int, int, int> NotifyChangeBurnTime;
	public event Action NotifySmeltChangeState;
	public event Action<FurnaceTileEntity> NotifyFurnaceChangeState;

	public FurnaceTileEntity()
	{
		FurnaceCookTime = CookTime;
	}

	#region Properties

	public override string Id
	{
		get { return "Furnace"; }
	}

	public string Name
	{
		get { return InventoryFurnaceName; }
	}

	public ItemStack this[int index]
	{
		get { return _furnaceContents[index]; }
		set { _furnaceContents[index] = value; }
	}

	public ItemStack Source
	{
		get { return _furnaceContents[SourceSlot]; }
		set { _furnaceContents[SourceSlot] = value; }
	}

	public ItemStack Fuel
	{
		get { return _furnaceContents[FuelSlot]; }
		set { _furnaceContents[FuelSlot] = value; }
	}

	public ItemStack Result
	{
		get { return _furnaceContents[ResultSlot]; }
		set { _furnaceContents[ResultSlot] = value; }
	}

	public ItemStack[] Contents
	{
		get { return _furnaceContents; }
	}

	public int InventoryStackLimit
	{
		get { return 64; }
	}

	/// <summary>
	/// Ticks the current fuel still burns.
	/// </summary>
	public short FurnaceBurnTime { get; set; }

	/// <summary>
	/// Ticks the current fuel burned when it was put in.
	/// </summary>
	public int CurrentItemBurnTime { get; set; }

	/// <summary>
	/// Ticks left until the source item is smelted.
	/// </summary>
	public short FurnaceCookTime { get; set; }

	public bool IsBurning
	{
		get { return FurnaceBurnTime > 0; }
	}

	private bool CanSmelt
	{
		get
		{
			if (Source == null || Source.StackSize == 0 || !FurnaceFactory.Instance.ItemIsSource(Source))
			{
				return false;
			}
			if (Result == null)
			{
				return true;
			}
			var result = FurnaceFactory.Instance.GetSmeltingResult(Source);
			// The result has to match and still fit, e.g. 63 glass plus a result of 1 fits a max
			// of 64, but 64 plus 1 does not.
			return Result.ItemId == result.ItemId && Result.StackSize + result.StackSize <= Result.MaxStackSize;
		}
	}

	#endregion

	#region IInventory

	public ItemStack DecreaseStackSize(int index, byte count)
	{
		if (_furnaceContents[index] == null)
		{
			return null;
		}
		// When count covers the whole stack, the slot is emptied and the stack itself is returned;
		// otherwise SplitStack takes count off it.
		if (_furnaceContents[index].StackSize <= count)
		{
			var itemStack = _furnaceContents[index];
			_furnaceContents[index] = null;
			return itemStack;
		}
		return _furnaceContents[index].SplitStack(count);
	}

	public void Clear(int index)
	{
		_furnaceContents[index] = null;
	}

	public void Clear()
	{
		for (var i = 0; i < _furnaceContents.Length; i++)
		{
			_furnaceContents[i] = null;
		}
	}

	#endregion

	public override void UpdateEntity()
	{
		var wasBurning = IsBurning;
		var smeltChanged = false;
		if (FurnaceBurnTime > 0)
		{
			FurnaceBurnTime--;
		}
		// New fuel is taken only when the fire is out and CanSmelt holds, so no fuel is used with
		// an empty source or a full result slot.
		if (FurnaceBurnTime == 0 && CanSmelt && FurnaceFactory.ItemIsFuel(Fuel))
		{
			// Coal sets both times to 1600; only FurnaceBurnTime then counts down, and
			// CurrentItemBurnTime keeps the full time for NotifyChangeBurnTime.
			CurrentItemBurnTime = FurnaceBurnTime = FurnaceFactory.GetItemBurnTime(Fuel);
			Fuel.DecreaseItemCount();
			if (Fuel.StackSize == 0)
			{
				Fuel = null;
			}
			smeltChanged = true;
		}
		if (IsBurning && CanSmelt)
		{
			// Starting from 200, the countdown reaches 0 after 200 burning ticks, one item is
			// smelted and the count restarts at 200.
			FurnaceCookTime--;
			if (FurnaceCookTime <= 0)
			{
				FurnaceCookTime = CookTime;
				SmeltItem();
				smeltChanged = true;
			}
		}
		else
		{
			// Any tick without fire or a smeltable source resets the countdown, so an interrupted
			// item starts over.
			FurnaceCookTime = CookTime;
		}
		// wasBurning covers the tick on which the fuel ran out, so listeners also receive the
		// final 0.
		if (wasBurning || IsBurning)
		{
			OnNotifyChangeBurnTime();
		}
		if (smeltChanged)
		{
			OnNotifySmeltChangeState();
		}
		if (wasBurning != IsBurning)
		{
			OnNotifyFurnaceChangeState();
		}
	}

	private void SmeltItem()
	{
		var result = FurnaceFactory.Instance.GetSmeltingResult(Source);
		if (Result == null)
		{
			Result = result;
		}
		else
		{
			Result.IncreaseItemCount(result.StackSize);
		}
		// Each smelt uses one source item, whatever the result's stack size.
		Source.DecreaseItemCount();
		if (Source.StackSize == 0)
		{
			Source = null;
		}
	}

	#region Event raisers

	private void OnNotifyChangeBurnTime()
	{
		if (NotifyChangeBurnTime != null)
		{
			NotifyChangeBurnTime(FurnaceBurnTime, CurrentItemBurnTime, FurnaceCookTime);
		}
	}

	private void OnNotifySmeltChangeState()
	{
		if (NotifySmeltChangeState != null)
		{
			NotifySmeltChangeState();
		}
	}

	private void OnNotifyFurnaceChangeState()
	{
		if (NotifyFurnaceChangeState != null)
		{
			NotifyFurnaceChangeState(this);
		}
	}

	#endregion
}
