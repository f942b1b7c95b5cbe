using System;
using System.Collections.Generic;

/// <summary>
/// Box of chunklet positions around a centre; Min and Max are both inclusive. Y is kept inside
/// the chunklet column of a chunk (0 to Map.MaxChunkletY - 1).
/// </summary>
public struct ChunkletsBounds3i
{
    public Vector3i Min;
    public Vector3i Max;

    public ChunkletsBounds3i(Vector3i center, int radius)
    {
        Min = new Vector3i(center.x - radius, Math.Max(center.y - radius, 0), center.z - radius);
        Max = new Vector3i(center.x + radius, Math.Min(center.y + radius, Map.MaxChunkletY - 1), center.z + radius);
    }

    public bool Contains(Vector3i position)
    {
        return position.x >= Min.x && position.x <= Max.x &&
               position.y >= Min.y && position.y <= Max.y &&
               position.z >= Min.z && position.z <= Max.z;
    }

    /// <summary>
    /// Clears the list and fills it with every chunklet of the bounds.
    /// </summary>
    public void GetVectorsIntoList(ref List<Vector3i> list)
    {
        list.Clear();
        for (int x = Min.x; x <= Max.x; x++)
        {
            for (int z = Min.z; z <= Max.z; z++)
            {
                for (int y = Min.y; y <= Max.y; y++)
                {
                    list.Add(new Vector3i(x, y, z));
                }
            }
        }
    }

    /// <summary>
    /// Clears the list and fills it with the chunklets of these bounds that are not in the other.
    /// </summary>
    public void Substract(ChunkletsBounds3i other, ref List<Vector3i> list)
    {
        list.Clear();
        for (int x = Min.x; x <= Max.x; x++)
        {
            for (int z = Min.z; z <= Max.z; z++)
            {
                for (int y = Min.y; y <= Max.y; y++)
                {
                    var position = new Vector3i(x, y, z);
                    if (!other.Contains(position))
                    {
                        list.Add(position);
                    }
                }
            }
        }
    }
}
