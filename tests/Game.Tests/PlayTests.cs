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

	/// <summary>
	/// A mob prefab's model: the renderers holding the skin and the animation of its clips.
	/// </summary>
	private static void AddImportedModel(GameObject mob)
	{
		var model = new GameObject("Model");
		model.transform.parent = mob.transform;
		model.AddComponent<Animation>();
		var renderers = new GameObject("Renderers");
		renderers.transform.parent = model.transform;
		renderers.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Custom/Vertex color unlit"));
		model.AddComponent<Assets.Scripts.Mobs.ImportedModel>().RenderersContainer = renderers.transform;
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

	[Fact]
	public void ZombiePathGoesAroundAWall()
	{
		Zombie zombie = null;
		var start = Vector3i.Map2UnityPosition(new Vector3i(3, 2, 0)) - new Vector3(0f, 0.5f, 0f);	// feet on the ground
		Host.Reset();
		Host.RegisterScene("PlayPath", () =>
		{
			new GameObject("TimeController").AddComponent<TimeController>();
			var mapObject = new GameObject("Map");
			var itemSet = mapObject.AddComponent<ItemSet>();
			itemSet.AtlasOpaque = NewAtlas();
			itemSet.AtlasTransparent = NewAtlas();
			itemSet.AtlasTranslucent = NewAtlas();
			itemSet.AtlasItem = NewAtlas();
			mapObject.AddComponent<Map>();
			new GameObject("ScriptHost").AddComponent<ScriptHost>();
			var zombieObject = new GameObject("Zombie");
			zombieObject.transform.position = start;
			zombie = zombieObject.AddComponent<Zombie>();
			AddImportedModel(zombieObject);
		});
		Application.LoadLevel("PlayPath");
		var map = Map.Instance;
		map.Init(new Bounds2i(new Vector2i(-1, -1), new Vector2i(1, 1)), new Bounds2i(new Vector2i(-1, -1), new Vector2i(1, 1)), 1);
		var stone = new BlockData(BlockSet.Instance[1], 0, 15, 0);
		for (var x = -8; x <= 8; x++)
		{
			for (var z = -8; z <= 8; z++)
			{
				map.GetChunkInstance(Chunk.ToChunkPosition(x, z));
				map.SetBlockLite(stone, new Vector3i(x, 1, z));
			}
		}
		for (var z = -3; z <= 3; z++)	// a wall at map x 0, two high, across the straight way
		{
			map.SetBlockLite(stone, new Vector3i(0, 2, z));
			map.SetBlockLite(stone, new Vector3i(0, 3, z));
		}
		zombie.SetPosition(map.GetChunk(new Vector2i(0, 0)), start);

		// to map (-3, 2, 0) behind the wall; path points are in the engine's x
		var path = zombie.PathNavigate.GetPathToXYZ(3f, 2f, 0f);
		Assert.NotNull(path);
		var points = new System.Collections.Generic.List<string>();
		var aroundTheEnd = false;
		for (var i = 0; i < path.PathLength; i++)
		{
			var point = path.GetPathPointFromIndex(i);
			points.Add(point.X + "," + point.Y + "," + point.Z);
			Assert.False(point.X == 0 && point.Z >= -3 && point.Z <= 3, string.Join(" ", points));
			aroundTheEnd |= point.Z > 3 || point.Z < -3;
		}
		Assert.True(aroundTheEnd, string.Join(" ", points));
		Assert.Equal("3,2,0", points[points.Count - 1]);

		Host.Reset();
	}
}
