/*
 * Reports used and maximum counts for the mesh data, chunk content and chunklet object pools in a
 * label, polling once per second and showing nothing until the chunklet pool exists.
 */
using System.Collections;
using Assets.Scripts.Map;
using Assets.Scripts.Tools;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class PoolsDebug : MonoBehaviour
{
    private UILabel _label;

    private ObjectPool<MeshData> _meshDataCache;
    private ObjectPool<Assets.Scripts.Map.Map.ChunkContent> _chunkContentCache;
    private GameObjectPool<ChunkletGO> _chunkletgoCache;

    void Awake()
    {
        _label = GetComponent<UILabel>();
    }

    void Start()
    {
        _meshDataCache = MeshData.Cache;
        _chunkContentCache = Assets.Scripts.Map.Map.ChunkContent.Cache;
        StartCoroutine(UpdateLabel());
    }

    private string _formatString;

    IEnumerator UpdateLabel()
    {
        while (true)
        {
            // The chunklet pool may still be null at Start, so it is fetched inside the loop.
            if (ChunkletGO.Cache != null)
            {
                _chunkletgoCache = ChunkletGO.Cache;
                if (string.IsNullOrEmpty(_formatString))
                {
                    // Passing "{0}", "{1}" and "{2}" as arguments keeps those placeholders in the
                    // result while the capacities are baked in: capacities 100, 50 and 30 give
                    // "Pools: {0}/100 md, {1}/50 cc, {2}/30 cgo", so capacities are read only
                    // once.
                    _formatString = string.Format("Pools: {0}/{1} md, {2}/{3} cc, {4}/{5} cgo",
                        "{0}",
                        _meshDataCache.MaxCapacity,
                        "{1}",
                        _chunkContentCache.MaxCapacity,
                        "{2}",
                        _chunkletgoCache.MaxCapacity);
                }

                _label.text = string.Format(_formatString,
                    _meshDataCache.Count,
                    _chunkContentCache.Count,
                    _chunkletgoCache.Count);
            }

            yield return new WaitForSeconds(1);
        }
    }
}
