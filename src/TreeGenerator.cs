/*
 * Grows a tree on a map. It finds the top non-empty block in a column, spreads leaves outward from
 * six blocks above it, then writes an eight-block trunk that overwrites the leaves in its own
 * column.
 */
using UnityEngine;

public class TreeGenerator
{
    private readonly Block _leaves;
    private readonly Map _map;
    private readonly Block _trunkTree;

    public TreeGenerator(Map map)
    {
        _map = map;
        var blockset = map.GetBlockSet();
        _trunkTree = blockset["Wood"];
        _leaves = blockset["Leaves"];
    }

    public void Generate(int x, int z)
    {
        int maxy = GetMaxY(x, z);
        Generate(x, maxy + 6, z, 0);

        for (int y = 0; y < 8; y++)
        {
            _map.SetBlock(new BlockData(_trunkTree, (byte)0, 1, 1), x, maxy + y, z);
        }
    }

    void Generate(int x, int y, int z, int deep)
    {
        // Recursion stops after seven levels, so leaves reach at most six steps from the start
        // cell; a filled cell ends its branch because only empty cells recurse.
        if (deep > 6) return;
        deep++;
        if (_map.GetBlockData(x, y, z).IsEmpty)
        {
            _map.SetBlock(new BlockData(_leaves, (byte) 0, 1, 1), x, y, z);
            Generate(x-1, y, z, deep);
            Generate(x + 1, y, z, deep);
            Generate(x, y-1, z, deep);
            Generate(x, y+1, z, deep);
            Generate(x, y, z-1, deep);
            Generate(x, y, z+1, deep);
        }
    }

    int GetMaxY(int x, int z)
    {
        // Returns 0 when the whole scanned column is empty.
        for (int y = 128; y >= 0; y--)
        {
            if (!_map.GetBlockData(x, y, z).IsEmpty)
                return y;
        }
        return 0;
    }
}
