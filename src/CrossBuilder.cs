/*
 * Builds cross-shaped blocks (flowers, tall grass, torches): two quads along the cell's diagonals,
 * each with a face on either side so it shows from every direction. Like GridBuilder, whose light
 * sampling it shares, each face takes the block's whole atlas tile and is lit from the block's own
 * cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossBuilder : GridBuilder
{
    private const float HalfDiagonal = 0.45f;

    /// <summary>
    /// The four faces of the two diagonal quads, each listed with the face whose base brightness it
    /// takes: the first quad runs from (-x,-z) to (+x,+z), the second from (-x,+z) to (+x,-z).
    /// </summary>
    public static readonly Vector3[][] CrossVertices =
    {
        new[]
        {
            new Vector3(-HalfDiagonal, -0.5f, -HalfDiagonal),
            new Vector3(-HalfDiagonal, 0.5f, -HalfDiagonal),
            new Vector3(HalfDiagonal, 0.5f, HalfDiagonal),
            new Vector3(HalfDiagonal, -0.5f, HalfDiagonal),
        },
        new[]
        {
            new Vector3(HalfDiagonal, -0.5f, HalfDiagonal),
            new Vector3(HalfDiagonal, 0.5f, HalfDiagonal),
            new Vector3(-HalfDiagonal, 0.5f, -HalfDiagonal),
            new Vector3(-HalfDiagonal, -0.5f, -HalfDiagonal),
        },
        new[]
        {
            new Vector3(-HalfDiagonal, -0.5f, HalfDiagonal),
            new Vector3(-HalfDiagonal, 0.5f, HalfDiagonal),
            new Vector3(HalfDiagonal, 0.5f, -HalfDiagonal),
            new Vector3(HalfDiagonal, -0.5f, -HalfDiagonal),
        },
        new[]
        {
            new Vector3(HalfDiagonal, -0.5f, -HalfDiagonal),
            new Vector3(HalfDiagonal, 0.5f, -HalfDiagonal),
            new Vector3(-HalfDiagonal, 0.5f, HalfDiagonal),
            new Vector3(-HalfDiagonal, -0.5f, HalfDiagonal),
        }
    };

    /// <summary>
    /// Always visible, so it never reports the block as hidden. With onlyLight only the colours
    /// are added, as many as the geometry pass adds vertices.
    /// </summary>
    public static bool BuildCross(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData)
    {
        var block = (CrossBlock)blockData.Block;
        for (var i = 0; i < CrossVertices.Length; i++)
        {
            var face = Faces[i];
            if (!onlyLight)
            {
                BuildFace(block, (Vector3)localPos, mesh, CrossVertices[i], blockData.Data);
            }

            var alphaCoords = worldPos + block.GetAlphaCoords(face);
            BuildFaceLight(map, face, alphaCoords, mesh, CrossVertices[i].Length);
        }
        return true;
    }

    /// <summary>
    /// The hand and dropped-item mesh: the same quads at the origin with full brightness.
    /// </summary>
    public static MeshData BuildCrossTool(CrossBlock block)
    {
        var mesh = new MeshData(3);
        for (var i = 0; i < CrossVertices.Length; i++)
        {
            BuildFace(block, Vector3.zero, mesh, CrossVertices[i], 0);
            var light = new Color32(BaseFaceLight[i], BaseFaceLight[i], BaseFaceLight[i], 255);
            for (var j = 0; j < CrossVertices[i].Length; j++)
            {
                mesh.colors.Add(light);
            }
        }
        return mesh;
    }

    private static void BuildFace(CrossBlock block, Vector3 position, MeshData mesh, Vector3[] vertices, byte metaData)
    {
        List<int> indices = mesh.GetIndices(block.AtlasId);
        BuildUtils.AddFaceIndices(mesh.vertices.Count, indices);
        BuildUtils.AddVertices(mesh.vertices, vertices, position);
        BuildUtils.AddFaceUV(block.GetFace(metaData), mesh.uv);
    }
}
