/*
 * A thrown item that, on impact, deals zero damage to any entity it hits (crediting Thrower),
 * spawns a sheep at the hit point and then disposes of itself. While enabled, a coroutine turns it
 * toward the main camera every 0.1 seconds so it keeps facing the viewer.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class MobSpawnerEntity : ThrowableEntity
{
    public MobSpawnerEntity()
    {
    }

    public override string Id
    {
        get
        {
            return "Spawner";
        }
    }

    private Mob SpawnMob
    {
        get
        {
            return EntityList.Instance.MobPrefabs.Sheep;
        }
    }

    protected override void OnImpact(MovingObjectPosition movingobjectposition)
    {
        if (movingobjectposition.EntityHit != null)
        {
            movingobjectposition.EntityHit.DamageEntity(0, Thrower);
        }

        MobGenerator.ForceSpawnMob(SpawnMob, movingobjectposition.HitVec);

        Dispose();
    }

    protected override Item Item
    {
        get { return ItemSet.Instance[200]; }
    }

    private void OnEnable()
    {
        StartCoroutine(UpdateRotation());
    }

    IEnumerator UpdateRotation()
    {
        while (true)
        {
            gameObject.transform.LookAt(Camera.main.transform);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
