/*
 * Pig definition: its size, skin set, idle animation, luring item and AI task list, a pork drop, 7
 * health, and breeding that spawns a Piglet prefab at the pig's position.
 */
using System.Collections.Generic;
using Assets.Scripts.Mobs;
using UnityEngine;

public class Pig : AnimalEntity
{
    public Pig()
    {
        SetSize(0.6f, 0.56f);
    }

    protected override Material[] GetSkinMaterials()
    {
        return MaterialsLibrary.Instance.Pig;
    }

    protected override void AwakeInternal()
    {
        // The idle animations and LuringItemId are set before base.AwakeInternal, so they are
        // already in place while the base initialization runs.
        _idleAnimations = new List<IAnimation>
        {
            new ComplexIdleAnimation("Idle")
        };

        LuringItemId = 166;
        base.AwakeInternal();

        // The first argument is the task's slot. Slot 4 is left free here, and Piglet fills it
        // with EntityAiFollowParent.
        Tasks.AddTask(0, new EntityAiSwimming(this));
        Tasks.AddTask(1, new EntityAiPanic(this, 0.8f * 0.6f));
        Tasks.AddTask(2, new EntityAiMate(this, 0.5f * 0.5f));
        // Tempts with item 166, the same value assigned to LuringItemId above.
        Tasks.AddTask(3, new EntityAiTempt(this, 0.5f * 0.6f, 166, false));
        Tasks.AddTask(5, new EntityAiEatGrass(this));
        Tasks.AddTask(6, new EntityAiWander(this, 0.5f * 0.5f));
        Tasks.AddTask(7, new EntityAiWatchClosest(this, typeof(Player), 6f));
        Tasks.AddTask(8, new EntityAiLookIdle(this));
    }
    public override List<ItemStack> GetLoot()
    {
        // Drops pork in a count drawn from NGUITools.RandomRange(1, 3).
        return new List<ItemStack> { new ItemStack((byte)ItemId.Pork, (byte)NGUITools.RandomRange(1, 3)) };
    }


    public override int MaxHealth
    {
        get { return 7; }
    }

    public override string Id
    {
        get { return "Pig"; }
    }

    public override AgeableEntity CreateChild(AgeableEntity ageableEntity)
    {
        return (AgeableEntity)MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Piglet"), Position);
    }
}
