using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Tools.FileProcessing;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameSceneTests
{
	/// <summary>
	/// Program's own scenes: the menu, Single player, New game, Survival, Create, until the Game scene's HUD shows.
	/// </summary>
	private static string StartSurvivalWorld()
	{
		var data = StartWorld(true);
		Assert.Equal(GameType.Survival, Globals.GameType);
		return data;
	}

	/// <summary>
	/// Job 1 as the user runs it in a fresh data folder: Single player, New game, a name, the game type (the map), Create.
	/// </summary>
	internal static string StartWorld(bool survival, string map = null)
	{
		string data = Path.Combine(Path.GetTempPath(), "game-scene-test-" + Guid.NewGuid().ToString("N"));
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
		OptionsStorage._persistentDataPath = null;
		OptionsStorage.GamesStarted = 0;	// a fresh start: the kept count would ask "rate us" on every tenth game
		OptionsStorage.ChunkletLookRadius = 4;	// and the default view distance, which a menu test may have changed
		Host.Reset();
		Program.RegisterScenes();
		Application.LoadLevel("Menu");
		WaitFrames();
		if (Host.Find("UIRoot/Anchor/EulaWndPrefab(Clone)/AcceptButton") != null) Host.Execute("click UIRoot/Anchor/EulaWndPrefab(Clone)/AcceptButton");
		Host.Execute("click " + WhenShown("UIRoot/Anchor/MainMenu/SinglePlayerButton"));
		Host.Execute("click " + WhenShown("UIRoot/Anchor/SinglePlayerWndPrefab(Clone)/_newGameButton"));
		Host.Execute("type " + WhenShown("UIRoot/Anchor/NewGameWndPrefab(Clone)/Input") + " TestWorld");
		Host.Execute("click UIRoot/Anchor/NewGameWndPrefab(Clone)/" + (survival ? "SurvivalChkBx" : "CreativeChkBx"));
		if (map != null) Host.Execute("type UIRoot/Anchor/NewGameWndPrefab(Clone)/PopupList " + map);	// a creative world's map
		Host.Execute("click UIRoot/Anchor/NewGameWndPrefab(Clone)/OkButton");
		for (var start = DateTime.Now; DateTime.Now - start < TimeSpan.FromSeconds(60) && (Application.loadedLevelName != "Game" || HUD.Instance == null || ProgressBar.Instance != null); )
			Host.Frame();
		Assert.Equal("Game", Application.loadedLevelName);
		return data;
	}

	// The engine is reset after each test (AssemblyInfo); the data folder setting goes with the test.
	internal static void End()
	{
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
	}

	[Fact]
	public void ToolboxSlotSelectsAndTheInventoryOpensAndCloses()
	{
		StartSurvivalWorld();
		try
		{
			foreach (var id in new byte[] { 4, 5, 17, 3 })	// cobblestone, planks, wood, dirt picked up
				Assert.True(Player.Instance.Inventory.AddItemStackToInventory(new ItemStack(id, 1)));
			Player.Instance.Inventory.DoNotifyInventoryChanged();	// the toolbox syncs as after a pick-up
			Host.Frames(2);
			Host.Execute("click UI/Toolbox/Hotkeys/Items/003");
			Host.Frames(2);
			Assert.Equal(3, Player.Instance.Inventory.CurrentItemIndex);
			Assert.Equal(3, Player.Instance.Inventory.CurrentItem.ItemId);
			Host.Execute("click UI/Toolbox/Hotkeys/ShowPaletteBtn");
			WaitFrames();
			Assert.Equal(Toolbox.WindowType.Inventory, ToolboxWnd.ActiveWindow);
			Assert.True(Host.Find("UI/Toolbox/InventoryWnd(Clone)").activeInHierarchy);
			Host.Execute("click UI/Toolbox/InventoryWnd(Clone)/CloseButton");
			WaitFrames();
			Assert.Equal(Toolbox.WindowType.None, ToolboxWnd.ActiveWindow);
			Assert.False(Host.Find("UI/Toolbox/InventoryWnd(Clone)").activeInHierarchy);

			var inventory = Player.Instance.Inventory;
			inventory.WearArmor(new ItemStack(145, 1));	// an iron chest plate on
			while (inventory.AddItemStackToInventory(new ItemStack(3, 64))) { }	// a full inventory
			inventory.WearArmor(new ItemStack(133, 1));	// a leather one over it: the iron one has no room and drops
			Assert.Contains(Object.FindObjectsOfType<DroppableItem>(), d => d.ItemStack.ItemId == 145);
		}
		finally
		{
			End();
		}
	}

	[Fact]
	public void PlanksAreCraftedInTheInventoryAndAChestAtAWorkbench()
	{
		StartSurvivalWorld();
		try
		{
			var inventory = Player.Instance.Inventory;
			inventory.AddItemStackToInventory(new ItemStack(17, 1));	// a log
			inventory.AddItemStackToInventory(new ItemStack(5, 4));	// planks
			Host.Execute("click UI/Toolbox/Hotkeys/ShowPaletteBtn");
			Host.Execute("click " + WhenShown("UI/Toolbox/InventoryWnd(Clone)/CraftButton"));
			Craft("WoodenPlanks");
			Assert.Equal(0, inventory.GetItemCount(17, 0));
			Assert.Equal(8, inventory.GetItemCount(5, 0));

			// a workbench tapped in the world opens the window with its own recipes
			var bench = Player.Instance.Position3i + new Vector3i(2, 0, 0);
			Map.Instance.SetBlock(new BlockData(BlockSet.Instance[58], 0, 15, 0), bench);
			Assert.True(Map.Instance.PerformActionOnBlock(new Ray(Vector3i.Map2UnityPosition(bench) + new Vector3(0f, 0.45f, 0f), Vector3.down)));
			Craft("Chest");
			Assert.Equal(1, inventory.GetItemCount(54, 0));
			Assert.Equal(0, inventory.GetItemCount(5, 0));
		}
		finally
		{
			End();
		}
	}

	/// <summary>
	/// Picks the recipe's row in the craft window, as the user taps it, then the craft button.
	/// </summary>
	private static void Craft(string recipe)
	{
		WaitFrames();
		foreach (Transform row in Host.Find("UI/Toolbox/CraftWnd(Clone)/CraftRecipesList/Table").transform)
		{
			if (row.gameObject.activeSelf && row.Find("Label").GetComponent<UILabel>().text == recipe)
				Host.Execute("click " + Host.PathOf(row.gameObject));
		}
		Host.Execute("click UI/Toolbox/CraftWnd(Clone)/CraftButton");
		WaitFrames();
	}

	[Fact]
	public void ThePlayerDiesSeesTheDieWindowAndRespawnsAlive()
	{
		StartSurvivalWorld();
		try
		{
			var player = Player.Instance;
			Host.Frames(250);	// past the immortal start (100 ticks)
			player.DamageEntity(100);
			WaitFrames();
			Assert.True(DieWnd.IsShowing);
			Assert.False(player.Enabled);

			Host.Execute("click " + Host.PathOf(HUD.Instance.DieWnd.RespawnBtn.gameObject));
			// The respawn rebuilds the world around the spawn on the worker: wait by real time as well.
			for (var start = DateTime.Now; !player.Enabled && DateTime.Now - start < TimeSpan.FromSeconds(60); )
				Host.Frame();

			Assert.False(DieWnd.IsShowing);
			Assert.True(player.Enabled);
			Assert.Equal(player.MaxHealth, player.Health);
		}
		finally
		{
			End();
		}
	}

	[Fact]
	public void SleepingInABedAtNightJumpsTheClockToMorning()
	{
		StartSurvivalWorld();
		try
		{
			var player = Player.Instance;
			var map = Map.Instance;
			var bed = player.Position3i + new Vector3i(2, 0, 0);
			map.SetBlock(new BlockData(BlockSet.Instance[75], 0, 15, 0), bed);
			TimeController.Instance.Init(24000 + 14000);	// the second night
			Assert.True(player.CanSleep());

			// the tap Game.UserInputOnBuild turns into an action on the block
			Assert.True(map.PerformActionOnBlock(new Ray(Vector3i.Map2UnityPosition(bed) + new Vector3(0f, 0.45f, 0f), Vector3.down)));
			Host.Frames(150);

			Assert.Equal(bed, player.SpawnBedPosition);
			Assert.True(TimeController.Instance.Ticks >= 2 * 24000 - 601);	// the morning after
			Assert.False(TimeController.IsNight());
		}
		finally
		{
			End();
		}
	}

	[Fact]
	public void APigWandersAndAZombieChasesAndHitsThePlayer()
	{
		StartSurvivalWorld();
		try
		{
			var player = Player.Instance;
			TimeController.Instance.Init(24000 + 14000);	// night: monsters spawn too, no sun burns them
			// the world's own creatures depend on its random seed: a pig is set where the player stands
			var mobs = new[] { MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Pig"), player.Position + new Vector3(0f, 0.5f, 0f)) };
			var start = Array.ConvertAll(mobs, m => m.Position);
			Predicate<Mob> moved = m => (m.Position - start[Array.IndexOf(mobs, m)]).sqrMagnitude > 1f;
			for (int i = 0; i < 2000 && !Array.Exists(mobs, moved); i += 50)
				Host.Frames(50);
			Assert.Contains(mobs, moved);	// wandered
			player.AttackTarget(mobs[0]);	// a blow by hand: the pig panics and then calms down
			Host.Frames(30);
			Assert.Equal(2f, mobs[0].SpeedModifier);
			for (int i = 0; i < 900 && mobs[0].SpeedModifier != 1f; i++)
				Host.Frame();
			Assert.Equal(1f, mobs[0].SpeedModifier);

			var zombie = MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Zombie"), player.Position + new Vector3(0f, 0.5f, 0f));	// where the player stands: free of blocks
			Assert.NotNull(zombie);
			for (int i = 0; i < 900 && player.Health == player.MaxHealth; i++)
				Host.Frame();

			Assert.True(player.Health < player.MaxHealth);
			Assert.True((zombie.Position - player.Position).magnitude < 3f);
		}
		finally
		{
			End();
		}
	}

	[Fact]
	public void TwoPigsFedCarrotsBreedAPiglet()
	{
		StartSurvivalWorld();
		try
		{
			var player = Player.Instance;
			Host.Frames(250);	// past the start
			var pigPrefab = EntityList.Instance.GetMobPrefabById("Pig");
			var pigs = new[]
			{
				(AnimalEntity)MobGenerator.ForceSpawnMob(pigPrefab, player.Position + new Vector3(0f, 0.5f, 0f)),
				(AnimalEntity)MobGenerator.ForceSpawnMob(pigPrefab, player.Position + new Vector3(0f, 0.5f, 0f))
			};
			player.SetCurrentItem(new ItemStack(166, 5));	// carrots in hand
			foreach (var pig in pigs)
			{
				player.AttackTarget(pig);	// Game's tap on a mob
				Host.Frames(30);
				Assert.True(pig.IsInLove);
			}
			Assert.Equal(3, player.Inventory.CurrentItem.StackSize);

			bool Piglet(Mob m) => m is Pig a && a.GrowingAge < 0 && Array.IndexOf(pigs, a) < 0;
			for (int i = 0; i < 1200 && !Array.Exists(Object.FindObjectsOfType<Mob>(), Piglet); i += 20)
				Host.Frames(20);

			Assert.Contains(Object.FindObjectsOfType<Mob>(), Piglet);
			Assert.All(pigs, p => Assert.False(p.IsInLove));
		}
		finally
		{
			End();
		}
	}

	// A creature killed next to the player leaves its soul: it rises and fades, and the corpse fades out.
	[Fact]
	public void ASheepKilledNearThePlayerShowsItsSoulRisingAndItsCorpseFading()
	{
		StartSurvivalWorld();
		try
		{
			var player = Player.Instance;
			Host.Frames(250);	// past the start
			var sheep = MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Sheep"), player.Position + new Vector3(0f, 0.5f, 0f));
			player.SetCurrentItem(new ItemStack(52, 1));	// a diamond sword fells it at one blow, before its panic can carry it past the 16 blocks where a soul shows
			for (int i = 0; i < 20 && sheep.Health > 0; i++)
			{
				player.AttackTarget(sheep);
				Host.Frames(30);
			}
			SoulFx soul = null;
			for (int i = 0; i < 60 && soul == null; i++, Host.Frame())
				soul = Object.FindObjectOfType<SoulFx>();
			Assert.NotNull(soul);
			float start = soul.Soul.position.y;
			Host.Frames(120);

			Assert.True(soul.Soul.childCount > 0);
			Assert.True(soul.Soul.position.y > start + 0.5f);
			Assert.True(soul.SoulMaterial.color.a < 0.5f);
			Assert.True(sheep.Model.Skin.color.a < 1f);
		}
		finally
		{
			End();
		}
	}

	[Fact]
	public void AThrownEggFliesAndBreaksWhereItLands()
	{
		StartSurvivalWorld();
		try
		{
			var player = Player.Instance;
			player.SetCurrentItem(new ItemStack(164, 2));
			// Game.UserInputOnBuild's tap at no block in reach: the egg leaves along the ray, here from above the trees
			Map.Instance.UseItem(new Ray(player.Position + new Vector3(0f, 20f, 0f), new Vector3(0.1f, 1f, 0f)), player.Inventory.CurrentItem);
			var egg = Object.FindObjectOfType<EggEntity>();
			Assert.NotNull(egg);
			Assert.Equal(1, player.Inventory.CurrentItem.StackSize);
			var start = egg.Position;
			var highest = start.y;
			for (int i = 0; i < 3000 && egg; i += 10)
			{
				highest = Mathf.Max(highest, egg.Position.y);
				Host.Frames(10);
			}

			Assert.True(highest > start.y + 5f);	// flew
			Assert.Null(Object.FindObjectOfType<EggEntity>());	// fell back and broke
		}
		finally
		{
			End();
		}
	}

	/// <summary>
	/// The world streamed around the player (MapOptimizer): three chunks on, the window follows, and a chunk left behind is saved
	/// with its creature and comes back with it.
	/// </summary>
	[Fact]
	public void MovingOnBuildsTheChunksAheadAndSavesTheFarOnesWithTheirCreaturesOnTheGround()
	{
		StartSurvivalWorld();
		try
		{
			var player = Player.Instance;
			var map = Map.Instance;
			WaitForWorker();
			// the whole window around the start is the world's own ground: none dropped or left blank by the start
			for (int x = map.MinChunk.X; x <= map.MaxChunk.X; x++)
				for (int z = map.MinChunk.Z; z <= map.MaxChunk.Z; z++)
					Assert.Equal(BlockSet.BEDROCK_ID, map.GetChunk(new Vector2i(x, z)).GetBlock(0, 0, 0).Id);

			var home = Chunk.ToChunkPosition(player.Position3i);
			var pasture = home + new Vector2i(0, -4);	// the player walks away from it: it leaves the window
			var grass = Ground(Chunk.ToWorldPosition(pasture, 8, 0, 8));
			var beside = Ground(grass + new Vector3i(2, 0, 0));
			var far = Ground(player.Position3i + new Vector3i(0, 0, 48));
			MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Sheep"), Vector3i.Map2UnityPosition(grass));
			player.SetPosition(far);
			var ahead = Chunk.ToChunkPosition(far);
			WaitForWorker();

			Assert.Equal(ahead - new Vector2i(5, 5), map.MinChunk);	// the window follows the player
			Assert.Equal(BlockSet.BEDROCK_ID, map.GetChunk(ahead + new Vector2i(0, 3)).GetBlock(0, 0, 0).Id);	// built new
			Assert.False(map.IsChunkPresent(pasture));
			Assert.True(FileProcessor.Instance.SavedChunks.Contains(pasture));	// saved with its sheep

			player.SetPosition(beside);	// back: the pasture comes from its region file, its sheep where it stood
			for (var start = DateTime.Now; !map.GetChunk(pasture).Entities.Exists(e => e is Sheep) && DateTime.Now - start < TimeSpan.FromSeconds(60); )
				Host.Frame();
			Assert.Contains(map.GetChunk(pasture).Entities, e => e is Sheep && Mathf.Abs(e.Position.y - grass.y) < 2f);
		}
		finally
		{
			End();
		}
	}

	// Fuel taken back from a furnace leaves its chunk to be saved, as putting it in does: else a reload gives it back twice.
	[Fact]
	public void FuelTakenBackFromAFurnaceMarksItsChunkForSaving()
	{
		StartSurvivalWorld();
		try
		{
			var pos = Player.Instance.Position3i + new Vector3i(2, 0, 0);
			Map.Instance.SetBlock(new BlockData(BlockSet.Instance[61], 0, 15, 0), pos);
			var chunk = Map.Instance.GetChunk(Chunk.ToChunkPosition(pos));
			var furnace = (FurnaceTileEntity)BlockSet.Instance[61].CreateTileEntity(Map.Instance);
			chunk.AddTileEntity(furnace, pos);
			furnace.Fuel = new ItemStack(126, 3);	// coal
			Assert.True(Map.Instance.PerformActionOnBlock(new Ray(Vector3i.Map2UnityPosition(pos) + new Vector3(0f, 0.45f, 0f), Vector3.down)));
			WaitFrames();
			chunk.WasChanged = false;	// as after an autosave
			var fuel = "click " + Host.PathOf(HUD.Instance.Toolbox.Furnace.Fuel.gameObject);
			Host.Execute(fuel);	// selects the slot
			Host.Execute(fuel);	// takes the fuel back
			Host.Execute("click UI/Toolbox/FurnaceWnd(Clone)/CloseButton");	// the open window would stay open for the next world

			Assert.Null(furnace.Fuel);
			Assert.Equal(3, Player.Instance.Inventory.GetItemCount(126, 0));
			Assert.True(chunk.WasChanged);
		}
		finally
		{
			End();
		}
	}

	// Drops of one kind lying together merge, each item counted once.
	[Fact]
	public void DropsLyingTogetherMergeWithoutGainingItems()
	{
		StartSurvivalWorld();
		try
		{
			var at = Player.Instance.transform.position + new Vector3(3f, 1f, 0f);
			var drops = new[] { 1, 2, 3 }.Select(i => Map.Instance.SurvivalController.AddDroppableItem(new ItemStack(4, 1), at)).ToList();
			Host.Frames(60);

			Assert.Equal(3, drops.Where(d => !d.IsBeingDisposed).Sum(d => (int)d.ItemStack.StackSize));
		}
		finally
		{
			End();
		}
	}

	// The first free cell above the ground of a column in the loaded window.
	private static Vector3i Ground(Vector3i column)
	{
		var local = Chunk.ToLocalPosition(column);
		return new Vector3i(column.x, Map.Instance.GetChunk(Chunk.ToChunkPosition(column)).HeightMap[local.x][local.z], column.z);
	}

	/// <summary>
	/// Frames until the world's worker has done its tasks and a second has passed: on a busy machine it lags behind.
	/// </summary>
	private static void WaitForWorker()
	{
		var start = DateTime.Now;
		for (var i = 0; i < 5 || (ThreadProcessor.Instance.QueuedTasksCount > 0 || DateTime.Now - start < TimeSpan.FromSeconds(1)) && DateTime.Now - start < TimeSpan.FromSeconds(60); i++)
			Host.Frame();
	}

	/// <summary>
	/// The path, once its object shows: on a busy machine the menu's windows may take longer than a second.
	/// </summary>
	internal static string WhenShown(string path)
	{
		for (var start = DateTime.Now; Host.Find(path)?.activeInHierarchy != true && DateTime.Now - start < TimeSpan.FromSeconds(30); )
			Host.Frame();
		return path;
	}

	/// <summary>
	/// Five frames, then more until a second has passed: some of the menu's steps wait in real time.
	/// </summary>
	private static void WaitFrames()
	{
		var start = DateTime.Now;
		for (var i = 0; i < 5 || DateTime.Now - start < TimeSpan.FromSeconds(1); i++)
			Host.Frame();
	}
}
