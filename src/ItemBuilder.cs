/*
 * Turns an item's flat texture rectangle into a thin solid: a front and a back quad cover the
 * whole picture, and one narrow strip per texel row and column forms the edges from the picture's
 * colors. All quads go to submesh 0 in a 1 by 1 by Thickness box that AddVertexWithUV recenters on
 * the origin. Every vertex then gets white, and the mesh is rotated and finally moved by the
 * offset.
 */
using System.Collections.Generic;
using UnityEngine;

internal class ItemBuilder
{
    private const float Thickness = 0.0625f; // 1/16 of 1
    /// <summary>
    /// Width and Height turn the rectangle's 0..1 size into a texel count, e.g. a rectangle 0.03125
    /// wide gives 16 columns.
    /// </summary>
    private const int Width = 512;
    private const int Height = 512;

    public static MeshData BuildItem(Item item)
    {
        return BuildItem(item, Vector3.zero, Vector3.zero);
    }

    public static MeshData BuildItem(Item item, Vector3 offset, Vector3 rotation)
    {
        // Built with new rather than MeshData.Create, so the result does not come from the pool.
        MeshData meshData = new MeshData();
        Rect faceRect = item.GetFace();
        float left = faceRect.xMin;
        float right = faceRect.xMax;
        // Here top holds yMin and bottom holds yMax; the loops below use them by these names.
        float top = faceRect.yMin;
        float bottom = faceRect.yMax;
        List<Vector2> uvCoords = new List<Vector2>();
        float widthInPixels = Width * (right - left);
        float heightInPixels = Height * (bottom - top);

        // One strip per texel row. Because the bound is a float, a count such as 15.5 still runs
        // 16 times, and an empty rectangle gives no strips.
        for (int index = 0; index < heightInPixels; ++index)
        {
            float f = index / heightInPixels;
            // All four UVs of a strip share one v value, so the strip shows a single texel row
            // stretched across its depth.
            uvCoords.Add(new Vector2(right, bottom + (top - bottom) * f - 9.765625E-4f));
            uvCoords.Add(new Vector2(left, bottom + (top - bottom) * f - 9.765625E-4f));
            uvCoords.Add(new Vector2(left, bottom + (top - bottom) * f - 9.765625E-4f));
            uvCoords.Add(new Vector2(right, bottom + (top - bottom) * f - 9.765625E-4f));
            // This is the upper edge of row f, at y = f + 1/heightInPixels; the next loop builds
            // the lower edge at y = f with the opposite winding, so the two strips face opposite
            // ways.
            AddVertexWithUV(meshData, new Vector3[]
            {
                new Vector3(0f, f + 1f / heightInPixels, 0f),
                new Vector3(1f, f + 1f / heightInPixels, 0f),
                new Vector3(1f, f + 1f / heightInPixels, -Thickness),
                new Vector3(0f, f + 1f / heightInPixels, -Thickness)
            }, uvCoords);
            uvCoords.Clear();
        }

        for (int index = 0; index < heightInPixels; ++index)
        {
            float f = index / heightInPixels;
            uvCoords.Add(new Vector2(left, bottom + (top - bottom) * f - 9.765625E-4f));
            uvCoords.Add(new Vector2(right, bottom + (top - bottom) * f - 9.765625E-4f));
            uvCoords.Add(new Vector2(right, bottom + (top - bottom) * f - 9.765625E-4f));
            uvCoords.Add(new Vector2(left, bottom + (top - bottom) * f - 9.765625E-4f));
            AddVertexWithUV(meshData, new Vector3[]
            {
                new Vector3(1f, f, 0f),
                new Vector3(0.0f, f, 0.0f),
                new Vector3(0.0f, f, -Thickness),
                new Vector3(1f, f, -Thickness)
            }, uvCoords);
            uvCoords.Clear();
        }

        // Columns work the same way: these strips sit at x = f + 1/widthInPixels and the next
        // loop's at x = f, each with one constant u.
        for (int index = 0; index < widthInPixels; ++index)
        {
            float f = index / widthInPixels;
            uvCoords.Add(new Vector2(right + (left - right) * f - 9.765625E-4f, top));
            uvCoords.Add(new Vector2(right + (left - right) * f - 9.765625E-4f, top));
            uvCoords.Add(new Vector2(right + (left - right) * f - 9.765625E-4f, bottom));
            uvCoords.Add(new Vector2(right + (left - right) * f - 9.765625E-4f, bottom));
            AddVertexWithUV(meshData, new Vector3[]
            {
                new Vector3(f + 1f / widthInPixels, 1f, -Thickness),
                new Vector3(f + 1f / widthInPixels, 1f, 0.0f),
                new Vector3(f + 1f / widthInPixels, 0.0f, 0.0f),
                new Vector3(f + 1f / widthInPixels, 0.0f, -Thickness)
            }, uvCoords);
            uvCoords.Clear();
        }

        for (int index = 0; index < widthInPixels; ++index)
        {
            float f = index / widthInPixels;
            uvCoords.Add(new Vector2(right + (left - right) * f - 9.765625E-4f, bottom));
            uvCoords.Add(new Vector2(right + (left - right) * f - 9.765625E-4f, bottom));
            uvCoords.Add(new Vector2(right + (left - right) * f - 9.765625E-4f, top));
            uvCoords.Add(new Vector2(right + (left - right) * f - 9.765625E-4f, top));
            AddVertexWithUV(meshData, new Vector3[]
            {
                new Vector3(f, 0.0f, -Thickness),
                new Vector3(f, 0.0f, 0.0f),
                new Vector3(f, 1f, 0.0f),
                new Vector3(f, 1f, -Thickness)
            }, uvCoords);
            uvCoords.Clear();
        }

        // Back face at z = -Thickness; it uses the same u for each x as the front face below,
        // wound the opposite way.
        AddVertexWithUV(meshData, new Vector3[]
        {
            new Vector3(0f, 1f, -Thickness),
            new Vector3(1f, 1f, -Thickness),
            new Vector3(1f, 0f, -Thickness),
            new Vector3(0f, 0f, -Thickness)
        }, new List<Vector2>()
        {
            new Vector2(right, top),
            new Vector2(left, top),
            new Vector2(left, bottom),
            new Vector2(right, bottom)
        });
        uvCoords.Clear();
        AddVertexWithUV(meshData, new Vector3[]
        {
            new Vector3(0f, 0f, 0f),
            new Vector3(1f, 0f, 0f),
            new Vector3(1f, 1f, 0f),
            new Vector3(0f, 1f, 0f)
        }, new List<Vector2>()
        {
            new Vector2(right, bottom),
            new Vector2(left, bottom),
            new Vector2(left, top),
            new Vector2(right, top)
        });
        uvCoords.Clear();
        // Colors come last, so one white entry is added for every vertex built above.
        BuildSimpleFaceLight(meshData);
        // Rotation is applied before the offset, so the item turns about its own center.
        meshData.Rotate(Quaternion.Euler(rotation));
        meshData.Translate(offset);
        return meshData;
    }

    private static void AddVertexWithUV(MeshData meshData, Vector3[] vertices, List<Vector2> uvCoord)
    {
        List<int> indices = meshData.GetIndices(0);
        for (int index = 0; index < vertices.Length; ++index)
        {
            // Shifts the 0..1 box so x and y run -0.5..0.5 and z runs 0.03125..-0.03125; the
            // caller's array is changed in place.
            vertices[index] += new Vector3(-0.5f, -0.5f, 0.03125f);
        }

        BuildUtils.AddFaceIndices(meshData.vertices.Count, indices);
        BuildUtils.AddVertices(meshData.vertices, vertices, Vector3.zero);
        BuildUtils.AddFaceUV(uvCoord, meshData.uv);
    }

    protected static void BuildSimpleFaceLight(MeshData mesh)
    {
        Color32 white = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
        for (int index = 0; index < mesh.vertices.Count; ++index)
        {
            mesh.colors.Add(white);
        }
    }
}
