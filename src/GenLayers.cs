/// <summary>
/// Builds a repeatable grid of biome ids from a chain of layers, each asking its parent for a
/// larger or coarser area and transforming it. InitAllBiomeGenerators wires the chain.
/// InitWorldGenSeed must then run on the last layer before GetInts, since it seeds every parent
/// first. Before drawing numbers, layers call InitChunkSeed with world cell coordinates, so a cell
/// gets the same result whatever area is requested. NextInt then steps a per-layer state, so the
/// order of draws within a cell changes the outcome.
/// </summary>
public abstract class GenLayer
{
    private const int BiomeSize = 6;

    protected GenLayer Parent;
    private long _worldGenSeed;
    private long _chunkSeed;
    protected long BaseSeed;

    public abstract int[] GetInts(int areaX, int areaY, int areaWidth, int areaHeight);

    protected GenLayer(long seed)
    {
        BaseSeed = seed;
        // Mixes the seed into itself three times with a multiply-add step, so layers built with
        // nearby seeds such as 1000 and 1001 diverge.
        BaseSeed *= BaseSeed * 6364136223846793005L + 1442695040888963407L;
        BaseSeed += seed;
        BaseSeed *= BaseSeed * 6364136223846793005L + 1442695040888963407L;
        BaseSeed += seed;
        BaseSeed *= BaseSeed * 6364136223846793005L + 1442695040888963407L;
        BaseSeed += seed;
    }

    public static GenLayer InitAllBiomeGenerators(long seed)
    {
        GenLayer layer = new GenLayerIsland(1L);
        GenLayerBiome biomeLayer = new GenLayerBiome(200L, layer);
        // Eight zooms follow the biome layer, so each biome cell widens to 256 by 256 output
        // cells; the island-adding layer sits after the third zoom.
        GenLayer genLayerZoom = GenLayerZoom.magnify(1000L, biomeLayer, 2);

        for (int i = 0; i < BiomeSize; ++i)
        {
            genLayerZoom = new GenLayerZoom(1000 + i, genLayerZoom);

            if (i == 0)
            {
                genLayerZoom = new GenLayerAddIsland(3L, genLayerZoom);
            }
        }
        genLayerZoom.InitWorldGenSeed(seed);

        return genLayerZoom;
    }

    public void InitWorldGenSeed(long seed)
    {
        _worldGenSeed = seed;

        // Parents are seeded before this layer mixes in its own base seed, so one call on the top
        // layer seeds the whole chain.
        if (Parent != null)
        {
            Parent.InitWorldGenSeed(seed);
        }

        _worldGenSeed *= _worldGenSeed * 6364136223846793005L + 1442695040888963407L;
        _worldGenSeed += BaseSeed;
        _worldGenSeed *= _worldGenSeed * 6364136223846793005L + 1442695040888963407L;
        _worldGenSeed += BaseSeed;
        _worldGenSeed *= _worldGenSeed * 6364136223846793005L + 1442695040888963407L;
        _worldGenSeed += BaseSeed;
    }

    public void InitChunkSeed(long x, long z)
    {
        _chunkSeed = _worldGenSeed;
        _chunkSeed *= _chunkSeed * 6364136223846793005L + 1442695040888963407L;
        _chunkSeed += x;
        _chunkSeed *= _chunkSeed * 6364136223846793005L + 1442695040888963407L;
        _chunkSeed += z;
        _chunkSeed *= _chunkSeed * 6364136223846793005L + 1442695040888963407L;
        _chunkSeed += x;
        _chunkSeed *= _chunkSeed * 6364136223846793005L + 1442695040888963407L;
        _chunkSeed += z;
    }

    protected int NextInt(int x)
    {
        // C# % keeps the sign of the dividend, so a negative remainder is shifted into 0..x-1,
        // e.g. -3 % 10 becomes 7; the state then advances for the next draw.
        int value = (int)((_chunkSeed >> 24) % x);
        if (value < 0)
        {
            value += x;
        }
        _chunkSeed *= _chunkSeed * 6364136223846793005L + 1442695040888963407L;
        _chunkSeed += _worldGenSeed;

        return value;
    }

    protected int SelectRandom(int[] array)
    {
        return array[NextInt(array.Length)];
    }

    protected virtual int SelectModeOrRandom(int x, int y, int z, int k)
    {
        // Returns a value held by three or four inputs, else one held by exactly two while the
        // other two differ, else a random pick; e.g. (3,3,5,7) gives 3, while (1,1,2,2) is random.
        return y == z && z == k ? y : (x == y && x == z ? x : (x == y && x == k ? x : (x == z && x == k ? x : (x == y && z != k ? x : (x == z && y != k ? x : (x == k && y != z ? x : (y == z && x != k ? y : (y == k && x != z ? y : (z == k && x != y ? z : SelectRandom(new[] { x, y, z, k }))))))))));
    }
}

class GenLayerAddIsland : GenLayer
{
    public GenLayerAddIsland(long seed, GenLayer parent)
        : base(seed)
    {
        Parent = parent;
    }

    public override int[] GetInts(int areaX, int areaY, int areaWidth, int areaHeight)
    {
        // Reads one extra cell on every side so each output cell has its four diagonal neighbours,
        // found at offsets 0 and 2 in the parent grid.
        int parentX = areaX - 1;
        int parentY = areaY - 1;
        int parentWidth = areaWidth + 2;
        int parentHeight = areaHeight + 2;
        int[] parentInts = Parent.GetInts(parentX, parentY, parentWidth, parentHeight);
        int[] result = new int[areaWidth * areaHeight];

        for (int y = 0; y < areaHeight; ++y)
        {
            for (int x = 0; x < areaWidth; ++x)
            {
                int topLeft = parentInts[x + 0 + (y + 0) * parentWidth];
                int topRight = parentInts[x + 2 + (y + 0) * parentWidth];
                int bottomLeft = parentInts[x + 0 + (y + 2) * parentWidth];
                int bottomRight = parentInts[x + 2 + (y + 2) * parentWidth];
                int center = parentInts[x + 1 + (y + 1) * parentWidth];
                InitChunkSeed(x + areaX, y + areaY);

                if (center == 0 && (topLeft != 0 || topRight != 0 || bottomLeft != 0 || bottomRight != 0))
                {
                    // count advances only for non-zero neighbours, so the k-th one replaces the
                    // choice with chance 1/k; with two such neighbours, NextInt(1) always takes
                    // the first and the second wins half the time.
                    int count = 1;
                    int chosen = 1;

                    if (topLeft != 0 && NextInt(count++) == 0)
                    {
                        chosen = topLeft;
                    }

                    if (topRight != 0 && NextInt(count++) == 0)
                    {
                        chosen = topRight;
                    }

                    if (bottomLeft != 0 && NextInt(count++) == 0)
                    {
                        chosen = bottomLeft;
                    }

                    if (bottomRight != 0 && NextInt(count++) == 0)
                    {
                        chosen = bottomRight;
                    }

                    // A zero cell next to non-zero ones takes the chosen value one time in three;
                    // otherwise it stays 0 unless the chosen value is 4.
                    if (NextInt(3) == 0)
                    {
                        result[x + y * areaWidth] = chosen;
                    }
                    else if (chosen == 4)
                    {
                        result[x + y * areaWidth] = 4;
                    }
                    else
                    {
                        result[x + y * areaWidth] = 0;
                    }
                }
                else if (center > 0 && (topLeft == 0 || topRight == 0 || bottomLeft == 0 || bottomRight == 0))
                {
                    // A non-zero cell with a zero diagonal is cleared one time in five, except
                    // value 4, which is kept.
                    if (NextInt(5) == 0)
                    {
                        if (center == 4)
                        {
                            result[x + y * areaWidth] = 4;
                        }
                        else
                        {
                            result[x + y * areaWidth] = 0;
                        }
                    }
                    else
                    {
                        result[x + y * areaWidth] = center;
                    }
                }
                else
                {
                    result[x + y * areaWidth] = center;
                }
            }
        }

        return result;
    }
}

public class GenLayerBiome :GenLayer
{
    private readonly BiomeGenBase[] _biomes = new[] { BiomeGenBase.Savana, BiomeGenBase.Plains, BiomeGenBase.Desert, BiomeGenBase.Forest, BiomeGenBase.Taiga };

    public GenLayerBiome(long seed, GenLayer parent)
        : base(seed)
    {
        Parent = parent;
    }

    public override int[] GetInts(int areaX, int areaY, int areaWidth, int areaHeight)
    {
        int[] result = new int[areaWidth * areaHeight];

        for (int y = 0; y < areaHeight; ++y)
        {
            for (int x = 0; x < areaWidth; ++x)
            {
                InitChunkSeed(x + areaX, y + areaY);
                result[x + y * areaWidth] = _biomes[NextInt(_biomes.Length)].BiomeId;
            }
        }
        return result;
    }
}

public class GenLayerIsland : GenLayer
{
    public GenLayerIsland(long seed)
        : base(seed)
    {
    }

    public override int[] GetInts(int areaX, int areaY, int areaWidth, int areaHeight)
    {
        int[] result = new int[areaWidth * areaHeight];

        for (int y = 0; y < areaHeight; ++y)
        {
            for (int x = 0; x < areaWidth; ++x)
            {
                InitChunkSeed(areaX + x, areaY + y);
                result[x + y * areaWidth] = NextInt(10) == 0 ? 1 : 0;
            }
        }

        // Forces the world origin to 1 whenever it lies in the area; e.g. areaX -3, areaY -2 and
        // width 8 give index 3 + 16 = 19, column 3 of row 2.
        if (areaX > -areaWidth && areaX <= 0 && areaY > -areaHeight && areaY <= 0)
        {
            result[-areaX + -areaY * areaWidth] = 1;
        }

        return result;
    }
}

public class GenLayerZoom : GenLayer
{
    public GenLayerZoom(long seed, GenLayer parent) : base(seed)
    {
        Parent = parent;
    }

    public override int[] GetInts(int areaX, int areaY, int areaWidth, int areaHeight)
    {
        // Arithmetic shifts floor negatives, e.g. -3 >> 1 is -2; the two extra parent cells give
        // every cell a right and lower neighbour to blend with.
        int parentX = areaX >> 1;
        int parentY = areaY >> 1;
        int parentWidth = (areaWidth >> 1) + 2;
        int parentHeight = (areaHeight >> 1) + 2;
        int[] temp = Parent.GetInts(parentX, parentY, parentWidth, parentHeight);
        // Each parent cell except the last row and column becomes a 2x2 block.
        int zoomedWidth = (parentWidth - 1) << 1;
        int zoomedHeight = (parentHeight - 1) << 1;
        int[] temp1 = new int[zoomedWidth * zoomedHeight];

        for (int z = 0; z < (parentHeight - 1); ++z)
        {
            int x = (z << 1) * zoomedWidth;
            int column = 0;
            int top = temp[column + (z + 0) * parentWidth];
            int bottom = temp[column + (z + 1) * parentWidth];

            for (; column < (parentWidth - 1); ++column)
            {
                // + binds tighter than <<, so this seeds with the doubled world coordinates of the
                // parent cell.
                InitChunkSeed(column + parentX << 1, z + parentY << 1);
                int nextTop = temp[(column + 1) + (z + 0) * parentWidth];
                int nextBottom = temp[(column + 1) + (z + 1) * parentWidth];
                // Top-left copies the parent value. The cell below picks between top and bottom,
                // the right cell between top and its right neighbour, and the diagonal takes the
                // mode of all four; x++ steps one column after each pair.
                temp1[x + 0] = top;
                temp1[x++ + zoomedWidth] = SelectRandom(new[] { top, bottom });
                temp1[x + 0] = SelectRandom(new[] { top, nextTop });
                temp1[x++ + zoomedWidth] = SelectModeOrRandom(top, nextTop, bottom, nextBottom);
                top = nextTop;
                bottom = nextBottom;
            }
        }

        int[] result = new int[areaWidth * areaHeight];

        for (int b = 0; b < areaHeight; ++b)
        {
            // areaX & 1 and areaY & 1 skip a column or row when the origin is odd; e.g. areaX 5
            // gives parentX 2, so the grid starts at 4 and copying begins one cell in, at 5.
            System.Array.Copy(temp1, (b + (areaY & 1)) * zoomedWidth + (areaX & 1), result, b * areaWidth, areaWidth);
        }

        return result;
    }

    public static GenLayer magnify(long seed, GenLayer layer, int magnifyCount)
    {
        GenLayer result = layer;

        // Stacked zooms get seeds seed, seed + 1 and so on, and each doubles the resolution.
        for (int i = 0; i < magnifyCount; ++i)
        {
            result = new GenLayerZoom(seed + i, result);
        }

        return result;
    }
}
