/*
 * Shared steps of the mesh builders: two triangles per four-corner face, corners moved by the
 * block's position, and the four UVs of an atlas tile in the corner order of
 * CubicBlockBuilder.SimpleCubeVertices (bottom-left, top-left, top-right, bottom-right).
 */
using System.Collections.Generic;
using UnityEngine;

public static class BuildUtils
{
    /// <summary>
    /// baseVertex is the vertex count before the face's corners are added.
    /// </summary>
    public static void AddFaceIndices(int baseVertex, List<int> indices)
    {
        indices.Add(baseVertex + 2);
        indices.Add(baseVertex + 1);
        indices.Add(baseVertex);
        indices.Add(baseVertex + 3);
        indices.Add(baseVertex + 2);
        indices.Add(baseVertex);
    }

    public static void AddIndices(List<int> indices, int[] faceIndices, int baseVertex)
    {
        for (var i = 0; i < faceIndices.Length; i++)
        {
            indices.Add(faceIndices[i] + baseVertex);
        }
    }

    public static void AddVertices(List<Vector3> vertices, Vector3[] faceVertices, Vector3 offset)
    {
        for (var i = 0; i < faceVertices.Length; i++)
        {
            vertices.Add(faceVertices[i] + offset);
        }
    }

    public static void AddFaceUV(Rect rect, List<Vector2> uv)
    {
        uv.Add(new Vector2(rect.xMin, rect.yMin));
        uv.Add(new Vector2(rect.xMin, rect.yMax));
        uv.Add(new Vector2(rect.xMax, rect.yMax));
        uv.Add(new Vector2(rect.xMax, rect.yMin));
    }

    public static void AddFaceUV(List<Vector2> faceUv, List<Vector2> uv)
    {
        uv.AddRange(faceUv);
    }
}
