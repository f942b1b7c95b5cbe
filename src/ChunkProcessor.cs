/*
 * Converts between chunks held in memory and the NBT records stored in region files on disk.
 * LoadChunks groups the requested chunk coordinates by region, reads each region file's bytes
 * through LoadFile, parses only the wanted records and builds Chunk objects together with their
 * biomes, entities and tile entities. SaveChunks goes the other way: it packs each chunk into NBT
 * tags, merges them into the region's existing records and writes the file. Loading and saving
 * each keep their own parser and cached FileContents. They share the _sync event, which each side
 * waits on, resets while it works on a region and sets again afterwards. Init must run before any
 * other call, because it creates the parsers and the event.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Assets.Scripts.Map;
using Assets.Scripts.Tools.FileProcessing;
using LibNbt;
using LibNbt.Tags;
using UnityEngine;

/// <summary>
/// Loads chunks from nbt files written on the HDD or in memory
/// </summary>
public class ChunkProcessor : FileBase
{
    /// <summary>
    /// Only the Version value is read, when CreateChunk decides whether to convert Hardslab blocks.
    /// </summary>
    private VersionPlatform _versionPlatform;
    /// <summary>
    /// Parser used only by LoadChunks and GetMapSize, so its parsed records never mix with the ones
    /// being edited for a save.
    /// </summary>
    private NbtFileProcessor _nbtLoadFileProcessor;
    /// <summary>
    /// Parser used only by SaveChunks; it holds the parsed records of the region being written
    /// until SaveFile runs.
    /// </summary>
    private NbtFileProcessor _nbtSaveFileProcessor;
    /// <summary>
    /// Bytes of the last region read for loading. LoadChunks reuses them when the next request is
    /// for the same region, and SaveChunks clears them after writing that region so the next load
    /// reads the file again.
    /// </summary>
    private FileContents _loadFileContents;
    /// <summary>
    /// Bytes of the last region read for saving; LoadChunks compares its coordinates to decide
    /// whether it must wait on _sync.
    /// </summary>
    private FileContents _saveFileContents;
    /// <summary>
    /// Starts signaled (Init passes true). A reader or writer resets it while it works on a region
    /// file and sets it when done.
    /// </summary>
    private ManualResetEvent _sync;
    /// <summary>
    /// Serializes loads (LoadChunks, GetMapSize) with each other only; a load and a save can still
    /// run at the same time and meet only at _sync.
    /// </summary>
    private readonly object _loadLocker = new object();
    /// <summary>
    /// Serializes SaveChunks calls with each other only.
    /// </summary>
    private readonly object _saveLocker = new object();

    public ChunkProcessor()
    {
    }

    /// <summary>
    /// Every call creates new parsers and a new signaled event, but it keeps any FileContents
    /// objects that already exist.
    /// </summary>
    public void Init(VersionPlatform versionPlatform)
    {
        _versionPlatform = versionPlatform;
        _nbtLoadFileProcessor = new NbtFileProcessor();
        _nbtSaveFileProcessor = new NbtFileProcessor();
        _sync = new ManualResetEvent(true);

        if (_loadFileContents == null)
        {
            _loadFileContents = new FileContents();
        }

        if (_saveFileContents == null)
        {
            _saveFileContents = new FileContents();
        }
    }

    private FileContents LoadFile(Vector2i fileCoords)
    {
        // The full path joins the directory's FullName and the file name by plain string
        // concatenation, with no separator added.
        var fileName = GetFileName(fileCoords);
        var fullFileName = SavedGame.RegionDirectory.FullName + fileName;

        // Locking on a string literal locks the interned string instance, so this block is
        // exclusive with any other code that locks on the same literal.
        lock ("FileLocker")
        {
            Logger.Log(Logger.LogComponents.FileProcessor, "ChunkProcessor LoadFile fileName - locked:" + fileName);
            // A missing file still yields a FileContents, but with null bytes. LoadChunks then
            // throws, while SaveChunks treats the region as new.
            var fileContents = new FileContents(!File.Exists(fullFileName) ? null : File.ReadAllBytes(fullFileName), fileCoords);
            Logger.Log(Logger.LogComponents.FileProcessor, "ChunkProcessor LoadFile fileName - released:" + fileName);
            return fileContents;
        }
    }

    /// <summary>
    /// Load several chunks
    /// </summary>
    /// <param name="coords">The islands indices</param>
    /// <returns>The chunks</returns>
    public List<Chunk> LoadChunks(IList<Vector2i> coords)
    {
        // Returns chunks region by region in grouping order, which may differ from the order of
        // coords.
        Logger.Log(Logger.LogComponents.FileProcessor, "ChunkProcessor - LoadChunks - enter");

        // An empty request is rejected here, while SaveChunks returns quietly on an empty list.
        if (coords.Count == 0)
        {
            throw new ArgumentException("Must give coords");
        }

        // Holding _loadLocker covers the whole multi-region pass, so a concurrent load cannot
        // replace _loadFileContents or the load parser partway through.
        lock (_loadLocker)
        {
            // Each key is a region coordinate and each value holds the chunk coordinates requested
            // inside that region.
            var groupedByRegionChunks = GroupCoordsByRegion(coords);
            // The capacity is only the region count; the list grows as chunks are added.
            var chunks = new List<Chunk>(groupedByRegionChunks.Count);

            // For every region.
            foreach (var coordsRecord in groupedByRegionChunks)
            {
                var currentRegionCoord = coordsRecord.Key;

                // Check: do we need to load file to memory
                if (_loadFileContents == null || _loadFileContents.Contents == null || _loadFileContents.Coordinates != currentRegionCoord)
                {
                    // File read and write synchronization
                    if (_saveFileContents == null || currentRegionCoord == _saveFileContents.Coordinates)
                    {
                        Logger.Log(Logger.LogComponents.FileProcessor, "ChunkProcessor - LoadChunks - semaphore wait");
                        // Waits only when the save side has not read any region yet or is working
                        // on this same region; loads of other regions proceed even while a save
                        // holds the event reset.
                        _sync.WaitOne();
                    }

                    // Resets the event before reading the file, so a save that reaches the same
                    // region blocks until this region's chunks are built.
                    Logger.Log(Logger.LogComponents.FileProcessor, "ChunkProcessor - LoadChunks - semaphore lock");
                    // Take file synchronization
                    _sync.Reset();

                    // We need to load a new file (from HDD or from memory).
                    _loadFileContents = LoadFile(currentRegionCoord);
                }

                // A missing region file leaves Contents null. The event is set again before
                // throwing so the save side is not left blocked.
                if (_loadFileContents.Contents == null)
                {
                    _sync.Set();
                    throw new InvalidOperationException("_fileContents.Contents == null");
                }
                // The cached stream may already have been read by an earlier call, so it is
                // rewound before parsing.
                _loadFileContents.Contents.Seek(0, SeekOrigin.Begin);
                // Passing the coordinates makes the parser keep only these chunks' records;
                // NbtFiles is keyed by chunk position.
                _nbtLoadFileProcessor.LoadFile(_loadFileContents.Contents, false, coordsRecord.Value);
                var nbtFiles = _nbtLoadFileProcessor.NbtFiles;

                var newChunks = new List<Chunk>();
                foreach (var chunkRecord in nbtFiles)
                {
                    var nbtFile = chunkRecord.Value;
                    // Blocks, SkyLight and BlockLight are required; a record without one of them
                    // fails in CreateChunk.
                    var nbtBlocks = nbtFile.Query<NbtByteArray>("//Level/Blocks");
                    var nbtSkyLight = nbtFile.Query<NbtByteArray>("//Level/SkyLight");
                    var nbtBlockLight = nbtFile.Query<NbtByteArray>("//Level/BlockLight");

                    // Data is optional; when it is null, CreateChunk uses 0 for every block's
                    // data.
                    NbtByteArray nbtData = null;

                    if (nbtFile.Contains("//Level/Data"))
                    {
                        nbtData = nbtFile.Query<NbtByteArray>("//Level/Data");
                    }

                    // Records written before this flag existed are treated as lit.
                    bool lightCalculated = true;
                    if (nbtFile.Contains("//Level/LightCalculated"))
                    {
                        lightCalculated = nbtFile.Query<NbtByte>("//Level/LightCalculated").Value == 1;
                    }
                    var chunkSection = CreateChunk(chunkRecord.Key, nbtBlocks, nbtData, nbtSkyLight, nbtBlockLight, _versionPlatform, lightCalculated);
                    if (nbtFile.Contains("//Level/Biomes"))
                    {
                        // The biome array is flat with x as the outer index, so x=2, z=5 reads
                        // index 37. SaveChunks writes it in the same order.
                        var nbtBiomes = nbtFile.Query<NbtByteArray>("//Level/Biomes").Value;
                        for (var x = 0; x < 16; x++)
                        {
                            for (var z = 0; z < 16; z++)
                            {
                                var index = x * 16 + z;
                                chunkSection.Biomes[x][z] = nbtBiomes[index];
                            }
                        }
                    }
                    else
                    {
                        for (var x = 0; x < 16; x++)
                        {
                            for (var z = 0; z < 16; z++)
                            {
                                // Chunks stored without biomes get Plains in all 256 columns.
                                chunkSection.Biomes[x][z] = BiomeGenBase.Plains.BiomeId;
                            }
                        }
                    }

                    // Entity creation is wrapped in a closure so it can run on the main thread.
                    // Off that thread the chunk is returned before its entities exist.
                    if (nbtFile.Contains<NbtList>("//Level/Entities"))
                    {
                        // The record is copied into a local so the closure keeps this chunk's
                        // record even if it runs later.
                        var chunkRec = chunkRecord;
                        Action makeEntities = () =>
                        {
                            foreach (var key in chunkRec.Value.Query<NbtList>("//Level/Entities").Tags)
                            {
                                // Positions are stored as doubles and narrowed to float for the
                                // Vector3.
                                var me = key.Query<NbtList>("//Pos").Tags;
                                var x = (float)((NbtDouble)me[0]).Value;
                                var y = (float)((NbtDouble)me[1]).Value;
                                var z = (float)((NbtDouble)me[2]).Value;
                                var position = new Vector3(x, y, z);

                                var rotationValues = key.Query<NbtList>("//Rotation").Tags;
                                // The stored list is [y, x] (see SaveChunks), so index 1 becomes
                                // the vector's x and index 0 its y. Roll is always 0.
                                var rotation = new Vector3(((NbtFloat)rotationValues[1]).Value,
                                    ((NbtFloat)rotationValues[0]).Value,
                                    0);

                                // Entities without a Motion list start at rest.
                                var motion = new Vector3();
                                if (key.Contains<NbtList>("//Motion"))
                                {
                                    var motionValues = key.Query<NbtList>("//Motion").Tags;
                                    var dx = ((NbtFloat)motionValues[0]).Value;
                                    var dy = ((NbtFloat)motionValues[1]).Value;
                                    var dz = ((NbtFloat)motionValues[2]).Value;
                                    motion.Set(dx, dy, dz);
                                }

                                // -1 marks that the record carried no MetaData.
                                var metaData = -1;
                                if (key.Contains<NbtInt>("//MetaData"))
                                {
                                    metaData = key.Query<NbtInt>("//MetaData").Value;
                                }

                                var entityId = key.Query<NbtString>("//id").Value;
                                var createdEntity = EntityList.Instance.Instantiate(entityId, position, chunkSection);
                                createdEntity.Rotation = rotation;
                                createdEntity.Motion = motion;
                                createdEntity.MetaData = metaData;

                                // These casts assume that a tag appears only on entities of the
                                // matching type, as SaveChunks writes them; a tag on another type
                                // throws an InvalidCastException.
                                if (key.Contains<NbtShort>("//InLove"))
                                {
                                    var inLove = key.Query<NbtShort>("//InLove").Value;
                                    ((AnimalEntity)createdEntity).InLove = inLove;
                                }
                                
                                if (key.Contains<NbtInt>("//Age"))
                                {
                                    var age = key.Query<NbtInt>("//Age").Value;
                                    ((AgeableEntity)createdEntity).GrowingAge = age;
                                }

                                if (key.Contains<NbtShort>("//Health"))
                                {
                                    var health = key.Query<NbtShort>("//Health").Value;
                                    ((LivingEntity)createdEntity).Health = health;
                                }
                                
                                if (key.Contains<NbtByte>("//Sheared"))
                                {
                                    var isSheared = key.Query<NbtByte>("//Sheared").Value == 1;
                                    ((Sheep)createdEntity).IsSheared = isSheared;
                                }
                                
                                // target ends up as the Wolf or Spider, or null for any other
                                // entity.
                                Mob target = createdEntity as Wolf;
                                if (!(createdEntity is Wolf))
                                {
                                    target = createdEntity as Spider;
                                }

                                if (!ReferenceEquals(target, null) &&
                                    key.Contains<NbtByte>("//Angry"))
                                {
                                    // A stored 1 makes the mob target the current player, and a 0
                                    // clears its target.
                                    target.AttackTarget = key.Query<NbtByte>("//Angry").Value == 1 ? Player.Instance : null;
                                }

                                // Item entities must carry Count, ItemId, Damage and CreateTime.
                                // ItemId is stored as a short and narrowed to a byte here.
                                if (entityId == "Item")
                                {
                                    var stackSize = key.Query<NbtByte>("//Count").Value;
                                    var itemId = (byte)key.Query<NbtShort>("//ItemId").Value;
                                    var itemDurability = key.Query<NbtShort>("//Damage").Value;
                                    var createTime = key.Query<NbtLong>("//CreateTime").Value;
                                    var itemStack = new ItemStack(itemId, stackSize, itemDurability);

                                    ((DroppableItem)createdEntity).Initialize(itemStack, false, createTime);
                                }
                            }
                        };

                        // Runs the creation inline when already on the main thread; otherwise it
                        // is queued with main-thread priority.
                        if (ThreadProcessor.IsMainThread)
                        {
                            makeEntities();
                        }
                        else
                        {
                            ThreadProcessor.AddTask(makeEntities, ThreadProcessor.Priority.MainThread);
                        }
                    }
                    
                    // Tile entities are rebuilt right away on the calling thread, unlike entities.
                    if (nbtFile.Contains<NbtList>("//Level/TileEntities"))
                    {
                        var chunkRec = chunkRecord;
                        foreach (var key in chunkRec.Value.Query<NbtList>("//Level/TileEntities").Tags)
                        {
                            // The x/y/z tags hold the world coordinates that SaveChunks writes.
                            var id = key.Query<NbtString>("//id").Value;
                            var tileEntityX = key.Query<NbtInt>("//x").Value;
                            var tileEntityY = key.Query<NbtInt>("//y").Value;
                            var tileEntityZ = key.Query<NbtInt>("//z").Value;
                            // Only Furnace and Chest records are restored; any other id is
                            // skipped.
                            if (id.Equals("Furnace"))
                            {
                                // A furnace record without an Items compound is not recreated.
                                // SaveChunks always writes that compound, even when it is empty.
                                if (key.Contains<NbtCompound>("//Items"))
                                {
                                    // The furnace is built through the BurningFurnace block's
                                    // factory, even though CreateChunk turns the block itself into
                                    // a plain Furnace.
                                    var furnace = (FurnaceTileEntity)BlockSet.Instance[(int)BlockType.BurningFurnace].CreateTileEntity(null);
                                    furnace.FurnaceBurnTime = key.Query<NbtShort>("//BurnTime").Value;
                                    furnace.FurnaceCookTime = key.Query<NbtShort>("//CookTime").Value;
                                    // CurrentItemBurnTime is not stored, so it starts equal to the
                                    // remaining burn time.
                                    furnace.CurrentItemBurnTime = furnace.FurnaceBurnTime;
                                    foreach (var data in key.Query<NbtCompound>("//Items").Tags)
                                    {
                                        // Slot selects the position inside the furnace; the item
                                        // id is narrowed from short to byte below.
                                        var slot = data.Query<NbtByte>("//Slot").Value;
                                        var itemId = data.Query<NbtShort>("//id").Value;
                                        var itemDurability = data.Query<NbtShort>("//Damage").Value;
                                        var count = data.Query<NbtByte>("//Count").Value;
                                        furnace[slot] = new ItemStack((byte)itemId, count, itemDurability);
                                    }
                                    var point = new Vector3i(tileEntityX, tileEntityY, tileEntityZ);
                                    chunkSection.OnAddTileEntity(furnace, point);
                                }
                            }
                            else if (id.Equals("Chest"))
                            {
                                if (key.Contains<NbtCompound>("//Items"))
                                {
                                    // Built the same way as the furnace, without the burn and cook
                                    // times.
                                    var chest = (ChestTileEntity)BlockSet.Instance[(int)BlockType.Chest].CreateTileEntity(null);
                                    foreach (var data in key.Query<NbtCompound>("//Items").Tags)
                                    {
                                        var slot = data.Query<NbtByte>("//Slot").Value;
                                        var itemId = data.Query<NbtShort>("//id").Value;
                                        var itemDurability = data.Query<NbtShort>("//Damage").Value;
                                        var count =  data.Query<NbtByte>("//Count").Value;
                                        chest[slot] = new ItemStack((byte)itemId, count, itemDurability);
                                    }
                                    var point = new Vector3i(tileEntityX, tileEntityY, tileEntityZ);
                                    chunkSection.OnAddTileEntity(chest, point);
                                }
                            }
                        }
                    }

                    // Entities on every chunklet are disabled after loading.
                    newChunks.Add(chunkSection);
                    foreach (Chunklet chunklet in chunkSection.Chunklets)
                    {
                        chunklet.EnableEntities(false);
                    }
                }

                // A region that yields no chunks for the requested coordinates is reported with
                // the player position, both cached regions and whether each requested chunk
                // appears in SavedChunks.
                if (newChunks.Count == 0)
                {
                    var sb = new StringBuilder("Chunks don't loaded\r\n");
                    sb.AppendLine("Current player's pos: " + Player.Instance.Position3i);
                    sb.AppendLine("Current _loadFileContents:" + _loadFileContents.Coordinates);
                    if (_saveFileContents != null)
                    {
                        sb.AppendLine("Current _saveFileContents:" + _saveFileContents.Coordinates);
                    }
                    sb.AppendFormat("\r\nRequested region: {0}", coordsRecord.Key);
                    sb.AppendLine("Requested chunks:");
                    foreach (var item in coordsRecord.Value)
                    {
                        sb.AppendLine();
                        sb.Append(item);
                        sb.Append(" Exist: " + FileProcessor.Instance.SavedChunks.Contains(item));
                    }
                    throw new InvalidOperationException(sb.ToString());
                }
                chunks.AddRange(newChunks);

                // The event is set once per region, after that region's chunks have been added.
                Logger.Log(Logger.LogComponents.FileProcessor, "ChunkProcessor - LoadChunks - semaphore release");
                // Release synchronization
                _sync.Set();
            }
            // Chunks are in region-group order; within a region they follow the parser's record
            // order.
            return chunks;
        }
    }

    /// <summary>
    ///  configs of chunks by region
    /// </summary>
    /// <param name="coords"></param>
    /// <returns></returns>
    private Dictionary<Vector2i, Vector2i[]> GroupCoordsByRegion(IEnumerable<Vector2i> coords)
    {
        // GroupBy keeps the order in which regions first appear, and each array keeps the input
        // order, duplicates included.
        return coords.GroupBy(x => GetFileCoords(x))
                    .ToDictionary(x => x.Key, x => x.ToArray());
    }

    /// <summary>
    /// Reads y-major NBT arrays (index y + z*128 + x*2048) into the chunk content layout (index z +
    /// 16*y + 2048*x). For x=1, y=10, z=3 that maps source 2442 to destination 2211.
    /// </summary>
    private Chunk CreateChunk(Vector2i chunkPos, NbtByteArray nbtBlocks, NbtByteArray datas, NbtByteArray skyLights, NbtByteArray blockLights, VersionPlatform versionPlatform, bool lightCalculated)
    {
        var content = Assets.Scripts.Map.Map.ChunkContent.Create();
        // Look: A player don't see changes in torches because there are no flame effect
        // and furnaces don't burn or cook (2)
        bool wasChanged = false;

        // Reading blocks data
        for (var y = 0; y < 128; y++)
        {
            for (var x = 0; x < 16; x++)
            {
                // The x and y parts of the source index are computed once for each column row; z
                // adds 128 per step.
                var xoffset = y + x * 2048;
                for (var z = 0; z < 16; z++)
                {
                    // Getting block index
                    var inChunkBlockIndex = xoffset + z * 128;

                    // Getting block
                    var blockType = nbtBlocks.Value[inChunkBlockIndex];

                    // Before version 1.7, Hardslab ids are read as Slab.
                    if (versionPlatform.Version < 1.7f && blockType == (byte)BlockType.Hardslab)
                    {
                        blockType = (byte)BlockType.Slab;
                    }

                    // Hardcode: places for bedrock
                    if (y == 0)
                    {
                        // The bottom layer is always bedrock, whatever the file stores.
                        blockType = (byte)BlockType.Bedrock;
                    }

                    // Map conversion (1)
                    switch (blockType)
                    {
                        // Burning furnaces and torches are stored in their unlit form, and the
                        // chunk is flagged as changed so a later save writes the conversion.
                        case (byte)BlockType.BurningFurnace:
                            blockType = (byte)BlockType.Furnace;
                            wasChanged = true;
                            break;
                        case (byte)BlockType.BurningTorch:
                            blockType = (byte)BlockType.Torch;
                            wasChanged = true;
                            break;
                    }

                    // Getting block data
                    var data = datas != null && datas.Value.Length > inChunkBlockIndex
                      ? datas.Value[inChunkBlockIndex]
                      : (byte)0;

                    // Getting light values
                    var dataIndex = inChunkBlockIndex >> 1;
                    // Light is packed two values per byte: even indices use the low nibble and odd
                    // indices the high one. Index 2442 reads the low nibble of byte 1221.
                    var takeHigherPart = inChunkBlockIndex % 2 == 1;

                    var skyLight = skyLights.Value[dataIndex];
                    var blockLight = blockLights.Value[dataIndex];

                    if (takeHigherPart)
                    {
                        skyLight >>= 4;
                        blockLight >>= 4;
                    }
                    else
                    {
                        skyLight &= 0xF;
                        blockLight &= 0xF;
                    }
                    
                    // Ids that BlockSet does not know become Air, which also flags the chunk as
                    // changed.
                    if (blockType != (byte)BlockType.Air && !BlockSet.Instance.IsPresent(blockType))
                    {
                        blockType = (byte)BlockType.Air;
                        wasChanged = true;
                    }
                    var blockData = new BlockData(blockType, data, skyLight, blockLight);
                    content.Blocks[z + 16 * y + 2048 * x] = blockData;

                    // y rises through the loop, so the height ends as one above the highest
                    // non-transparent block. An opaque block at y=63 gives 64.
                    if (!blockData.IsTransparent)
                    {
                        // Calculate maximum height block in the current chunk
                        if (y >= content.HeightMap[x][z])
                        {
                            content.HeightMap[x][z] = (byte)(y + 1);
                        }
                    }
                }
            }
        }

        // WasChanged is true if any block was converted or replaced above.
        var chunk = new Chunk(chunkPos, content) { WasChanged = wasChanged };
        // Rough and full light flags both take the stored LightCalculated value.
        chunk.RoughLightCalculated = chunk.LightCalculated = lightCalculated;

        return chunk;
    }

    public void SaveChunks(List<Chunk> chunks)
    {
        Logger.Log(Logger.LogComponents.FileProcessor, "ChunkProcessor -SaveChunks - enter");
        // An empty list returns before any lock or event is touched.
        if (chunks.Count == 0) return;
        lock (_saveLocker)
        {
            // Each region is read, merged and written before the next region starts.
            var groupedByRegionChunks = GroupChunksByRegion(chunks);
            foreach (var coordsRecord in groupedByRegionChunks)
            {
                var currentRegionCoord = coordsRecord.Key;
                // File read and write synchronization
                if (_loadFileContents == null || _loadFileContents.Coordinates == currentRegionCoord)
                {
                    // Waits when the load side has nothing cached yet or holds this same region.
                    Logger.Log(Logger.LogComponents.FileProcessor, "ChunkProcessor - LoadChunks - semaphore wait");
                    _sync.WaitOne();
                }

                // Resets the event for the whole read-merge-write of this region.
                Logger.Log(Logger.LogComponents.FileProcessor, "ChunkProcessor - LoadChunks - semaphore lock");
                // Take file synchronization
                _sync.Reset();

                // Saving always rereads the region from disk instead of using a cache, so records
                // of chunks not in this call are kept.
                _saveFileContents = LoadFile(currentRegionCoord);

                // First we have to read the file from disc
                if (_saveFileContents.Contents != null)
                {
                    // Only the records of chunks being saved are parsed. A missing file skips
                    // parsing, and those chunks get new records below.
                    _nbtSaveFileProcessor.LoadFile(_saveFileContents.Contents, false, coordsRecord.Value.Select(c => c.Position).ToArray());
                }
                // Then we need to override it totally
                foreach (var chunk in coordsRecord.Value)
                {
                    // 16*16*128 = 32768 blocks. Light uses half that many bytes because two 4-bit
                    // values share a byte.
                    var blocks = new byte[32768];
                    var datas = new byte[32768];
                    var skyLights = new byte[16384];
                    var blockLights = new byte[16384];

                    for (int y = 0; y < 128; y++)
                    {
                        for (int x = 0; x < 16; x++)
                        {
                            for (int z = 0; z < 16; z++)
                            {
                                var blockData = chunk.GetBlock(x, y, z);
                                var block = blockData.Block;
                                var data = blockData.Data;
                                var skyLight = blockData.SkyLight;
                                var blockLight = blockData.BlockLight;
                                // An empty block is written as id 0.
                                byte blockId = 0;

                                if (block != null)
                                {
                                    blockId = block.Id;
                                }
                                
                                // Same y-major index that CreateChunk reads, so a save followed by
                                // a load puts every block back in place.
                                var index = y + (z * 128) + (x * 128 * 16);
                                var dataIndex = index >> 1;

                                // Writing blocks && blocks data
                                blocks[index] = blockId;
                                datas[index] = data;

                                // Filling the side of light
                                if (index % 2 == 1)
                                {
                                    // Odd indices move into the high nibble. The arrays start at
                                    // zero, so OR-ing merges both halves of a byte, for example
                                    // indices 4 and 5 into byte 2.
                                    skyLight <<= 4;
                                    blockLight <<= 4;
                                }
                              
                                skyLights[dataIndex] |= skyLight;
                                blockLights[dataIndex] |= blockLight;
                            }
                        }
                    }

                    var chunkPosition = chunk.Position;
                    // Stored as 1 or 0 and read back as true only for 1.
                    var lightCalculated = (byte)(chunk.LightCalculated ? 1 : 0);
                    
                    // Flat x-major order, matching how LoadChunks reads the biomes.
                    var biomes = new byte[256];
                    var biomeIndex = 0;
                    for (var x = 0; x < 16; x++)
                    {
                        for (var z = 0; z < 16; z++)
                        {
                            biomes[biomeIndex++] = chunk.Biomes[x][z];
                        }
                    }

                    NbtFile nbtFile;
                    // An existing record is updated in place, and any tags it lacks are added so
                    // the later queries find them.
                    if (_nbtSaveFileProcessor.NbtFiles.ContainsKey(chunkPosition))
                    {
                        nbtFile = _nbtSaveFileProcessor.NbtFiles[chunkPosition];

                        nbtFile.Query<NbtByteArray>("//Level/Blocks").Value = blocks;
                        nbtFile.Query<NbtByteArray>("//Level/SkyLight").Value = skyLights;
                        nbtFile.Query<NbtByteArray>("//Level/BlockLight").Value = blockLights;

                        if (nbtFile.Contains("//Level/Data"))
                        {
                            nbtFile.Query<NbtByteArray>("//Level/Data").Value = datas;
                        }
                        else
                        {
                            nbtFile.Query<NbtCompound>("//Level").Tags.Add(new NbtByteArray("Data", datas));
                        }

                        if (nbtFile.Contains("//Level/LightCalculated"))
                        {
                            nbtFile.Query<NbtByte>("//Level/LightCalculated").Value = lightCalculated;
                        }
                        else
                        {
                            nbtFile.Query<NbtCompound>("//Level").Tags.Add(new NbtByte("LightCalculated", lightCalculated));
                        }

                        // The Entities and TileEntities lists must exist, because they are
                        // queried, cleared and refilled below.
                        if (!nbtFile.Contains<NbtList>("//Level/Entities"))
                        {
                            nbtFile.Query<NbtCompound>("//Level").Tags.Add(new NbtList("Entities", new List<NbtTag>(), NbtTagType.TAG_Compound));
                        }

                        if (!nbtFile.Contains<NbtList>("//Level/TileEntities"))
                        {
                            nbtFile.Query<NbtCompound>("//Level").Tags.Add(new NbtList("TileEntities", new List<NbtTag>(), NbtTagType.TAG_Compound));
                        }

                        if (nbtFile.Contains("//Level/Biomes"))
                        {
                            nbtFile.Query<NbtByteArray>("//Level/Biomes").Value = biomes;
                        }
                        else
                        {
                            nbtFile.Query<NbtCompound>("//Level").Tags.Add(new NbtByteArray("Biomes", biomes));
                        }
                    }
                    else
                    {
                        // A chunk with no record gets a fresh Level compound with every tag
                        // LoadChunks expects.
                        _nbtSaveFileProcessor.CreateFile(chunkPosition);
                        nbtFile = _nbtSaveFileProcessor.NbtFiles[chunkPosition];
                        nbtFile.RootTag.Tags.Add(
                            new NbtCompound("Level",
                                new List<NbtTag>
                                            {
                                                new NbtInt("xPos", chunk.Position.X),
                                                new NbtInt("zPos", chunk.Position.Z),
                                                new NbtByteArray("Blocks", blocks),
                                                new NbtByteArray("SkyLight", skyLights),
                                                new NbtByteArray("BlockLight", blockLights),
                                                new NbtByteArray("Data", datas),
                                                new NbtByte("LightCalculated", lightCalculated),
                                                new NbtList("Entities", new List<NbtTag>(), NbtTagType.TAG_Compound),
                                                new NbtList("TileEntities", new List<NbtTag>(), NbtTagType.TAG_Compound),
                                                new NbtByteArray("Biomes", biomes)
                                            }));
                    }
                    // Saving entities
                    var nbtTagList = new List<NbtTag>();

                    // Entities are rebuilt from scratch; those with CanBeSaved false are skipped.
                    if (chunk.Entities != null)
                    {
                        for (int i = 0; i < chunk.Entities.Count; i++)
                        {
                            Entity entity = chunk.Entities[i];
                            if (!entity.CanBeSaved) continue;
                            // Pos and Motion use x, y, z order. Rotation is stored as [y, x],
                            // which LoadChunks swaps back.
                            List<NbtTag> nbtTagLists1 = new List<NbtTag>
                            {
                                new NbtDouble(string.Empty,  entity.SafePosition.x),
                                new NbtDouble(string.Empty,  entity.SafePosition.y),
                                new NbtDouble(string.Empty,  entity.SafePosition.z)
                            };
                            List<NbtTag> nbtTagLists2 = new List<NbtTag>
                            {
                                 new NbtFloat(string.Empty, entity.SafeRotation.y),
                                 new NbtFloat(string.Empty, entity.SafeRotation.x)
                            };
                            List<NbtTag> nbtTagLists3 = new List<NbtTag>
                            {
                                new NbtFloat(string.Empty,  entity.Motion.x),
                                new NbtFloat(string.Empty,  entity.Motion.y),
                                new NbtFloat(string.Empty,  entity.Motion.z)
                            };
                            // OnGround is written here, but LoadChunks does not read it.
                            var nbtCompound = new NbtCompound(string.Empty, new List<NbtTag>()
                            {
                                new NbtString("id", entity.Id),
                                new NbtInt("MetaData", entity.MetaData),
                                new NbtList("Pos", nbtTagLists1, NbtTagType.TAG_Double),
                                new NbtList("Rotation", nbtTagLists2, NbtTagType.TAG_Float),
                                new NbtList("Motion", nbtTagLists3, NbtTagType.TAG_Float),

                                new NbtByte("OnGround", (byte)(entity.IsGrounded ? 1 : 0)),
                            });

                            // Each type check adds its own tags, so an entity that is several of
                            // these types gets all of their tags.
                            var animal = (object) entity as AnimalEntity;
                            if (!ReferenceEquals(animal, null))
                            {
                                nbtCompound.Tags.AddRange(new[]
                                {
                                    new NbtShort("InLove", animal.InLove),

                                });
                            }

                            var age = (object) entity as AgeableEntity;
                            if (!ReferenceEquals(age, null))
                            {
                                nbtCompound.Tags.AddRange(new[]
                                {
                                    new NbtInt("Age", age.GrowingAge),
                                });
                            }

                            // Health is narrowed to a short for storage.
                            var livingEntity = (object) entity as LivingEntity;
                            if (!ReferenceEquals(livingEntity, null))
                            {
                                nbtCompound.Tags.AddRange(new[]
                                {
                                    new NbtShort("Health", (short)livingEntity.Health),

                                });

                                // Sheared is written only for Sheep whose Id is exactly "Sheep".
                                if (!ReferenceEquals(livingEntity as Sheep, null) && 
                                    (livingEntity as Sheep).Id.Equals("Sheep"))
                                {
                                    nbtCompound.Tags.Add(new NbtByte("Sheared", (byte) ((livingEntity as Sheep).IsSheared ? 1 : 0)));
                                }

                                // Angry stores IsAngry for wolves and spiders; LoadChunks turns it
                                // back into an attack target.
                                if (livingEntity is Wolf || livingEntity is Spider)
                                {
                                    PassiveMob pmob = (object) livingEntity as Wolf; 
                                    if (!(livingEntity is Wolf))
                                    {
                                        pmob = (object) livingEntity as Spider;
                                    }
                                    if (!ReferenceEquals(pmob, null))
                                    {
                                        
                                        nbtCompound.Tags.Add(new NbtByte("Angry", (byte) (pmob.IsAngry ? 1 : 0)));
                                    }
                                }

                            }

                            // Item fields match the names LoadChunks requires for "Item" entities.
                            var item = (object)entity as DroppableItem;
                            if (!ReferenceEquals(item, null))
                            {
                                nbtCompound.Tags.AddRange(new List<NbtTag>
                                {
                                    new NbtShort("ItemId", item.ItemStack.ItemId),
                                    new NbtByte("Count", item.ItemStack.StackSize),
                                    new NbtShort("Damage", item.ItemStack.ItemDurability),
                                    new NbtLong("CreateTime", item.CreateTime)
                                });

                            }

                            nbtTagList.Add(nbtCompound);
                        }
                    }

                    // The stored list is replaced entirely, so entities that left the chunk
                    // disappear from the file.
                    nbtFile.RootTag.Query<NbtList>("//Level/Entities").Tags.Clear();
                    if (nbtTagList.Count > 0)
                    {
                        nbtFile.RootTag.Query<NbtList>("//Level/Entities").Tags.AddRange(nbtTagList);
                    }

                    // Saving TileEntities
                    var nbtDataTileEntityList = new List<NbtTag>();
                    if (chunk.TileEntities != null)
                    {
                        for (int i = 0; i < chunk.TileEntities.Count; i++)
                        {
                            TileEntity te = chunk.TileEntities[i];
                            // Positions are stored as world coordinates computed from the chunk
                            // position and the tile entity's offset.
                            var newCoords = Chunk.ToWorldPosition(chunk.Position, te.X, te.Y, te.Z);
                            
                            var nbtEntityData = new NbtCompound(string.Empty, new List<NbtTag>
                            {
                                new NbtString("id", te.Id),
                                new NbtInt("x", newCoords.x),
                                new NbtInt("y", newCoords.y),
                                new NbtInt("z", newCoords.z)
                            });
                            // Burn and cook times are narrowed to shorts.
                            var furnaceTileEntity = te as FurnaceTileEntity;
                            if (!ReferenceEquals(furnaceTileEntity, null))
                            {
                                nbtEntityData.Tags.AddRange(new []
                                {
                                    new NbtShort("BurnTime", (short)furnaceTileEntity.FurnaceBurnTime),
                                    new NbtShort("CookTime", (short)furnaceTileEntity.FurnaceCookTime),
                                });

                                var nbtEntityOnSlots = new NbtCompound("Items");
                                var nbtEntityOnSlotsList = new List<NbtTag>();
                                // Empty slots are skipped; the slot number written comes from the
                                // stack's position found in Contents.
                                for (byte j = 0; j < furnaceTileEntity.Contents.Length; j++)
                                {
                                    var itemStack = furnaceTileEntity[j];
                                    if (itemStack == null)
                                    {
                                        continue;
                                    }

                                    var index = Array.IndexOf(furnaceTileEntity.Contents, itemStack);

                                    nbtEntityOnSlotsList.Add(CreateItemTag((byte)index, itemStack));
                                }

                                if (nbtEntityOnSlotsList.Count > 0)
                                {
                                    nbtEntityOnSlots.Tags.AddRange(nbtEntityOnSlotsList);
                                }

                                // The Items compound is added even when empty, because LoadChunks
                                // restores a furnace only when it finds that compound.
                                nbtEntityData.Tags.Add(nbtEntityOnSlots);
                            }

                            var chestTileEntity = te as ChestTileEntity;
                            if (!ReferenceEquals(chestTileEntity, null))
                            {
                                var nbtEntityOnSlots = new NbtCompound("Items");
                                var nbtEntityOnSlotsList = new List<NbtTag>();
                                for (byte j = 0; j < chestTileEntity.Contents.Length; j++)
                                {
                                    var itemStack = chestTileEntity[j];
                                    if (itemStack == null)
                                    {
                                        continue;
                                    }
                            
                                    int index = Array.IndexOf(chestTileEntity.Contents, itemStack);
                            
                                    nbtEntityOnSlotsList.Add(CreateItemTag((byte)index, itemStack));
                                }
                                if (nbtEntityOnSlotsList.Count > 0)
                                {
                                    nbtEntityOnSlots.Tags.AddRange(nbtEntityOnSlotsList);
                                }
                                // As with furnaces, Items is always present so LoadChunks
                                // recreates the chest.
                                nbtEntityData.Tags.Add(nbtEntityOnSlots);
                            }
                            nbtDataTileEntityList.Add(nbtEntityData);
                        }
                    }

                    // Tile entities are replaced entirely, like the entities list.
                    nbtFile.RootTag.Query<NbtList>("//Level/TileEntities").Tags.Clear();
                    if (nbtDataTileEntityList.Count > 0)
                    {
                        nbtFile.RootTag.Query<NbtList>("//Level/TileEntities").Tags.AddRange(nbtDataTileEntityList);
                    }
                    // The chunk is marked unchanged once its record is built, before the file
                    // itself is written.
                    chunk.WasChanged = false;
                }
                
                // Writes every record held by the save parser for this region to the region
                // directory.
                _nbtSaveFileProcessor.SaveFile(SavedGame.RegionDirectory.FullName);
                // If the load cache holds the region just written, its bytes are dropped so the
                // next LoadChunks rereads the file.
                if (_loadFileContents != null && _loadFileContents.Coordinates == _saveFileContents.Coordinates)
                {
                    _loadFileContents.SetContents(null);
                }

                // Releases the event once per region after writing.
                Logger.Log(Logger.LogComponents.FileProcessor, "ChunkProcessor - LoadChunks - semaphore release");
                // Release synchronization
                _sync.Set();
            }
        }
    }

    /// <summary>
    /// Creates the dataTag. 
    /// </summary>
    /// <param name="index"></param>
    /// <param name="itemStack"></param>
    /// <returns></returns>
    private static NbtCompound CreateItemTag(byte index, ItemStack itemStack)
    {
        // Produces the Slot/id/Damage/Count compound that LoadChunks reads back for furnace and
        // chest items.
        return new NbtCompound(string.Empty, new List<NbtTag>()
        {
            new NbtByte("Slot", index),
            new NbtShort("id", itemStack.ItemId),
            new NbtShort("Damage", itemStack.ItemDurability),
            new NbtByte("Count", itemStack.StackSize)
        });
    }

    /// <summary>
    ///  configs of chunks on every region
    /// </summary>
    /// <param name="chunks"></param>
    /// <returns></returns>
    private Dictionary<Vector2i, Chunk[]> GroupChunksByRegion(IEnumerable<Chunk> chunks)
    {
        // Same grouping as GroupCoordsByRegion, keyed by the region of each chunk's position.
        return chunks.GroupBy(x => GetFileCoords(x.Position))
                    .ToDictionary(x => x.Key, x => x.ToArray());
    }

    public Vector2i GetMapSize()
    {
        // Creates the load cache outside the lock so the coordinate comparison below has an object
        // to read.
        if (_loadFileContents == null)
        {
            _loadFileContents = new FileContents();
        }

        lock (_loadLocker)
        {
            // Only the region that contains chunk (0,0) is examined.
            var f = GetFileCoords(Vector2i.Zero);

            // Need to read from HDD
            if ((_saveFileContents != null && f == _saveFileContents.Coordinates)
                || (_loadFileContents != null && f == _loadFileContents.Coordinates))
            {
                // Waits and resets only when either side has this region cached; otherwise the
                // event is not taken, though it is still set at the end.
                _sync.WaitOne();
                _sync.Reset();
            }

            Logger.Log( Logger.LogComponents.FileProcessor, "GetMapSize - LoadFile open: " + f);
            // Replaces the load cache with this region's bytes, which a later LoadChunks for the
            // same region reuses.
            _loadFileContents = LoadFile(f);
            Logger.Log(Logger.LogComponents.FileProcessor, "GetMapSize - LoadFile open: " + f);

            // No coordinate filter is given, so every record in the region is parsed.
            _nbtLoadFileProcessor.LoadFile(_loadFileContents.Contents, false);
            // A region without any records is reported as corrupted.
            if (_nbtLoadFileProcessor.NbtFiles.Count == 0)
            {
                throw new FileProcessorException("Region is corrupted!");
            }

            // The largest X and largest Z are taken separately over the chunk keys. Keys (0,0),
            // (3,1) and (2,5) give (3,5).
            var result = new Vector2i(
                _nbtLoadFileProcessor.NbtFiles.Max(file => file.Key.X),
                _nbtLoadFileProcessor.NbtFiles.Max(file => file.Key.Z));

            // Releases the event before returning the size.
            _sync.Set();
            return result;
        }
    }
}
