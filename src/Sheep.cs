/*
 * Sheep definition: its size, skin set, idle and eat animations, AI tasks and water-avoiding
 * pathing. Shearing goes through its SheepModel. Shear marks the sheep sheared and raises the
 * static Harvested event, eating grass regrows an adult's wool, wool drops on death only while
 * unsheared, and breeding spawns a Lamb prefab.
 */
using System.Collections.Generic;
using Assets.Scripts.Mobs;
using UnityEngine;

public class Sheep : AnimalEntity
{
    public Sheep()
    {
        SetSize(0.9f, 1f);
    }

    protected override Material[] GetSkinMaterials()
    {
        return MaterialsLibrary.Instance.Sheep;
    }

    protected override void AwakeInternal()
    {
        _idleAnimations = new List<IAnimation>
        {
            new SimpleIdleAnimation("Idle"),
        };

        _eatAnimation = new EatAnimation();

        LuringItemId = 155;
        base.AwakeInternal();

        // PathNavigate is created inside base.AwakeInternal, so this must come after that call.
        PathNavigate.AvoidsWater = true;
        Tasks.AddTask(0, new EntityAiSwimming(this));
        Tasks.AddTask(1, new EntityAiPanic(this, 0.58f));
        Tasks.AddTask(2, new EntityAiMate(this, 0.5f * 0.46f));
        Tasks.AddTask(3, new EntityAiTempt(this, 0.5f * 0.5f, (byte)ItemId.HayBlock, false));
        Tasks.AddTask(5, new EntityAiEatGrass(this));
        Tasks.AddTask(6, new EntityAiWander(this, 0.5f * 0.46f));
        Tasks.AddTask(7, new EntityAiWatchClosest(this, typeof(Player), 6f));
        Tasks.AddTask(8, new EntityAiLookIdle(this));
    }

    public override List<ItemStack> GetLoot()
    {
        var result = new List<ItemStack>();
        // A sheared sheep drops nothing on death.
        if (!IsSheared)
        {
            result.Add(new ItemStack((byte)ItemId.Wool));
        }
        return result;
    }

    public override int MaxHealth
    {
        get { return 7; }
    }

    public override string Id
    {
        get { return "Sheep"; }
    }

    protected SheepModel Model
    {
        get { return (SheepModel)base.Model; }
    }

    public virtual bool IsSheared
    {
        get
        {
            // The sheared state lives in SheepModel, so the flag and the visible wool cannot
            // disagree.
            return Model.IsShaved;
        }
        set
        {
            Model.IsShaved = value;
        }
    }

    public void Shear()
    {
        if(IsSheared)
        {
            // Calling Shear twice without regrowth throws, so callers should check IsSheared
            // first.
            throw new System.InvalidOperationException("Sheep already sheared");
        }

        // A lamb stays unsheared and raises no harvest.
        if(IsChild)
        {
            return;
        }
         
        IsSheared = true;

        DoHarvest(this);
    }

    public override List<ItemStack> GetResources()
    {
        return new List<ItemStack> { new ItemStack((byte)ItemId.Wool, (byte)NGUITools.RandomRange(1, 3)) };
    }

    public override void EatGrassBonus()
    {
        // Only adults regrow wool; the base bonus applies to every sheep.
        if (!IsChild) IsSheared = false;

        base.EatGrassBonus();
    }

    public override AgeableEntity CreateChild(AgeableEntity ageableEntity)
    {
        return (AgeableEntity)MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Lamb"), Position);
    }
}
