/*
 * Runs the game's systems inside small scenes built in code. Each scene helper resets the Host
 * harness, registers a builder that creates the objects the game's start would, and loads the
 * level. After that, singletons such as Map.Instance, Player.Instance, TimeController.Instance and
 * HUD.Instance can be used. Tests then set globals such as Globals.GameType and Hotkeys.Count
 * before InitInventory. They advance time with Host.Frame and Host.Frames, and check crafting,
 * smelting, armor, the clock, block use, digging, chunk saving, potions, pathfinding, eating and
 * death. Every test ends with Host.Reset so the next one starts from an empty host.
 */
using UnityEngine;
using Xunit;

public class PlayTests
{
	/// <summary>
	/// The Map object of the Game scene with its ItemSet and atlases, as the start builds it.
	/// </summary>
	private static void LoadItemSetScene()
	{
		// The reset comes first so that objects and singletons left by an earlier test do not leak
		// into this scene.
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
		// The registered builder runs during this load, so TimeController.Instance and the ItemSet
		// exist once it returns.
		Application.LoadLevel("PlayItems");
	}

	private static Atlas NewAtlas()
	{
		// Every ItemSet atlas gets a 16x16 size and a vertex-color material; no texture is
		// assigned.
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
		var animation = model.AddComponent<Animation>();
		foreach (var clip in new[] { "Walk", "Idle" })
		{
			animation.AddClip(new AnimationClip(), clip);
		}
		var renderers = new GameObject("Renderers");
		renderers.transform.parent = model.transform;
		renderers.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Custom/Vertex color unlit"));
		// RenderersContainer points at the child holding the MeshRenderer, so the renderers sit
		// one level below the model, which sits below the mob.
		model.AddComponent<Assets.Scripts.Mobs.ImportedModel>().RenderersContainer = renderers.transform;
	}

	/// <summary>
	/// The Game scene's world objects as the start builds them (clock, script host, Map with its
	/// ItemSet, the Player with its model and head camera, the sounds), then a map of 3x3 chunks with
	/// a stone floor at y 1; the player stands at map (6, 2, 6).
	/// </summary>
	private static Map LoadWorldScene(System.Action build = null)
	{
		// The reset comes first, as in LoadItemSetScene, so nothing from the previous test
		// survives.
		Host.Reset();
		Host.RegisterScene("PlayWorld", () =>
		{
			new GameObject("TimeController").AddComponent<TimeController>();
			new GameObject("ScriptHost").AddComponent<ScriptHost>();
			new GameObject("AudioContainer").AddComponent<AudioContainer>();
			var mapObject = new GameObject("Map");
			var itemSet = mapObject.AddComponent<ItemSet>();
			itemSet.AtlasOpaque = NewAtlas();
			itemSet.AtlasTransparent = NewAtlas();
			itemSet.AtlasTranslucent = NewAtlas();
			itemSet.AtlasItem = NewAtlas();
			mapObject.AddComponent<Map>().ItemSet = itemSet;
			var playerObject = new GameObject("Player");
			// Map2UnityPosition gives the cell's centre. Lowering it by half a unit puts the
			// player's feet on the cell's bottom, which is the top of the stone floor at y 1.
			playerObject.transform.position = Vector3i.Map2UnityPosition(new Vector3i(6, 2, 6)) - new Vector3(0f, 0.5f, 0f);
			var model = new GameObject("Model");
			model.transform.parent = playerObject.transform;
			model.AddComponent<MeshFilter>();
			model.AddComponent<MeshRenderer>();
			model.AddComponent<PlayerModel>();
			var head = new GameObject("Head");
			// The MainCamera tag is what Unity's Camera.main looks up.
			head.tag = "MainCamera";
			head.transform.parent = playerObject.transform;
			head.AddComponent<Camera>();
			playerObject.AddComponent<Player>();
			// The optional build step runs inside the scene builder. Extra objects such as a
			// zombie, a HUD or a ChunkProcessor therefore exist when the level finishes loading,
			// before the map is initialised below.
			if (build != null)
			{
				build();
			}
		});
		Application.LoadLevel("PlayWorld");
		var map = Map.Instance;
		// Both bounds span chunks -1 to 1, matching the nine chunks handed over next.
		map.Init(new Bounds2i(new Vector2i(-1, -1), new Vector2i(1, 1)), new Bounds2i(new Vector2i(-1, -1), new Vector2i(1, 1)), 1);
		for (var x = -1; x <= 1; x++)
		{
			for (var z = -1; z <= 1; z++)
			{
				map.SetChunk(new Chunk(new Vector2i(x, z), new Assets.Scripts.Map.Map.ChunkContent()));	// as the generator hands them over
			}
		}
		// Block id 1 serves as stone; the digging test relies on this, and expects it to drop
		// cobblestone.
		var stone = new BlockData(BlockSet.Instance[1], 0, 15, 0);
		// The floor runs from -8 to 8 on x and z, 17 by 17 cells, which covers every cell the
		// tests tap, dig or walk on.
		for (var x = -8; x <= 8; x++)
		{
			for (var z = -8; z <= 8; z++)
			{
				map.SetBlockLite(stone, new Vector3i(x, 1, z));
			}
		}
		return map;
	}

	/// <summary>
	/// A tap straight down on the map cell's top from above.
	/// </summary>
	private static Ray RayDownOnto(Vector3i block)
	{
		// The ray starts three units above the cell's centre and points down, so the first surface
		// it meets is the cell's top face.
		return new Ray(Vector3i.Map2UnityPosition(block) + new Vector3(0f, 3f, 0f), Vector3.down);
	}

	/// <summary>
	/// A stats bar of the HUD prefab: the ten sprites named "0".."9" it fills.
	/// </summary>
	private static T AddStatsBar<T>(HUD hud, string name) where T : StatsUIBase
	{
		var bar = new GameObject(name);
		bar.transform.parent = hud.transform;
		for (var i = 0; i < 10; i++)
		{
			// Each child is named by its index; the eating test later finds sprite "7" by that
			// name.
			var sprite = new GameObject(i.ToString());
			sprite.transform.parent = bar.transform;
			sprite.AddComponent<UISprite>();
		}
		// The bar component is added only after its ten sprites are children, because Unity runs
		// Awake as soon as AddComponent is called.
		return bar.AddComponent<T>();
	}

	private static InventorySurvival NewInventory()
	{
		// what PlayerEntity.InitInventory makes in survival, before a player exists
		var inventory = new InventorySurvival(null);
		// The null owner and null Init arguments are enough here, since the callers use only the
		// item slots, crafting and armor.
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

		// Each craft turns one wood into four planks: two crafts take the wood from 2 to 0 and the
		// planks from 0 to 8.
		CraftingFactory.Instance.DoCraft(planks, inventory);
		CraftingFactory.Instance.DoCraft(planks, inventory);
		Assert.Equal(0, inventory.GetItemCount(17, 0));
		Assert.Equal(8, inventory.GetItemCount(5, 0));

		// The pickaxe recipe needs a workbench, yet DoCraft is called directly on the inventory;
		// only the missing sticks are expected to stop it.
		var woodPickaxe = CraftingFactory.Instance.AllRecipes.Find(r => r.CraftingResult.ItemId == 28);
		Assert.True(woodPickaxe.IsWorkBenchNeeded);
		Assert.False(woodPickaxe.CanBeCrafted(inventory));
		CraftingFactory.Instance.DoCraft(woodPickaxe, inventory);	// 3 planks, 2 sticks: no sticks yet
		Assert.Equal(8, inventory.GetItemCount(5, 0));
		Assert.Equal(0, inventory.GetItemCount(28, 0));

		// The stick recipe, item 63, uses planks. 8 planks minus 2 for sticks minus 3 for the
		// pickaxe leaves 3, and of the 4 sticks made, the pickaxe takes 2.
		CraftingFactory.Instance.DoCraft(CraftingFactory.Instance.SimpleRecipes.Find(r => r.CraftingResult.ItemId == 63), inventory);
		CraftingFactory.Instance.DoCraft(woodPickaxe, inventory);
		Assert.Equal(1, inventory.GetItemCount(28, 0));
		Assert.Equal(3, inventory.GetItemCount(5, 0));
		Assert.Equal(2, inventory.GetItemCount(63, 0));
		Host.Reset();
	}

	[Fact]
	public void FurnaceSmeltsOreWithCoalOnTheGameTicks()
	{
		LoadItemSetScene();
		NewInventory();	// the survival inventory lets stacks change
		// The furnace gets no map; it is driven only by the tick subscription below.
		var furnace = (FurnaceTileEntity)BlockSet.Instance[61].CreateTileEntity(null);
		var burning = 0;
		// The counter rises on each switch to burning and falls on each switch to not burning. A
		// value of 1 means it lit once and has not gone out.
		furnace.NotifyFurnaceChangeState += f => burning += f.IsBurning ? 1 : -1;
		TimeController.Instance.Tick += furnace.UpdateEntity;	// as SurvivalController.AddTileEntity
		furnace.Source = new ItemStack(15, 2);	// iron ore
		furnace.Fuel = new ItemStack(126, 1);	// coal

		// After three frames the furnace has lit and taken the coal out of its fuel slot.
		Host.Frames(3);
		Assert.Equal(1, burning);
		Assert.Null(furnace.Fuel);
		// The wait is 3 * CookTime frames, which must cover both ores cooking one after the other.
		Host.Frames(2 * 3 * FurnaceTileEntity.CookTime / 2);

		Assert.Null(furnace.Source);
		Assert.Equal(107, furnace.Result.ItemId);
		Assert.Equal(2, furnace.Result.StackSize);
		Assert.True(furnace.IsBurning);	// coal burns 1600 ticks, 400 of them used
		// The ingot, item 107, must not itself be accepted as a smelting source.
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
		// 6 comes from the iron chest plate and 1 from the leather helmet.
		Assert.Equal(6 + 1, inventory.TotalArmorValue);

		inventory.WearArmor(new ItemStack(ItemSet.Instance[133]));	// leather chest plate replaces the iron one
		// The leather chest plate gives 3 and the helmet still gives 1, showing that the chest
		// slot holds a single piece.
		Assert.Equal(3 + 1, inventory.TotalArmorValue);
		// The displaced iron chest plate goes back into the inventory rather than being lost.
		Assert.Equal(1, inventory.GetItemCount(145, 0));
		Host.Reset();
	}

	[Fact]
	public void DayTurnsToNightOnTheGameClock()
	{
		LoadItemSetScene();
		TimeController.Instance.Init(24000 + 13800 - 10);	// the second evening
		// Ten ticks before the evening mark the clock already counts as sunset; thirty frames
		// later it counts as night and allows sleeping.
		Assert.True(TimeController.IsSunSet());
		Host.Frames(30);
		Assert.True(TimeController.IsNight());
		Assert.True(TimeController.CanSleep());
		Host.Reset();
	}

	[Fact]
	public void TapPlacesTheSelectedBlockOnTopOfTheGroundAndUsesOneOfTheStack()
	{
		var map = LoadWorldScene();
		// GameType is set to Survival before InitInventory so the player gets the survival
		// inventory, whose stacks shrink when used.
		Globals.GameType = GameType.Survival;
		Player.Instance.InitInventory();
		var cobblestone = new ItemStack(4, 2);

		// The ray hits the top of the stone at (2, 1, 2). The block is placed in the cell above,
		// (2, 2, 2), and the stack drops from 2 to 1.
		map.UseItem(RayDownOnto(new Vector3i(2, 1, 2)), cobblestone);

		Assert.Equal(4, map.GetBlockData(new Vector3i(2, 2, 2)).Id);
		Assert.Equal(1, cobblestone.StackSize);
		Host.Reset();
	}

	[Fact]
	public void TapOnADoorOpensItAndTheNextTapClosesIt()
	{
		var map = LoadWorldScene();
		// The two cells hold the door's lower and upper parts with the same block id; they differ
		// only in the data value.
		map.SetBlockLite(new BlockData(BlockSet.Instance[62], 0, 15, 0), new Vector3i(2, 2, 2));
		map.SetBlockLite(new BlockData(BlockSet.Instance[62], 8, 15, 0), new Vector3i(2, 3, 2));
		var door = (DoorBlock)BlockSet.Instance[62];
		var doorCentre = Vector3i.Map2UnityPosition(new Vector3i(2, 2, 2));
		var tap = new Ray(doorCentre + new Vector3(3f, 0f, 3f), new Vector3(-1f, 0f, -1f));	// across the cell, through the panel

		// A tap that acts on a block returns true, and opening the door changes both of its parts.
		Assert.True(map.PerformActionOnBlock(tap));
		Assert.True(door.IsDoorOpen(map, 2, 2, 2));
		Assert.True(door.IsDoorOpen(map, 2, 3, 2));
		// The same ray taps again; only the lower part is checked as closed.
		map.PerformActionOnBlock(tap);
		Assert.False(door.IsDoorOpen(map, 2, 2, 2));
		Host.Reset();
	}

	[Fact]
	public void DiggingStoneNeedsAPickaxeToDropItsItemAndRemovesTheBlock()
	{
		var map = LoadWorldScene();
		Globals.GameType = GameType.Survival;
		Hotkeys.Count = 8;	// as HUD.InitCoroutine sets it from the screen width
		Player.Instance.InitInventory();
		var inventory = Player.Instance.Inventory;
		var harvested = new System.Collections.Generic.List<ItemStack>();
		map.BlockHarvested += (position, stacks, id) => harvested.AddRange(stacks);	// as SurvivalController drops them
		var stone = BlockSet.Instance[1];
		// With an empty hand stone cannot be harvested; the pickaxe set next is what allows it.
		Assert.False(inventory.CanHarvestBlock(stone));

		inventory.CurrentItem = new ItemStack(ItemSet.Instance[28]);	// wooden pickaxe
		var position = new Vector3i(2, 1, 2);
		Assert.True(inventory.CanHarvestBlock(stone));
		// Game.DigBlock
		stone.HarvestBlock(map, position);
		// HarvestBlock raises BlockHarvested with the drops, and BreakBlock clears the cell to id
		// 0.
		stone.BreakBlock(map, position, null);

		Assert.Equal(0, map.GetBlockData(position).Id);
		Assert.Single(harvested);
		Assert.Equal(4, harvested[0].ItemId);	// stone drops cobblestone
		// AddItemStackToInventory returns true when the stack fits.
		Assert.True(inventory.AddItemStackToInventory(harvested[0]));	// picked up
		Assert.Equal(1, inventory.GetItemCount(4, 0));
		Host.Reset();
	}

	[Fact]
	public void ChestKeepsItsItemsThroughASaveAndReloadOfItsChunk()
	{
		ChunkProcessor chunkProcessor = null;
		// The ChunkProcessor is created inside the scene builder and captured by the closure, so
		// it exists before the map is initialised.
		var map = LoadWorldScene(() => chunkProcessor = new GameObject("ChunkProcessor").AddComponent<ChunkProcessor>());
		Globals.GameType = GameType.Survival;
		Player.Instance.InitInventory();
		// A GUID in the folder name gives each run its own save folder, which the finally block
		// deletes.
		var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "play-chest-" + System.Guid.NewGuid().ToString("N"));
		// FileBase is pointed at the saved game before ChunkProcessor.Init and before any save or
		// load.
		FileBase.Init(new Assets.Scripts.Tools.FileProcessing.SavedGame(folder, "Chest"));
		chunkProcessor.Init(new VersionPlatform("1.0", "u"));
		var position = new Vector3i(2, 2, 2);
		map.SetBlockLite(new BlockData(BlockSet.Instance[54], 0, 15, 0), position);
		var chunk = map.GetChunk(Chunk.ToChunkPosition(position));
		var chest = (ChestTileEntity)BlockSet.Instance[54].CreateTileEntity(map);
		chunk.AddTileEntity(chest, position);	// as SurvivalController.AddTileEntity
		var cobblestone = new ItemStack(4, 10);
		Assert.True(chest.AddItemStack(cobblestone, 10));	// ChestWnd.MoveItem

		// The chunk is saved together with the chest attached to it.
		chunkProcessor.SaveChunks(new System.Collections.Generic.List<Chunk> { chunk });
		var loaded = new System.Collections.Generic.List<TileEntity>();
		System.Action<TileEntity, Chunk, Vector3i> onAdd = (tileEntity, c, p) => loaded.Add(tileEntity);
		// Reloaded tile entities are reported through the static NotifyAddTileEntity event. The
		// handler is attached only around LoadChunks and removed in finally, so it cannot reach
		// later tests.
		Chunk.NotifyAddTileEntity += onAdd;
		try
		{
			chunkProcessor.LoadChunks(new[] { chunk.Position });
		}
		finally
		{
			Chunk.NotifyAddTileEntity -= onAdd;
			// The folder is removed even when loading throws.
			System.IO.Directory.Delete(folder, true);
		}

		// Exactly one tile entity comes back: a chest whose slot 0 holds 10 of item 4.
		var reloaded = Assert.IsType<ChestTileEntity>(Assert.Single(loaded));
		Assert.Equal(4, reloaded[0].ItemId);
		Assert.Equal(10, reloaded[0].StackSize);
		Host.Reset();
	}

	[Fact]
	public void PoisonHurtsThePlayerOnTheTicksUntilItRunsOutAndMilkCuresIt()
	{
		LoadWorldScene();
		Globals.GameType = GameType.Survival;
		var player = Player.Instance;
		player.InitInventory();
		TimeController.Instance.Init(6000);	// the saved clock, long past the immortal start
		player.Enabled = true;
		var health = player.Health;
		var poisoned = new System.Collections.Generic.List<bool>();
		// Every poison state change is recorded, including the one raised by the second, shorter
		// effect.
		player.NotifyPoisonStateChanged += (state, entity) => poisoned.Add(state);

		player.AddPotionEffect(new PotionEffect(Potion.Poison.Id, 60, 0));	// as ItemFood.OnEaten, 3 s
		player.AddPotionEffect(new PotionEffect(Potion.Poison.Id, 30, 0));	// a shorter one does not shorten it
		// 120 frames are waited, more than the longer effect's 60.
		Host.Frames(120);

		Assert.True(player.Health < health);
		// Each AddPotionEffect reports true, and the effect running out reports false.
		Assert.Equal(new[] { true, true, false }, poisoned);
		Assert.False(player.HasPotionEffects);

		player.AddPotionEffect(new PotionEffect(Potion.Hunger.Id, 600, 0));
		// Milk, item 158, clears every active effect, here a hunger effect of 600.
		player.CurePotionEffects(new ItemStack(158, 1));	// milk
		Assert.False(player.HasPotionEffects);
		Host.Reset();
	}

	[Fact]
	public void ZombieFindsAndWalksAPathAroundAWall()
	{
		Zombie zombie = null;
		var start = Vector3i.Map2UnityPosition(new Vector3i(3, 2, 0)) - new Vector3(0f, 0.5f, 0f);
		var map = LoadWorldScene(() =>
		{
			var zombieObject = new GameObject("Zombie");
			zombieObject.transform.position = start;
			zombie = zombieObject.AddComponent<Zombie>();
			AddImportedModel(zombieObject);
		});
		Globals.GameType = GameType.Creative;	// no sun burn without the sky's light
		var stone = new BlockData(BlockSet.Instance[1], 0, 15, 0);
		// The stone wall is two blocks high, at y 2 and 3, across z -3 to 3. The check at the end
		// expects the walk to go beyond 3.5 in z, past one of its ends.
		for (var z = -3; z <= 3; z++)
		{
			map.SetBlockLite(stone, new Vector3i(0, 2, z));
			map.SetBlockLite(stone, new Vector3i(0, 3, z));
		}
		// SetPosition ties the zombie to chunk (0, 0) as well as moving it.
		zombie.SetPosition(map.GetChunk(new Vector2i(0, 0)), start);
		zombie.Tasks = new EntityAITasks();	// only the navigation, no task choosing other targets
		zombie.TargetTasks = new EntityAITasks();
		zombie.Enabled = true;

		// TryMoveToXYZ returns true only when it finds a path; 0.23 is the speed.
		Assert.True(zombie.PathNavigate.TryMoveToXYZ(3f, 2f, 0f, 0.23f));
		var furthestAside = 0f;
		// There are 20 rounds of 30 frames, 600 frames in all, and the greatest distance in z is
		// sampled after each round.
		for (var i = 0; i < 20; i++)
		{
			Host.Frames(30);
			furthestAside = Mathf.Max(furthestAside, Mathf.Abs(zombie.Position.z));
		}

		Assert.True(furthestAside > 3.5f);	// round the wall's end, not through it
		// arrived (within the block the move helper counts as reached) on the other side
		var target = new Vector3(3f, zombie.Position.y, 0f);
		// The failure message shows where the zombie ended up.
		Assert.True((zombie.Position - target).sqrMagnitude < 1f, zombie.Position.ToString());
		// Once the zombie has arrived, the navigator holds no path.
		Assert.True(zombie.PathNavigate.NoPath());
		Host.Reset();
	}

	[Fact]
	public void EatingFoodRestoresHunger()
	{
		LoadWorldScene(() =>
		{
			new GameObject("PlayerInput").AddComponent<PlayerInput>();
			var hud = new GameObject("HUD").AddComponent<HUD>();
			// Only the HUD's hunger bar is built; the test reads its sprites after eating.
			hud.HungerUI = AddStatsBar<HungerUI>(hud, "HungerUI");
		});
		Globals.GameType = GameType.Survival;
		Hotkeys.Count = 8;
		var player = Player.Instance;
		player.InitInventory();
		player.FoodLevel = 10;
		player.Inventory.CurrentItem = new ItemStack(ItemSet.Instance[156], 2);	// bread
		Assert.True(player.ReadyToEat);

		player.Eat();

		// Bread takes the food level from 10 to 15 and takes one bread off the stack of 2.
		Assert.Equal(15, player.FoodLevel);
		Assert.Equal(1, player.Inventory.CurrentItem.StackSize);
		// The sprite named "7" in the hunger bar is expected to show "eat-half".
		Assert.Equal("eat-half", HUD.Instance.HungerUI.FirstSprite.transform.parent.Find("7").GetComponent<UISprite>().spriteName);
		Host.Reset();
	}

	[Fact]
	public void ArmorSoftensTheBlowsAndThePlayerDiesAtNoHealth()
	{
		LoadWorldScene(() =>
		{
			new GameObject("PlayerInput").AddComponent<PlayerInput>();
			new GameObject("AtlasResources").AddComponent<AtlasResources>();
			var hud = new GameObject("HUD").AddComponent<HUD>();
			hud.LivesUI = AddStatsBar<LivesUI>(hud, "LivesUI");
			// The hand gets the four clip names and a model, and Player.Model picks up its ItemGO
			// below.
			var hand = new GameObject("ItemGO");	// the first-person hand inside the HUD prefab
			hand.transform.parent = hud.transform;
			var handModel = new GameObject("Model");
			handModel.transform.parent = hand.transform;
			handModel.AddComponent<MeshFilter>();
			handModel.AddComponent<MeshRenderer>();
			var animation = hand.AddComponent<Animation>();
			foreach (var clip in new[] { "BuildTool", "DigTool", "EatAnimation", "WalkTool" })
			{
				animation.AddClip(new AnimationClip(), clip);
			}
			hand.AddComponent<ItemGO>().Model = handModel.transform;
		});
		Globals.GameType = GameType.Survival;
		TimeController.Instance.Init(6000);	// past the immortal start
		var player = Player.Instance;
		player.InitInventory();
		player.Enabled = true;
		player.Model.ItemGo = HUD.Instance.GetComponentInChildren<ItemGO>();	// as Game.Awake
		player.HealthsChanged += HUD.Instance.PlayerEntityHealthsChanged;	// as Game.Start
		player.Inventory.WearArmor(new ItemStack(ItemSet.Instance[149]));	// diamond chest plate: 8
		var died = 0;
		// Deaths are counted so the test can check that PlayerDie fires exactly once.
		Map.Instance.SurvivalController.PlayerDie += () => died++;
		Host.Frame();	// SurvivalController starts

		// Health starts at 20 here. With the chest plate on, a 10-point blow must cost more than 0
		// and less than 10.
		player.DamageEntity(10);
		var armored = 20 - player.Health;
		Assert.True(armored > 0 && armored < 10);
		// Emptying armor slot 1, where the chest plate is worn, leaves the 25-point blow
		// unsoftened; with at most 19 health left, health ends at zero or below.
		player.Inventory.ArmorInventory[1] = null;
		player.DamageEntity(25);
		Assert.True(player.Health <= 0);
		// Three more frames pass before the checks: one PlayerDie, the player disabled, and the
		// first life sprite empty.
		Host.Frames(3);

		Assert.Equal(1, died);
		Assert.False(player.Enabled);
		Assert.Equal("life-empty", HUD.Instance.LivesUI.FirstSprite.spriteName);
		Host.Reset();
	}
}
