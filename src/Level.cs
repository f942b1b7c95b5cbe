/*
 * Loads and saves player and world state for the current saved game as an NBT tree kept in an
 * NbtFileProcessor. Load parses the level file into that processor and copies tags into the
 * properties, filling defaults for absent tags. Save writes the properties back into the same
 * tree, editing existing tags and adding missing ones, or builds a fresh tree when no file exists,
 * then writes it compressed. Save needs the processor created by Init, and when the file exists it
 * needs the tree that Load parsed, so Load must run first.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Tools.FileProcessing;
using LibNbt;
using LibNbt.Tags;
using UnityEngine;

public class Level : FileBase
{
	#region Fields

	/// <summary>
	/// Query path for the game mode tag, shared by Load and Save.
	/// </summary>
	private const string GameTypePath = "//Data/GameType";

	/// <summary>
	/// Holds the parsed tree under key Vector2i.Zero; Save edits this same tree in place when the
	/// file already exists.
	/// </summary>
	private NbtFileProcessor _nbtFileProcessor;

	private FileContents _fileContents;

	#endregion

	#region Constructor

	/// <summary>
	/// Leaves every field unset; Init or Load must run before Save.
	/// </summary>
	public Level()
	{
	}

	#endregion

	#region Properties

	/// <summary>
	/// Game-space position, converted from the file's coordinates by Load and converted back by
	/// Save.
	/// </summary>
	public Vector3 PlayerPosition { get; set; }

	public Quaternion PlayerRotation { get; set; }

	public Vector3i SpawnWorldPosition { get; set; }

	/// <summary>
	/// (-1, -1, -1) marks a level with no stored player spawn.
	/// </summary>
	public Vector3i SpawnBedPosition { get; set; }

	public MapType MapType { get; set; }

	public MobType MobType { get; set; }

	public GameType GameType { get; private set; }

	public ItemStack[] MainInventory { get; set; }

	public ItemStack[] ArmorInventory { get; set; }

	public ItemStack[] HotBar { get; set; }

	public int Seed { get; private set; }

	public string BuildVersion { get; private set; }

	public bool IsGravity { get; set; }

	public long Time { get; set; }

	/// <summary>
	/// Set to -1 when no level file exists.
	/// </summary>
	public int CurrentItem { get; private set; }

	public int Health { get; set; }

	public short FoodLevel { get; set; }

	public float FoodSaturationLevel { get; set; }

	public float FoodExhaustionLevel { get; set; }

	public int FoodTimer { get; set; }

	public List<PotionEffect> ActiveEffects { get; set; }

	/// <summary>
	/// Reflects the saved game's level file on disk, so it can change between Load and Save.
	/// </summary>
	public bool Exists
	{
		get { return SavedGame.LevelFile.Exists; }
	}

	#endregion

	#region Methods

	/// <summary>
	/// Replaces the processor, dropping any tree parsed earlier.
	/// </summary>
	public void Init()
	{
		_nbtFileProcessor = new NbtFileProcessor();
	}

	/// <summary>
	/// MapType starts as Saved and keeps that value unless the file holds a MapType int.
	/// </summary>
	public void Load()
	{
		Init();
		MapType = MapType.Saved;

		if (Exists)
		{
			_fileContents = LoadFile(SavedGame.LevelFile.FullName);
			_nbtFileProcessor.LoadFile(_fileContents.Contents, true, new Vector2i[] { Vector2i.Zero });
			// The whole level lives in a single entry keyed Vector2i.Zero.
			var file = _nbtFileProcessor.NbtFiles[Vector2i.Zero];

			// This default is kept when BuildVersion is absent, which makes both version checks
			// below false.
			VersionPlatform versionPlatform = new VersionPlatform("1.0", "u");
			if (file.Contains("//Data/BuildVersion"))
			{
                BuildVersion = file.Query<NbtString>("//Data/BuildVersion").Value;
				versionPlatform = GetVersionPlatform();
                // Rotation is only read from files written by platform "J", or platform "u" with a
                // version above 1.2; otherwise PlayerRotation keeps its previous value.
                var isJavaHighroad = versionPlatform.Platform == "J" || (versionPlatform.Platform == "u" && versionPlatform.Version > 1.2f);
				if (isJavaHighroad)
				{
                    if (file.Contains("//Data/Player/Rotation"))
                    {
                        var rotation = file.Query<NbtList>("//Data/Player/Rotation").Tags;
                        // Stored angles are radians, the second element becoming the pitch and the
                        // negated first becoming the yaw; Save applies the inverse.
                        PlayerRotation = Quaternion.Euler(180 / Mathf.PI * ((NbtFloat)rotation[1]).Value, -180 / Mathf.PI * ((NbtFloat)rotation[0]).Value, 0);
                    }
				}
			}

			var position = file.Query<NbtList>("//Data/Player/Pos").Tags;
			// Converts file coordinates to game space: X is mirrored and shifted by 0.5, Y lowered
			// by 1.7, Z shifted by -0.5. Example: file (10, 65, 3) gives (-9.5, 63.3, 2.5), and
			// Save turns that back into (10, 65, 3).
			float worldTransformX = -(float)((NbtDouble)position[0]).Value + 0.5f;
			float worldTransformY = (float)((NbtDouble)position[1]).Value - 1.7f;
            float worldTransformZ = (float)((NbtDouble)position[2]).Value - 0.5f;

			PlayerPosition = new Vector3(worldTransformX, worldTransformY, worldTransformZ);

			if (file.Contains("//Data/SpawnX") && file.Contains("//Data/SpawnY") && file.Contains("//Data/SpawnZ"))
			{
				var spawnX = file.Query<NbtInt>("//Data/SpawnX").Value;
				var spawnY = file.Query<NbtInt>("//Data/SpawnY").Value;
				var spawnZ = file.Query<NbtInt>("//Data/SpawnZ").Value;

				SpawnWorldPosition = new Vector3i(spawnX, spawnY, spawnZ);
			}
			else
			{
				// Without a stored world spawn, the player's converted position is used instead.
				SpawnWorldPosition = (Vector3i)PlayerPosition;
			}

			if (file.Contains("//Data/Player/SpawnX") && file.Contains("//Data/Player/SpawnY") && file.Contains("//Data/Player/SpawnZ"))
			{
				var spawnX = file.Query<NbtInt>("//Data/Player/SpawnX").Value;
				var spawnY = file.Query<NbtInt>("//Data/Player/SpawnY").Value;
				var spawnZ = file.Query<NbtInt>("//Data/Player/SpawnZ").Value;

				SpawnBedPosition = new Vector3i(spawnX, spawnY, spawnZ);
			}
			else
			{
				SpawnBedPosition = new Vector3i(-1, -1, -1);
			}

			if (file.Contains("//Data/RandomSeed"))
			{
				// The seed is stored as a long but narrowed to int here.
				Seed = (int)file.Query<NbtLong>("//Data/RandomSeed").Value;
			}

			if (file.Contains<NbtInt>("//Data/MapType"))
			{
				// The int is cast through byte, so the -1 that Save writes as a placeholder comes
				// back as 255.
				MapType = (MapType)(byte)file.Query<NbtInt>("//Data/MapType").Value;
			}

			if (file.Contains<NbtInt>("//Data/MobType"))
			{
				MobType = (MobType)(byte)file.Query<NbtInt>("//Data/MobType").Value;
			}

			if (file.Contains("//Data/Player/OnGround"))
			{
				IsGravity = file.Query<NbtByte>("//Data/Player/OnGround").Value == 1;
			}

			// When this check fails, GameType is forced to Creative; when it passes but the tag is
			// absent, GameType keeps its previous value.
			var isPreJavaHighroad = versionPlatform.Platform == "J" || (versionPlatform.Platform == "u" && versionPlatform.Version > 1.2f);
			if (isPreJavaHighroad)
			{
				if (file.Contains(GameTypePath))
				{
					GameType = (GameType)file.Query<NbtInt>(GameTypePath).Value;
				}
			}
			else
			{
                GameType = GameType.Creative;
			}

			if (file.Contains<NbtLong>("//Data/Time"))
			{
				Time = file.Query<NbtLong>("//Data/Time").Value;
			}

			// Fixed sizes: 36 main slots, 4 armor slots, 9 hotbar slots.
			MainInventory = new ItemStack[36];
			ArmorInventory = new ItemStack[4];
			HotBar = new ItemStack[9];

			if (file.Contains<NbtList>("//Data/Player/Inventory"))
			{
				for (int i = 0; i < file.Query<NbtList>("//Data/Player/Inventory").Tags.Count; i++)
				{
					NbtTag inventoryItem = file.Query<NbtList>("//Data/Player/Inventory").Tags[i];

					var index = inventoryItem.Query<NbtByte>("//Slot").Value;
                    var itemStack = new ItemStack((byte)inventoryItem.Query<NbtShort>("//id").Value, inventoryItem.Query<NbtByte>("//Count").Value, inventoryItem.Query<NbtShort>("//Damage").Value);

					// Slots of 100 and above are armor: slot 102 goes to ArmorInventory[2], while
					// slot 5 goes to MainInventory[5].
					var correctedIndex = (int)(index >= 100 ? index - 100 : index);
					var inventory = index != correctedIndex ? ArmorInventory : MainInventory;
					inventory[correctedIndex] = itemStack;

					if (inventoryItem.Contains<NbtByte>("//HotkeySlot"))
					{
						index = inventoryItem.Query<NbtByte>("//HotkeySlot").Value;
                        // HotBar shares the same ItemStack object as the main or armor slot, which
                        // Save relies on when it looks stacks up in HotBar.
                        HotBar[index] = itemStack;
					}
				}
			}

            if (file.Contains<NbtShort>("//Data/Player/CurrentItem"))
            {
				CurrentItem = file.Query<NbtShort>("//Data/Player/CurrentItem").Value;
            }

			// Health defaults to 20 when the tag is missing.
			Health = file.Contains<NbtShort>("//Data/Player/Health") ? file.Query<NbtShort>("//Data/Player/Health").Value : 20;

			// The four food values are only read when all four tags exist; otherwise all four get
			// defaults together.
			if (file.Contains("//Data/Player/foodLevel") &&
			    file.Contains("//Data/Player/foodSaturationLevel") &&
			    file.Contains("//Data/Player/foodExhaustionLevel") &&
			    file.Contains("//Data/Player/foodTimer"))
			{
				FoodLevel = file.Query<NbtShort>("//Data/Player/foodLevel").Value;
				FoodSaturationLevel = file.Query<NbtFloat>("//Data/Player/foodSaturationLevel").Value;
				FoodExhaustionLevel = file.Query<NbtFloat>("//Data/Player/foodExhaustionLevel").Value;
				FoodTimer = file.Query<NbtInt>("//Data/Player/foodTimer").Value;
			}
			else
			{
				FoodLevel = 20;
				FoodSaturationLevel = 20;
				FoodExhaustionLevel = 0;
				FoodTimer = 0;
			}

			if (file.Contains<NbtList>("//Data/Player/ActiveEffects"))
			{
				ActiveEffects = new List<PotionEffect>();
                for (int i = 0; i < file.Query<NbtList>("//Data/Player/ActiveEffects").Tags.Count; i++)
				{
					NbtTag activeEffectItem = file.Query<NbtList>("//Data/Player/ActiveEffects").Tags[i];

                    var potionId = activeEffectItem.Query<NbtByte>("//Id").Value;
                    var amplifier = activeEffectItem.Query<NbtByte>("//Amplifier").Value;
                    var duration = activeEffectItem.Query<NbtInt>("//Duration").Value;
                    ActiveEffects.Add(new PotionEffect(potionId, duration, amplifier));
				}
			}
			else
			{
				// ActiveEffects is never left null after loading an existing file.
				ActiveEffects = new List<PotionEffect>();
			}
		}
		else
		{
			// These sentinels mark that no level was loaded; inventories and other properties are
			// left untouched.
			PlayerPosition = new Vector3(-1, -1, -1);
			CurrentItem = -1;
		}
	}

	public void Save()
	{
		// The saved current item comes from the live player inventory, not from the CurrentItem
		// property.
		var selectedInventorySlot = Player.Instance.Inventory.CurrentItemIndex;

		// Inverse of Load's conversion: X is mirrored and shifted by 0.5, Y raised by 1.7, Z
		// shifted by +0.5.
		var playerPosition = new List<NbtTag>
		{
			new NbtDouble(string.Empty, -PlayerPosition.x + 0.5f),
			new NbtDouble(string.Empty, PlayerPosition.y + 1.7f),
            new NbtDouble(string.Empty, PlayerPosition.z + 0.5f)
		};

		// Unity's eulerAngles lie in 0 to 360 degrees, so the radians written may be an equivalent
		// angle rather than the exact value read.
		var playerRotation = new List<NbtTag>
		{
			new NbtFloat(string.Empty, -PlayerRotation.eulerAngles.y * (Mathf.PI / 180)),
			new NbtFloat(string.Empty, PlayerRotation.eulerAngles.x * (Mathf.PI / 180))
		};

		NbtFile file;

		if (Exists)
		{
			// Edits the tree parsed by Load; any tag missing from an older file is appended to the
			// Player or Data compound.
			file = _nbtFileProcessor.NbtFiles[Vector2i.Zero];

			var pos = file.Query<NbtList>("//Data/Player/Pos").Tags;
			pos[0] = playerPosition[0];
			pos[1] = playerPosition[1];
			pos[2] = playerPosition[2];

			if (file.Contains("//Data/Player/Rotation"))
			{
				var rotation = file.Query<NbtList>("//Data/Player/Rotation").Tags;
				rotation[0] = playerRotation[0];
				rotation[1] = playerRotation[1];
			}
			else
			{
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtList("Rotation", playerRotation, NbtTagType.TAG_Float));
			}

			if (file.Contains("//Data/Player/SpawnX") && file.Contains("//Data/Player/SpawnY") && file.Contains("//Data/Player/SpawnZ"))
			{
				file.Query<NbtInt>("//Data/Player/SpawnX").Value = SpawnBedPosition.x;
				file.Query<NbtInt>("//Data/Player/SpawnY").Value = SpawnBedPosition.y;
				file.Query<NbtInt>("//Data/Player/SpawnZ").Value = SpawnBedPosition.z;
			}
			else
			{
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtInt("SpawnX", SpawnBedPosition.x));
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtInt("SpawnY", SpawnBedPosition.y));
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtInt("SpawnZ", SpawnBedPosition.z));
			}

			if (file.Contains("//Data/SpawnX") && file.Contains("//Data/SpawnY") && file.Contains("//Data/SpawnZ"))
			{
				file.Query<NbtInt>("//Data/SpawnX").Value = SpawnWorldPosition.x;
				file.Query<NbtInt>("//Data/SpawnY").Value = SpawnWorldPosition.y;
				file.Query<NbtInt>("//Data/SpawnZ").Value = SpawnWorldPosition.z;
			}
			else
			{
				file.Query<NbtCompound>("//Data").Tags.Add(new NbtInt("SpawnX", SpawnWorldPosition.x));
				file.Query<NbtCompound>("//Data").Tags.Add(new NbtInt("SpawnY", SpawnWorldPosition.y));
				file.Query<NbtCompound>("//Data").Tags.Add(new NbtInt("SpawnZ", SpawnWorldPosition.z));
			}

			if (file.Contains("//Data/Player/OnGround"))
			{
				file.Query<NbtByte>("//Data/Player/OnGround").Value = (byte)(IsGravity ? 1 : 0);
			}
			else
			{
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtByte("OnGround", (byte)(IsGravity ? 1 : 0)));
			}

			if (file.Contains(GameTypePath))
			{
                // Writes the global game mode rather than the GameType property, and only when the
                // tag already exists.
                file.Query<NbtInt>(GameTypePath).Value = (int)Globals.GameType;
            }

			if (file.Contains("//Data/Player/Health"))
			{
				file.Query<NbtShort>("//Data/Player/Health").Value = (short)Health;
			}
			else
			{
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtShort("Health", (short)Health));
			}

			if (file.Contains("//Data/Player/foodLevel") &&
			    file.Contains("//Data/Player/foodSaturationLevel") &&
			    file.Contains("//Data/Player/foodExhaustionLevel") &&
			    file.Contains("//Data/Player/foodTimer"))
			{
				file.Query<NbtShort>("//Data/Player/foodLevel").Value = FoodLevel;
				file.Query<NbtFloat>("//Data/Player/foodSaturationLevel").Value = FoodSaturationLevel;
				file.Query<NbtFloat>("//Data/Player/foodExhaustionLevel").Value = FoodExhaustionLevel;
				file.Query<NbtInt>("//Data/Player/foodTimer").Value = FoodTimer;
			}
			else
			{
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtShort("foodLevel", FoodLevel));
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtFloat("foodSaturationLevel", FoodSaturationLevel));
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtFloat("foodExhaustionLevel", FoodExhaustionLevel));
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtInt("foodTimer", FoodTimer));
			}

			if (file.Contains<NbtLong>("//Data/Time"))
			{
				file.Query<NbtLong>("//Data/Time").Value = Time;
			}

			// These lists and ints must exist because the steps further down query them without
			// checking.
			if (!file.Contains<NbtList>("//Data/Player/Inventory"))
			{
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtList("Inventory", new List<NbtTag>(), NbtTagType.TAG_Compound));
			}

			if (!file.Contains<NbtList>("//Data/Player/ActiveEffects"))
			{
				file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtList("ActiveEffects", new List<NbtTag>(), NbtTagType.TAG_Compound));
			}

			if (!file.Contains<NbtShort>("//Data/Player/CurrentItem"))
			{
                file.Query<NbtCompound>("//Data/Player").Tags.Add(new NbtShort("CurrentItem", -1));
            }

			if (!file.Contains<NbtInt>("//Data/MapType"))
			{
				file.Query<NbtCompound>("//Data").Tags.Add(new NbtInt("MapType", -1));
			}

			if (!file.Contains<NbtInt>("//Data/MobType"))
			{
				file.Query<NbtCompound>("//Data").Tags.Add(new NbtInt("MobType", -1));
			}
		}
		else
		{
			// With no file on disk, a complete new tree is built; Health and food are written as
			// defaults here and not from the properties.
			_nbtFileProcessor.CreateFile(default(Vector2i));
			file = _nbtFileProcessor.NbtFiles[Vector2i.Zero];

			file.RootTag.Tags.Add(new NbtCompound("Data", new List<NbtTag>
			{
				new NbtLong("Time", Time),
				new NbtLong("LastPlayed", 0),
				new NbtInt("SpawnX", SpawnWorldPosition.x),
				new NbtInt("SpawnY", SpawnWorldPosition.y),
				new NbtInt("SpawnZ", SpawnWorldPosition.z),
				new NbtString("LevelName", SavedGame.GameName),
				new NbtLong("SizeOnDisk", 0),
                new NbtLong("RandomSeed", Map.Instance.Seed),
                new NbtInt("MapType", -1),
                new NbtInt("MobType", -1),
                new NbtInt("GameType", (int)Globals.GameType),
				new NbtCompound("Player", new List<NbtTag>
				{
					new NbtLong("SleepTimer", 0),
					new NbtList("Motion", new List<NbtTag>
					{
						new NbtDouble(string.Empty, 0D),                    
						new NbtDouble(string.Empty, 0D),                    
						new NbtDouble(string.Empty, 0D),
					}, NbtTagType.TAG_Double),
					new NbtByte("OnGround", (byte)(IsGravity ? 1 : 0)),
					new NbtShort("HurtTime", 0),
					new NbtShort("Health", 20),
					new NbtShort("foodLevel", 20),
					new NbtFloat("foodSaturationLevel", 20.0f),
					new NbtFloat("foodExhaustionLevel", 0.0f),
					new NbtInt("foodTimer", 0),
					new NbtInt("Dimension", 0),
					new NbtShort("Air", 300),
					new NbtList("Inventory", new List<NbtTag>(), NbtTagType.TAG_Compound),
					new NbtList("ActiveEffects", new List<NbtTag>(), NbtTagType.TAG_Compound),
					new NbtShort("CurrentItem", -1),
					new NbtList("Pos", playerPosition, NbtTagType.TAG_Double),
					new NbtInt("SpawnX", SpawnBedPosition.x),
					new NbtInt("SpawnY", SpawnBedPosition.y),
					new NbtInt("SpawnZ", SpawnBedPosition.z),
					new NbtShort("AttackTime", 0),
					new NbtByte("Sleeping", 0),
					new NbtShort("Fire", 0),
					new NbtFloat("FallDistance", 0.0f),
					new NbtList("Rotation", playerRotation, NbtTagType.TAG_Float),
					new NbtInt("Score", 0),
					new NbtShort("DeathTime", 0)
				})
			}));
		}

		try
		{
			// If querying the tag fails, for example because it is absent, the catch adds it to
			// Data. "2.6_u" parses as platform "u" version 2.6, so later loads pass the version
			// checks.
			file.RootTag.Query<NbtString>("//Data/BuildVersion").Value = "2.6_u";
		}
		catch
		{
			file.RootTag.Get<NbtCompound>("Data").Tags.Add(new NbtString("BuildVersion", "2.6_u"));
		}

		var inventoryList = new List<NbtTag>();
		// Main slots are only written when HotBar is also set, because each main item's hotkey
		// slot is looked up in it.
		if (MainInventory != null && HotBar != null) 
		{
            for (byte i = 0; i < MainInventory.Length; i++)
            {
                var inventoryItem = MainInventory[i];

				if (inventoryItem == null)
				{
					continue;
				}

				// The first match in HotBar gives the hotkey slot; an item not in HotBar gets -1,
				// so no HotkeySlot tag is written.
				var hotkeySlot = System.Array.IndexOf<ItemStack>(HotBar, inventoryItem);
				inventoryList.Add(CreateInventoryItem(i, inventoryItem, HotBar.Contains(inventoryItem) ? hotkeySlot : -1));
            }
        }

        if (ArmorInventory != null)
        {
			for (byte i = 0; i < ArmorInventory.Length; i++)
			{
				var inventoryItem = ArmorInventory[i];

				if (inventoryItem == null)
				{
					continue;
				}

				// Armor slots are offset by 100, matching Load's decoding: ArmorInventory[3] is
				// written as slot 103.
				inventoryList.Add(CreateInventoryItem((byte)(i + 100), inventoryItem, -1));
			}
        }

		// The list is emptied before refilling so items removed since loading do not persist.
		file.Query<NbtList>("//Data/Player/Inventory").Tags.Clear();
		if (inventoryList.Count > 0)
		{
			file.Query<NbtList>("//Data/Player/Inventory").Tags.AddRange(inventoryList);
		}
        
		file.Query<NbtShort>("//Data/Player/CurrentItem").Value = (short)selectedInventorySlot;

		var activeEffectsList = new List<NbtTag>();
		if (ActiveEffects != null && ActiveEffects.Count > 0)
		{
			for (var i = 0; i < ActiveEffects.Count; i++)
            {
                var potionEffect = ActiveEffects[i];
                activeEffectsList.Add(CreateActiveEffectsItem(potionEffect));
			}
        }

		file.Query<NbtList>("//Data/Player/ActiveEffects").Tags.Clear();
		if (activeEffectsList.Count > 0)
		{
			file.Query<NbtList>("//Data/Player/ActiveEffects").Tags.AddRange(activeEffectsList);
		}

        // Cast through byte to match Load, which reads these ints back through byte.
        file.Query<NbtInt>("//Data/MapType").Value = (byte)MapType;
        file.Query<NbtInt>("//Data/MobType").Value = (byte)MobType;

		// Writes the whole tree under key Vector2i.Zero to the level file path.
		_nbtFileProcessor.SaveCompressedFile(SavedGame.LevelFile.FullName);
	}

	/// <summary>
	/// Builds a nameless compound, since it is stored as an element of the ActiveEffects list; the
	/// field names match what Load queries.
	/// </summary>
	private static NbtCompound CreateActiveEffectsItem(PotionEffect potionEffect)
    {
        var nbtCompoundName = string.Empty;
        var activeEffect = new NbtCompound(nbtCompoundName, new List<NbtTag>
        {
            new NbtByte("Id", potionEffect.PotionId),
            new NbtInt("Duration", potionEffect.Duration),
            new NbtByte("Amplifier", potionEffect.Amplifier)
        });
        return activeEffect;
    }

    /// <summary>
    /// Slot holds 0 to 35 for main items or 100 and up for armor. HotkeySlot is added only when
    /// hotkeySlot is not -1.
    /// </summary>
    private static NbtCompound CreateInventoryItem(byte index, ItemStack itemStack, int hotkeySlot)
	{
        var nbtCompoundName = string.Empty;
        var inventoryItem = new NbtCompound(nbtCompoundName, new List<NbtTag>
        {
            new NbtByte("Slot", index),
            new NbtShort("id", (short)itemStack.ItemId),
            new NbtShort("Damage", itemStack.ItemDurability),
            new NbtByte("Count", itemStack.StackSize),
        });

		if (hotkeySlot != -1)
		{
			inventoryItem.Tags.Add(new NbtByte("HotkeySlot", (byte)hotkeySlot));
		}

        return inventoryItem;
    }

    /// <summary>
    /// Get the platform and version of the game that saved this level file.
    /// </summary>
    /// <returns>The version and platform of the game.</returns>
    public VersionPlatform GetVersionPlatform()
    {
        // Returns the same "1.0"/"u" default that Load uses when BuildVersion is empty.
        var versionPlatform = new VersionPlatform("1.0", "u");
        if (!string.IsNullOrEmpty(BuildVersion))
        {
            // BuildVersion must contain an underscore; the text before the first underscore is the
            // version and the next part is the platform, so "2.6_u" gives version "2.6" and
            // platform "u".
            var buildVersion = BuildVersion.Split('_');
            versionPlatform.Set(buildVersion[0], buildVersion[1]);
        }
        return versionPlatform;
    }
#endregion
}
