/*
 * Keeps at most one particle effect per whole-block position and recycles effects through per-type
 * pools. Every fifth tick it asks the 3 by 3 chunks around the player's chunk to generate
 * particles. Every twentieth tick it finds effects whose particle systems have all stopped and
 * queues their return to the pool on the main thread. Awake creates pools only for the torch and
 * furnace prefabs.
 */
using Assets.Scripts.Map;
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParticleGenerator : MonoBehaviour
{
    private const int ShowParticleRadius = 1;

    public static ParticleGenerator Instance { get; private set; }

    private Map _map;

    /// <summary>
    /// Prefabs assigned in the inspector. Awake reads their Type, so both must be set.
    /// </summary>
    public ParticleType TorchParticle;
    public ParticleType FurnaceParticle;

    private GameObject _particlesContainer;

    /// <summary>
    /// Active effects, keyed by their position truncated to whole blocks.
    /// </summary>
    private readonly Dictionary<Vector3i, ParticleType> _particles = new Dictionary<Vector3i, ParticleType>();
    private Vector3 _particlePosition = new Vector3();

    /// <summary>
    /// Inactive instances per type. RemoveParticle refills these stacks and InstantiateParticle
    /// drains them.
    /// </summary>
    private readonly Dictionary<ParticleType.EnumParticleType, Stack<ParticleType>> _cacheParticles =
        new Dictionary<ParticleType.EnumParticleType, Stack<ParticleType>>();

    private readonly System.Random _rnd = new System.Random();

    private Vector2i _newChunkPos = new Vector2i();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            throw new InvalidOperationException("Duplicate ParticleGenerator");
        }

        if (_particlesContainer == null)
        {
            _particlesContainer = new GameObject("ParticlesContainer");
        }

        _map = (Map) FindObjectOfType(typeof (Map));
        
        if (!_cacheParticles.ContainsKey(TorchParticle.Type))
        {
            _cacheParticles.Add(TorchParticle.Type, new Stack<ParticleType>());
        }
        if (!_cacheParticles.ContainsKey(FurnaceParticle.Type))
        {
            _cacheParticles.Add(FurnaceParticle.Type, new Stack<ParticleType>());
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    private void Start()
    {
    }

    public void UpdateTick()
    {
        if (TimeController.Instance.Ticks % 5 == 0)
        {
            Vector2i playerChunkPos = Player.Instance.Chunk.Position;
            Vector3i playerPosition = (Vector3i)Player.Instance.Position;

            // ShowParticleRadius 1 covers chunk offsets -1 to 1 on both axes, nine chunks in all.
            for (int i = -ShowParticleRadius; i <= ShowParticleRadius; i++)
            {
                for (int j = -ShowParticleRadius; j <= ShowParticleRadius; j++)
                {
                    _newChunkPos.Set(playerChunkPos.X + i, playerChunkPos.Z + j);
                    _map.GetChunk(_newChunkPos).GenerateParticles(playerPosition);
                }
            }
        }

        if (TimeController.Instance.Ticks % 20 == 0)
        {
            CheckParticleForRemove();
        }
    }

    private void CheckParticleForRemove()
    {
        // RemoveParticle only queues a task, so the dictionary is not modified while it is being
        // enumerated here.
        foreach (var particlesItem in _particles)
        {
            bool needRemove = true;
            for (int i = 0; i < particlesItem.Value.ParticleSystems.Length; i++)
            {
                ParticleSystem particleSystem = particlesItem.Value.ParticleSystems[i];
                if (particleSystem.IsAlive())
                {
                    needRemove = false;
                    break;
                }
            }

            if (needRemove)
            {
                RemoveParticle(particlesItem.Key);
            }
        }
    }

    public void GenerateParticle(ParticleType particleType, Map map, Vector3 position, float rotation = 0)
    {
        _particlePosition.Set(position.x, position.y, position.z);

        ParticleType particle;
        // A miss leaves particle null, which leads to creating a new instance or reusing a pooled
        // one.
        _particles.TryGetValue((Vector3i) _particlePosition, out particle);

        if (particle == null)
        {
            particle = InstantiateParticle(particleType, position.x, position.y, position.z, rotation);
        }

        // IsPlaying stays true until the effect is recycled, so further calls for a live effect
        // emit nothing.
        if (!particle.IsPlaying)
        {
            float delayTime = 0;
            particle.IsPlaying = true;

            var particleSystem = particle.ParticleSystems[0];
            particle.gameObject.SetActive(true);
            // Next(3, 5) yields 3 or 4 particles.
            particleSystem.Emit(_rnd.Next(3, 5));
            for (int i = 1; i < particle.ParticleSystems.Length; i++)
            {
                // The delays add up, so system i starts after the sum of i random values in [0,
                // 1), at most i seconds.
                delayTime += (float) (_rnd.NextDouble()*1);

                // Copied to a local so that each delayed call emits from its own system.
                var tempSy = particle.ParticleSystems[i];
                this.DelayedStart(() =>
                {
                    tempSy.Emit(_rnd.Next(3, 5));
                }, delayTime);
            }
        }
    }

    private ParticleType InstantiateParticle(ParticleType particleType, float x, float y, float z, float rotation = 0)
    {
        var quaternion = new Vector3(x, y, z);
        var pos = (Vector3i) quaternion;

        // Dropping any existing entry lets the Add below succeed for a position that is being
        // reused.
        if (_particles.ContainsKey(pos))
        {
            _particles.Remove(pos);
        }

        // Throws for any type other than the two registered in Awake.
        Stack<ParticleType> cachedParticles = _cacheParticles[particleType.Type];
        ParticleType newParticle;
        if (cachedParticles.Count > 0)
        {
            newParticle = cachedParticles.Pop();
        }
        else
        {
            newParticle = (ParticleType)Instantiate(particleType);
        }

        newParticle.gameObject.transform.position = quaternion;
        newParticle.gameObject.transform.rotation = Quaternion.Euler(0, rotation, 0);
        newParticle.gameObject.transform.parent = _particlesContainer.transform;
        _particles.Add(pos, newParticle);
        return newParticle;
    }

    public void RemoveParticle(Vector3i pos)
    {
        if (!_particles.ContainsKey(pos))
        {
            return;
        }

        ThreadProcessor.AddTask(() =>
        {
            // Checked again because the entry may be gone by the time the task runs, for example
            // when a later check queued a second removal for the same position.
            if (!_particles.ContainsKey(pos))
            {
                return;
            }

            ParticleType particle = _particles[pos];
            particle.gameObject.SetActive(false);
            _cacheParticles[particle.Type].Push(particle);
            _particles.Remove(pos);
            particle.IsPlaying = false;
        }, ThreadProcessor.Priority.MainThread, null, ThreadProcessor.TaskType.Default);
    }
}
