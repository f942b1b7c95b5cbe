/*
 * Places one tree into a block array when the given spot passes a placement test. Decorate stores
 * the arrays it receives in fields and checks the spot. If it passes, it builds a trunk and then a
 * sphere of leaves, raising the stored column heights whenever blocks go above them. Every array
 * access uses the index z + y*16 + x*2048, so the private helpers only work after Decorate has set
 * the fields.
 */
using System;

public class StandardTreeDecorator : IDecorator
{
    private const int TreeBorderPlace = 4;
    private readonly Block _leaves;
    private readonly Block _trunk;
    /// <summary>
    /// Reassigned on every Decorate call and read by all the private helpers.
    /// </summary>
    private BlockData[] _blocks;
    private byte[][] _heights;
    private byte[][] _biomes;

    public StandardTreeDecorator()
    {
        _leaves = BlockSet.Instance[18];
        _trunk = BlockSet.Instance[17];
    }

    public void Decorate(BlockData[] blocks, byte[][] heights, byte[][] biomes, System.Random random, int blockX, int blockY, int blockZ)
    {
        _blocks = blocks;
        _heights = heights;
        _biomes = biomes;

        if (IsAValidLocationForDecoration(blockX, blockY, blockZ))
        {
            CreateDecorationAt(blockX, blockY, blockZ, random);
        }
    }

    private bool IsAValidLocationForDecoration(int blockX, int blockY, int blockZ)
    {
        // With blockX and blockZ in 4..11, the clearance box (±2) and the widest leaf sphere
        // (radius 4) stay in 0..15; e.g. 11 + 4 gives 15. The cap of 107 keeps the tallest tree,
        // 107 + 10 + 4, at 121.
        if (blockY >= 108 || blockX < TreeBorderPlace || blockZ < TreeBorderPlace || blockX >= 12 || blockZ >= 12 || blockY < 2)
        {
            return false;
        }

        var blockdown = GetBlock(blockX, blockY - 1, blockZ);
        // The tree stands only on a non-air block that equals the top block of the biome stored
        // for this column.
        if (blockdown.Id == 0 || blockdown.Id != BiomeGenBase.BiomeList[_biomes[blockX][blockZ]].TopBlock.Id)
        {
            return false;
        }

        // Scans a 5x5 area from one to seven blocks above the base; only air, leaves or trunk may
        // be there, so trees can crowd each other but not grow into terrain.
        for (int z = blockZ - TreeBorderPlace / 2; z <= blockZ + TreeBorderPlace / 2; z++)
        {
            for (int x = blockX - TreeBorderPlace / 2; x <= blockX + TreeBorderPlace / 2; x++)
            {
                for (int y = blockY + 1; y < blockY + 8; y++)
                {
                    var block = GetBlock(x, y, z);
                    if (!block.IsEmpty && block.Block != _leaves && block.Block != _trunk)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    private void CreateDecorationAt(int blockX, int blockY, int blockZ, System.Random random)
    {
        // Next(6, 11) gives 6..10; the trunk loop is inclusive, so a height of 6 writes 7 trunk
        // blocks.
        int treeHigh = random.Next(6, 11);
        Vector3i localPosition = Chunk.ToLocalPosition(blockX, 0, blockZ);
        int heightBase = _heights[localPosition.x][localPosition.z];
        int blockYPosition = localPosition.x << 11;

        for (int y = blockY; y <= blockY + treeHigh; y++)
        {
            _blocks[localPosition.z + (y << 4) + blockYPosition] = new BlockData(_trunk, (byte)0, 1, 1) { SkyLight = 1, BlockLight = 1};
        }

        // The column height becomes one above the trunk top, e.g. base 60 and height 8 give 69,
        // but only when that raises it.
        if (blockY + treeHigh >= heightBase)
        {
            _heights[localPosition.x][localPosition.z] = (byte)(blockY + treeHigh + 1);
        }

        // Leaves centre on the trunk top with radius 3 or 4 and only fill air, so the trunk column
        // stays intact.
        CreateSphereAt(blockX, blockY + treeHigh, blockZ, random.Next(3, 5));
    }

    private void CreateSphereAt(int blockX, int blockY, int blockZ, int radius)
    {
        int maxRadius = radius * radius;
        Vector3i location = new Vector3i(blockX, blockY, blockZ);
        for (int x = blockX - radius; x <= blockX + radius; x++)
        {
            int xPos = x << 11;
            for (int z = blockZ - radius; z <= blockZ + radius; z++)
            {
                Vector3i localPosition = Chunk.ToLocalPosition(x, 0, z);
                int maxHeightPosition = _heights[localPosition.x][localPosition.z];
                for (int y = blockY - radius; y <= blockY + radius; y++)
                {
                    int yPos = y << 4;
                    if ((Vector3i.DistanceSquared(location, new Vector3i(x, y, z)) <= maxRadius) && 
                        _blocks[z + yPos + xPos].IsEmpty)
                    {
                        var data = new BlockData(_leaves, (byte)0, 1, 1) {SkyLight = 1, BlockLight = 1};
                        xPos = localPosition.x << 11;
                        _blocks[localPosition.z + yPos + xPos] = data;
                        // When a leaf lands at or above the recorded column height, the cells from
                        // the old height up to just below the leaf lose sky light, and the height
                        // moves to one above the leaf.
                        if (y >= maxHeightPosition)
                        {
                            for (int i = maxHeightPosition; i < y; i++)
                            {
                                _blocks[localPosition.z + (i << 4) + xPos].SkyLight = 0;
                            }
                            _heights[localPosition.x][localPosition.z] = (byte) (y + 1);
                        }
                    }
                }
            }
        }
    }

    private BlockData GetBlock(int x, int y, int z)
    {
        // z moves by 1, y by 16 and x by 2048 in the flat array.
        return _blocks[z + (y << 4) + (x << 11)];
    }

    public override string ToString()
    {
        return "Standard Tree";
    }
}
