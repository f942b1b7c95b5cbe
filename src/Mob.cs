/*
 * Base behaviour for AI-driven creatures. On awake it builds the sensing, task, movement, look and
 * path helpers and adds the mob to the MobGenerator count for its creature type, which
 * DestroyInternal later removes. Damage becomes blood, knockback, a revenge target or death. Death
 * runs as a chain: DamageEntity calls Kill, Kill detaches the mob and starts the Die coroutine,
 * and Die raises the static Killed event after the death animation, may show a soul effect near
 * the player, then disposes. Subclasses supply skins, loot and resources, and can use the block
 * searches bounded by SightRadius.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Mobs;
using Assets.Scripts.Tools;
using UnityEngine;

public abstract class Mob : LivingEntity
{
    /// <summary>
    /// Pool for PlayAttackSound, which picks one clip at random on each call.
    /// </summary>
    public AudioClip[] AttackSounds;
    public const string WalkAnimation = "Walk";

    /// <summary>
    /// Static, so one subscriber receives harvests from every mob; raised only through DoHarvest.
    /// </summary>
    public static event Action<Mob> Harvested;
    /// <summary>
    /// Raised by Die once the death animation has finished, before the soul effect and disposal.
    /// </summary>
    public static event Action<Mob> Killed;
    public event Action<CreatureType> MobDestroyed;

    protected abstract Material[] GetSkinMaterials();
    /// <summary>
    /// Read both when the count is raised in AwakeInternal and when it is lowered in
    /// DestroyInternal, so an override must return the same value for the mob's whole life or the
    /// per-type counts drift apart.
    /// </summary>
    public virtual CreatureType CreatureType { get { return CreatureType.Creature; } }
    public Entity EntityToAttack { get; set; }

    protected Mob()
    {
    }

    protected override void AwakeInternal()
    {
        base.AwakeInternal();
        EntitySenses = new EntitySenses(this);
        Tasks = new EntityAITasks();
        TargetTasks = new EntityAITasks();
        MoveHelper = new MoveEntityHelper(this);
        JumpHelper = new JumpEntityHelper(this);
        LookHelper = new LookEntityHelper(this);
        // PathNavigate exists only from here on, so a subclass that configures it, as Sheep does,
        // must do so after calling this base method.
        PathNavigate = new PathNavigate(this, Map, SearchRange);
        MobGenerator.IncrementMobsCount(CreatureType);
    }

    public override bool IsAiEnabled { get { return true; } }

    public override void OnLivingUpdate()
    {
        base.OnLivingUpdate();
        // A hit with a source sets RecentlyHit to 100, and each living update lowers it by one
        // until it reaches zero, so a nonzero value means the mob was hit within the last 100
        // updates.
        if (RecentlyHit > 0)
        {
            --RecentlyHit;
        }
    }

    private void OnDrawGizmosSelected()
    {
        // The helpers read below are created in AwakeInternal, so nothing is drawn while the
        // editor is not in play mode.
        if (!Application.isPlaying && Application.isEditor)
        {
            return;
        }

        // A blue cube marks the map cell the mob stands in; a yellow cube and line mark the end of
        // any unfinished path.
        var bounds3i = new Bounds3i(Vector3i.Unity2MapPosition(transform.position), 0);
        var bounds = Bounds3i.MapToUnityBounds(bounds3i);
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(bounds.center, bounds.size);

        if (PathNavigate.CurrentPath == null || PathNavigate.CurrentPath.IsFinished)
        {
            return;
        }
        
        var finalPathPoint = PathNavigate.CurrentPath.FinalPathPoint;
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(finalPathPoint.PointVec, Vector3.one);
        Gizmos.DrawLine(Position, finalPathPoint.PointVec);
    }

    protected override void UpdateInternal()
    {
        if (Chunk == null)
        {
            Logger.LogError("Entity ", name, " has not Chunk assigned!");

            // The chunk is recomputed from the transform's map position, and the entity is
            // registered only if the chunk doesn't already list it, which avoids a duplicate
            // entry.
            var chunkPos = global::Chunk.ToChunkPosition(Vector3i.Unity2MapPosition(Transform.position));

            Chunk = Map.GetChunk(chunkPos);
            if (!Chunk.Entities.Contains(this))
            {
                Chunk.AddEntity(this);
            }
        }
        // Runs after the recovery above, so the base update always sees an assigned chunk.
        base.UpdateInternal();
    }

    /// <summary>
    /// Radius of the bounds both block searches build around the mob.
    /// </summary>
    public virtual int SightRadius
    {
        get { return 5; }
    }

    public override void DamageEntity(int damage, Entity source = null)
    {
        // Every call resets Age and stops breeding particles, even on a mob that is already dead,
        // because these steps come before the health check.
        Age = 0;
        SetBreedingParticlesEnabled(false);
        // A dead mob takes no more damage, so Kill cannot run twice.
        if (Health <= 0)
        {
            return;
        }
        Health -= damage;
        VisualizeDamage();
        if (source != null)
        {
            RecentlyHit = 100;
        }
        if (Health <= 0)
        {
            Kill();
        }
        else
        {
            PlayDamagedSound();
            if (source != null)
            {
                // Self-inflicted damage clears the revenge target instead of setting it to the mob
                // itself.
                RevengeTarget = (source != this) ? (LivingEntity)source : null;
                // Knockback points away from the source with its height forced to 0.3; a source
                // one unit due west gives (0.4, 0.3, 0). When the source is the mob itself,
                // normalizing the zero vector gives zero, so only the upward 0.3 remains.
                var v = (Position - source.Position).normalized * 0.4f;
                v.Set(v.x, 0.3f, v.z);
                AddVelocity(v);
            }
            else
            {
                // Damage without a source causes only a small hop, delayed by a random 0 to 0.9
                // seconds.
                this.DelayedStart(() =>
                {
                    AddVelocity(0, 0.3f, 0);
                }, UnityEngine.Random.Range(0f, 0.9f));
                
            }
        }
    }

    void VisualizeDamage()
    {
        // Blood strength is the fraction of health lost: 5 health out of 20 gives 1 - 0.25 = 0.75.
        Model.ShowBlood(1f - (float)Health / (float)MaxHealth);
    }

    protected void PlayDamagedSound()
    {
        PlaySound(Audio.GetRandomSound(DamagedSounds));
    }

    void PlayDyingSound()
    {
        PlaySound(Audio.GetRandomSound(DieSounds));
    }

    public ImportedModel Model
    {
        // Explicit cast, so a model that isn't an ImportedModel throws InvalidCastException on
        // first access.
        get { return (ImportedModel)base.Model; }
    }

    public virtual void Kill()
    {
        // The mob leaves its chunk and stops its coroutines before Die starts; starting Die first
        // would let StopAllCoroutines cancel it.
        Enabled = false;
        Chunk.RemoveEntity(this);
        StopAllCoroutines();
        Model.Stop();
        PlayDyingSound();

        StartCoroutine(Die());
    }

    public override void Jump()
    {
        base.Jump();
        // checkExistence is false, so a model without a Jump clip jumps silently with no warning.
        Model.Play("Jump", 1, false);
    }

    private IEnumerator Die()
    {
        MoveHelper.Stop();
        // PlayDie returns the clip duration, so Killed fires only once the death animation is
        // over.
        yield return new WaitForSeconds(Model.PlayDie());
        DoKilled(this);

        // 256 is 16 squared, so the soul effect shows only when the player is within 16 blocks.
        if (Vector3i.DistanceSquared(Player.Instance.Position3i, Position3i) < 256)
        {
            yield return new WaitForSeconds(SoulFx.ShowSoul(this));
        }

        Dispose();
    }


    protected IEnumerator Rotate(Vector3 newRotation)
    {
        var currentY = Rotation.y;
        var targetY = newRotation.y;

        while (true)
        {
            var lastY = currentY;

            // Yaw moves at most 180 degrees per second; turning 90 degrees at 60 frames per second
            // takes 3 degrees per frame, about 30 frames.
            currentY = Mathf.MoveTowardsAngle(currentY, targetY, 180 * Time.deltaTime);

            Rotation = new Vector3(newRotation.x, currentY, newRotation.z);
            yield return null;
            // The loop ends on the first frame whose step left the yaw unchanged, and the final
            // assignment then snaps all three angles to the exact target.
            if (Mathf.Approximately(lastY, currentY))
            {
                break;
            }
        }

        Rotation = newRotation;
    }

    protected virtual IEnumerator Attack(Player player)
    {
        // Empty by default. PumpkinHead declares an Attack that takes a LivingEntity, which is a
        // separate overload, not an override of this one.
        yield break;
    }

    #region Block search
    protected Vector3i? FindBlockRandom(Vector3i from, Predicate<BlockDataPosition> condition)
    {
        // The search bounds are centred on the mob's own position, not on from.
        var lookBounds = new Bounds3i(Vector3i.Unity2MapPosition(Position), SightRadius);
        return FindBlockRandom(from, condition, lookBounds);
    }

    protected Vector3i? FindBlockRandom(Vector3i from, Predicate<BlockDataPosition> condition, Bounds3i lookBounds)
    {
        return FindBlockRandom(from, condition, lookBounds, 3);
    }

    protected Vector3i? FindBlockRandom(Vector3i from, Predicate<BlockDataPosition> condition, Bounds3i lookBounds, int numberOfTries)
    {
        for (int i = 0; i < numberOfTries; i++)
        {
            // Each try picks a random column inside the bounds and tests only its surface block,
            // the one just below the chunk height-map value. The sample is dropped if it equals
            // from or falls outside the bounds, which can happen vertically.
            var randomPosition = new Vector2i(
                NGUITools.RandomRange(lookBounds.Min.x, lookBounds.Max.x),
                NGUITools.RandomRange(lookBounds.Min.z, lookBounds.Max.z));

            var newChunkPos = Chunk.ToChunkPosition(randomPosition);
            var local = Chunk.ToLocalPosition((Vector3i)randomPosition);
            var newPosition = new Vector3i(randomPosition.X,
                Map.GetChunk(newChunkPos).HeightMap[local.x][local.z] - 1, randomPosition.Z);

            var bottomPart = new Bounds3i(newPosition, 1);
            if (!bottomPart.Any())
            {
                continue;
            }

            if (newPosition == from || !lookBounds.Contains(newPosition))
            {
                continue;
            }

            var blockToSearch = Map.GetBlockData(newPosition);

            if (condition(new BlockDataPosition(blockToSearch, newPosition)))
            {
                return newPosition;
            }
        }

        // Returns null once all tries fail, so callers must handle a missing result.
        return null;
    }


    /// <summary>
    /// Breadth-first search from from, over straight and diagonal neighbours inside the sight
    /// bounds. The visited set keeps each cell from being tested more than once, and the first cell
    /// that satisfies condition is returned, so matches a few steps away are found before more
    /// distant ones.
    /// </summary>
    private Vector3i? FindBlockFloodFill(Vector3i from, Predicate<BlockDataPosition> condition)
    {
        var blockToSearch = Map.GetBlockData(from);
        var lookBounds = new Bounds3i(Vector3i.Unity2MapPosition(Position), SightRadius);

        var q = new Queue<Vector3i>();
        var v = new HashSet<Vector3i>();

        // Not inside sight
        if (!lookBounds.Contains(@from))
        {
            return null;
        }
        
        // First in queue
        if (condition(new BlockDataPosition(Map.GetBlockData(from), @from)))
        {
            return from;
        }
        
        // Enqueue in order to find around 
        // Aliveable block or solid block with empty up block
        q.Enqueue(from);
        
        while (q.Count > 0)
        {
            var current = q.Dequeue();

            foreach (var direction in Vector3i.Directions.Concat(Vector3i.DiagonalDirections))
            {
                var worldNeighbour = direction + current;
                
                // Is outside of the sight zone
                if (!lookBounds.Contains(worldNeighbour))
                {
                    continue;
                }

                if (v.Contains(worldNeighbour))
                {
                    continue;
                }

                v.Add(worldNeighbour);

                var neighbourBlock = Map.GetBlockData(worldNeighbour);

                if (condition(new BlockDataPosition(neighbourBlock, worldNeighbour)))
                {
                    return worldNeighbour;
                }
                
                // A cell is expanded only if it is not an obstacle and stands on one, so the
                // search spreads across walkable surfaces and never through solid blocks or open
                // air.
                if (neighbourBlock.IsObstacle)
                {
                    continue;
                }

                var isObstacle = Map.GetBlockData(worldNeighbour + Vector3i.Down).IsObstacle;
                if (isObstacle)
                {
                    q.Enqueue(worldNeighbour);
                }
            }
        }
        return null;
    }

    #endregion

    protected override void StartInternal()
    {
        if (Head != null)
        {
            // The head's rest rotation is captured before the base start runs.
            _defaultHeadRotation = Head.localRotation;
        }
        base.StartInternal();

        // A MetaData of -1 or beyond the skin array picks a random skin and writes the index back
        // into MetaData; with 3 materials and MetaData 5 the index becomes 0, 1 or 2.
        if (MetaData == -1 || GetSkinMaterials().Length <= MetaData)
        {
            //Назначаем случайный скин
            MetaData = UnityEngine.Random.Range(0, GetSkinMaterials().Length);
            Model.Skin = GetSkinMaterials()[MetaData];
        }
        else
        {
            //Назначаем скин по metaData
            Model.Skin = GetSkinMaterials()[MetaData];
        }
    }

    public virtual List<ItemStack> GetLoot()
    {
        // The defaults return null, not an empty list; Pig, Sheep and PumpkinHead override
        // GetLoot.
        return null;
    }

    public virtual List<ItemStack> GetResources()
    {
        return null;
    }

    #region spawn light
    /// <summary>
    /// By default a mob may spawn at light levels 9 to 15; PassiveMob widens this to 1 to 15.
    /// </summary>
    public virtual int GetMinRequiredSpawnLight()
    {
        return 9;
    }

    public virtual int GetMaxRequiredSpawnLight()
    {
        return 15;
    }
    #endregion

    public void SetBreedingParticlesEnabled(bool isEnabled)
    {
        if (BreedingParticles == null)
        {
            return;
        }

        if (isEnabled)
        {
            BreedingParticles.Play();
        }
        else
        {
            BreedingParticles.Stop();
        }
    }

    protected static void DoHarvest(Mob mob)
    {
        if (Harvested != null)
        {
            Harvested(mob);
        }
    }

    static void DoKilled(Mob mob)
    {
        if (Killed != null)
        {
            Killed(mob);
        }
    }

    protected override void DestroyInternal()
    {
        base.DestroyInternal();

        // Undoes the IncrementMobsCount done in AwakeInternal.
        MobGenerator.DecrementMobsCount(CreatureType);
        SetBreedingParticlesEnabled(false);
    }

    /// <summary>
    /// PassiveMob picks one of these at random for each melee attack.
    /// </summary>
    public IEnumerable<IAnimation> AttackAnimation { get; protected set; }

    protected void PlayAttackSound()
    {
        PlaySound(Audio.GetRandomSound(AttackSounds));
    }
}
