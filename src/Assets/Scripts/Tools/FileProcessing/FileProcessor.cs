/*
 * Coordinates saving a game. Init loads the level and prepares the chunk processor. Save then
 * writes the changed chunks, copies the player's and world's current state into the level, saves
 * it, and stores or deletes the saved-chunk set depending on the map type. A single shared
 * instance is created statically, so Init must run before Save. SetSavedChunks must also be called
 * before Save when the map is not a saved one.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Tools.FileProcessing
{
    public class FileProcessor
    {
        public SavedGame SavedGame { get; private set; }
        public ChunkProcessor ChunkProcessor { get; private set; }
        public SavedChunks SavedChunks { get; private set; }
        public Level Level { get; private set; }

        public static FileProcessor Instance { get; private set; }

        static FileProcessor()
        {
            Instance = new FileProcessor();
        }

        /// <summary>
        /// FileBase needs the saved game first, and the level must be loaded before its version
        /// platform is read to set up the chunk processor.
        /// </summary>
        public void Init(SavedGame savedGame, ChunkProcessor chunkProcessor, Level level)
        {
            FileBase.Init(savedGame);
            level.Load();
            chunkProcessor.Init(level.GetVersionPlatform());

            SavedGame = savedGame;
            ChunkProcessor = chunkProcessor;
            Level = level;
        }

        public void SetSavedChunks(SavedChunks savedChunks)
        {
            SavedChunks = savedChunks;
        }

        /// <summary>
        /// Saves level and chunks from the given parameter.
        /// </summary>
        /// <param name="unsavedChunks"> Chunks in which were changes. </param>
        public void Save(List<Chunk> unsavedChunks)
        {
            ChunkProcessor.SaveChunks(unsavedChunks);
            Level.PlayerPosition = ((IThreadSafeEntity)Player.Instance).SafePosition;
            Level.PlayerRotation = ((IThreadSafeEntity)Player.Instance).SafeRotation;
            Level.IsGravity = Player.Instance.IsGravity;

            Level.Time = TimeController.Instance.Ticks;

            Level.Health = Player.Instance.Health;
            Level.FoodLevel = Player.Instance.FoodLevel;
            Level.FoodSaturationLevel = Player.Instance.FoodSaturationLevel;
            Level.FoodExhaustionLevel = Player.Instance.FoodExhaustionLevel;
            Level.FoodTimer = Player.Instance.FoodTickTimer;

            Level.SpawnWorldPosition = Player.Instance.SpawnWorldPosition;
            Level.SpawnBedPosition = Player.Instance.SpawnBedPosition;

            Level.MapType = Globals.MapType;
            Level.MobType = Globals.MobType;
            // Inventories and potion effects are stored only in survival; otherwise the main
            // inventory and hotbar are cleared, while armor and effects keep whatever the level
            // already held.
            if (Globals.IsSurvival)
            {
                Level.MainInventory = Player.Instance.Inventory.MainInventory;
                Level.ArmorInventory = Player.Instance.Inventory.ArmorInventory;
                Level.HotBar = Player.Instance.Inventory.HotBar;

                Level.ActiveEffects = new List<PotionEffect>(Player.Instance.ActivePotions.Values);
            }
            else
            {
                Level.MainInventory = null;
                Level.HotBar = null;
            }
            Level.Save();

            // For maps that are not saved ones, the changed chunks join the saved-chunk set; for a
            // saved map, any existing saved-chunk set is deleted instead.
            if (Globals.MapType != MapType.Saved)
            {
                SavedChunks.Add(unsavedChunks);
                SavedChunks.Save();
            }
            else if (!ReferenceEquals(SavedChunks, null) && SavedChunks.Exists)
                SavedGame.SavedChunks.Delete();

            // Runs last, after the level and chunks have been written.
            SavedGame.Init();
        }
    }
}
