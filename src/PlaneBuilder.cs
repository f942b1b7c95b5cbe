/*
 * Appends one unit quad at z = 0, centered on the origin, to submesh 0 with the given UV
 * rectangle.
 */
using UnityEngine;

public class PlaneBuilder
{
    private static Vector3[] vertices = new Vector3[]
    {
        new Vector3(-0.5f,-0.5f, 0.0f),
        new Vector3(-0.5f, 0.5f, 0.0f),
        new Vector3( 0.5f, 0.5f, 0.0f),
        new Vector3( 0.5f,-0.5f, 0.0f)
    };

    /// <summary>
    /// Two triangles, then the same two wound the other way, so the quad is visible from both
    /// sides.
    /// </summary>
    private static int[] indices = new int[]
    {
        2, 1, 0,
        3, 2, 0,
        0, 2, 3,
        0, 1, 2
    };

    public static void BuildPlane(Rect uvRect, MeshData mesh)
    {
        BuildUtils.AddIndices(mesh.GetIndices(0), indices, mesh.vertices.Count);
        BuildUtils.AddVertices(mesh.vertices, vertices, Vector3.zero);
        BuildUtils.AddFaceUV(uvRect, mesh.uv);
    }
}
