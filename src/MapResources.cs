/*
 * Holds the chunklet prefab on a static Instance assigned in Awake, so code without scene
 * references can reach it.
 */
using Assets.Scripts;
using UnityEngine;

/// <summary>
/// Singleton, contains references to map resources which shouldn't be kept in .cs files
/// </summary>
public class MapResources : MonoBehaviour
{
    public ChunkletGO ChunkletGoPrefab;

    public static MapResources Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }
}
