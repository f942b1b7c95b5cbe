/*
 * Builds doors as a slab 0.125 thick along one side of the cell rather than a full cube. The low
 * two data bits choose one of four rotations, and bit value 4 marks the door open. The face
 * builder turns and shifts the slab to match, while BuildDoor chooses which cell lights each face.
 * The item mesh is two slabs stacked one block apart.
 */
using UnityEngine;

public class DoorBuilder : CubicBlockBuilder
{
    /// <summary>
    /// Slab corners for an unrotated door, from z = -0.5 to z = -0.375, in Faces order. Front is
    /// the inner face at z = -0.375, and Back lies on the cell edge.
    /// </summary>
    private static readonly Vector3[][] Vertices = {
        new[] { new Vector3(-0.5f, -0.5f, -0.375f), new Vector3(-0.5f, 0.5f, -0.375f), new Vector3(0.5f, 0.5f, -0.375f), new Vector3(0.5f, -0.5f, -0.375f) },
        new[] { new Vector3(0.5f, -0.5f, -0.5f  ), new Vector3(0.5f, 0.5f, -0.5f)  , new Vector3(-0.5f, 0.5f, -0.5f) , new Vector3(-0.5f, -0.5f, -0.5f) },
        new[] { new Vector3(0.5f, -0.5f, -0.375f),new Vector3(0.5f, 0.5f, -0.375f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(0.5f, -0.5f, -0.5f) },
        new[] { new Vector3(-0.5f, -0.5f, -0.5f  ), new Vector3(-0.5f, 0.5f, -0.5f)  , new Vector3(-0.5f, 0.5f, -0.375f), new Vector3(-0.5f, -0.5f, -0.375f) },
        new[] { new Vector3(0.5f, 0.5f, -0.5f), new Vector3(0.5f, 0.5f, -0.375f), new Vector3(-0.5f, 0.5f, -0.375f), new Vector3(-0.5f, 0.5f, -0.5f) },
        new[] { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(-0.5f, -0.5f, -0.375f), new Vector3(0.5f, -0.5f, -0.375f), new Vector3(0.5f, -0.5f, -0.5f) }
    };

    /// <summary>
    /// Returns false when no face is visible, like the cube builders. Each visible face gets its
    /// geometry unless onlyLight is set, then four colors.
    /// </summary>
    public static bool BuildDoor(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData block, CubeFace? onlyFace = null)
    {
        var door = (DoorBlock)block.Block;

        var visibleFaces = door.GetVisibleFaces(block, worldPos, map, null);
        if (visibleFaces == 0)
            return false;

        for (var i = 0; i < Faces.Length; i++)
        {
            if ((visibleFaces & 1 << i) == 0) continue;
            var face = Faces[i];
            if (!onlyLight)
                BuildFace(face, door, (Vector3)localPos, mesh, block.Data);

            var isOpen = (block.Data & 4) == 4;
            var rotation = block.Data & 3;
            var alphaDir = (Vector3)Vector3i.Directions[i];
            // The slab's inner face is Front when closed and Back when open. That face takes light
            // from the door's own cell, and the other faces sample a horizontal neighbor.
            if ((face == CubeFace.Front && !isOpen) || (isOpen && face == CubeFace.Back))
            {
                alphaDir = Vector3.zero;
            }
            else
            {
                // Turns the face direction a quarter step per value. Closed data 1 gives (1 + 2) &
                // 3 = 3, a yaw of -270°. Open data 5 gives 3 - 1 = 2, a yaw of -180°. Data 6 gives
                // -1, a yaw of +90°.
                if (isOpen)
                    rotation = ((byte)(((block.Data & 3) + 2) & 3) - 1);
                else
                    rotation = (byte)(((block.Data & 3) + 2) & 3);
            }

            alphaDir = Quaternion.Euler(0, -90 * rotation, 0) * alphaDir;
            // Rounding removes float error from the rotation. Y is forced to 0, so light always
            // comes from the door's own level.
            var alphaDir3i = new Vector3i(Vector3i.RoundToInt(alphaDir.x), 0, Vector3i.RoundToInt(alphaDir.z));
            var alphaCoords = worldPos + alphaDir3i;
            BuildFaceLight(map, face, alphaCoords, mesh);
        }
        return true;
    }

    /// <summary>
    /// Both slabs use rotation 2 and are closed. The upper one differs only by bit value 8, which
    /// only GetFace reads.
    /// </summary>
    public static MeshData BuildDoorTool(DoorBlock block)
    {
        var mesh = new MeshData(2);
        for (var i = 0; i < Faces.Length; i++)
        {
            var face = Faces[i];
            BuildFace(face, block, Vector3.zero, mesh, 2);
            BuildSimpleFaceLight(face, mesh);
            BuildFace(face, block, Vector3.up, mesh, 10);
            BuildSimpleFaceLight(face, mesh);
        }
        return mesh;
    }

    /// <summary>
    /// Closed doors get a yaw of 180, -90, 0 or 90 degrees for rotations 0 to 3. Open doors turn a
    /// further -90° and shift by 0.875 so the slab lies along a side edge. For rotation 2, a -90°
    /// yaw moves z in [-0.5, -0.375] to x in [0.375, 0.5], and the offset then puts it at [-0.5,
    /// -0.375].
    /// </summary>
    private static void BuildFace(CubeFace face, DoorBlock cube, Vector3 position, MeshData mesh, byte data)
    {
        var indices = mesh.GetIndices(cube.AtlasId);
        var uv = cube.GetFace(face, CardinalDirections.None, data);
        var index = (int)face;

        var isOpen = (data & 4) == 4;
        var yaw = 0;
        var offset = Vector3.zero;
        switch (data & 3)
        {
            case 2:
                if (isOpen)
                {
                    offset = new Vector3(-.875f, 0, 0);
                    yaw = -90;
                }
                else
                {
                    offset = Vector3.zero;
                    yaw = 0;
                }
                break;
            case 1:
                if (isOpen)
                {
                    offset = new Vector3(0, 0, -.875f);
                    yaw = 180;
                }
                else
                {
                    offset = Vector3.zero;
                    yaw = -90;
                }
                break;
            case 3:
                if (isOpen)
                {
                    offset = new Vector3(0, 0, .875f);
                    yaw = 0;
                }
                else
                {
                    offset = Vector3.zero;
                    yaw = 90;
                }
                break;
            case 0:
                if (isOpen)
                {
                    offset = new Vector3(0.875f, 0, 0);
                    yaw = 90;
                }
                else
                {
                    offset = Vector3.zero;
                    yaw = 180;
                }
                break;
        }


        // Indices go in before the vertices so they count from the vertex total before this face.
        BuildUtils.AddFaceIndices(mesh.vertices.Count, indices);

        var vertices = new Vector3[4];
        for (var i = 0; i < vertices.Length; i++)
        {
            var vertice = Vertices[index][i];
            // Rotates about the cell center, then applies the offset; AddVertices then places the
            // face at position.
            vertices[i] = Quaternion.Euler(0, yaw, 0) * vertice + offset;
        }

        BuildUtils.AddVertices(mesh.vertices, vertices, position);
        BuildUtils.AddFaceUV(uv, mesh.uv);
    }
}
