/*
 * Growing crop block: metadata 0 to 7 is the growth stage, and GetStateIndex turns it into an
 * index into the Size, CenterOffset and Textures arrays, which set collision shape, offset and
 * face texture. Random ticks advance the stage when light and chance allow, with odds set by the
 * soil beneath and nearby crops. Subclasses override the virtual array properties to get fewer
 * stages. Drops depend on the final stage, and placement needs farmland.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

public class CropsBlock : FlowerBlock
{
    private readonly Vector3[] _size =
    {
        new Vector3(0.9f, 0.15f, 0.9f),
        new Vector3(0.9f, 0.2f, 0.9f),
        new Vector3(0.9f, 0.4f, 0.9f),
        new Vector3(0.9f, 0.5f, 0.9f),
        new Vector3(0.9f, 0.7f, 0.9f),
        new Vector3(0.9f, 0.88f, 0.9f),
        new Vector3(0.9f, 0.9f, 0.9f),
        new Vector3(0.9f, 0.98f, 0.9f)
    };
    private readonly Vector3[] _centerOffset =
    {
        new Vector3(0, -0.4375f, 0),
        new Vector3(0, -0.4f, 0),
        new Vector3(0, -0.3f, 0),
        new Vector3(0, -0.25f, 0),
        new Vector3(0, -0.15f, 0), 
        new Vector3(0, -0.06f, 0),
        new Vector3(0, -0.05f, 0),
        new Vector3(0, -0.01f, 0)
    };
    private readonly Rect[] _textures = new Rect[8];

    public CropsBlock(byte id) : base(id)
    {
        NeedsRandomTicks = true;
        Transparent = true;
    }

    protected virtual Vector3[] CenterOffset
    {
        get { return _centerOffset; }
    }

    protected virtual Vector3[] Size
    {
        get { return _size; }
    }

    protected virtual Rect[] Textures
    {
        get { return _textures; }
    }

    /// <summary>
    /// With eight textures the metadata is the index. Otherwise four stages are assumed: 0–1 give
    /// 0, 2–3 give 1, 4–6 give 2 (6 is lowered to 5 before the shift), and 7 or more give 3.
    /// </summary>
    public virtual int GetStateIndex(byte metaData)
    {
        if (Textures.Length == 8)
        {
            return metaData;
        }

        if (metaData < 7)
        {
            if (metaData == 6)
            {
                metaData = 5;
            }

            return metaData >> 1;
        }

        return 3;
    }

    public override Vector3 GetSize(BlockData blockData)
    {
        return Size[GetStateIndex(blockData.Data)];
    }

    public override Vector3 GetCenterOffset(BlockData blockData)
    {
        return CenterOffset[GetStateIndex(blockData.Data)];
    }

    protected override Vector3[][] InitVertices()
    {
        return GridBuilder.Vertices;
    }

    public override void SetFaces(params byte[] tc)
    {
        base.SetFaces(tc);

        // Textures resolves through the virtual property, so a subclass array is filled here too,
        // from atlas row 5, one column per stage starting at 8.
        for (int i = 0; i < Textures.Length; i++)
        {
            Textures[i] = ConvertCoords(Atlas, (short)(8 + i), (short)5);
        }
    }

    public override Rect GetFace(byte metaData)
    {
        return Textures[GetStateIndex(metaData)];
    }

    public override List<ItemStack> GetDropBlocks(byte blockMetaData)
    {
        List<ItemStack> list = new List<ItemStack> { new ItemStack(IdDropped(blockMetaData), 1) };

        // Only at stage 7, and with a 2 in 3 chance (Random.Range(0, 3) gives 1 or 2), one or two
        // extra seeds are added.
        if (blockMetaData == 7 && Random.Range(0, 3) > 0)
        {
            list.Add(new ItemStack(BlockSet.Seeds, (byte)Random.Range(1, 3)));
        }

        return list;
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return blockMetaData != 7 ? BlockSet.Seeds : BlockSet.Wheat;
    }

    public override bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        // Needs a click on the top face of a farmland block.
        return base.CanBePlaced(map, side, hitPosition) && side == CardinalDirections.Top && map.GetBlock(hitPosition).Id == BlockSet.FARMLAND_ID;
    }

    public override void UpdateTick(Map map, Vector3i pos)
    {
        // Effective light is the larger of adjusted sky light and block light, at least 1; below 9
        // nothing grows, and otherwise only 1 tick in 25 continues.
        int light = Mathf.Max(1, map.GetBlockData(pos).SkyLight + SunLightController.CurrentLightLevelOffset, map.GetBlockData(pos).BlockLight);

        if (light < 9 || Random.Range(0, 25) != 0)
        {
            return;
        }
        BlockData blockData = map.GetBlockData(pos);
        byte data = blockData.Data;

		if (data < 7)
		{
			float growRate = GetGrowRate(map, pos);

			// Higher rates give better odds: a rate of 4 gives (int)(25 / 4) + 1 = 7, a 1 in 7
			// chance to advance one stage; stage 7 is final.
			if (Random.Range(0, (int)(25f / growRate) + 1) == 0)
			{
				blockData.SetData((byte)(data + 1));

				map.SetBlockAndRecompute(blockData, pos, false);
			}
		}
    }

    /// <summary>
    /// Rate starts at 1. Each of the nine blocks under this crop and its neighbors adds 1 if it can
    /// sustain this plant, 3 if also fertile, with the eight off-center ones at a quarter. The rate
    /// halves when a same-id crop sits diagonally or on both axes. Example: fertile soil only under
    /// the crop gives 1 + 3 = 4; all nine fertile give 1 + 3 + 8 × 0.75 = 10.
    /// </summary>
    private float GetGrowRate(Map map, Vector3i pos)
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
        bool hasNeighborX = westId == Id || eastId == Id;
        bool hasNeighborZ = northId == Id || southId == Id;
        bool hasNeighborDiagonal = northWestId == Id || northEastId == Id || southEastId == Id || southWestId == Id;

        for (int x = pos.x - 1; x <= pos.x + 1; ++x)
        {
            for (int z = pos.z - 1; z <= pos.z + 1; ++z)
            {
                int blockId = map.GetBlockData(x, pos.y - 1, z).Id;
                float grow = 0.0f;
                Block block = BlockSet.Instance[blockId];

                if (block != null && block.CanSustainPlant(map, x, pos.y - 1, z, CardinalDirections.Top, this))
                {
                    grow = 1f;
                    if (block.IsFertile(map, x, pos.y - 1, z))
                        grow = 3f;
                }
                if (x != pos.x || z != pos.z)
                    grow /= 4f;
                rate += grow;
            }
        }
        if (hasNeighborDiagonal || hasNeighborX && hasNeighborZ)
            rate /= 2f;
        return rate;
    }

    public override bool CanThisPlantGrowOnThisBlockId(byte id)
    {
        return id == BlockSet.FARMLAND_ID;
    }

    /// <summary>
    /// Meshes through GridBuilder, passing the block from blockData cast to CrossBlock.
    /// </summary>
    public override bool Build(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight,  BlockData blockData, Block block, CubeFace? onlyFace = new CubeFace?())
    {

        return  GridBuilder.BuildGrid(localPos, worldPos, map, mesh, onlyLight, blockData, (CrossBlock)blockData.Block);
    }
}
