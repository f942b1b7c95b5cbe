/*
 * Appends cube block faces to a MeshData. For each face a block reports visible, it adds indices,
 * corners and UVs, then one color per vertex shaded by the light of a neighboring cell. The
 * simple, directional and asymmetric variants differ in how the block's facing picks or rotates
 * geometry and which neighbor lights a face. Faces, the vertex tables and the visible-face bit
 * mask share one face order. Item meshes get fixed shading, and Bounds2Vertices turns a box into
 * the same six-face layout.
 */
using UnityEngine;

public class CubicBlockBuilder
{
    /// <summary>
    /// Brightness per face, indexed by the CubeFace value. Top is brightest, front and back a
    /// little darker, the rest darkest.
    /// </summary>
    public static readonly byte[] BaseFaceLight = { 230, 230, 205, 205, 255, 205 };

    public static readonly CubeFace[] Faces = { CubeFace.Front, CubeFace.Back, CubeFace.Right, CubeFace.Left, CubeFace.Top, CubeFace.Bottom };

    /// <summary>
    /// Corners of a unit cube centered on the block origin, four per face in Faces order. For
    /// example, Front lies at z = +0.5 and Top at y = +0.5.
    /// </summary>
    public static readonly Vector3[][] SimpleCubeVertices = {
        new[] { new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(-0.5f, 0.5f, 0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f) },
        new[] { new Vector3(0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f), new Vector3(-0.5f, -0.5f, -0.5f) },
        new[] { new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(0.5f, -0.5f, -0.5f) },
        new[] { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, 0.5f), new Vector3(-0.5f, -0.5f, 0.5f) },
        new[] { new Vector3(0.5f, 0.5f, -0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(-0.5f, 0.5f, 0.5f), new Vector3(-0.5f, 0.5f, -0.5f) },
        new[] { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, -0.5f) }
    };

    /// <summary>
    /// Same layout as SimpleCubeVertices but on a ±1 cube, so each corner can be scaled by a box's
    /// extents.
    /// </summary>
    public static readonly Vector3[][] VerticesTemplate = {
        new[] { new Vector3(-1, -1, 1), new Vector3(-1, 1, 1), new Vector3(1, 1, 1), new Vector3(1, -1, 1) },
        new[] { new Vector3(1, -1, -1), new Vector3(1, 1, -1), new Vector3(-1, 1, -1), new Vector3(-1, -1, -1) },
        new[] { new Vector3(1, -1, 1), new Vector3(1, 1, 1), new Vector3(1, 1, -1), new Vector3(1, -1, -1) },
        new[] { new Vector3(-1, -1, -1), new Vector3(-1, 1, -1), new Vector3(-1, 1, 1), new Vector3(-1, -1, 1) },
        new[] { new Vector3(1, 1, -1), new Vector3(1, 1, 1), new Vector3(-1, 1, 1), new Vector3(-1, 1, -1) },
        new[] { new Vector3(-1, -1, -1), new Vector3(-1, -1, 1), new Vector3(1, -1, 1), new Vector3(1, -1, -1) }
    };

    /// <summary>
    /// Bit i of the mask selects Faces[i] and vertices[i]. Returns false when nothing is visible so
    /// the chunk builder can flag the block. Colors are added even when onlyLight skips geometry,
    /// one per face vertex, so their count matches what the geometry pass appends.
    /// </summary>
    public static bool BuildSimpleCube(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData, Block block, CubeFace? onlyFace = null)
    {
        var vertices = block.Vertices;

        var visibleFaces = block.GetVisibleFaces(blockData, worldPos, map, onlyFace);
        if (visibleFaces == 0)
            return false;

        for (var i = 0; i < 6; i++)
        {
            if ((visibleFaces & 1 << i) == 0) continue;
            var face = Faces[i];
            if (!onlyLight)
                BuildFace(face, block, (Vector3)localPos, mesh, vertices[i], blockData.Data);
            var alphaCoords = worldPos + block.GetAlphaCoords(face);
            BuildFaceLight(map, face, alphaCoords, mesh, vertices[i].Length);
        }
        return true;
    }

    /// <summary>
    /// Texture comes from the unrotated face. The corners come from the slot TransformFace maps it
    /// to for the block's direction, and light is sampled beside that transformed face. Each face
    /// gets BuildFaceLight's default of four colors.
    /// </summary>
    public static bool BuildDirectionalCube(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData, Block block, CubeFace? onlyFace = null)
    {
        var direction = block.GetDirection(blockData.Data);
        var vertices = block.Vertices;


        var visibleFaces = block.GetVisibleFaces(blockData, worldPos, map, onlyFace);
        if (visibleFaces == 0)
            return false;

        for (var i = 0; i < 6; i++)
        {
            if ((visibleFaces & 1 << i) == 0) continue;
            var face = Faces[i];
            var faceT = block.TransformFace(face, direction);
            if (!onlyLight)
                BuildFace(face, block, (Vector3)localPos, mesh, vertices[(int)faceT], blockData.Data);
            var alphaCoords = worldPos + block.GetAlphaCoords(faceT);
            BuildFaceLight(map, faceT, alphaCoords, mesh);
        }

        return true;
    }

    /// <summary>
    /// Rotates the face corners about the block center instead of picking another slot. Lighting
    /// still follows the transformed face, as in the directional builder.
    /// </summary>
    public static bool BuildAsymmetricCube(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData, Block block, CubeFace? onlyFace = null)
    {
        var direction = block.GetDirection(blockData.Data);
        var vertices = block.Vertices;

        var visibleFaces = block.GetVisibleFaces(blockData, worldPos, map, onlyFace);
        if (visibleFaces == 0)
            return false;

        for (var i = 0; i < 6; i++)
        {
            if ((visibleFaces & 1 << i) == 0) continue;
            var face = Faces[i];
            if (!onlyLight)
            {
                // Vector3 is a struct, so Clone gives independent corners, and the rotation leaves
                // the block's shared vertex table untouched.
                var faceVertices = (Vector3[])vertices[i].Clone();
                if (direction != CardinalDirections.North)
                {
                    var rot = DirectionToRotation(direction);
                    for (var j = 0; j < faceVertices.Length; j++)
                    {
                        faceVertices[j] = rot * faceVertices[j];
                    }
                }
                BuildFace(face, block, (Vector3)localPos, mesh, faceVertices, blockData.Data);
            }
            var faceT = block.TransformFace(face, direction);
            var alphaCoords = worldPos + block.GetAlphaCoords(faceT);
            BuildFaceLight(map, faceT, alphaCoords, mesh);
        }

        return true;
    }

    /// <summary>
    /// Yaw about the vertical axis. North and any unlisted value get no rotation. For East, a 90°
    /// yaw maps (0, 0, 1) to (1, 0, 0).
    /// </summary>
    private static Quaternion DirectionToRotation(CardinalDirections direction)
    {
        switch (direction)
        {
            case CardinalDirections.East:
                return Quaternion.Euler(0, 90, 0);
            case CardinalDirections.West:
                return Quaternion.Euler(0, -90, 0);
            case CardinalDirections.South:
                return Quaternion.Euler(0, 180, 0);
        }
        return Quaternion.Euler(0, 0, 0);
    }

    /// <summary>
    /// Builds all six faces at the origin with no visibility test or map lookup. Each face is
    /// shaded only by its base brightness.
    /// </summary>
    public static MeshData BuildCubeTool(Block block, byte metaData = 0)
    {
        var vertices = block.Vertices;
        var mesh = new MeshData(3);
        for (var i = 0; i < 6; i++)
        {
            var face = Faces[i];
            BuildFace(face, block, Vector3.zero, mesh, vertices[i], metaData);
            BuildSimpleFaceLight(face, mesh);
        }
        return mesh;
    }

    /// <summary>
    /// AddFaceIndices receives the vertex count taken before AddVertices grows the list, so indices
    /// must be added first. Index lists are kept per texture atlas through GetIndices.
    /// </summary>
    private static void BuildFace(CubeFace face, Block block, Vector3 position, MeshData mesh,
        Vector3[] vertices, byte metaData = 0)
    {

        var indices = mesh.GetIndices(block.AtlasId);
        var uv = block.GetFace(face, CardinalDirections.North, metaData);
        BuildUtils.AddFaceIndices(mesh.vertices.Count, indices);
        BuildUtils.AddVertices(mesh.vertices, vertices, position);
        BuildUtils.AddFaceUV(uv, mesh.uv);
    }

    /// <summary>
    /// Level 15 is used without a lookup only when there is no sun offset and IsSunLight holds for
    /// the neighbor cell. Otherwise a cell with no sky light is dark. Any other cell takes the
    /// largest of 1, shifted sky light and block light: SkyLight 10 with offset -4 and BlockLight 3
    /// gives 6, and offset -12 gives 3.
    /// </summary>
    protected static int BuildFaceLight(Map map, CubeFace face, Vector3i alphaCoord, MeshData mesh, int vertexCount = 4)
    {
        var lightLevel = 15;
        if (SunLightController.CurrentLightLevelOffset != 0 || !LightComputer.IsSunLight(alphaCoord))
        {
            var alphablock = map.GetBlockData(alphaCoord);
            lightLevel = alphablock.SkyLight == 0 ? 0 :
                Mathf.Max(new[] { 1, alphablock.SkyLight + SunLightController.CurrentLightLevelOffset, alphablock.BlockLight });
        }
        // The level scales the face's base brightness through LightCoef. The result becomes one
        // opaque gray repeated for every vertex of the face.
        var intensity = (byte)(BaseFaceLight[(int)face] * LightComputer.LightCoef[lightLevel]);
        var col = new Color32(intensity, intensity, intensity, 255);
        for (var i = 0; i < vertexCount; i++)
        {
            mesh.colors.Add(col);
        }
        return lightLevel;
    }

    /// <summary>
    /// Fixed per-face shading for meshes built outside the map.
    /// </summary>
    protected static void BuildSimpleFaceLight(CubeFace face, MeshData mesh, int vertexCount = 4)
    {
        var intensity = BaseFaceLight[(int)face];
        var col = new Color32(intensity, intensity, intensity, 255);
        for (var i = 0; i < vertexCount; i++)
        {
            mesh.colors.Add(col);
        }
    }

    /// <summary>
    /// Maps each ±1 template corner to center + corner × extents. For example, center (0, 0.25, 0)
    /// with extents (0.5, 0.25, 0.5) puts the top face at y = 0.5 and the bottom at y = 0.
    /// </summary>
    public static Vector3[][] Bounds2Vertices(Bounds bound)
    {
        var extents = bound.extents;
        var center = bound.center;

        var points = new Vector3[VerticesTemplate.GetLength(0)][];

        for (var i = 0; i < VerticesTemplate.Length; i++)
        {
            points[i] = new Vector3[VerticesTemplate[i].Length];
            for (var j = 0; j < VerticesTemplate[i].Length; j++)
            {
                var vertX = VerticesTemplate[i][j].x * extents.x + center.x;
                var vertY = VerticesTemplate[i][j].y * extents.y + center.y;
                var vertZ = VerticesTemplate[i][j].z * extents.z + center.z;
                points[i][j] = new Vector3(vertX, vertY, vertZ);
            }
        }

        return points;
    }
}
