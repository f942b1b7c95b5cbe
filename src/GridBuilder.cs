/*
 * Builds a block made of four upright quads taken from the CrossBlock's own vertex sets, one per
 * face in Faces order. Each quad is shaded by a per-face factor scaled by the light of a
 * neighboring cell. Geometry is skipped when only light is needed, but colors are still appended
 * one per vertex, so a light-only pass yields the same color count as a full build.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridBuilder
{
    /// <summary>
    /// Shade per face, indexed by (int)face; with only four entries the face value must be 0..3.
    /// </summary>
    public static readonly byte[] BaseFaceLight = new byte[]
    {
        230, 
        230, 
        205, 
        205
    };

    private const byte BaseLight = 255;

    public static readonly CubeFace[] Faces = new[]
    {
        CubeFace.Front, 
        CubeFace.Back, 
        CubeFace.Right, 
        CubeFace.Left
    };

    /// <summary>
    /// Four 0.9 by 0.9 planes set 0.25 from the center, two facing along z and two along x.
    /// </summary>
    public static readonly Vector3[][] Vertices = new[]
    {
        new[]
        {
            new Vector3(-0.45f, -0.45f, 0.25f), 
            new Vector3(-0.45f, 0.45f, 0.25f), 
            new Vector3(0.45f, 0.45f, 0.25f), 
            new Vector3(0.45f, -0.45f, 0.25f), 
        }, 
        new[]
        {
            new Vector3(0.45f, -0.45f, -0.25f), 
            new Vector3(0.45f, 0.45f, -0.25f), 
            new Vector3(-0.45f, 0.45f, -0.25f), 
            new Vector3(-0.45f, -0.45f, -0.25f), 
        }, 
        new[]
        {
            new Vector3(0.25f, -0.45f, 0.45f), 
            new Vector3(0.25f, 0.45f, 0.45f), 
            new Vector3(0.25f, 0.45f, -0.45f), 
            new Vector3(0.25f, -0.45f, -0.45f), 
        }, 
        new[]
        {
            new Vector3(-0.25f, -0.45f, -0.45f), 
            new Vector3(-0.25f, 0.45f, -0.45f), 
            new Vector3(-0.25f, 0.45f, 0.45f), 
            new Vector3(-0.25f, -0.45f, 0.45f), 
        }
    };

    public static bool BuildGrid(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData, CrossBlock block, CubeFace? onlyFace = null)
    {
        // Quad i uses vertices[i] with Faces[i], so the block's vertex sets must follow the Front,
        // Back, Right, Left order.
        Vector3[][] vertices = block.Vertices;
        for (var i = 0; i < 4; i++)
        {
            CubeFace face = GridBuilder.Faces[i];
            if (!onlyLight)
            {
                BuildFace(face, block, localPos, mesh, vertices[i], blockData.Data);
            }

            Vector3i alphaCoords = worldPos + block.GetAlphaCoords(face);
            GridBuilder.BuildFaceLight(map, face, alphaCoords, mesh, vertices[i].Length);
        }
        return true;
    }

    private static void BuildFace(CubeFace face, CrossBlock block, Vector3 position, MeshData mesh, Vector3[] vertices, byte metaData = 0)
    {
        List<int> indices = mesh.GetIndices(block.AtlasId);
        Rect faceRect = block.GetFace(metaData);
        BuildUtils.AddFaceIndices(mesh.vertices.Count, indices);
        BuildUtils.AddVertices(mesh.vertices, vertices, position);
        BuildUtils.AddFaceUV(faceRect, mesh.uv);
    }

    protected static int BuildFaceLight(Map map, CubeFace face, Vector3i alphaCoord, MeshData mesh, int vertexCount = 4)
    {
        int lightLevel = 15;
        // Full level 15 is used without a lookup only when there is no sun offset and the cell is
        // sunlit.
        if (SunLightController.CurrentLightLevelOffset != 0 || !LightComputer.IsSunLight(alphaCoord))
        {
            BlockData blockData = map.GetBlockData(alphaCoord);
            // A cell with zero sky light gets level 0 whatever its block light; otherwise the
            // level is at least 1, e.g. sky 10, offset -4, block 3 gives max(1, 6, 3) = 6.
            lightLevel = ((blockData.SkyLight != 0) ? Mathf.Max(new int[]
            {
                1, 
                blockData.SkyLight + SunLightController.CurrentLightLevelOffset, 
                blockData.BlockLight
            }) : 0);
        }

        // For a face with shade 230 at level 15 this is 230 times LightCoef[15], truncated to a
        // byte.
        byte lightByte = (byte)(BaseFaceLight[(int)face] * LightComputer.LightCoef[lightLevel]);
        Color32 color = new Color32(lightByte, lightByte, lightByte, 255);
        // vertexCount comes from the caller's vertex set, so the color list stays the same length
        // as the vertex list.
        for (var i = 0; i < vertexCount; i++)
        {
            mesh.colors.Add(color);
        }

        return lightLevel;
    }
}
