/*
 * Builds the mesh for a fence block: a thin central post plus a pair of horizontal rails toward
 * each horizontal neighbor the block connects to. BuildFence drives the work, and BuildFaces
 * filters the block's visible-face mask and picks post or rail mode. BuildFace then rotates and
 * shifts a corner column template into place, appends quad geometry unless only light is
 * requested, and always appends the face's light colors. Because colors are appended even when
 * geometry is skipped, a light-only pass has to walk the same faces in the same order as the full
 * build.
 */
using System;
using UnityEngine;

public class FenceBuilder : CubicBlockBuilder
{
    /// <summary>
    /// Six quads, one per face, of a 0.125 by 0.125 column one unit tall that sits in a block
    /// corner (x 0.375..0.5, z -0.5..-0.375). BuildFace shifts it by (-0.4375, 0, 0.4375) to center
    /// the post, so x 0.375..0.5 becomes -0.0625..0.0625.
    /// </summary>
    private static readonly Vector3[][] Vertices = new[]
    {
         new[] {new Vector3(0.375f, -0.500f, -0.375f), new Vector3(0.375f, 0.500f, -0.375f), new Vector3(0.500f, 0.500f, -0.375f), new Vector3(0.500f, -0.500f, -0.375f)}, new[] {new Vector3(0.500f, -0.500f, -0.500f), new Vector3(0.500f, 0.500f, -0.500f), new Vector3(0.375f, 0.500f, -0.500f), new Vector3(0.375f, -0.500f, -0.500f)}, new[] {new Vector3(0.500f, -0.500f, -0.375f), new Vector3(0.500f, 0.500f, -0.375f), new Vector3(0.500f, 0.500f, -0.500f), new Vector3(0.500f, -0.500f, -0.500f)}, new[] {new Vector3(0.375f, -0.500f, -0.500f), new Vector3(0.375f, 0.500f, -0.500f), new Vector3(0.375f, 0.500f, -0.375f), new Vector3(0.375f, -0.500f, -0.375f)}, new[] {new Vector3(0.500f, 0.500f, -0.500f), new Vector3(0.500f, 0.500f, -0.375f), new Vector3(0.375f, 0.500f, -0.375f), new Vector3(0.375f, 0.500f, -0.500f)}, new[] {new Vector3(0.375f, -0.500f, -0.500f), new Vector3(0.375f, -0.500f, -0.375f), new Vector3(0.500f, -0.500f, -0.375f), new Vector3(0.500f, -0.500f, -0.500f)}
    };

    /// <summary>
    /// The same corner column cut to y -0.5..-0.0625, a length of 0.4375; it is rotated onto its
    /// side to form one rail reaching from near the block center to one edge.
    /// </summary>
    private static readonly Vector3[][] VerticesHalfBlock = new[]
    {
        new[] {new Vector3(0.375f, -0.500f, -0.375f), new Vector3(0.375f, -0.0625f, -0.375f), new Vector3(0.500f, -0.0625f, -0.375f), new Vector3(0.500f, -0.500f, -0.375f)}, new[] {new Vector3(0.500f, -0.500f, -0.500f), new Vector3(0.500f, -0.0625f, -0.500f), new Vector3(0.375f, -0.0625f, -0.500f), new Vector3(0.375f, -0.500f, -0.500f)}, new[] {new Vector3(0.500f, -0.500f, -0.375f), new Vector3(0.500f, -0.0625f, -0.375f), new Vector3(0.500f, -0.0625f, -0.500f), new Vector3(0.500f, -0.500f, -0.500f)}, new[] {new Vector3(0.375f, -0.500f, -0.500f), new Vector3(0.375f, -0.0625f, -0.500f), new Vector3(0.375f, -0.0625f, -0.375f), new Vector3(0.375f, -0.500f, -0.375f)}, new[] {new Vector3(0.500f, -0.0625f, -0.500f), new Vector3(0.500f, -0.0625f, -0.375f), new Vector3(0.375f, -0.0625f, -0.375f), new Vector3(0.375f, -0.0625f, -0.500f)}, new[] {new Vector3(0.375f, -0.500f, -0.500f), new Vector3(0.375f, -0.500f, -0.375f), new Vector3(0.500f, -0.500f, -0.375f), new Vector3(0.500f, -0.500f, -0.500f)}
    };

    public static bool BuildFence(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData, CubeFace? onlyFace = null)
    {
        FenceBlock block = (FenceBlock)blockData.Block;
        BuildFaces(localPos, worldPos, map, mesh, onlyLight, blockData);
        // Only the first four directions are tested, and each index i is passed on as the rail
        // side, so Vector3i.Directions[i] and the switch cases in BuildFace must stay in the same
        // order.
        for (var i = 0; i < 4; i++)
        {
            if (block.CheckNeighborBlocks(map, worldPos, Vector3i.Directions[i]))
            {
                BuildFaces(localPos, worldPos, map, mesh, onlyLight, blockData, false, i);
            }

        }

        return true;
    }

    private static void BuildFaces(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData, bool vertical = true, int side = 0)
    {
        FenceBlock block = (FenceBlock)blockData.Block;
        // Bit i of the mask stands for CubicBlockBuilder.Faces[i]; the same mask filters both post
        // and rail faces.
        byte visibleFaces = block.GetVisibleFaces(blockData, worldPos, map);
        for (int i = 0; i < 6; i++)
        {
            if ((visibleFaces & 1 << i) == 0)
            {
                continue;
            }

            CubeFace canvasFace = CubicBlockBuilder.Faces[i];
            if (vertical)
            {
                BuildFace(blockData, map, worldPos, canvasFace, onlyLight, localPos, mesh);
            }
            else if (canvasFace != CubeFace.Top && canvasFace != CubeFace.Bottom)
            {
                // Top and Bottom of the rail template are its end caps, which the rotation turns
                // to face along the rail, so only the four long sides are built.
                BuildFace(blockData, map, worldPos, canvasFace, onlyLight, localPos, mesh, false, side);
                // Each connected side gets two rails: offset 0 ends up at y 0.25..0.375 and -0.375
                // at y -0.125..0 after BuildFace's shifts.
                BuildFace(blockData, map, worldPos, canvasFace, onlyLight, localPos, mesh, false, side, -0.375f);
            }
        }
    }

    private static void BuildFace(BlockData blockData, Map map, Vector3i worldPos, CubeFace face, bool onlyLight, Vector3 position, MeshData mesh, bool vertical = true, int side = 0, float offsetPositionY = 0)
    {
        FenceBlock block = (FenceBlock)blockData.Block;
        Rect faceRect = block.GetFace(face, CardinalDirections.None, blockData.Data);
        var indices = mesh.GetIndices(block.AtlasId);
        Vector3 eulerLocal = Vector3.zero;
        // Base vertical shift for rails: -0.125 with offsetPositionY 0, and -0.5 for the lower
        // rail's -0.375.
        float offsetGUIsPosY = -0.125f + offsetPositionY;
        int index = (int)face;
        int eulerX = 0, eulerZ = 0;
        if (!onlyLight)
        {
            if (!vertical)
            {
                // Worked example for side 0: Euler(90,0,0) maps (x,y,z) to (x,-z,y), so the
                // template becomes x 0.375..0.5, y 0.375..0.5, z -0.5..-0.0625. Adding (-0.4375,
                // -0.125, 0.5625) gives x -0.0625..0.0625, y 0.25..0.375, z 0.0625..0.5. Sides 1
                // to 3 produce rails reaching toward z -0.5, x +0.5 and x -0.5 instead.
                switch (side)
                {
                    case 0:
                        eulerX = 90;
                        eulerLocal = new Vector3(-0.4375f, offsetGUIsPosY, 0.5625f);
                        break;
                    case 1:
                        eulerX = 90;
                        eulerLocal = new Vector3(-0.4375f, offsetGUIsPosY, 0);
                        break;
                    case 2:
                        eulerZ = 90;
                        eulerLocal = new Vector3(0, offsetGUIsPosY, 0.4375f);
                        break;
                    case 3:
                        eulerZ = 90;
                        eulerLocal = new Vector3(-0.5625f, offsetGUIsPosY, 0.4375f);
                        break;
                }
            }
            else
            {
                eulerLocal = new Vector3(-0.4375f, 0, 0.4375f);
            }

            Vector3[] faceVertices = new Vector3[4];
            for (var i = 0; i < faceVertices.Length; i++)
            {
                Vector3 vertex = vertical ? Vertices[index][i] : VerticesHalfBlock[index][i];
                // Rotation is applied before the offset, so the template turns about its own
                // origin and is then moved into place.
                faceVertices[i] = Quaternion.Euler(eulerX, 0, eulerZ) * vertex + eulerLocal;
            }

            // Indices are added before the vertices so they are based on the vertex count before
            // this quad.
            BuildUtils.AddFaceIndices(mesh.vertices.Count, indices);
            BuildUtils.AddVertices(mesh.vertices, faceVertices, position);
            BuildUtils.AddFaceUV(faceRect, mesh.uv);
        }

        // The light cell is the neighbor the face looks toward; for rails the direction is rotated
        // with the geometry and rounded back to whole steps, e.g. Euler(90,0,0) turns (0,0,1) into
        // (0,-1,0).
        Vector3i worldDirection = Vector3i.Directions[index];
        if (!vertical)
        {
            Vector3 dir = Quaternion.Euler(eulerX, 0, eulerZ) * worldDirection;
            worldDirection = new Vector3i(Vector3i.RoundToInt(dir.x), Vector3i.RoundToInt(dir.y), Vector3i.RoundToInt(dir.z));
        }

        // When that neighbor is one the fence connects to, light is read from the fence's own cell
        // instead.
        if (block.CheckNeighborBlocks(map, worldPos, worldDirection))
        {
            worldDirection = Vector3i.Zero;
        }

        Vector3i alphaCoords = worldPos + worldDirection;
        BuildFaceLight(map, face, alphaCoords, mesh);
    }
}
