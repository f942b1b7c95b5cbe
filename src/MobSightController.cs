/*
 * Visits every Mob in the 3×3 block of chunks centred on the player's chunk. It does this on each
 * custom tick registered with the argument 5, and again when the player dies. SubscribeEvent and
 * UnSubscribeEvent add and remove the same UpdateTick handler with the same argument, and the
 * DieAction handler with it. Both passes skip entries that are not a Mob or whose game object is
 * inactive.
 */
using Assets.Scripts.Tools;
using UnityEngine;

public class MobSightController
{
    Map _map;

    /// <summary>
    /// Scratch position reused for every chunk lookup in both passes.
    /// </summary>
    Vector2i _newChunkPos = new Vector2i();

    public MobSightController(Map map)
    {
        _map = map;
    }

    public void SubscribeEvent()
    {
        TimeController.Instance.SubscribeToTicksCustom(UpdateTick, 5);
        Player.Instance.DieAction += OnPlayerDie;
    }

    public void UnSubscribeEvent()
    {
        TimeController.Instance.UnsubscribeFromTicksCustom(UpdateTick, 5);
        // Player.Instance may already be gone at teardown, so only the DieAction removal checks
        // for null.
        if (Player.Instance != null)
        {
            Player.Instance.DieAction -= OnPlayerDie;
        }
    }

    public void UpdateTick()
    {
        var playerPosition = Player.Instance.Position3i;
        var playerChunkPos = Player.Instance.Chunk.Position;

        // x and z each run from -1 to 1, which covers nine chunks around the player's chunk.
        for (int x = -1; x < 2; x++)
        {
            for (int z = -1; z < 2; z++)
            {
                _newChunkPos.Set(playerChunkPos.X + x, playerChunkPos.Z + z);

                var chunk = _map.GetChunk(_newChunkPos);

                for (int i = 0; i < chunk.Entities.Count; i++)
                {
                    var entity = chunk.Entities[i] as Mob;
                    if (entity == null || !entity.gameObject.activeSelf)
                    {
                        continue;
                    }

                    var entityPosition = (Vector3i)entity.Position;
                }
            }
        }
    }

    void OnPlayerDie()
    {
        var playerChunkPos = Player.Instance.Chunk.Position;

        for (int x = -1; x < 2; x++)
        {
            for (int z = -1; z < 2; z++)
            {
                _newChunkPos.Set(playerChunkPos.X + x, playerChunkPos.Z + z);

                var chunk = _map.GetChunk(_newChunkPos);

                for (int i = 0; i < chunk.Entities.Count; i++)
                {
                    var entity = chunk.Entities[i] as Mob;
                    if (entity == null || !entity.gameObject.activeSelf)
                    {
                        continue;
                    }
                }
            }
        }
    }
}
