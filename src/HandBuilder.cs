/*
 * Builds a standalone mesh of a box 0.5 wide, 2 tall and 0.5 deep, tilted by a fixed rotation and
 * textured from the region of a 64 by 64 texture picked by the skin setting. BuildHand first calls
 * SetFace, which fills six static rectangles from the TexCoords table and the skin offset.
 * BuildFace then reads them back through GetFace while emitting each quad into submesh 0. Colors
 * are added only after all six quads, one call per quad in the same order, so they line up with
 * the vertices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class HandBuilder : CubicBlockBuilder
{
    /// <summary>
    /// The six face rectangles are shared static state, valid only after SetFace has run; BuildHand
    /// refreshes them on every call, so a changed skin is picked up.
    /// </summary>
    private static Rect _forward = new Rect(0, 0, 0, 0);
    private static Rect _back = new Rect(0, 0, 0, 0);
    private static Rect _right = new Rect(0, 0, 0, 0);
    private static Rect _left = new Rect(0, 0, 0, 0);
    private static Rect _up = new Rect(0, 0, 0, 0);
    private static Rect _down = new Rect(0, 0, 0, 0);

    private static readonly Vector3[][] Vertices = new[]
    {
        new[] {new Vector3(-0.25f, -1, 0.25f), new Vector3(-0.25f, 1, 0.25f), new Vector3(0.25f, 1, 0.25f), new Vector3(0.25f, -1, 0.25f)}, 
        new[] {new Vector3(0.25f, -1, -0.25f), new Vector3(0.25f, 1, -0.25f), new Vector3(-0.25f, 1, -0.25f), new Vector3(-0.25f, -1, -0.25f)}, 
        new[] {new Vector3(0.25f, -1, 0.25f), new Vector3(0.25f, 1, 0.25f), new Vector3(0.25f, 1, -0.25f), new Vector3(0.25f, -1, -0.25f)}, 
        new[] {new Vector3(-0.25f, -1, -0.25f), new Vector3(-0.25f, 1, -0.25f), new Vector3(-0.25f, 1, 0.25f), new Vector3(-0.25f, -1, 0.25f)}, 
        new[] {new Vector3(0.25f, 1, -0.25f), new Vector3(0.25f, 1, 0.25f), new Vector3(-0.25f, 1, 0.25f), new Vector3(-0.25f, 1, -0.25f)}, 
        new[] {new Vector3(-0.25f, -1, -0.25f), new Vector3(-0.25f, -1, 0.25f), new Vector3(0.25f, -1, 0.25f), new Vector3(0.25f, -1, -0.25f)}
    };

    /// <summary>
    /// Texture cell pairs (x, y), one pair per face value: face f reads entries 2f and 2f+1, so
    /// value 0 gives (13, 5).
    /// </summary>
    private static readonly byte[] TexCoords = new byte[]
    {
        13, 
        5, 
        10, 
        5, 
        11, 
        5, 
        12, 
        5, 
        11, 
        4, 
        12, 
        4
    };

    public static MeshData BuildHand()
    {
        // Must run first, because BuildFace reads the rectangles this fills.
        SetFace();
        MeshData cubeMesh = MeshData.Create();
        for (var i = 0; i < 6; i++)
        {
            CubeFace face = CubicBlockBuilder.Faces[i];
            BuildFace(face, cubeMesh, Vector3.zero);
        }

        // The face argument is not the quad's own face: quads 0, 2 and 3 pass Top and quads 1, 4
        // and 5 pass Front.
        CubicBlockBuilder.BuildSimpleFaceLight(CubeFace.Top, cubeMesh, HandBuilder.Vertices[0].Length);
        CubicBlockBuilder.BuildSimpleFaceLight(CubeFace.Front, cubeMesh, HandBuilder.Vertices[1].Length);
        CubicBlockBuilder.BuildSimpleFaceLight(CubeFace.Top, cubeMesh, HandBuilder.Vertices[2].Length);
        CubicBlockBuilder.BuildSimpleFaceLight(CubeFace.Top, cubeMesh, HandBuilder.Vertices[3].Length);
        CubicBlockBuilder.BuildSimpleFaceLight(CubeFace.Front, cubeMesh, HandBuilder.Vertices[4].Length);
        CubicBlockBuilder.BuildSimpleFaceLight(CubeFace.Front, cubeMesh, HandBuilder.Vertices[5].Length);

        return cubeMesh;
    }

    private static void BuildFace(CubeFace face, MeshData mesh, Vector3 position)
    {
        List<int> indices = mesh.GetIndices(0);
        // The index base is taken before this quad's vertices are added.
        BuildUtils.AddFaceIndices(mesh.vertices.Count, indices);

        var faceRect = GetFace(face);
        int index = (int)face;
        var vertices = new Vector3[4];
        // Every quad gets the same fixed tilt about the box center; position is added afterwards
        // by AddVertices.
        Quaternion rotation = Quaternion.Euler(26.3F, 342, 146);
        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 vertex = Vertices[index][i];
            vertices[i] = rotation * vertex;
        }

        BuildUtils.AddVertices(mesh.vertices, vertices, position);
        BuildUtils.AddFaceUV(faceRect, mesh.uv);
    }

    private static void SetFace()
    {
        Vector2 offset = GetOffset(OptionsStorage.Skin);
        // Relies on the enum values being 0..5, since each value serves as both the TexCoords
        // index and the switch case.
        foreach (int cubeFace in Enum.GetValues(typeof(CubeFace)))
        {
            // Side faces span 1 by 3 texture units; cases 4 and 5 replace this with a 1 by 1
            // rectangle.
            var faceRect = ConvertCoords(HandBuilder.TexCoords[cubeFace * 2], HandBuilder.TexCoords[cubeFace * 2 + 1], offset, 1f, 3f);
            switch (cubeFace)
            {
                case 0:
                    _forward = faceRect;
                    break;
                case 1:
                    _back = faceRect;
                    break;
                case 2:
                    _right = faceRect;
                    break;
                case 3:
                    _left = faceRect;
                    break;
                case 4:
                    faceRect = ConvertCoords(HandBuilder.TexCoords[cubeFace * 2], HandBuilder.TexCoords[cubeFace * 2 + 1], offset, 1f, 1f);
                    _up = faceRect;
                    break;
                case 5:
                    faceRect = ConvertCoords(HandBuilder.TexCoords[cubeFace * 2], HandBuilder.TexCoords[cubeFace * 2 + 1], offset, 1f, 1f);
                    _down = faceRect;
                    break;
            }
        }
    }

    private static Vector2 GetOffset(int skinID)
    {
        // Skins are laid out four per row: skin 6 gives row 1, column 2, hence offset (32, 8).
        int row = skinID / 4;
        int column = skinID - row * 4;
        return new Vector2((float)(column * 16), (float)(row * 8));
    }

    private static Rect GetFace(CubeFace face)
    {
        switch (face)
        {
            case CubeFace.Front:
                return _forward;
            case CubeFace.Back:
                return _back;
            case CubeFace.Right:
                return _right;
            case CubeFace.Left:
                return _left;
            case CubeFace.Top:
                return _up;
            case CubeFace.Bottom:
                return _down;
        }

        // Any other face value gets an empty rectangle.
        return new Rect(0, 0, 0, 0);
    }

    private static Rect ConvertCoords(short x, short y, Vector2 offset, float scaleX = 1f, float scaleY = 1f)
    {
        // Worked example: skin 6 and face value 0 give the pixel rectangle (45, 13, 1, 3), which
        // NGUIMath converts to coordinates relative to a 64 by 64 texture.
        return NGUIMath.ConvertToTexCoords(new Rect(x + offset.x, y + offset.y, scaleX, scaleY), 64, 64);
    }
}
