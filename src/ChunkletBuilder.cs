/*
 * Turns one 16×16×16 section of a chunk into mesh data. Each visible block builds its own faces
 * into a shared MeshData, and the result goes to a callback. Build covers the whole section and
 * can add light colors only. BuildSide redoes one outer layer into a mesh the caller supplies,
 * building only the face on that side. Both return MeshData.Empty when the chunk position is
 * invalid, the section is hidden or it is not near the player. Both clear a flag bit on any block
 * that yields no face.
 */
using System;
using static Assets.Scripts.Tools.Tools;
using UnityEngine;

public class ChunkletBuilder
{

    public static readonly Timer ChunkletBuildTimer = new Timer();

    /// <summary>
    /// Walks z, then y, then x over all 4096 cells. X and z are chunk-local, but y is offset by the
    /// section's world bottom because the chunk spans the full height. With onlyLight set, the
    /// block builders skip geometry and append only vertex colors. The callback may be null.
    /// </summary>
    public static void Build(Chunklet chunklet, Action<MeshData> callback, bool onlyLight = false)
    {
        var map = Chunklet.Map;
        if (!map.IsCorrectChunkPosition((Vector2i)chunklet.Position) || !chunklet.IsVisible || !chunklet.NearPlayer)
        {
            callback?.Invoke(MeshData.Empty);
            return;
        }
        var chunk = map.GetChunk((Vector2i)chunklet.Position);
        // World Y of the section's local origin. Adding a local y gives the chunk-level y that
        // GetBlock and SetBlockLite expect.
        var chunkletWorldBottomY = Chunklet.ToWorldPosition(chunklet.Position, Vector3i.Zero).y;

        var chunkletMesh = MeshData.Create();
        for (var z = 0; z < 16; z++)
        {
            for (var y = 0; y < 16; y++)
            {
                for (var x = 0; x < 16; x++)
                {
                    var blockData = chunk.GetBlock(x, chunkletWorldBottomY + y, z);
                    if (!blockData.IsBlockVisible)
                        continue;
                    var block = blockData.Block;
                    var localPos = new Vector3i(x, y, z);
                    var worldPos = Chunklet.ToWorldPosition(chunklet.Position, localPos);
                    // Each block dispatches to its own builder. The builder appends to
                    // chunkletMesh and returns false when none of its faces is visible.
                    var built = block.Build(localPos.InvertXCoord(), worldPos, map, chunkletMesh, onlyLight, blockData, block);
                    if (built)
                        continue;

                    //Block is invisible
                    blockData.FacesMask &= unchecked((byte)~64);

                    // Stores the block back at the same coordinates with bit 64 of FacesMask
                    // cleared and its other bits unchanged.
                    chunk.SetBlockLite(blockData, x, chunkletWorldBottomY + y, z);
                }
            }
        }

        callback?.Invoke(chunkletMesh);
    }

    /// <summary>
    /// Appends to the given mesh instead of creating one, and visits only the 256 blocks of one
    /// outer layer: North is z = 15, South z = 0, West x = 15, East x = 0. The early exit hands
    /// over MeshData.Empty, not the passed mesh.
    /// </summary>
    public static void BuildSide(Chunklet chunklet, MeshData chunkletMesh, System.Action<MeshData> callback, CardinalDirections side)
    {
        var map = Chunklet.Map;
        if (!map.IsCorrectChunkPosition((Vector2i)chunklet.Position) || !chunklet.IsVisible || !chunklet.NearPlayer)
        {
            callback?.Invoke(MeshData.Empty);
            return;
        }
        var chunk = map.GetChunk((Vector2i)chunklet.Position);
        var chunkletWorldBottomY = Chunklet.ToWorldPosition(chunklet.Position, Vector3i.Zero).y;
        switch (side)
        {
            case CardinalDirections.North:
                var northBlockZ = 15;
                for (var y = 0; y < 16; y++)
                {
                    for (var x = 0; x < 16; x++)
                    {
                        BuildSideInternal(chunklet, chunkletMesh, side, chunk, x, chunkletWorldBottomY, y, northBlockZ, map);
                    }
                }
                break;
            case CardinalDirections.South:
                var southBlockZ = 0;
                for (var y = 0; y < 16; y++)
                {
                    for (var x = 0; x < 16; x++)
                    {
                        BuildSideInternal(chunklet, chunkletMesh, side, chunk, x, chunkletWorldBottomY, y, southBlockZ, map);
                    }
                }
                break;
            case CardinalDirections.West:
                var westBlockX = 15;
                for (var y = 0; y < 16; y++)
                {
                    for (var z = 0; z < 16; z++)
                    {
                        BuildSideInternal(chunklet, chunkletMesh, side, chunk, westBlockX, chunkletWorldBottomY, y, z, map);
                    }
                }
                break;
            case CardinalDirections.East:
                var eastBlockX = 0;
                for (var y = 0; y < 16; y++)
                {
                    for (var z = 0; z < 16; z++)
                    {
                        BuildSideInternal(chunklet, chunkletMesh, side, chunk, eastBlockX, chunkletWorldBottomY, y, z, map);
                    }
                }
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(side));
        }

        callback?.Invoke(chunkletMesh);
    }

    /// <summary>
    /// Same per-block step as the loop in Build, but never light-only, and limited to
    /// (CubeFace)side. The cast keeps the numeric value, so each direction must share its number
    /// with the matching CubeFace.
    /// </summary>
    private static void BuildSideInternal(Chunklet chunklet, MeshData chunkletMesh, CardinalDirections side, Chunk chunk, int x, int chunkletWorldBottomY, int y, int z, Map map)
    {
        var blockData = chunk.GetBlock(x, chunkletWorldBottomY + y, z);
        if (!blockData.IsBlockVisible)
            return;
        var block = blockData.Block;
        var localPos = new Vector3i(x, y, z);
        var worldPos = Chunklet.ToWorldPosition(chunklet.Position, localPos);
        var built = block.Build(localPos.InvertXCoord(), worldPos, map, chunkletMesh, false, blockData, block, (CubeFace)side);
        if (built)
            return;

        //Block is invisible
        blockData.FacesMask &= unchecked((byte)~64);

        chunk.SetBlockLite(blockData, x, chunkletWorldBottomY + y, z);
    }
}
