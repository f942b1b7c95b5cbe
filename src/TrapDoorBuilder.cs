/*
 * Meshes a trap door as a thin slab in the top 0.1875 of its cell, turned by its data byte: the
 * low two bits pick one of four sides and the value 4 stands it upright. BuildTrapDoor culls
 * hidden faces, adds geometry through BuildFace and takes each face's light from a neighbour
 * turned the same way, while BuildDoorTool builds every face of one fixed state with plain light.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrapDoorBuilder : CubicBlockBuilder
{
    /// <summary>
    /// Face quads appear in the order of the comments, with the slab spanning y 0.3125 to 0.5;
    /// BuildFace picks a row by the CubeFace value.
    /// </summary>
    private static readonly Vector3[][] Vertices = new Vector3[][]
    {
        new Vector3[]{ new Vector3(-0.5f, 0.3125f, 0.5f), new Vector3(-0.5f, 0.5f, 0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0.5f, 0.3125f, 0.5f) }, //Front
        new Vector3[]{ new Vector3(0.5f, 0.3125f, -0.5f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.3125f, -0.5f)}, //Back
        new Vector3[]{ new Vector3(0.5f, 0.3125f, 0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(0.5f, 0.3125f, -0.5f)}, //Right
        new Vector3[]{ new Vector3(-0.5f, 0.3125f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, 0.5f), new Vector3(-0.5f, 0.3125f, 0.5f)}, //Left
        new Vector3[]{ new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, 0.5f)}, //Top
        new Vector3[]{ new Vector3(-0.5f, 0.3125f, 0.5f), new Vector3(-0.5f, 0.3125f, -0.5f), new Vector3(0.5f, 0.3125f, -0.5f), new Vector3(0.5f, 0.3125f, 0.5f)}, //Bottom
    };

    public static bool BuildTrapDoor(
            Vector3i localPos,
            Vector3i worldPos,
            Map map,
            MeshData mesh,
            bool onlyLight,
            BlockData blockData,
            CubeFace? onlyFace = null)
    {
        TrapDoorBlock block = (TrapDoorBlock)blockData.Block;
        byte visibleFaces = block.GetVisibleFaces(blockData, worldPos, map);

        // Bit i of the mask stands for Faces[i]; an empty mask adds nothing and reports false.
        if (visibleFaces == 0)
        {
            return false; // Optimized block rendering
        }

        for (int i = 0; i < Faces.Length; i++)
        {
            if ((visibleFaces & (1 << i)) == 0)
            {
                continue; // Optimized faces rendering
            }

            CubeFace faceType = Faces[i];

            // With onlyLight set, only light values are appended for the face.
            if (!onlyLight)
            {
                BuildFace(faceType, block, (Vector3)localPos, mesh, blockData.Data);
            }

            bool isUp = (blockData.Data & 4) == 4;
            Vector3i faceOffset = Vector3i.Zero;

            // Side faces sample light from the cell their turned normal points at. For example,
            // data 6 gives side 2 and upright, so the direction turns 270 about Z, then 180 about
            // Y, before rounding to an offset; top and bottom keep the block's own cell.
            if (faceType != CubeFace.Bottom && faceType != CubeFace.Top) // Fix light on side faces
            {
                Vector3 face = (Vector3)Vector3i.Directions[i];
                int rotateX = isUp ? 270 : 0;
                int rotateY = 90 * (blockData.Data & 3);
                face = Quaternion.Euler(0, rotateY, rotateX) * face;
                faceOffset = new Vector3i(
                        Vector3i.RoundToInt(face.x),
                        Vector3i.RoundToInt(face.y),
                        Vector3i.RoundToInt(face.z));
            }

            Vector3i lightFacePos = worldPos + faceOffset;
            BuildFaceLight(map, faceType, lightFacePos, mesh, Vertices[i].Length);
        }

        return true;
    }


    public static MeshData BuildDoorTool(TrapDoorBlock block)
    {
        // Data 2 fixes side 2 lying flat; every face is built without culling, with four plain
        // light values each.
        MeshData mesh = new MeshData(2);

        for (int i = 0; i < Faces.Length; i++)
        {
            CubeFace faceType = Faces[i];
            BuildFace(faceType, block, Vector3.zero, mesh, 2);
            BuildSimpleFaceLight(faceType, mesh, 4);
        }

        return mesh;
    }

    private static void BuildFace(CubeFace face, TrapDoorBlock cube, Vector3 position, MeshData mesh, byte data)
    {
        List<int> indices = mesh.GetIndices(cube.AtlasId);
        Rect uv = cube.GetFace(face, CardinalDirections.None, data);
        int faceIndex = (int)face;
        bool isUp = (data & 4) == 4;
        Vector3 adw = Vector3.zero;
        int side = data & 3;
        int rotateX = 0;
        // rotateX is passed as the Z angle of Quaternion.Euler, which applies it before the Y
        // turn.
        int rotateY = -90 * side;

        // Standing the slab up moves it to the -x edge, so adw pushes it back: for side 0 the turn
        // puts x at -0.5 to -0.3125, and adding 0.8125 brings it to 0.3125 to 0.5.
        if (isUp)
        {
            rotateX = 90;

            switch (side)
            {
                case 0: adw = new Vector3(0.8125f, 0, 0); break;
                case 1: adw = new Vector3(0, 0, 0.8125f); break;
                case 2: adw = new Vector3(-0.8125f, 0, 0); break;
                case 3: adw = new Vector3(0, 0, -0.8125f); break;
            }
        }

        // The indices are based on the vertex count before the four new vertices are appended, so
        // they must be added first.
        BuildUtils.AddFaceIndices(mesh.vertices.Count, indices);
        Vector3[] vertices = new Vector3[4];
        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 vertex = Vertices[faceIndex][i];
            vertices[i] = Quaternion.Euler(0, rotateY, rotateX) * vertex + adw;
        }
        BuildUtils.AddVertices(mesh.vertices, vertices, position);
        BuildUtils.AddFaceUV(uv, mesh.uv);
    }
}
