using UnityEngine;
using Xunit;

public class PlayTests
{
	/// <summary>
	/// The Map object of the Game scene with its ItemSet and atlases, as the start builds it.
	/// </summary>
	private static void LoadItemSetScene()
	{
		Host.Reset();
		Host.RegisterScene("PlayItems", () =>
		{
			new GameObject("TimeController").AddComponent<TimeController>();
			var map = new GameObject("Map");
			var itemSet = map.AddComponent<ItemSet>();
			itemSet.AtlasOpaque = NewAtlas();
			itemSet.AtlasTransparent = NewAtlas();
			itemSet.AtlasTranslucent = NewAtlas();
			itemSet.AtlasItem = NewAtlas();
		});
		Application.LoadLevel("PlayItems");
	}

	private static Atlas NewAtlas()
	{
		var atlas = ScriptableObject.CreateInstance<Atlas>();
		atlas.Material = new Material(Shader.Find("Custom/Vertex color unlit"));
		atlas.Width = 16;
		atlas.Height = 16;
		return atlas;
	}

	private static InventorySurvival NewInventory()
	{
		// what PlayerEntity.InitInventory makes in survival, before a player exists
		var inventory = new InventorySurvival(null);
		inventory.Init(null, null, null);
		return inventory;
	}

	[Fact]
	public void WorkbenchCraftsAPickaxeFromPlanksAndSticksAndRefusesWhenShort()
	{
		LoadItemSetScene();
		var inventory = NewInventory();
		inventory.AddItemStackToInventory(new ItemStack(17, 2));	// wood
		var planks = CraftingFactory.Instance.SimpleRecipes.Find(r => r.CraftingResult.ItemId == 5);

		CraftingFactory.Instance.DoCraft(planks, inventory);
		CraftingFactory.Instance.DoCraft(planks, inventory);
		Assert.Equal(0, inventory.GetItemCount(17, 0));
		Assert.Equal(8, inventory.GetItemCount(5, 0));

		var woodPickaxe = CraftingFactory.Instance.AllRecipes.Find(r => r.CraftingResult.ItemId == 28);
		Assert.True(woodPickaxe.IsWorkBenchNeeded);
		Assert.False(woodPickaxe.CanBeCrafted(inventory));
		CraftingFactory.Instance.DoCraft(woodPickaxe, inventory);	// 3 planks, 2 sticks: no sticks yet
		Assert.Equal(8, inventory.GetItemCount(5, 0));
		Assert.Equal(0, inventory.GetItemCount(28, 0));

		CraftingFactory.Instance.DoCraft(CraftingFactory.Instance.SimpleRecipes.Find(r => r.CraftingResult.ItemId == 63), inventory);
		CraftingFactory.Instance.DoCraft(woodPickaxe, inventory);
		Assert.Equal(1, inventory.GetItemCount(28, 0));
		Assert.Equal(3, inventory.GetItemCount(5, 0));
		Assert.Equal(2, inventory.GetItemCount(63, 0));
		Host.Reset();
	}

	[Fact]
	public void FurnaceSmeltsOreWithCoalOnTheGameTicksAndGoesOutWhenDone()
	{
		LoadItemSetScene();
		NewInventory();	// the survival inventory lets stacks change
		var furnace = (FurnaceTileEntity)BlockSet.Instance[61].CreateTileEntity(null);
		var burning = 0;
		furnace.NotifyFurnaceChangeState += f => burning += f.IsBurning ? 1 : -1;
		TimeController.Instance.Tick += furnace.UpdateEntity;	// as SurvivalController.AddTileEntity
		furnace.Source = new ItemStack(15, 2);	// iron ore
		furnace.Fuel = new ItemStack(126, 1);	// coal

		Host.Frames(3);
		Assert.Equal(1, burning);
		Assert.Null(furnace.Fuel);
		Host.Frames(2 * 3 * FurnaceTileEntity.CookTime / 2);

		Assert.Null(furnace.Source);
		Assert.Equal(107, furnace.Result.ItemId);
		Assert.Equal(2, furnace.Result.StackSize);
		Assert.True(furnace.IsBurning);	// coal burns 1600 ticks, 400 of them used
		Assert.False(FurnaceFactory.Instance.ItemIsSource(furnace.Result));
		Host.Reset();
	}

	[Fact]
	public void WornArmorAddsItsValueAndTakesTheSlotOfItsType()
	{
		LoadItemSetScene();
		var inventory = NewInventory();
		inventory.WearArmor(new ItemStack(ItemSet.Instance[145]));	// iron chest plate
		inventory.WearArmor(new ItemStack(ItemSet.Instance[132]));	// leather helmet
		Assert.Equal(6 + 1, inventory.TotalArmorValue);

		inventory.WearArmor(new ItemStack(ItemSet.Instance[133]));	// leather chest plate replaces the iron one
		Assert.Equal(3 + 1, inventory.TotalArmorValue);
		Assert.Equal(1, inventory.GetItemCount(145, 0));
		Host.Reset();
	}

	[Fact]
	public void DayTurnsToNightOnTheGameClock()
	{
		LoadItemSetScene();
		TimeController.Instance.Init(24000 + 13800 - 10);	// the second evening
		Assert.True(TimeController.IsSunSet());
		Host.Frames(30);
		Assert.True(TimeController.IsNight());
		Assert.True(TimeController.CanSleep());
		Host.Reset();
	}
}
