/*
 * Models a furnace as two block types, idle and active, told apart by the isActive flag.
 * UpdateFurnaceBlockState swaps between the two ids, keeps the metadata, and keeps the chunk's
 * particle list in step. The active form adds itself to that list in OnBlockAdded, and the entry
 * is removed when the furnace goes idle. List entries store the position with x negated, and both
 * adding and removing use that same flip.
 */
using UnityEngine;

public class FurnaceBlock : DirectionalBlock, ITileEntityProvider
{
    private readonly bool _isActive;

    public FurnaceBlock(byte id, bool isActive)
        : base(id, BlockMaterial.Rock)
    {
        _isActive = isActive;
        BlockContainer = true;
        if (_isActive)
        {
            NeedGenerateParticles = true;
        }
    }

    /// <summary>
    /// Placement is refused on the bottom side, or when the clicked block is itself a furnace.
    /// </summary>
    public override bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        bool isNotOnFurnace = !(map.GetBlock(hitPosition) is FurnaceBlock);
        return base.CanBePlaced(map, side, hitPosition) && side != CardinalDirections.Bottom && isNotOnFurnace;
    }

    public override byte IdDropped(byte blockMetaData)
    {
        // Both forms drop the idle furnace's id.
        return BlockSet[BlockSet.FURNACE_ID].Id;
    }

    public TileEntity CreateNewTileEntity(Map map)
    {
        return new FurnaceTileEntity();
    }

    public static void UpdateFurnaceBlockState(bool isBurning, Map map, int x, int y, int z)
    {
        BlockData data = (!isBurning) ? new BlockData(BlockSet.FURNACE_ID, 0, 1, 1) : new BlockData(BlockSet.FURNACE_ACTIVE_ID, 0, 1, 1);
        // Copies the current metadata onto the new block so it survives the swap.
        data.SetData(map.GetBlockData(x, y, z).Data);
        if (!isBurning)
        {
            Vector3i position = new Vector3i(x, y, z);
            Chunk chunk = map.GetChunk(Chunk.ToChunkPosition(position));
            int count = chunk.NeedParticlesBlockList.Count;
            // Matches the x-negated position stored by OnBlockAdded, and removes only the first
            // matching entry.
            position = position.InvertX();
            for (int i = 0; i < count; i++)
            {
                InteractableItem item = chunk.NeedParticlesBlockList[i];
                if (item.Position == position)
                {
                    chunk.OnRemoveNeedParticlesBlock(item);
                    break;
                }
            }
        }
        else
        {
            BlockSet[BlockSet.FURNACE_ACTIVE_ID].OnBlockAdded(map, x, y, z);
        }
        map.SetBlockAndRecompute(data, new Vector3i(x, y, z), updateData: false);
    }

    public override bool OnBlockActivated(Map map, Vector3i position, byte metadata)
    {
        OnBlockClicked(Id, position, metadata);
        // Passes the click on through OnBlockClicked, and returns true only when the game type is
        // Survival.
        return Globals.GameType == GameType.Survival;
    }

    public override void GenerateParticle(Map map, Vector3i pos)
    {
        if (!_isActive)
        {
            return;
        }
        base.UpdateTick(map, pos);
        // About one call in ten spawns a particle. Data 4, 5, 2 and 3 place it 0.45 toward -z, +z,
        // -x and +x, with rotations 180, 0, 270 and 90. Any other data leaves the position at zero
        // and the rotation at 0.
        if (Random.Range(0, 10) == 0)
        {
            int x = pos.x;
            int y = pos.y;
            int z = pos.z;
            Vector3 position = default(Vector3);
            int rotation = 0;
            byte data = map.GetBlockData(-x, y, z).Data;
            float particleX = x;
            float particleY = (float)y - 0.16f;
            float particleZ = z;
            float faceOffset = 0.45f;
            if (data == 4)
            {
                position.Set(particleX, particleY, particleZ - faceOffset);
                rotation = 180;
            }
            else if (data == 5)
            {
                position.Set(particleX, particleY, particleZ + faceOffset);
            }
            else if (data == 2)
            {
                position.Set(particleX - faceOffset, particleY, particleZ);
                rotation = 270;
            }
            else if (data == 3)
            {
                position.Set(particleX + faceOffset, particleY, particleZ);
                rotation = 90;
            }
            ParticleGenerator.Instance.GenerateParticle(ParticleGenerator.Instance.FurnaceParticle, map, position, rotation);
        }
    }

    public override void OnBlockAdded(Map map, int x, int y, int z)
    {
        if (_isActive)
        {
            base.OnBlockAdded(map, x, y, z);
            Vector2i chunkPosition = Chunk.ToChunkPosition(x, z);
            Chunk chunk = map.GetChunk(chunkPosition);
            chunk.OnAddNeedParticlesBlock(new InteractableItem(this, new Vector3i(-x, y, z)));
        }
    }
}
