/*
 * Unity singleton holding the entity prefabs assigned in the inspector. Awake builds the mob list,
 * the list of all entities and a lookup by Id from those prefabs. Instantiate by Id clones the
 * matching prefab and places it in a chunk through SetPosition. GetBounds answers from a per-type
 * cache of bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Tools;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// Manages list of all entities.
/// </summary>
public class EntityList : MonoBehaviour
{
    public static EntityList Instance { get; private set; }

    #region Prefabs

    public MobPrefabsContainer MobPrefabs;
    public DroppableItem DroppableItem;
    public EggEntity EggEntity;
    public PumpkinHeadHead PumpkinHeadHead;
    public MobSpawnerEntity MobSpawnerEntity;
    public SoulFx SoulFx;

    #endregion

    /// <summary>
    /// Each entry stores a reference position and the bounds at that position, keyed by entity
    /// type. GetBounds shifts the bounds by the offset from the reference, so reference (0,0,0),
    /// centre (0,1,0) and position (5,0,2) give centre (5,1,2).
    /// </summary>
    private readonly Dictionary<Type, Assets.Scripts.Tools.Tuple<Vector3, Bounds>> _entityBoundsCache = new Dictionary<Type, Assets.Scripts.Tools.Tuple<Vector3, Bounds>>();
    private Dictionary<string, Entity> _entities;

    private List<Entity> _mobs = new List<Entity>();
    public List<Entity> Mobs
    {
        get { return _mobs; }
        private set { _mobs = value; }
    }
    private List<Entity> _allEntities = new List<Entity>();
    public List<Entity> AllEntities
    {
        get { return _allEntities; }
    }

    public Bounds GetBounds(Entity entity, Vector3 position)
    {
        Assets.Scripts.Tools.Tuple<Vector3, Bounds> cachedInfo;
        if (_entityBoundsCache.TryGetValue(entity.GetType(), out cachedInfo))
        {
            return new Bounds(cachedInfo.Second.center + (position - cachedInfo.First), cachedInfo.Second.size);
        }
        else
        {
            // Entity types without a cache entry throw instead of returning empty bounds.
            throw new ArgumentOutOfRangeException("entity", "Unknown entity prefab");
        }
    }

    private void PrepareEntityList()
    {
        Mobs.AddRange(new Entity[]
        {
            MobPrefabs.Turkey,
            MobPrefabs.Cat,
            MobPrefabs.Dog,
            MobPrefabs.Cow,
            MobPrefabs.Calf,
            MobPrefabs.Sheep,
            MobPrefabs.Lamb,
            MobPrefabs.Pig,
            MobPrefabs.Piglet,
            MobPrefabs.Horse,
            MobPrefabs.Foal,
            MobPrefabs.Zombie,
            MobPrefabs.PumpkinHead,
            MobPrefabs.Wolf,
            MobPrefabs.Spider,
            MobPrefabs.Chicken,
            MobPrefabs.Chick,
            
        });
        AllEntities.AddRange(Mobs);
        AllEntities.Add(DroppableItem);
        AllEntities.Add(EggEntity);
        AllEntities.Add(PumpkinHeadHead);
        AllEntities.Add(MobSpawnerEntity);
        // Null prefabs are left out of the lookup, and ToDictionary throws if two prefabs share an
        // Id.
        _entities = AllEntities.Where(x => x != null).ToDictionary(x => x.Id);
    }

    public Mob GetMobPrefabById(string id)
    {
        // Linear search over mobs only; returns null when no Mob has the Id.
        for (var i = 0; i < Mobs.Count; i++)
        {
            var result = Mobs[i] as Mob;
            if (result != null && result.Id == id)
            {
                return result;
            }
        }

        return null;
    }

    #region Unity messages

    private void Awake()
    {
        // A second instance throws, so Instance always refers to the first object awakened.
        if (Instance != null)
            throw new InvalidOperationException("Duplicate EntityList object!");

        Instance = this;


        PrepareEntityList();


        // Logs one error for each null prefab in the list.
        foreach (var entity in AllEntities)
        {
            if (
            entity != null)
            {
                continue;
            }

            Logger.LogError("Some entity is null in EntityList resource! - If running from test it's OK!");
        }
    }

    #endregion

    public static T Instantiate<T>(T entityPrefab, Vector3 position) where T : Entity
    {
        // Clones at identity rotation, without chunk registration.
        var entity = (T)Instantiate(entityPrefab, position, Quaternion.identity);
        return entity;
    }

    public Entity Instantiate(string id, Vector3 pos, Chunk chunk)
    {
        // Unknown ids throw. The clone then joins the given chunk through SetPosition.
        if (!_entities.ContainsKey(id))
        {
            throw new InvalidOperationException("Unknown entity id: " + id);
        }

        var prefab = _entities[id];
        var entity = Instantiate(prefab, pos);
        entity.SetPosition(chunk, pos);
        return entity;
    }

    [Serializable]
    public class MobPrefabsContainer
    {
        public Mob Calf;
        public Mob Cat;
        public Mob Chick;
        public Mob Chicken;
        public Mob Cow;
        public Mob Dog;
        public Mob Foal;
        public Mob Horse;
        public Mob Lamb;
        public Mob Pig;
        public Mob Piglet;
        public Mob PumpkinHead;
        public Mob Sheep;
        public Mob Spider;
        public Mob Turkey;
        public Mob Wolf;
        public Mob Zombie;
    }
}
