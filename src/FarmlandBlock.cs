/*
 * Implements farmland whose metadata is a counter from 0 to 7. Random ticks set the counter to 7
 * when water is within reach and otherwise lower it one step at a time. Once the counter is 0 and
 * nothing with the Plants material sits on top, the block becomes block 3. A solid, non-plant
 * block placed above also turns it into block 3. While the counter is above 1, the top face uses a
 * separate atlas tile.
 */
using UnityEngine;

internal class FarmlandBlock : Block
{
    private Rect _fertileTop;

    public FarmlandBlock(byte id)
        : base(id, BlockMaterial.Ground)
    {
        NeedsRandomTicks = true;
    }

    public override void SetFaces(params byte[] tc)
    {
        base.SetFaces(tc);
        // The tile at atlas coordinates 6, 5 is the one GetFace returns for the top face when
        // metadata is above 1.
        _fertileTop = ConvertCoords(Atlas, 6, 5, 1.0f, 1.0f);
    }

    public override Rect GetFace(CubeFace face, CardinalDirections dir, byte metaData)
    {
        if (face == CubeFace.Top && metaData > 1)
        {
            return _fertileTop;
        }
        return base.GetFace(face, dir, metaData);
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return BlockSet[3].IdDropped(blockMetaData);
    }

    public override void UpdateTick(Map map, Vector3i pos)
    {
        // Random.Range with int bounds excludes the upper bound, so about one tick in 500 goes on
        // to do anything.
        if (Random.Range(0, 500) != 0)
        {
            return;
        }
        BlockData blockData = map.GetBlockData(pos);
        byte data = blockData.Data;
        BlockData blockData2 = map.GetBlockData(pos + Vector3i.Up);
        if (!IsWaterNearby(map, pos))
        {
            if (data > 0)
            {
                // For example, data 7 with no water nearby drops to 6 on a passing tick, and seven
                // such ticks bring it to 0.
                blockData.SetData((byte)(data - 1));
                map.SetBlockAndRecompute(blockData, pos, updateData: false);
            }
            else if (blockData2.Block == null || blockData2.Block.Material != BlockMaterial.Plants)
            {
                map.SetBlockAndRecompute(new BlockData(3, 0, 1, 1), pos, updateData: true);
            }
        }
        else
        {
            // Nearby water resets the counter to 7, whatever its current value.
            blockData.SetData(7);
            map.SetBlockAndRecompute(blockData, pos, updateData: false);
        }
    }

    /// <summary>
    /// Scans a 9 by 2 by 9 box: x and z within 4 of pos, and y at pos and one above. It returns on
    /// the first block whose material is Water.
    /// </summary>
    private bool IsWaterNearby(Map map, Vector3i pos)
    {
        int x = pos.x;
        int y = pos.y;
        int z = pos.z;
        for (int i = x - 4; i <= x + 4; i++)
        {
            for (int j = y; j <= y + 1; j++)
            {
                for (int k = z - 4; k <= z + 4; k++)
                {
                    Block block = map.GetBlock(i, j, k);
                    if (block != null && block.Material == BlockMaterial.Water)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public override void OnNeighborBlockChange(Map map, Vector3i position)
    {
        BlockData blockData = map.GetBlockData(position + Vector3i.Up);
        Block block = blockData.Block;
        if (block != null && block.Material.Solid && block.Material != BlockMaterial.Plants)
        {
            map.SetBlockAndRecompute(new BlockData(3, 0, 1, 1), position, updateData: true);
        }
    }
}
