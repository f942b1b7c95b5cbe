/*
 * The scene object that shows one chunklet's mesh. Instances come from a pool built on
 * MapResources' prefab (a MeshFilter and a MeshRenderer) under the Map, sit at the chunklet's
 * corner in engine space (x mirrored, as ChunkletBuilder mirrors the block positions) and draw
 * with the four block materials, one per submesh. Disable drops the mesh so the chunklet is built
 * again when it comes back into view; Destroy hands the object back to the pool.
 */
using Assets.Scripts.Tools;
using UnityEngine;

public class ChunkletGO : MonoBehaviour, IPoolable
{
    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;
    private Chunklet _chunklet;

    public static GameObjectPool<ChunkletGO> Cache { get; private set; }

    /// <summary>
    /// The map whose object holds the pooled objects; a new map (the Game scene loaded again)
    /// gets a new pool.
    /// </summary>
    private static Map _cacheMap;

    /// <summary>
    /// Active while it shows a mesh near the player.
    /// </summary>
    public bool IsActive
    {
        get { return gameObject.activeSelf; }
    }

    public bool IsEmpty
    {
        get { return _meshFilter.sharedMesh == null || _meshFilter.sharedMesh.vertexCount == 0; }
    }

    private void Awake()
    {
        _meshFilter = GetComponent<MeshFilter>();
        _meshRenderer = GetComponent<MeshRenderer>();
        _meshRenderer.sharedMaterials = AtlasResources.Instance.GetBlockMaterials();
        AtlasResources.Instance.UpdateAtlas += OnAtlasUpdated;
    }

    private void OnDestroy()
    {
        if (AtlasResources.Instance != null)
        {
            AtlasResources.Instance.UpdateAtlas -= OnAtlasUpdated;
        }
        if (_meshFilter.sharedMesh != null)
        {
            Destroy(_meshFilter.sharedMesh);
        }
    }

    private void OnAtlasUpdated()
    {
        _meshRenderer.sharedMaterials = AtlasResources.Instance.GetBlockMaterials();
    }

    /// <summary>
    /// Takes an object from the pool (made on first use, under the map) for the chunklet at the
    /// given chunklet position.
    /// </summary>
    public static ChunkletGO Create(Vector3i position, Map map, Chunklet chunklet)
    {
        if (Cache == null || _cacheMap != map)
        {
            _cacheMap = map;
            var lookDiameter = (uint)(OptionsStorage.ChunkletLookRadius * 2 + 1);
            Cache = new GameObjectPool<ChunkletGO>(MapResources.Instance.ChunkletGoPrefab.gameObject, map.gameObject, 0, lookDiameter * lookDiameter * 8);
        }
        var chunkletGo = Cache.Get();
        chunkletGo._chunklet = chunklet;
        chunkletGo.name = "Chunklet " + position;
        chunkletGo.transform.position = Vector3i.Map2UnityPosition(Chunklet.ToWorldPosition(position, Vector3i.Zero));
        return chunkletGo;
    }

    /// <summary>
    /// A light-only result whose colours do not fit the mesh gives no mesh; then the chunklet is
    /// built again in full.
    /// </summary>
    public void SetMesh(MeshData meshData)
    {
        var mesh = meshData.ToMesh(_meshFilter.sharedMesh, _chunklet.Position);
        if (mesh == null)
        {
            _chunklet.SetDirty();
            return;
        }
        _meshFilter.sharedMesh = mesh;
    }

    public void Disable()
    {
        ClearMesh();
        gameObject.SetActive(false);
    }

    public void Destroy()
    {
        _chunklet = null;
        Cache.Put(this);
    }

    private void ClearMesh()
    {
        if (_meshFilter.sharedMesh != null)
        {
            _meshFilter.sharedMesh.Clear();
        }
    }

    #region IPoolable

    public void OnGetFromPool()
    {
        gameObject.SetActive(true);
    }

    public void OnPutToPool()
    {
        ClearMesh();
        gameObject.SetActive(false);
    }

    #endregion
}
