/*
 * Runs the world jobs end to end on a scene built from plain objects. BuildWorldScene creates the
 * host, worker, time, resources, player, map, file components and a progress bar. StartWorld loads
 * that scene, opens the saved game, copies any existing level into Globals and the player, then
 * initializes MapOptimizer and runs frames until its initial build completes. Each test first
 * points the data directory at a fresh temporary folder with UseDataDir. It then checks terrain,
 * meshes and light, streaming and saving, or a save-and-reload round trip, and ends with EndWorld,
 * which drains the worker before resetting the host.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Tools.FileProcessing;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The world jobs, run on the objects of the Game scene and with the world part of Game.Start:
/// the files opened as Game.Awake opens them, then a MapGenerator and MapOptimizer.Init with a
/// SinglePlayerChunkProvider, driven frame by frame.
/// </summary>
public class WorldTests
{
	/// <summary>
	/// The object is made inactive before the component is added, so Unity does not run the
	/// component's Awake while it stays a template.
	/// </summary>
	private static T Prefab<T>() where T : Component
	{
		var prefab = new GameObject(typeof(T).Name);
		prefab.SetActive(false);
		return prefab.AddComponent<T>();
	}

	private static void BuildWorldScene()
	{
		new GameObject("ScriptHost").AddComponent<ScriptHost>();
		new GameObject("ThreadProcessor").AddComponent<ThreadProcessor>();
		new GameObject("TimeController").AddComponent<TimeController>();

		// A single 16 by 16 atlas fills every block and item atlas slot and all four ItemSet
		// atlases.
		var atlas = ScriptableObject.CreateInstance<Atlas>();
		atlas.Material = new Material(Shader.Find("Custom/Vertex color unlit"));
		atlas.Width = 16;
		atlas.Height = 16;
		var resources = new GameObject("Resources");
		var atlasResources = resources.AddComponent<AtlasResources>();
		atlasResources.BlockAtlases = new[] { atlas };
		atlasResources.ItemAtlases = new[] { atlas };
		var itemSet = resources.AddComponent<ItemSet>();
		itemSet.AtlasOpaque = atlas;
		itemSet.AtlasTransparent = atlas;
		itemSet.AtlasTranslucent = atlas;
		itemSet.AtlasItem = atlas;
		// The inactive chunklet template carries the mesh filter and renderer whose shared mesh
		// the meshing test inspects on each ChunkletGO.
		var chunkletPrefab = new GameObject("ChunkletGO");
		chunkletPrefab.SetActive(false);
		chunkletPrefab.AddComponent<MeshFilter>();
		chunkletPrefab.AddComponent<MeshRenderer>();
		resources.AddComponent<MapResources>().ChunkletGoPrefab = chunkletPrefab.AddComponent<ChunkletGO>();
		// The mob prefabs: an inactive object with each mob's component, found by the field's name.
		var mobPrefabs = new EntityList.MobPrefabsContainer();
		// Each public field of the container is matched to the one type in the game assembly with
		// the same name. Single throws if none or more than one matches, so the scene cannot be
		// built then.
		foreach (var field in typeof(EntityList.MobPrefabsContainer).GetFields())
		{
			var prefab = new GameObject(field.Name);
			prefab.SetActive(false);
			field.SetValue(mobPrefabs, prefab.AddComponent(typeof(Map).Assembly.GetTypes().Single(t => t.Name == field.Name)));
		}
		var entityList = resources.AddComponent<EntityList>();
		entityList.MobPrefabs = mobPrefabs;
		entityList.DroppableItem = Prefab<DroppableItem>();
		entityList.EggEntity = Prefab<EggEntity>();
		entityList.PumpkinHeadHead = Prefab<PumpkinHeadHead>();
		entityList.MobSpawnerEntity = Prefab<MobSpawnerEntity>();

		var player = new GameObject("Player");
		var model = new GameObject("Model");
		model.transform.parent = player.transform;
		model.AddComponent<MeshFilter>();
		model.AddComponent<PlayerModel>();
		var head = new GameObject("Head");
		// The MainCamera tag makes Head the camera Unity's Camera.main returns.
		head.tag = "MainCamera";
		head.AddComponent<Camera>();
		head.transform.parent = player.transform;
		player.AddComponent<Player>();

		var mapObject = new GameObject("Map");
		mapObject.AddComponent<Map>().ItemSet = itemSet;
		mapObject.AddComponent<MapOptimizer>();

		var files = new GameObject("Files");
		files.AddComponent<ChunkProcessor>();
		files.AddComponent<Level>();
		files.AddComponent<SavedChunks>();

		var progressBar = new GameObject("ProgressBar");
		// The children are created first and found again by path, so their names must match the
		// Find calls below, including the nested CancelLoading/Label.
		foreach (var name in new[] { "PercentageLabel", "TitleLabel", "CancelLoading", "Fading", "Camera" })
			new GameObject(name).transform.parent = progressBar.transform;
		progressBar.transform.Find("PercentageLabel").gameObject.AddComponent<UILabel>();
		progressBar.transform.Find("TitleLabel").gameObject.AddComponent<UILabel>();
		progressBar.transform.Find("CancelLoading").gameObject.AddComponent<UIButtonAdv>();
		progressBar.transform.Find("Fading").gameObject.AddComponent<UISprite>();
		progressBar.transform.Find("Camera").gameObject.AddComponent<Camera>();
		new GameObject("Label").transform.parent = progressBar.transform.Find("CancelLoading");
		progressBar.transform.Find("CancelLoading/Label").gameObject.AddComponent<UILabel>();
		progressBar.AddComponent<UISlider>();
		progressBar.AddComponent<ProgressBar>();
	}

	/// <summary>
	/// Opens (or creates) the world named and runs the world part of Game.Awake and Game.Start;
	/// returns after the initial build completed.
	/// </summary>
	private static MapOptimizer StartWorld(string worldName, MapType mapType, GameType gameType)
	{
		// Registering the builder under "World" lets Application.LoadLevel build this scene
		// through Host; the scene is loaded before Globals are set.
		Host.RegisterScene("World", BuildWorldScene);
		Application.LoadLevel("World");
		Globals.GameType = gameType;
		Globals.MapType = mapType;
		Globals.WorldName = worldName;
		// The save folder comes from the Constants.SavePathMap format and the persistent data
		// path, which UseDataDir has pointed at a temporary folder.
		Globals.SavedGame = new SavedGame(string.Format(Constants.SavePathMap, OptionsStorage.PersistentDataPath, worldName), worldName);

		FileProcessor.Instance.Init(Globals.SavedGame, NGUITools.FindActive<ChunkProcessor>().Single(), NGUITools.FindActive<Level>().Single());
		var level = FileProcessor.Instance.Level;
		// An existing level overrides the requested map and game types, so a reloaded world runs
		// with what its file recorded.
		if (level.Exists)
		{
			Globals.MapType = level.MapType;
			Globals.GameType = level.GameType;
		}
		FileProcessor.Instance.SetSavedChunks(NGUITools.FindActive<SavedChunks>().Single());

		// For a new world the position stays null and the seed and time stay zero, unless the
		// Random branch below draws a seed.
		Vector3? position = null;
		var seed = 0;
		long time = 0;
		if (level.Exists)
		{
			position = level.PlayerPosition;
			time = level.Time;
			seed = level.Seed;
			Player.Instance.Rotation = level.PlayerRotation;
			Player.Instance.SpawnWorldPosition = level.SpawnWorldPosition;
			Player.Instance.SpawnBedPosition = level.SpawnBedPosition;
		}
		Player.Instance.InitInventory(level.MainInventory, level.ArmorInventory, level.HotBar);
		TimeController.Instance.Init(time);
		// Pausing keeps the tick count from moving across the many frames, which lets the reload
		// test compare Ticks with 12345.
		TimeController.Instance.Paused = true;
		// Flat maps use the flat generator; Random and Saved maps both use CavesAndWood.
		var generatorType = Globals.MapType == MapType.Flat ? MapGenerator.GeneratorType.Flat : MapGenerator.GeneratorType.CavesAndWood;
		// A saved map takes its size from the chunk files, and other maps are bounded from the
		// origin to (7, 7).
		var mapSize = Globals.MapType == MapType.Saved
			? new Bounds2i(Vector2i.Zero, FileProcessor.Instance.ChunkProcessor.GetMapSize())
			: new Bounds2i(Vector2i.Zero, new Vector2i(7, 7));
		// Only a new Random world draws a seed, from 1 to 1023 because Range's int upper bound is
		// exclusive; that is why the random-world test seeds the engine's generator first.
		if (Globals.MapType == MapType.Random && !level.Exists)
			seed = UnityEngine.Random.Range(1, 1024);
		var stubGeneration = true;
		// Survival worlds turn stub generation off and get infinite bounds, replacing the size
		// chosen above.
		if (Globals.IsSurvival)
		{
			stubGeneration = false;
			mapSize = Bounds2i.Infinite;
		}

		var mapOptimizer = Object.FindObjectOfType<MapOptimizer>();
		var completed = false;
		// The handler is attached before Init, so a completion raised at any point after Init
		// starts is seen.
		mapOptimizer.InitialBuildCompleted += () => completed = true;
		mapOptimizer.Init(new SinglePlayerChunkProvider(new MapGenerator(generatorType, seed, stubGeneration), FileProcessor.Instance), seed, position, mapSize);
		// At most 600 frames run; the assert then fails the test if the build has not finished by
		// that point.
		for (var i = 0; i < 600 && !completed; i++)
			Host.Frame();
		Assert.True(completed);
		// Game lets the player move once the HUD is up after the initial build.
		Player.Instance.Enabled = true;
		return mapOptimizer;
	}

	private static void UseDataDir()
	{
		// A new GUID-named folder per test keeps worlds from earlier tests out of the way.
		var dir = Path.Combine(Path.GetTempPath(), "world-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		// Clearing the cached path lets the next read of it pick up the new GAME_DATA_DIR value.
		OptionsStorage._persistentDataPath = null;
		// The default view distance, whatever an earlier test chose in the options.
		OptionsStorage.ChunkletLookRadius = 4;
	}

	/// <summary>
	/// Runs frames until the worker has no queued task left (lighting, streaming, saving).
	/// </summary>
	private static void WaitForWorker()
	{
		// Up to 3000 frames run while tasks are queued, then five more so callbacks and
		// main-thread tasks queued by the last ones also run.
		for (var i = 0; i < 3000 && ThreadProcessor.Instance.QueuedTasksCount > 0; i++)
			Host.Frame();
		Host.Frames(5);
	}

	private static void EndWorld()
	{
		// Draining first lets pending saves and lighting finish before Reset removes the scene.
		WaitForWorker();
		Host.Reset();
	}

	[Fact]
	public void NewFlatWorldPutsThePlayerOnTheGrass()
	{
		Host.Reset();
		UseDataDir();
		StartWorld("flat", MapType.Flat, GameType.Creative);

		// In a flat world the feet stand one block above the ground height, on a grass block.
		var feet = Player.Instance.Position3i;
		Assert.Equal(FlatTerrainGenerator.GroundHeight + 1, feet.y);
		Assert.Equal(BlockSet.DIRT_WITH_GRASS_ID, Map.Instance.GetBlockData(feet + Vector3i.Down).Id);
		EndWorld();
	}

	[Fact]
	public void NewRandomWorldHasBiomesTreesAndOresAndThePlayerOnTheGround()
	{
		Host.Reset();
		UseDataDir();
		// The new-game seed comes from the engine's random numbers: this one gives savanna, forest and taiga.
		UnityEngine.Random.InitState(1);
		StartWorld("random", MapType.Random, GameType.Creative);

		var feet = Player.Instance.Position3i;
		Assert.True(Map.Instance.GetBlockData(feet + Vector3i.Down).IsObstacle);
		Assert.False(Map.Instance.GetBlockData(feet).IsObstacle);
		var biomes = new System.Collections.Generic.HashSet<byte>();
		var ids = new System.Collections.Generic.HashSet<byte>();
		// Null entries and stub chunks are skipped, so only generated chunks are scanned,
		// collecting every column's biome and every block id.
		foreach (var chunk in Map.Instance.Where(c => c != null && !(c is StubChunk)))
		{
			for (var x = 0; x < Chunk.SIZE_X; x++)
				for (var z = 0; z < Chunk.SIZE_Z; z++)
				{
					biomes.Add(chunk.Biomes[x][z]);
					for (var y = 0; y < Chunk.SIZE_Y; y++)
						ids.Add(chunk.GetBlock(x, y, z).Id);
				}
		}
		// More than one biome, plus wood and coal ore somewhere, shows that biomes, trees and ores
		// were all generated.
		Assert.True(biomes.Count > 1);
		Assert.Contains(BlockSet.WOOD_ID, ids);
		Assert.Contains(BlockSet.COAL_ORE_ID, ids);
		EndWorld();
	}

	[Fact]
	public void SectionsNearThePlayerGetMeshesAndSkyLight()
	{
		Host.Reset();
		UseDataDir();
		// A survival world is used so generation is real and bounds are infinite.
		StartWorld("light", MapType.Flat, GameType.Survival);
		var feet = Player.Instance.Position3i;
		// Stone placed two blocks above a spot three blocks off on x and z roofs that spot, so its
		// sky light must fall below the open-air 15 but stay above zero.
		var roofed = feet + new Vector3i(3, 0, 3);
		Map.Instance.SetBlockAndRecompute(new BlockData(BlockSet.Instance[BlockSet.STONE_ID], 0, 1, 1), roofed + new Vector3i(0, 2, 0));
		// The wait lets relighting and remeshing after the placed block finish before the checks.
		WaitForWorker();

		// Every section with visible blocks within two sections of the player has a mesh.
		var meshed = Object.FindObjectsOfType<ChunkletGO>()
			.Where(c => c.GetComponent<MeshFilter>().sharedMesh != null && c.GetComponent<MeshFilter>().sharedMesh.vertexCount > 0)
			.Select(c => c.name).ToList();
		// These are the sections within two of the player's section. The one below the feet must
		// count as visible, and each visible one needs a ChunkletGO named "Chunklet " plus its
		// position with a non-empty mesh.
		var center = Chunklet.ToChunkletPosition(feet);
		var near = new ChunkletsBounds3i(center, 2);
		var sections = new System.Collections.Generic.List<Vector3i>();
		near.GetVectorsIntoList(ref sections);
		var visible = sections.Where(p => Map.Instance.GetChunkletData(p).IsVisible).ToList();
		Assert.Contains(Chunklet.ToChunkletPosition(feet + Vector3i.Down), visible);
		Assert.All(visible, p => Assert.Contains("Chunklet " + p, meshed));
		Assert.Equal(15, Map.Instance.GetBlockData(feet).SkyLight);
		Assert.InRange(Map.Instance.GetBlockData(roofed).SkyLight, 1, 14);
		EndWorld();
	}

	[Fact]
	public void WalkingFarLoadsChunksAheadAndSavesThoseLeftBehind()
	{
		Host.Reset();
		UseDataDir();
		StartWorld("walk", MapType.Flat, GameType.Survival);
		var start = Player.Instance.Position3i;
		var placed = start + new Vector3i(2, 0, 0);
		Map.Instance.SetBlockAndRecompute(new BlockData(BlockSet.Instance[BlockSet.STONE_ID], 0, 1, 1), placed);

		// Ten moves of 10 blocks along z take the player 100 blocks away, with frames and a
		// drained worker after each so streaming keeps up.
		for (var step = 1; step <= 10; step++)
		{
			Player.Instance.SetPosition(Vector3i.Map2UnityPosition(start + new Vector3i(0, 0, step * 10)));
			Host.Frames(3);
			WaitForWorker();
		}

		var ahead = Chunk.ToChunkPosition(start + new Vector3i(0, 0, 100));
		Assert.True(Map.Instance.IsChunkPresent(ahead));
		// The chunk holding the placed stone is no longer present, and region file r.0.0.mcr
		// exists in the world's region folder.
		Assert.False(Map.Instance.IsChunkPresent(Chunk.ToChunkPosition(placed)));
		Assert.True(new FileInfo(Path.Combine(Globals.SavedGame.RegionDirectory.FullName, "r.0.0.mcr")).Exists);

		// Walking back makes that chunk present again, and the stone must read back as placed
		// before the walk.
		Player.Instance.SetPosition(Vector3i.Map2UnityPosition(start));
		Host.Frames(3);
		WaitForWorker();
		Assert.Equal(BlockSet.STONE_ID, Map.Instance.GetBlockData(placed).Id);
		EndWorld();
	}

	[Fact]
	public void SavedWorldLoadsWithItsBlocksPlayerAndTime()
	{
		Host.Reset();
		UseDataDir();
		StartWorld("saved", MapType.Flat, GameType.Creative);
		var feet = Player.Instance.Position3i;
		var placed = feet + new Vector3i(2, 0, 1);
		Map.Instance.SetBlockAndRecompute(new BlockData(BlockSet.Instance[BlockSet.STONE_ID], 0, 1, 1), placed);
		TimeController.Instance.Init(12345);
		var position = Player.Instance.Position;
		var seed = Map.Instance.Seed;
		WaitForWorker();

		// Game.SaveGame for a single-player creative world: every chunk, and the world becomes a saved one.
		var chunks = Map.Instance.ToList();
		Globals.MapType = MapType.Saved;
		FileProcessor.Instance.Save(chunks);
		EndWorld();

		// Reloading the same name in the same data folder finds the level, so position, time and
		// seed come from it, and the Saved map takes its size from the chunk files.
		StartWorld("saved", MapType.Saved, GameType.Creative);
		Assert.Equal(BlockSet.STONE_ID, Map.Instance.GetBlockData(placed).Id);
		Assert.True(Vector3.Distance(position, Player.Instance.Position) < 0.01f);
		Assert.Equal(12345, TimeController.Instance.Ticks);
		// The level's seed must equal the seed the map reported before saving.
		Assert.Equal(seed, FileProcessor.Instance.Level.Seed);
		Assert.Equal(GameType.Creative, FileProcessor.Instance.Level.GameType);
		EndWorld();
	}
}
