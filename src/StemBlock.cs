/*
 * Implements a plant that advances through growth stages 0–7 held in its data on random ticks. At
 * stage 7 it places its fruit block in a free side cell. UpdateTick gates growth on light and two
 * random rolls. The second roll is scaled by GetGrowthRate, which scores the soil under a 3×3 area
 * and halves when other stems crowd the plant. FertilizeStem jumps several stages at once. Seed
 * drops become likelier with the stage, and GetState reports which side holds a fruit.
 */
using System.Collections.Generic;
using UnityEngine;

public class StemBlock : FlowerBlock
{
    /// <summary>
    /// The block id placed as fruit. It is also checked when deciding whether a fruit already sits
    /// beside a mature stem.
    /// </summary>
    private readonly byte _fruitId;

    public StemBlock(byte id, byte fruitId) : base(id)
    {
        _fruitId = fruitId;
        NeedsRandomTicks = true;
        Transparent = true;
    }

    public override bool CanThisPlantGrowOnThisBlockId(byte id)
    {
        return id == 60;
    }

    public override void UpdateTick(Map map, Vector3i pos)
    {
        base.UpdateTick(map, pos);

        // Effective light is the larger of sky light plus the global offset and block light, never
        // below 1. Example: sky 12, offset -4 and block 3 give 8, which fails the threshold of 9.
        int lightLevel = Mathf.Max(
                new[]
                {
                    1, map.GetBlockData(pos).SkyLight + SunLightController.CurrentLightLevelOffset,
                    map.GetBlockData(pos).BlockLight
                });
        // Random.Range with ints excludes its maximum, so this roll passes one tick in 25.
        if (lightLevel < 9 || Random.Range(0, 4 + 1 + 20) != 0)
        {
            return;
        }
        BlockData blockData = map.GetBlockData(pos);
        float growthRate = GetGrowthRate(map, pos);
        // The growth rate sets the size of the second roll. Rate 1 gives Range(0, 26), a 1-in-26
        // chance. Rate 5 gives 25/5 + 1 = 6, a 1-in-6 chance.
        if (Random.Range(0, (int)(25f / growthRate) + 1) != 0)
        {
            return;
        }
        // Stages 0–6 advance by one per successful tick. Stage 7 tries to place a fruit instead.
        int data = map.GetBlockData(pos).Data;
        if (data < 7)
        {
            blockData.SetData((byte)(data + 1));
            map.SetBlockAndRecompute(blockData, pos);
        }
        else
        {
            // A mature stem grows no second fruit while any of its four side neighbours already
            // holds one.
            if (map.GetBlockData(pos.x - 1, pos.y, pos.z).Id == _fruitId)
            {
                return;
            }
            if (map.GetBlockData(pos.x + 1, pos.y, pos.z).Id == _fruitId)
            {
                return;
            }
            if (map.GetBlockData(pos.x, pos.y, pos.z - 1).Id == _fruitId)
            {
                return;
            }
            if (map.GetBlockData(pos.x, pos.y, pos.z + 1).Id == _fruitId)
            {
                return;
            }
            // One side is picked at random: 0 gives x-1, 1 gives x+1, 2 gives z-1 and 3 gives z+1.
            var random = Random.Range(0, 4);
            int x = pos.x;
            int z = pos.z;
            if (random == 0)
            {
                x = pos.x - 1;
            }
            if (random == 1)
            {
                x++;
            }
            if (random == 2)
            {
                z = pos.z - 1;
            }
            if (random == 3)
            {
                z++;
            }
            // The chosen cell must be empty (id 0) and rest on a block that can sustain this plant
            // or has id 2 or 3. If either check fails, this tick does nothing.
            int id = map.GetBlockData(x, pos.y - 1, z).Id;
            bool canSustain = Block.BlockSet[id] != null && BlockSet[id].CanSustainPlant(map, x, pos.y - 1, z, CardinalDirections.Top, this);
            if (map.GetBlockData(x, pos.y, z).Id == 0 && (canSustain || id == 3 || id == 2))
            {
                var bd = new BlockData(_fruitId, 0, 1, 1);
                map.SetBlockAndRecompute(bd, new Vector3i(x, pos.y, z), true);
            }
        }
    }

    /// <summary>
    /// Scores the nine cells beneath the stem's 3×3 area. Soil that sustains the plant adds 1, or 3
    /// if it is fertile. The cell directly below counts in full and each of the other eight counts
    /// a quarter. Example: all nine fertile gives 1 + 3 + 8 × 0.75 = 10.
    /// </summary>
    private float GetGrowthRate(Map map, Vector3i pos)
    {
        float rate = 1f;
        int northId = map.GetBlockData(pos.x, pos.y, pos.z - 1).Id;
        int southId = map.GetBlockData(pos.x, pos.y, pos.z + 1).Id;
        int westId = map.GetBlockData(pos.x - 1, pos.y, pos.z).Id;
        int eastId = map.GetBlockData(pos.x + 1, pos.y, pos.z).Id;
        int northWestId = map.GetBlockData(pos.x - 1, pos.y, pos.z - 1).Id;
        int northEastId = map.GetBlockData(pos.x + 1, pos.y, pos.z - 1).Id;
        int southEastId = map.GetBlockData(pos.x + 1, pos.y, pos.z + 1).Id;
        int southWestId = map.GetBlockData(pos.x - 1, pos.y, pos.z + 1).Id;
        // Stems of the same id beside it on both the x and z axes, or on any diagonal, count as
        // crowding.
        bool hasNeighborX = westId == Id || eastId == Id;
        bool hasNeighborZ = northId == Id || southId == Id;
        bool hasNeighborDiagonal = northWestId == Id || northEastId == Id || southEastId == Id || southWestId == Id;
        for (int i = pos.x - 1; i <= pos.x + 1; i++)
        {
            for (int j = pos.z - 1; j <= pos.z + 1; j++)
            {
                int soilId = map.GetBlockData(i, pos.y - 1, j).Id;
                float soilRate = 0f;
                if (Block.BlockSet[soilId] != null && BlockSet[soilId].CanSustainPlant(map, i, pos.y - 1, j, CardinalDirections.Top, this))
                {
                    soilRate = 1f;
                    if (Block.BlockSet[soilId].IsFertile(map, i, pos.y - 1, j))
                    {
                        soilRate = 3f;
                    }
                }
                if (i != pos.x || j != pos.z)
                {
                    soilRate /= 4f;
                }
                rate += soilRate;
            }
        }
        // Crowding halves the rate, so the 10 from the example becomes 5.
        if (hasNeighborDiagonal || (hasNeighborX && hasNeighborZ))
        {
            rate /= 2f;
        }
        return rate;
    }

    public void FertilizeStem(Map map, Vector3i pos)
    {
        // Adds 2 to 4 stages, because the integer maximum is exclusive, and caps the result at 7.
        // For example, stage 6 + 3 = 9 is clamped to 7.
        byte growth = (byte)(map.GetBlockData(pos.x, pos.y, pos.z).Data + Random.Range(2, 5));
        if (growth > 7)
        {
            growth = 7;
        }
        var bd = new BlockData(this, growth, 1, 1);
        map.SetBlockAndRecompute(bd, pos, true);
    }

    public override List<ItemStack> GetDropBlocks(byte blockMetaData)
    {
        var list = new List<ItemStack>();
        for (int i = 0; i < 3; i++)
        {
            // Each of three tries succeeds when a roll of 0–14 is at most the stage. Stage 0 gives
            // 1/15 per try and stage 7 gives 8/15.
            if (Random.Range(0, 15) <= blockMetaData)
            {
                // Fruit id 86 selects item 193, and any other fruit id selects item 194.
                list.Add(new ItemStack(_fruitId == 86 ? ItemSet.Instance[193] : ItemSet.Instance[194]));
            }
        }
        return list;
    }

    public override bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        // Placement requires clicking the top face of a block with id 60, the same id that
        // CanThisPlantGrowOnThisBlockId accepts.
        return base.CanBePlaced(map, side, hitPosition) && side == CardinalDirections.Top && map.GetBlock(hitPosition).Id == 60;
    }

    /// <summary>
    /// Returns -1 unless the stem is at stage 7 with a fruit beside it. It returns 0 for x-1, 1 for
    /// x+1, 2 for z-1 and 3 for z+1. The sides are checked in that order, so the first match wins.
    /// </summary>
    public int GetState(Map map, int x, int y, int z)
    {
        if (map.GetBlockData(x, y, z).Data >= 7)
        {
            return map.GetBlockData(x - 1, y, z).Id != (int) _fruitId ? map.GetBlockData(x + 1, y, z).Id != (int) _fruitId ? map.GetBlockData(x, y, z - 1).Id != (int) _fruitId ? map.GetBlockData(x, y, z + 1).Id != (int) _fruitId ? -1 : 3 : 2 : 1 : 0;
        }
        return -1;
    }

    public override bool Build(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData, Block block,
        CubeFace? onlyFace = null)
    {
        if (GetState(map, worldPos.x, worldPos.y, worldPos.z) == -1)
        {
            return base.Build(localPos, worldPos, map, mesh, onlyLight, blockData, block, onlyFace);
        }

        return base.Build(localPos, worldPos, map, mesh, onlyLight, blockData, block, onlyFace);
    }
}
