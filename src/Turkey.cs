/*
 * Defines the turkey animal: its size, skin, idle animations, AI tasks (swimming, panic, mating,
 * tempting with item 153, wandering, watching players), one fixed loot stack, and how its child is
 * spawned.
 */
using System.Collections.Generic;
using Assets.Scripts.Mobs;

public class Turkey : AnimalEntity
{
	public Turkey()
	{
		SetSize(0.8f, 1f);
	}

	protected override UnityEngine.Material[] GetSkinMaterials()
	{
		return MaterialsLibrary.Instance.Turkey;
	}

	protected override void AwakeInternal()
	{
		// Set before base.AwakeInternal, unlike the idle animations, which are assigned after it;
		// the tempt task below uses the same id 153.
		LuringItemId = 153;
		base.AwakeInternal();
		_idleAnimations = new List<IAnimation>
		{ new IdleComplexFlyAnimation(),
		  new SimpleIdleAnimation("Idle") };
		PathNavigate.AvoidsWater = true;
		Tasks.AddTask(0, new EntityAiSwimming(this));
		Tasks.AddTask(1, new EntityAiPanic(this, 0.48f));
		Tasks.AddTask(2, new EntityAiMate(this, 0.2f));
		Tasks.AddTask(3, new EntityAiTempt(this, 0.25f, 153, false));
		Tasks.AddTask(6, new EntityAiWander(this, 0.2f));
		Tasks.AddTask(7, new EntityAiWatchClosest(this, typeof(Player), 6f));
		Tasks.AddTask(8, new EntityAiLookIdle(this));
	}

	public override int MaxHealth { get { return 5; } }

	public override string Id { get { return "Turkey"; } }

	public override List<ItemStack> GetLoot()
	{
		// Each kill yields exactly one stack of item 161.
		return new List<ItemStack>
		{
			new ItemStack(161, 1)
		};
	}

	public override
		AgeableEntity CreateChild(AgeableEntity ageableEntity)
	{
		// The child is spawned at this turkey's position from this mob's own prefab, found by Id;
		// the ageableEntity argument plays no part.
		return (AgeableEntity)MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById(Id), Position);
	}
}
