/*
 * Builds bed meshes from six quads that form a slab lower than a full block. BuildBed takes the
 * visible-face mask from the block and, for each visible face, adds geometry (unless onlyLight is
 * set) plus lighting from the neighbour in that face's direction. BuildBedTool builds two halves
 * side by side with simple light. BuildFace turns the shared corner table about Y by the low two
 * data bits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BedBuilder : CubicBlockBuilder {
    /// <summary>
    /// One four-corner quad per face slot. The top sits at y = 6.25/100 = 0.0625 instead of 0.5,
    /// and the last quad lies at y = -5/16 = -0.3125 rather than at the block bottom of -0.5.
    /// </summary>
    static readonly Vector3[][] Vertices =
    { new[]
    {
    new Vector3(-0.5F, -0.5F, 0.5F),
    new Vector3(-0.5F, 6.25F / 100, 0.5F),
    new Vector3(0.5F, 6.25F / 100, 0.5F),
    new Vector3(0.5F, -0.5F, 0.5F)
    },
    new[]
    {
    new Vector3(0.5F, -0.5F, -0.5F),
    new Vector3(0.5F, 6.25F / 100, -0.5F),
    new Vector3(-0.5F, 6.25F / 100, -0.5F),
    new Vector3(-0.5F, -0.5F, -0.5F)
    },
    new[]
    {
    new Vector3(0.5F, -0.5F, -0.5F),
    new Vector3(0.5F, 6.25F / 100, -0.5F),
    new Vector3(0.5F, 6.25F / 100, 0.5F),
    new Vector3(0.5F, -0.5F, 0.5F)
    },
    new[]
    {
    new Vector3(-0.5F, -0.5F, -0.5F),
    new Vector3(-0.5F, 6.25F / 100, -0.5F),
    new Vector3(-0.5F, 6.25F / 100, 0.5F),
    new Vector3(-0.5F, -0.5F, 0.5F)
    },
    new[]
    {
    new Vector3(-0.5F, 6.25F / 100, -0.5F),
    new Vector3(0.5F, 6.25F / 100, -0.5F),
    new Vector3(0.5F, 6.25F / 100, 0.5F),
    new Vector3(-0.5F, 6.25F / 100, 0.5F)
    },
    new[]
    {
    new Vector3(0.5F, -5.0F/16.0F, -0.5F),
    new Vector3(-0.5F, -5.0F / 16.0F, -0.5F),
    new Vector3(-0.5F, -5.0F / 16.0F, 0.5F),
    new Vector3(0.5F, -5.0F / 16.0F, 0.5F)
    }
    };

    public static bool BuildBed(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData block, CubeFace? onlyFace = null)
    {
        var cubeBed = (BedBlock)block.Block;

        byte visibleFaces = cubeBed.GetVisibleFaces(block, worldPos, map, onlyFace);

        if (visibleFaces == 0)
            return false;

        for (int i = 0; i < 6; i++)
        {
            if ((visibleFaces & (1 << i)) != 0)
            {
                CubeFace face = Faces[i];
                if (!onlyLight)
                    BuildFace(face, cubeBed, localPos, mesh, block.Data);

                Vector3 direction = Vector3i.Directions[i];
                // The low two data bits give a quarter-turn count of 0 to 3, and the neighbour
                // direction turns by -90° per step; data 1 turns (1,0,0) to about (0,0,1), and
                // rounding to ints removes the rotation's float error.
                int direction1 = block.Data & 3;
                direction = Quaternion.Euler(0, -90 * direction1, 0) * direction;
                var neighborPos = new Vector3i(Vector3i.RoundToInt(direction.x), Vector3i.RoundToInt(direction.y), Vector3i.RoundToInt(direction.z));
                Vector3i neighbor = worldPos + neighborPos;

                // Light is built for every visible face, whether or not geometry was added in this
                // pass.
                BuildFaceLight(map, face, neighbor, mesh, Vertices[i].Length);
            }
        }

        return true;
    }

    public static MeshData BuildBedTool(BedBlock block)
    {
        var mesh = new MeshData(2);
        for (int i = 0; i < 6; i++)
        {
            var face = Faces[i];
            // The two halves use data 2 and 10, whose low bits are both 2, so both turn 180°. The
            // second half is offset one unit along Vector3.forward, and the higher bits (0 vs 8)
            // reach only GetFace for the UV.
            BuildFace(face, block, Vector3.zero, mesh, 2);
            BuildSimpleFaceLight(face, mesh, Vertices[i].Length);
            BuildFace(face, block, Vector3.forward, mesh, 10);
            BuildSimpleFaceLight(face, mesh, Vertices[i].Length);
        }

        return mesh;
    }

    static void BuildFace(CubeFace face, BedBlock cube, Vector3 position, MeshData mesh, byte data)
    {
        List<int> indices = mesh.GetIndices(cube.AtlasId);
        Rect UV = cube.GetFace(face, CardinalDirections.None, data);
        var _face = (int)face;
        int dataRotation = data & 3;
        // Indices are added first, based on the current vertex count, so they point at the four
        // vertices appended below.
        BuildUtils.AddFaceIndices(mesh.vertices.Count, indices);
        var vertices = new Vector3[4];

        for (int i = 0; i < vertices.Length; i++)
        {
            var vertex = Vertices[_face][i];
            // Rotates each corner by 90° per quarter-turn about Y; with data 1, (0.5, y, 0.5)
            // becomes (0.5, y, -0.5).
            vertices[i] = Quaternion.Euler(0, 90 * dataRotation, 0) * vertex;
        }

        BuildUtils.AddVertices(mesh.vertices, vertices, position);
        BuildUtils.AddFaceUV(UV, mesh.uv);
    }
}
