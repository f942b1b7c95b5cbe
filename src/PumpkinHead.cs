/*
 * Ranged undead that throws its own head. It instantiates a head object on the neck at awake, and
 * an attack spawns a separate PumpkinHeadHead projectile while it hides the mounted head. The
 * projectile's impact callback shows the mounted head again, and so do a new attack, Kill and
 * OnHeadImpact. Dispose also destroys the head, on the main thread. It avoids sunlight, targets
 * players within 16, and drops pumpkins plus a rare item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Mobs;

public class PumpkinHead : EntityMob, IRangedAttackMob
{
    public PumpkinHeadStub HeadPrefab;

    public Transform NeckPlace;
    public Transform HandPlace;

    protected override void AwakeInternal()
    {
        base.AwakeInternal();
        // Head comes from an instantiated prefab, so it must be destroyed separately; DisposeHead
        // does this.
        Head = ((PumpkinHeadStub)Instantiate(HeadPrefab)).transform;

        MoveSpeed = 0.5f * 0.5f;
        _idleAnimations = new List<IAnimation>
        {
            new SimpleIdleAnimation("Idle1"),
            new SimpleIdleAnimation("Idle2"),
            new SimpleIdleAnimation("Idle3"),
        };
        Tasks.AddTask(0, new EntityAiSwimming(this));
        Tasks.AddTask(1, new EntityAiRestrictSun(this));
        Tasks.AddTask(2, new EntityAiFleeSun(this, 0.7f));
        Tasks.AddTask(4, new EntityAiArrowAttack(this, 0.7f, 20, 60, 15.0f));
        Tasks.AddTask(6, new EntityAiWander(this, MoveSpeed));
        Tasks.AddTask(7, new EntityAiWatchClosest(this, typeof(Player), 8f));
        // Watch-closest and look-idle share slot 7.
        Tasks.AddTask(7, new EntityAiLookIdle(this));
        TargetTasks.AddTask(1, new EntityAiHurtByTarget(this, false));
        TargetTasks.AddTask(2, new EntityAiNearestAttackableTarget(this, typeof(Player), 16f, 0, true));
        PlaceHead();
    }

    void PlaceHead()
    {
        if (Head != null)
        {
            Head.gameObject.SetActive(true);
            Head.transform.parent = NeckPlace;
            Head.transform.position = NeckPlace.position;
        }
    }

    public override string Id
    {
        get { return "PumpkinHead"; }
    }

    public override int MaxHealth
    {
        get { return 20; }
    }

    protected override Material[] GetSkinMaterials()
    {
        return MaterialsLibrary.Instance.PumpkinHead;
    }

    protected override bool IsAfraidOfSunlight
    {
        get
        {
            return true;
        }
    }
    public override List<ItemStack> GetLoot()
    {
        var list = new List<ItemStack>();
        // The count comes from NGUITools.RandomRange(0, 2); a zero count adds no pumpkin stack.
        var count = (byte)NGUITools.RandomRange(0, 2);
        if (count != 0)
        {
            list.Add(new ItemStack(ItemSet.Instance[(byte)ItemId.Pumpkin], count));
        }

        // Random.Range(0, 200) < 5 holds for 5 of the 200 values, a 2.5% chance, and only when
        // CanDropRareItems is set.
        if (CanDropRareItems && Random.Range(0, 200) < 5)
        {
            var item = GetRareDropItem();
            if (item != null)
            {
                list.Add(item);
            }
        }

        return list;
    }

    public override ItemStack GetRareDropItem()
    {
        // Random.Range with int bounds excludes the upper bound, so the three cases are equally
        // likely.
        switch (Random.Range(0, 3))
        {
            case 0:
                return new ItemStack(ItemSet.Instance[(byte)ItemId.GoldenCarrot]);
            case 1:
                return new ItemStack(ItemSet.Instance[(byte)ItemId.Diamond]);
            case 2:
                return new ItemStack(ItemSet.Instance[(byte)ItemId.Emerald]);
            default:
                return null;
        }
    }

    protected IEnumerator Attack(LivingEntity livingEntity)
    {
        Vector3 v = livingEntity.Position;
        // The target's height is replaced by the mob's own, so the rotation turns only around the
        // vertical axis. Rotate runs as its own coroutine, alongside the wind-up animations.
        Vector3 targetRotation = Quaternion.LookRotation(new Vector3(v.x, this.Position.y, livingEntity.Position.z) - this.Position).eulerAngles;
        StartCoroutine(Rotate(targetRotation));

        Model.Stop();
        // Each wait lasts as long as the clip Play reports, so the throw happens only after
        // AttackBegin and AttackMiddle have both finished.
        yield return new WaitForSeconds(Model.Play("AttackBegin"));
        yield return new WaitForSeconds(Model.Play("AttackMiddle"));

        // The throw aims from the neck toward the target, raised by the player's eye height.
        Ray ray = new Ray(NeckPlace.position, (livingEntity.Position - NeckPlace.position) + new Vector3(0, Player.Instance.EyeHeight));
        var chunkPos = Chunk.ToChunkPosition((Vector3i)ray.origin);

        // The projectile is created in the chunk that holds the ray's origin.
        var head = (PumpkinHeadHead)(EntityList.Instance.Instantiate("PumpkinHeadHead", NeckPlace.position, Map.GetChunk(chunkPos)));

        head.ImpactAction += OnHeadImpact;
        head.Initialize(this, ray);
        // The mounted head is hidden while its projectile is in flight; OnHeadImpact shows it
        // again.
        Head.gameObject.SetActive(false);

        PlayAttackSound();
        yield return new WaitForSeconds(Model.Play("AttackEnd"));
    }

    void OnHeadImpact()
    {
        Head.gameObject.SetActive(true);
    }
#region IRangedAttackMob implementation

    public void AttackEntityWithRangedAttack(LivingEntity livingEntity)
    {
        // Shows the head first, in case the previous projectile has not landed yet.
        Head.gameObject.SetActive(true);
        StartCoroutine(Attack(livingEntity));
    }

#endregion

    public override float EyeHeight
    {
        get
        {
            // Returns the neck's absolute world height, not a height relative to the mob.
            return NeckPlace.position.y;
        }
    }

    public override void Kill()
    {
        base.Kill();
        // Shows the head so it is visible during the death sequence even if a throw was in flight.
        Head.gameObject.SetActive(true);
    }

    public override void Dispose()
    {
        DisposeHead();
        base.Dispose();
    }
    void DisposeHead()
    {
        // Unity objects may be destroyed only on the main thread, so other threads queue the
        // destruction through ThreadProcessor; the null check is repeated inside the queued task.
        if (ThreadProcessor.IsMainThread)
        {
            if (Head != null)
            {
                Destroy(Head.gameObject);
            }
        }
        else
        {
            ThreadProcessor.AddTask(() =>
            {
                if (Head != null)
                {
                    Destroy(Head.gameObject);
                }
            });
        }
    }
}
