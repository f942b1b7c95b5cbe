/*
 * Builds and holds one registry of block definitions, stored by byte id in a 256-slot array. The
 * first read of Instance runs the private constructor. The constructor calls Init, which registers
 * each block through AddBlock, and then takes three materials from the atlases of
 * ItemSet.Instance. Each AddBlock result is configured through chained setters for hardness,
 * resistance, name and palette visibility. Callers read blocks through the int indexer, which
 * treats id 0 as empty and 0xFF or -1 as the shared stub, through the name indexer, which scans
 * linearly, through IsPresent, or by enumerating the filled slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Enums;
using UnityEngine;


/// <summary>
/// Enumerating a BlockSet yields only the registered Block instances. Empty slots and the stub
/// block are never returned, because the stub is never stored in the array.
/// </summary>
public class BlockSet : IEnumerable<Block>
{
    /// <summary>
    /// Holds one slot for every possible byte id, so a block's Id is its own index. A slot stays
    /// null until AddBlock fills it. Any int from 0 to 255 can be used as an index, and anything
    /// outside that range throws IndexOutOfRangeException.
    /// </summary>
    private readonly Block[] _blocks = new Block[256];

    /// <summary>
    /// Ids are bytes, so they fit the 256-slot array exactly. AIR_ID and BARE_HANDS both equal 0,
    /// and 0xFF is kept for the stub. Many of these constants, such as the tools, armour, food and
    /// door items, are never passed to AddBlock in Init. For those ids the int indexer returns null
    /// and IsPresent returns false. The declaration order does not follow the numbers: FenceId = 85
    /// comes last, and MobSpawnerId = 200 appears before 197.
    /// </summary>
    public const byte
     StubBlockId = 0xFF,                                       
    
    AIR_ID = 0,
    BARE_HANDS = 0,                                     
    STONE_ID = 1,                                       
    DIRT_WITH_GRASS_ID = 2,                                       
    DIRT_ID = 3,                                       
    COBBLE_ID = 4,                                       
    WOODEN_PLANKS_ID = 5,                                       
    BEDROCK_ID = 7,                                       
    WATER_ID = 8,                                       
    STILL_WATER_ID = 9,                                       
    LAVA_ID = 10,                                       
    STILL_LAVA_ID = 11,                                       
    SAND_ID = 12,                                       
    GRAVEL_ID = 13,                                       
    GOLD_ORE_ID = 14,                                       
    IRON_ORE_ID = 15,                                       
    COAL_ORE_ID = 16,
    WOOD_ID = 17,                                       
    LEAVES_ID = 18,                                        
    SPONGE_ID = 19,                                       
    GLASS_ID = 20,                                       
    LAPIS_LAZULI_ORE_ID = 21,                                       
    LAPIS_LAZULI_BLOCK_ID = 22,                                       
    DISPENSER_ID = 23,                                       
    SAND_STONE_ID = 24,                                       
    NOTE_BLOCK_ID = 25,                  
    WOOD_SWORD_ID = 26,                     
    WOOD_SHOVEL_ID = 27,                     
    WOOD_PICK_ID = 28,                     
    WOOD_AXE_ID = 29,                     
    STONE_SWORD_ID = 30,                     
    STONE_SHOVEL_ID = 31,                     
    STONE_PICK_ID = 32,                    
    STONE_AXE_ID = 33,                    
    IRON_SWORD_ID = 34,                     
    WOOL_ID = 35,                    
    IRON_SHOVEL_ID = 36,                   
    IRON_PICK_ID = 37,                   
    IRON_AXE_ID = 38,                   
    GOLD_SWORD_ID = 39,                   
    GOLD_SHOVEL_ID = 40,                   
    GOLD_BLOCK_ID = 41,                   
    IRON_BLOCK_ID = 42,                   
    DOUBLE_SLAB_ID = 43,                   
    SLAB_ID = 44,                   
    BRICK_BLOCK_ID = 45,                   
    TNT_ID = 46,                   
    BOOKSHELF_ID = 47,                   
    MOSS_STONE_ID = 48,                   
    OBSIDIAN_ID = 49,                   
    GOLD_PICK_ID = 50,                   
    GOLD_AXE_ID = 51,                   
    DIAMOND_SWORD_ID = 52,                   
    DIAMOND_SHOVEL_ID = 53,                   
    CHEST_ID = 54,                   
    DIAMOND_PICK_ID = 55,                   
    DIAMOND_ORE_ID = 56,                   
    DIAMOND_BLOCK_ID = 57,                   
    WORK_BENCH_ID = 58,                   
    DIAMOND_AXE_ID = 59,                   
    FARMLAND_ID = 60,                   
    FURNACE_ID = 61,                   
    CLOSED_WOOD_DOOR_ID = 62,                   
    STICK_ID = 63,                   
    OPENED_WOOD_DOOR_ID = 64,                   
    CLOSED_IRON_DOOR_ID = 65,                   
    OPENED_IRON_DOOR_ID = 66,                   
    ITEMS_LABEL_ID = 67,                   
    RAW_PORKCHOP_ID = 68,                   
    RAW_BEEF_ID = 69,                   
    ROTTEN_FLESH_ID = 70,                   
    SHEARS_ID = 71,                   
    STEAK_ID = 72,                   
    REDSTONE_ORE_ID = 73,                   
    COOKED_PORKCHOP_ID = 74,                   
    BED_ID = 75,                   
    LADDER_ID = 76,                   
    SnowId = 78,                   
    SnowBlockId = 79,                   
    ICE_ID = 80,                   
    CACTUS_ID = 81,                   
    CLAY_ORE_ID = 82,                   
    JUKEBOX_ID = 84,                              
    PUMPKIN_ID = 86,                   
    NETHERRACK_ID = 87,                    
    SOUL_SAND_ID = 88,                   
    GLOW_STONE_ID = 89,                   
    TORCH_ID = 90,                   
    BLACK_ROCK_ID = 91,                   
    PAVING_STONE_ID = 92,                   
    WOOL_RED_ID = 93,                   
    INLAID_BRICK_ID = 94,                   
    WALLPAPER_ID = 95,                   
    TILE_ID = 96,                   
    WOOL_BROWN_ID = 97,                   
    WOOL_YELLOW_ID = 98,                   
    INLAID_MARBLE_ID = 99,                   
    MARBLE_ID = 100,                   
    MOSSY_BRICK_ID = 101,                   
    PAVING_SANDSTONE_ID = 102,                   
    DALLE_RED_ID = 103, 
    STONEWORK_ID = 104,                   
    NETHER_BRICK_ID = 105,                   
    OBSIDIAN2_ID = 106,                  
    IRON_INGOT_ID = 107,                   
    GOLD_INGOT_ID = 108,                   
    STONE_BRICK_ID = 109,                   
    MELON_ID = 110,                   
    DIAMOND_INGOT_ID = 111,                   
    EMERALD_ID = 112,                   
    CHISELED_SANDSTONE_ID = 113,                   
    MOSS_STONE2_ID = 114,                   
    STONE_BRICK_MOSSY_ID = 115,                   
    WOOD_PLANK_PINE_ID = 116,                   
    WOOD_PLANK_JUNGLE_ID = 117,                   
    LEAVES_JUNGLE_ID = 118,                   
    FURNACE_ACTIVE_ID = 119,                   
    BRICK_ID = 120,                   
    GRASS_ID = 121,                   
    FLOWER_ID = 122,
    WoodDoorItem = 123,                           
    IronDoorItem = 124,                           
    BedItem = 125,                           
    Coal = 126,                           
    WoodHoe = 127,
    StoneHoe = 128,
    IronHoe = 129,
    GoldHoe = 130,
    DiamondHoe = 131,
    LeatherHelmet = 132,
    LeatherChestPlate = 133,
    LeatherLeggins = 134,
    LeatherBoots = 135,
    GoldHelmet = 136,
    GoldChestPlate = 137,
    GoldLeggins = 138,
    GoldBoots = 139,
    ChainHelmet = 140,
    ChainChestPlate = 141,
    ChainLeggins = 142,
    ChainBoots = 143,
    IronHelmet = 144,
    IronChestPlate = 145,
    IronLeggins = 146,
    IronBoots = 147,
    DiamondHelmet = 148,
    DiamondChestPlate = 149,
    DiamondLeggins = 150,
    DiamondBoots = 151,
    Leather = 152,
			Seeds = 153,
			CROPS_BLOCK_ID = 154,
			Wheat = 155,
			Bread = 156,
			BucketEmpty = 157,
			BucketMilk = 158,
			BucketWater = 159,
			BucketLava = 160,
			RawChicken = 161,
			CookedChicken = 162,
			Feather = 163,
			Egg = 164,
			Bale = 165,
			Carrot = 166,
			CARROT_BLOCK_ID = 167,
			Potato = 168,
			POTATO_BLOCK_ID = 169,
			PoisonousPotato = 170,
			CookedPotato = 171,
			Silk = 172,
			SpiderEye = 173,
			DarkBricks = 174,
			Tabling = 175,
			BigStoneBricks = 176,
			BigBricks = 177,
			ExtrudedBricks = 178,
			LightGrayBricks = 179,
			SteelPlate = 180,
			MetalContainer = 181,
			BronzePlate = 182,
			ReliefStone = 183,
			Onyx = 184,
			DecoratedStone = 185,
			StonePlate = 186,
			MalachiteBlock = 187,
			StoneTile = 188,
			BlackBricks = 189,
			Asphalt = 190,
			DirtRoad = 191,
			PumpkinLantern = 192,
			PumpkinSeeds = 193,
			MelonSeeds = 194,
			PumpkinStem = 195,
			MelonStem = 196,
			MobSpawnerId = 200,
			CellDoorId = 197,
	      CellDoorItem = 199,
	      WoodenTrapDoorId = 201,
        IronTrapDoorId = 202,

      FenceId = 85,
	    FenceItem = 205
		;

    /// <summary>
    /// Keys are block ids and values are bytes from 13 to 15. Both the flowing and the still lava
    /// ids are listed, so the two lava variants share the value 15. An id missing from this table
    /// simply has no entry; nothing here supplies a default.
    /// </summary>
    public static readonly Dictionary<byte, byte> Luminous = new Dictionary<byte, byte>
    {
        {TORCH_ID,14},
        {FURNACE_ACTIVE_ID,13},
        {PumpkinLantern,15},
        {GLOW_STONE_ID,15},
        {LAVA_ID,15},
        {STILL_LAVA_ID,15}
    };

    /// <summary>
    /// A single shared instance, returned by the int indexer for 0xFF and -1. It is built with
    /// BlockMaterial.Unused and is never passed through AddBlock, so Init, SetFaces and the setters
    /// are never applied to it here.
    /// </summary>
    public static readonly Block StubBlock =new Block(StubBlockId, BlockMaterial.Unused);
    
    /// <summary>
    /// Pairs four block ids with their item ids. Only the closed door ids appear, so an opened door
    /// id has no entry in this table.
    /// </summary>
    public static readonly Dictionary<byte, byte> BlockToItemMap = new Dictionary<byte, byte>
        {
            { BED_ID, BedItem }, 
            { CLOSED_WOOD_DOOR_ID, WoodDoorItem }, 
            { CLOSED_IRON_DOOR_ID, IronDoorItem }, 
            { CellDoorId, CellDoorItem }
        };

    /// <summary>
    /// Stays null until Instance is first read. After that it holds the one BlockSet for the rest
    /// of the run.
    /// </summary>
    private static BlockSet _instance;

    /// <summary>
    /// Private, so the only way to get a BlockSet is through Instance.
    /// </summary>
    private BlockSet()
    {
        // Init runs before Materials is assigned. AddBlock already reads ItemSet.Instance for
        // every block, so ItemSet is created during Init if nothing has created it earlier.
        Init();

        // Array order is fixed: index 0 holds the opaque atlas material, 1 the transparent one and
        // 2 the translucent one.
        Materials = new Material[3];
        Materials[0] = ItemSet.Instance.AtlasOpaque.Material;
        Materials[1] = ItemSet.Instance.AtlasTransparent.Material;
        Materials[2] = ItemSet.Instance.AtlasTranslucent.Material;
    }

    /// <summary>
    /// The non-generic enumerator delegates to the generic one, so both see the same filtered
    /// sequence.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Every call registers one id. A second registration of the same id throws from AddBlock, so
    /// each constant may appear only once here. The calls are not in id order. The byte lists after
    /// the block go unchanged to SetFaces, and their length varies from 2 to 14 values.
    /// </summary>
    private void Init()
    {
        // The chained setters work only because AddBlock returns the block it just stored.
        AddBlock(new StoneBlock(STONE_ID),1, 0).SetHardness(1.5f).SetResistance(10).SetName(LangResources.Blocks.StoneBlock);
        // A six-value list. Its last pair, 2,0, is the same pair the plain dirt block uses.
        AddBlock(new DirtWithGrassBlock(DIRT_WITH_GRASS_ID),3, 0, 0, 0, 2, 0).SetHardness(0.6f).SetName(LangResources.Blocks.DirtWithGrassBlock);
        AddBlock(new Block(COBBLE_ID,BlockMaterial.Rock),0, 1).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.CobbleStone);
        AddBlock(new WoodBlock(WOODEN_PLANKS_ID),  4, 0).SetHardness(2.0f).SetResistance(5).SetName(LangResources.Blocks.WoodenPlanks);
        // Bedrock is marked unbreakable instead of getting a hardness. Its resistance is
        // 6000*1000, which is 6,000,000, far above obsidian's 2000. It is also kept off the
        // palette.
        AddBlock(new Block(BEDROCK_ID,BlockMaterial.Rock),1, 1).SetBlockUnbreakable().SetResistance(6000*1000).SetName(LangResources.Blocks.BedRock).SetDontAddToPalette();
        AddBlock(new SandBlock(SAND_ID),2, 1).SetHardness(0.5f).SetName(LangResources.Blocks.Sand);
        AddBlock(new GravelBlock(GRAVEL_ID),3, 1).SetHardness(0.6f).SetName(LangResources.Blocks.Gravel);
        AddBlock(new OreBlock(GOLD_ORE_ID),0, 2).SetHardness(3.0f).SetResistance(5).SetName(LangResources.Blocks.Gold);
        AddBlock(new OreBlock(IRON_ORE_ID),1, 2).SetHardness(3.0f).SetResistance(5).SetName(LangResources.Blocks.Iron);
        AddBlock(new OreBlock(COAL_ORE_ID),2, 2).SetHardness(3.0f).SetResistance(5).SetName(LangResources.Blocks.Coal);
        AddBlock(new OreBlock(LAPIS_LAZULI_ORE_ID),  0, 10).SetHardness(3.0f).SetResistance(5).SetName(LangResources.Blocks.LapisOre);
        AddBlock(new Block(LAPIS_LAZULI_BLOCK_ID,BlockMaterial.Rock),0, 9).SetHardness(3.0f).SetResistance(5).SetName(LangResources.Blocks.LapisBlock);
        // Sandstone gets six values here, while chiseled sandstone, registered later with the same
        // class, gets only two.
        AddBlock(new SandStoneBlock(SAND_STONE_ID),  0, 12, 0, 11, 0, 13).SetHardness(0.8f).SetName(LangResources.Blocks.SandStone);
        AddBlock(new WoodBlock(WOOL_ID), 0, 4).SetHardness(0.8f).SetName(LangResources.Blocks.Wool);
        AddBlock(new Block(BRICK_BLOCK_ID,BlockMaterial.Rock), 7, 0).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.BrickBlock);
        // At 0.01, TNT shares the lowest nonzero hardness in this list with the crops, carrot,
        // potato and torch blocks.
        AddBlock(new TntBlock(TNT_ID),8, 0, 9, 0, 10, 0).SetHardness(0.01f).SetName(LangResources.Blocks.TntBlock);
        AddBlock(new BookshelfBlock(BOOKSHELF_ID),  3, 2).SetHardness(1.5f).SetName(LangResources.Blocks.BookShelf);
        AddBlock(new ObsidianBlock(OBSIDIAN_ID),  5, 2).SetHardness(50f).SetResistance(2000).SetName(LangResources.Blocks.Obsidian);
        AddBlock(new OreBlock(DIAMOND_ORE_ID),2, 3).SetHardness(3.0f).SetResistance(5).SetName(LangResources.Blocks.DiamondOre);
        // Farmland begins and ends with the pair 2,0, which is the pair plain dirt uses. The
        // middle pair is 7,5.
        AddBlock(new FarmlandBlock(FARMLAND_ID), 2, 0, 7, 5, 2, 0).SetHardness(0.6f).SetName(LangResources.Blocks.Farmland);
        // The open and closed variants of each door pass identical byte lists and hardness. The
        // four wood and iron door variants, and the cell door below, are all kept off the palette.
        AddBlock(new DoorBlock(CLOSED_WOOD_DOOR_ID,BlockMaterial.WoodDoor),1, 5, 1, 6).SetHardness(3f).SetName(LangResources.Blocks.WoodenDoor).SetDontAddToPalette();
        AddBlock(new DoorBlock(OPENED_WOOD_DOOR_ID,BlockMaterial.WoodDoor),1, 5, 1, 6).SetHardness(3f).SetName(LangResources.Blocks.WoodenDoorOpen).SetDontAddToPalette();
        AddBlock(new DoorBlock(CLOSED_IRON_DOOR_ID,BlockMaterial.IronDoor),2, 5, 2, 6).SetHardness(5f).SetName(LangResources.Blocks.IronDoor).SetDontAddToPalette();
        AddBlock(new DoorBlock(OPENED_IRON_DOOR_ID,BlockMaterial.IronDoor),2, 5, 2, 6).SetHardness(5f).SetName(LangResources.Blocks.IronDoorOpen).SetDontAddToPalette();
        // The cell door uses the iron door material but its own byte pairs and a hardness of 4,
        // between wood (3) and iron (5).
        AddBlock(new DoorBlock(CellDoorId,BlockMaterial.IronDoor),5, 10, 5, 11).SetHardness(4f).SetName(LangResources.Blocks.CellDoor).SetDontAddToPalette();
        // Trap doors reuse the door materials but pass only two values and stay on the palette,
        // unlike the door variants above.
        AddBlock(new TrapDoorBlock(WoodenTrapDoorId,BlockMaterial.WoodDoor),4, 11).SetHardness(3f).SetName(LangResources.Blocks.WoodenTrapDoor);
        AddBlock(new TrapDoorBlock(IronTrapDoorId,BlockMaterial.IronDoor),4, 10).SetHardness(5f).SetName(LangResources.Blocks.IronTrapDoor);
        // The bed has the longest byte list here, 14 values.
        AddBlock(new BedBlock(BED_ID),  5, 9, 6, 9, 6, 8, 8, 9, 7, 9, 7, 8, 6, 12).SetHardness(0.2f).SetName(LangResources.Blocks.Bed).SetDontAddToPalette();
        AddBlock(new LadderBlock(LADDER_ID),3, 5).SetHardness(0.4f).SetName(LangResources.Blocks.Ladder);
        // The cactus passes six values.
        AddBlock(new CactusBlock(CACTUS_ID),6, 4, 5, 4, 7, 4).SetHardness(0.4f).SetName(LangResources.Blocks.Cactus);
        AddBlock(new ClayBlock(CLAY_ORE_ID),8, 4).SetHardness(0.6f).SetName(LangResources.Blocks.Clay);
        AddBlock(new Block(NETHER_BRICK_ID,BlockMaterial.Rock),0, 14).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.NetherBrick);
        AddBlock(new MelonBlock(MELON_ID),8, 8, 9, 8).SetHardness(1f).SetName(LangResources.Blocks.Melon);

        AddBlock(new DirtBlock(DIRT_ID),2, 0).SetHardness(0.5f).SetName(LangResources.Blocks.Dirt);
        // Flowing and still water share the byte pair 15,12 and the hardness 100. Only the still
        // variant is kept off the palette.
        AddBlock(new FlowingWaterBlock(WATER_ID,BlockMaterial.Water),15, 12).SetHardness(100f).SetName(LangResources.Blocks.Water);
        AddBlock(new StationaryWaterBlock(STILL_WATER_ID, BlockMaterial.Water),15, 12).SetHardness(100f).SetName(LangResources.Blocks.StillWater).SetDontAddToPalette();
        // Flowing lava gets hardness 0 while still lava gets 100, although both share the pair
        // 15,15 and both appear in Luminous.
        AddBlock(new FlowingBlock(LAVA_ID,BlockMaterial.Lava),15, 15).SetHardness(0f).SetName(LangResources.Blocks.Lava);
        AddBlock(new StationaryBlock(STILL_LAVA_ID ,BlockMaterial.Lava),15, 15).SetHardness(100f).SetName(LangResources.Blocks.StillLava).SetDontAddToPalette();
        
        
        //leaves-logs
        AddBlock(new LogBlock(WOOD_ID),  4, 1, 5, 1).SetHardness(2.0f).SetName(LangResources.Blocks.Wood);
        // Ordinary leaves get hardness 0.2. The jungle leaves registered later have no SetHardness
        // call at all.
        AddBlock(new LeavesBlock(LEAVES_ID),  5, 3).SetHardness(0.2f).SetName(LangResources.Blocks.Leaves);
        
        AddBlock(new SpongeBlock(SPONGE_ID),  0, 3).SetHardness(0.6f).SetName(LangResources.Blocks.Sponge);
        AddBlock(new GlassBlock(GLASS_ID,BlockMaterial.Glass),   1, 3).SetHardness(0.3f).SetName(LangResources.Blocks.Glass);
        
        //плеть-морковь-картошка
        AddBlock(new CropsBlock(CROPS_BLOCK_ID), 8, 5).SetHardness(0.01f).SetName(LangResources.Blocks.Crops).SetDontAddToPalette();
        // Crops, carrot and potato all pass the same pair 8,5 and hardness 0.01, and all three are
        // kept off the palette.
        AddBlock(new CarrotBlock(CARROT_BLOCK_ID), 8, 5).SetHardness(0.01f).SetName(LangResources.Blocks.Carrot).SetDontAddToPalette();
        AddBlock(new PotatoBlock(POTATO_BLOCK_ID), 8, 5).SetHardness(0.01f).SetName(LangResources.Blocks.Potato).SetDontAddToPalette();
        // The dispenser's list matches the furnace lists below except for its first pair, 14,2
        // against 12,2 and 13,3.
        AddBlock(new ContainerBlockDispenser(DISPENSER_ID),   14, 2, 13, 2, 13, 2, 13, 2,14,3,14,3).SetHardness(3.5f).SetName(LangResources.Blocks.Dispenser);
        AddBlock(new NoteBlock(NOTE_BLOCK_ID),   10, 4).SetHardness(0.8f).SetName(LangResources.Blocks.NoteBlock);
        AddBlock(new OreStorageBlock(GOLD_BLOCK_ID),   7, 1).SetHardness(3f).SetResistance(10).SetName(LangResources.Blocks.GoldBlock);
        AddBlock(new OreStorageBlock(IRON_BLOCK_ID),   6, 1).SetHardness(5f).SetResistance(10).SetName(LangResources.Blocks.IronBlock);
        // The bool argument tells the two StoneSlabBlock instances apart: true for the double slab
        // and false for the single slab. Their first pairs also differ, 5,0 against 6,0. Only the
        // single slab is placed on the palette.
        AddBlock(new StoneSlabBlock(DOUBLE_SLAB_ID, true),  5, 0, 6, 0).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.DoubleSlab).SetDontAddToPalette();
        AddBlock(new StoneSlabBlock(SLAB_ID, false),  6, 0, 6, 0).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.Slab);
        AddBlock(new Block(MOSS_STONE_ID,BlockMaterial.Rock),  4, 2).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.MossStone);
        // The chest and the workbench each pass twelve values.
        AddBlock(new ChestBlock(CHEST_ID),  11, 1, 10, 1, 10, 1, 10, 1, 8, 2, 8, 2).SetHardness(2.5f).SetName(LangResources.Blocks.Chest);
        AddBlock(new OreStorageBlock(DIAMOND_BLOCK_ID),   8, 1).SetHardness(5f).SetResistance(10).SetName(LangResources.Blocks.DiamondBlock);
        AddBlock(new WorkbenchBlock(WORK_BENCH_ID),  11, 3, 12, 3, 11, 3, 12, 3, 11, 2, 11, 2).SetHardness(2.5f).SetName(LangResources.Blocks.WorkBench);
        AddBlock(new FurnaceBlock(FURNACE_ID, false), 12, 2, 13, 2, 13, 2, 13, 2, 14, 3, 14, 3).SetHardness(3.5f).SetName(LangResources.Blocks.Furnace);
        // The lit furnace is a separate id built with true. Its first pair is 13,3 instead of
        // 12,2. It is kept off the palette and appears in Luminous with 13.
        AddBlock(new FurnaceBlock(FURNACE_ACTIVE_ID, true),  13, 3, 13, 2, 13, 2, 13, 2, 14, 3, 14, 3).SetHardness(3.5f).SetName(LangResources.Blocks.FurnaceActive).SetDontAddToPalette();
        AddBlock(new RedstoneOreBlock(REDSTONE_ORE_ID, false), 3, 3).SetHardness(3.0f).SetResistance(5).SetName(LangResources.Blocks.RedStoneOre);
        
        AddBlock(new SnowPlateBlock(SnowId,BlockMaterial.Snow),2, 4).SetHardness(0.2f).SetName(LangResources.Blocks.Snow); 
        AddBlock(new SnowBlock(SnowBlockId),2, 4).SetHardness(0.2f).SetName(LangResources.Blocks.SnowBlock);
        AddBlock(new IceBlock(ICE_ID), 3, 4).SetHardness(0.2f).SetName(LangResources.Blocks.Ice);
        
        AddBlock(new JukeBoxBlock(JUKEBOX_ID), 10, 4, 11, 4, 10, 4).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.JukeBox);
        AddBlock(new PumpkinBlock(PUMPKIN_ID, false), 7, 7, 6, 7, 6, 7, 6, 7, 6, 6, 6, 6).SetHardness(1f).SetName(LangResources.Blocks.Pumpkin);
        // The lantern differs from the plain pumpkin in its first pair, 8,7 against 7,7, and in
        // the bool argument true. Its id is in Luminous with 15.
        AddBlock(new PumpkinBlock(PumpkinLantern, true), 8, 7, 6, 7, 6, 7, 6, 7, 6, 6, 6, 6).SetHardness(1f).SetName(LangResources.Blocks.LanternPumpkin);
       
        //побеги
        AddBlock(new StemBlock(PumpkinStem, PUMPKIN_ID), 8, 5).SetHardness(1.0f).SetName(LangResources.Blocks.PumpkinStem).SetDontAddToPalette();
        // Each StemBlock also receives the id of the fruit block it belongs to, PUMPKIN_ID or
        // MELON_ID. Both stems pass the same pair 8,5 as the crops and are kept off the palette.
        AddBlock(new StemBlock(MelonStem, MELON_ID), 8, 5).SetHardness(1.0f).SetName(LangResources.Blocks.MelonStem).SetDontAddToPalette();

        AddBlock(new NetherrackBlock(NETHERRACK_ID), 7, 6).SetHardness(0.4f).SetName(LangResources.Blocks.NetherRack);
        AddBlock(new SoulSandBlock(SOUL_SAND_ID), 8, 6).SetHardness(0.5f).SetName(LangResources.Blocks.SoulSand);
        AddBlock(new GlowStoneBlock(GLOW_STONE_ID,BlockMaterial.Ground), 9, 6).SetHardness(0.3f).SetName(LangResources.Blocks.GlowStone);
      
        AddBlock(new TorchBlock(TORCH_ID), 8, 11).SetHardness(0.01f).SetName(LangResources.Blocks.Torch);
        AddBlock(new StoneBrickBlock(STONE_BRICK_ID),  6, 3).SetHardness(1.5f).SetResistance(10f).SetName(LangResources.Blocks.StoneBrick);
        AddBlock(new OreStorageBlock(EMERALD_ID),   9, 1).SetHardness(5f).SetResistance(10).SetName(LangResources.Blocks.Emerald);

        
		
		// 91-104
        AddBlock(new StoneBlock(BLACK_ROCK_ID), 1, 7).SetHardness(2f).SetName(LangResources.Blocks.BlackRock);
        AddBlock(new StoneBlock(PAVING_STONE_ID), 2, 7).SetHardness(2f).SetName(LangResources.Blocks.PavingStone);
        AddBlock(new StoneBlock(WOOL_RED_ID), 1, 8).SetHardness(2f).SetName(LangResources.Blocks.WoolRed);
        AddBlock(new StoneBlock(INLAID_BRICK_ID), 2, 8).SetHardness(2f).SetName(LangResources.Blocks.InlaidBrick);
        // The only block in this range that is kept off the palette.
        AddBlock(new StoneBlock(WALLPAPER_ID), 1, 9).SetHardness(2f).SetName(LangResources.Blocks.Wallpaper).SetDontAddToPalette();
        AddBlock(new StoneBlock(TILE_ID), 2, 9).SetHardness(2f).SetName(LangResources.Blocks.Tile);
        AddBlock(new StoneBlock(WOOL_BROWN_ID), 1, 10).SetHardness(2f).SetName(LangResources.Blocks.WoolBrown);
        AddBlock(new StoneBlock(WOOL_YELLOW_ID), 2, 10).SetHardness(2f).SetName(LangResources.Blocks.WoolYellow);
        // The only block in this range with four values instead of two.
        AddBlock(new StoneBlock(INLAID_MARBLE_ID), 1, 12, 1, 11).SetHardness(2f).SetName(LangResources.Blocks.InlaidMarble);
        AddBlock(new StoneBlock(MARBLE_ID), 2, 11).SetHardness(2f).SetName(LangResources.Blocks.Marble);
        AddBlock(new StoneBlock(MOSSY_BRICK_ID), 2, 12).SetHardness(2f).SetName(LangResources.Blocks.MossyBrick);
        AddBlock(new StoneBlock(PAVING_SANDSTONE_ID), 1, 13).SetHardness(2f).SetName(LangResources.Blocks.PavingSandStone);
        AddBlock(new StoneBlock(DALLE_RED_ID), 2, 13).SetHardness(2f).SetName(LangResources.Blocks.DalleRed);
        AddBlock(new StoneBlock(STONEWORK_ID), 1, 14).SetHardness(2f).SetName(LangResources.Blocks.StoneWork);

        AddBlock(new SandStoneBlock(CHISELED_SANDSTONE_ID), 5, 14).SetHardness(0.8f).SetName(LangResources.Blocks.ChiseledSandstone);
        // Shares its pair 4,2, hardness and resistance with MOSS_STONE_ID, but this second id is
        // kept off the palette.
        AddBlock(new Block(MOSS_STONE2_ID,BlockMaterial.Rock), 4, 2).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.MossStone2).SetDontAddToPalette();
        AddBlock(new StoneBrickBlock(STONE_BRICK_MOSSY_ID), 4, 6).SetHardness(1.5f).SetResistance(10).SetName(LangResources.Blocks.StoneBrickMossy);
        AddBlock(new WoodBlock(WOOD_PLANK_PINE_ID), 6, 12).SetHardness(2.0f).SetResistance(5).SetName(LangResources.Blocks.WoodenPlanksPine);
		    AddBlock(new WoodBlock(WOOD_PLANK_JUNGLE_ID), 7, 12).SetHardness(2.0f).SetResistance(5).SetName(LangResources.Blocks.WoodenPlanksJungle);
		    // No hardness is set here, so this block keeps whatever value LeavesBlock or Block
		    // gives it.
		    AddBlock(new LeavesBlock(LEAVES_JUNGLE_ID), 5, 12).SetName(LangResources.Blocks.JungleLeaves);
		
      AddBlock(new FlowerBlock(FLOWER_ID), 13, 0).SetHardness(0.1f).SetName(LangResources.Blocks.Flower);
      AddBlock(new GrassBlock(GRASS_ID,BlockMaterial.Grass), 10, 11).SetHardness(0.1f).SetName(LangResources.Blocks.Grass);
      // Bale uses the plain Block type with Ground material and four values.
      AddBlock(new Block(Bale,BlockMaterial.Ground), 10, 2, 9, 2).SetHardness(0.1f).SetName(LangResources.Blocks.Bale);
      
      AddBlock(new StoneBlock(DarkBricks),  7, 14).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.DarkBricks);
      AddBlock(new StoneBlock(Tabling),  8, 14).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.Tabling);
      AddBlock(new StoneBlock(BigStoneBricks),  9, 14).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.BigStoneBricks);
      AddBlock(new StoneBlock(BigBricks),  10, 14).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.BigBricks);
      AddBlock(new StoneBlock(ExtrudedBricks),  11, 14).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.ExtrudedBricks);
      AddBlock(new StoneBlock(LightGrayBricks),  12, 14).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.LightGrayBricks);
      AddBlock(new StoneBlock(SteelPlate),  7, 13).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.SteelPlate);
      AddBlock(new StoneBlock(MetalContainer),  8, 13).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.MetalContainer);
      AddBlock(new StoneBlock(BronzePlate),  9, 13).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.BronzePlate);
      AddBlock(new StoneBlock(ReliefStone),  10, 13).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.ReliefStone);
      AddBlock(new StoneBlock(Onyx),  11, 13).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.Onyx);
      AddBlock(new StoneBlock(DecoratedStone),  12, 13).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.DecoratedStone);
      AddBlock(new StoneBlock(StonePlate),  13, 13).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.StonePlate);
      AddBlock(new StoneBlock(MalachiteBlock),  12, 11).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.MalachiteBlock);
      AddBlock(new StoneBlock(StoneTile),  9, 3).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.StoneTile);
      AddBlock(new StoneBlock(BlackBricks),  10, 3).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.BlackBricks);
      // Asphalt and the dirt road use plain Block with Ground material. The dirt road has half of
      // asphalt's hardness and resistance (1.0 and 5 against 2.0 and 10).
      AddBlock(new Block(Asphalt,BlockMaterial.Ground),  15, 11).SetHardness(2.0f).SetResistance(10).SetName(LangResources.Blocks.Asphalt);
      AddBlock(new Block(DirtRoad,BlockMaterial.Ground),  14, 11).SetHardness(1.0f).SetResistance(5).SetName(LangResources.Blocks.DirtRoad);

      // The fence passes the same pair 4,0 as the wooden planks and is kept off the palette.
      AddBlock(new FenceBlock(FenceId), 4, 0).SetHardness(2.0f).SetName(LangResources.Blocks.Fence).SetDontAddToPalette();

    }

    /// <summary>
    /// Registers one block and returns that same instance, so Init can chain setters onto the
    /// result. block.Id selects the slot.
    /// </summary>
    private Block AddBlock(Block block, params byte[] tc)
    {
        // A duplicate id throws instead of replacing the stored block. This also stops the
        // BlockSet constructor, so Instance fails on a duplicate.
        if (_blocks[block.Id] != null)
            throw new InvalidOperationException("There is already such block id in the set.");

        // Init runs before SetFaces and before the block is stored. Each block therefore reads
        // ItemSet.Instance before its faces are assigned.
        block.Init(ItemSet.Instance);
        // The params array goes unchanged to SetFaces. An empty list is possible, because AddBlock
        // itself places no limit on the count.
        block.SetFaces(tc);
        // The block is stored only after Init and SetFaces return. If either of them throws, the
        // slot stays null.
        _blocks[block.Id] = block;

        // Returning the block lets Init write AddBlock(...).SetHardness(...).SetName(...) as a
        // single statement.
        return block;
    }

    /// <summary>
    /// Lazily built: the first read constructs the set, which runs Init and fills Materials. Later
    /// reads return the same object.
    /// </summary>
    public static BlockSet Instance
    {
        // The null-coalescing assignment creates the set only while _instance is still null.
        get { return _instance ?? (_instance = new BlockSet()); }
    }

    /// <summary>
    /// Returns null for air (0) and for any unregistered id below 256. It returns StubBlock for
    /// 0xFF and for -1. Any other negative id, or any id above 255, throws IndexOutOfRangeException
    /// from the array.
    /// </summary>
    public Block this[int id]
    {
        get
        {
			// Id 0 returns null before the array is read. Slot 0 is never filled in Init, so the
			// array would give null there as well.
			if (id==(int)BlockSet.AIR_ID)
			{
				return null;
			}
			// Checked before the array access, so -1 does not throw, and 0xFF returns the stub
			// even though slot 255 is empty. For example, this[-1] returns StubBlock, while
			// this[-2] reaches _blocks[-2] and throws.
			if (id==0xff || id==-1)
			{
				return BlockSet.StubBlock;
			}
            // For id 17 this returns the LogBlock stored by Init. For a tool id such as 26, which
            // is never registered, the slot is null and the method returns null below.
            var bl = _blocks[id];
            if (bl != null)
                return bl;

            return null;
        }
    }

    /// <summary>
    /// Compares against the Name set by SetName in Init, using an exact, case-sensitive string
    /// match. The scan runs from id 0 upward, so if two blocks share a name, the lower id is
    /// returned.
    /// </summary>
    public Block this[string name]
    {
        get
        {
            // A linear scan over all 256 slots, skipping the empty ones.
            for (var i = 0; i < _blocks.Length; i++)
            {
                var block = _blocks[i];
                if (block != null && block.Name == name)
                    return block;
            }

            // On a miss, a warning is logged and null is returned instead of throwing, so callers
            // must check for null.
            Logger.LogWarning("Unknown block name: ", name);
            return null;
        }
    }

    /// <summary>
    /// Reports whether id names a real registered block. It returns false for 0, -1 and 0xFF and
    /// for empty slots. Unlike the indexer, it reports false for 0xFF and -1, where the indexer
    /// returns the stub. Ids below -1 or above 255 still reach the array and throw.
    /// </summary>
    public bool IsPresent(int id)
    {
        // The && chain stops at the first false test, so -1 never reaches _blocks[-1].
        return
            id != 0
            && id != -1
            && id != StubBlockId
            && _blocks[id] != null;
    }

    /// <summary>
    /// Yields only registered blocks, in ascending id order. The stub is never included because it
    /// is never stored in the array.
    /// </summary>
    public IEnumerator<Block> GetEnumerator()
    {
        // Where is evaluated lazily. A new enumerator reads the array as it stands when iteration
        // runs, not when GetEnumerator is called.
        return _blocks.Where(b => b != null).GetEnumerator();
    }

    /// <summary>
    /// Set once in the constructor, after Init. Outside code can read it but cannot reassign it.
    /// </summary>
    public Material[] Materials { get; private set; }
}
