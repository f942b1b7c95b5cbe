/*
 * Collects vertices, UVs, colors and four submesh index lists that builders append to, and copies
 * them into a Unity Mesh. Instances are recycled through a shared pool: Create takes one under a
 * lock, Dispose returns it and the pool clears it, and a second Dispose throws. ToMesh also has a
 * colors-only path that updates an existing mesh's colors when no vertices were built.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Tools;
using UnityEngine;
using Object = UnityEngine.Object;

public class MeshData : IPoolable
{
    /// <summary>
    /// Shared instance that Dispose ignores, so it never enters the pool.
    /// </summary>
    public static readonly MeshData Empty = new MeshData(4);
    /// <summary>
    /// The second size is worked out once at type load, e.g. a look radius of 2 gives 5 * 8 = 40;
    /// later changes to the radius do not alter it.
    /// </summary>
    public static readonly ObjectPool<MeshData> Cache = new ObjectPool<MeshData>(10U, (uint)((OptionsStorage.ChunkletLookRadius * 2 + 1) * 8));
    private readonly List<int>[] indices;
    private bool _isDisposed;

    public MeshData() : this(4)
    {
    }

    public readonly List<Vector3> vertices = new List<Vector3>();
    public readonly List<Vector2> uv = new List<Vector2>();
    public readonly List<Color32> colors = new List<Color32>();

    public MeshData(int subMeshCount)
    {
        // The argument is overwritten, so every instance has four index lists.
        subMeshCount = 4;
        indices = new List<int>[subMeshCount];
        for (var i = 0; i < subMeshCount; i++)
        {
            indices[i] = new List<int>();
        }
    }

    private MeshData(Mesh mesh) : this(mesh.subMeshCount)
    {
        vertices.AddRange(mesh.vertices);
        uv.AddRange(mesh.uv);
        colors.AddRange(mesh.colors32);
        // The source mesh must have at most four submeshes, since only four lists exist.
        for (var i = 0; i < mesh.subMeshCount; i++)
        {
            indices[i].AddRange(mesh.GetTriangles(i));
        }
    }

    void IPoolable.OnGetFromPool()
    {
    }

    void IPoolable.OnPutToPool()
    {
        Clear();
    }

    public List<int> GetIndices(int index)
    {
        return indices[index];
    }

    public void Clear()
    {
        vertices.Clear();
        uv.Clear();
        colors.Clear();
        for (var i = 0; i < indices.Length; i++)
        {
            indices[i].Clear();
        }
    }

    public Mesh ToMesh(Mesh mesh, Vector3i? debugChunkletPos = null)
    {
        if (mesh == null)
        {
            mesh = new Mesh();
        }

        // No vertices means a colors-only update: the new colors are written only if they match
        // the mesh's vertex count. Otherwise a warning is logged and null is returned, so callers
        // must handle null.
        if (vertices.Count == 0)
        {
            if (colors.Count > 0)
            {
                if (colors.Count == mesh.vertexCount)
                {
                    mesh.colors32 = colors.ToArray();
                }
                else
                {
                    Logger.LogWarning($"Mesh {(debugChunkletPos.HasValue ? debugChunkletPos.Value.ToString() : "unknown")} is invalid! meshData colors: {colors.Count}, mesh vertices: {mesh.vertexCount}");
                    mesh = null;
                }
            }
            else
            {
                // Nothing at all was built, so the mesh is emptied.
                mesh.Clear();
            }

            return mesh;
        }

        mesh.Clear();
        // Vertices are set first because the color and UV arrays must match the vertex count.
        mesh.vertices = vertices.ToArray();
        mesh.colors32 = colors.ToArray();
        mesh.uv = uv.ToArray();
        // The submesh count is set before SetTriangles fills each submesh.
        mesh.subMeshCount = indices.Length;
        for (var i = 0; i < indices.Length; i++)
        {
            mesh.SetTriangles(indices[i].ToArray(), i);
        }

        // The data is cleared only on this path; the colors-only path keeps its colors.
        Clear();
        return mesh;
    }

    public void Rotate(Quaternion rotation)
    {
        for (var i = 0; i < vertices.Count; i++)
        {
            vertices[i] = rotation * vertices[i];
        }
    }

    public void Translate(Vector3 translate)
    {
        for (var i = 0; i < vertices.Count; i++)
        {
            Vector3 localVertice = vertices[i];
            localVertice += translate;
            vertices[i] = localVertice;
        }
    }

    public static MeshData Create()
    {
        // The lock lets Create and Dispose be called from several threads.
        lock (Cache)
        {
            MeshData item = Cache.Get();
            item._isDisposed = false;
            return item;
        }
    }

    public static void Dispose(MeshData me)
    {
        if (me == Empty)
        {
            return;
        }

        // Each instance from Create must be disposed exactly once.
        if (me._isDisposed)
        {
            throw new ArgumentException("Already disposed");
        }

        lock (Cache)
        {
            me._isDisposed = true;
            Cache.Put(me);
        }
    }
}
