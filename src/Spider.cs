/*
 * Defines the spider mob: its size, skin materials, idle and attack animations, AI task lists,
 * fixed health and attack values, loot, and ladder behaviour.
 */
using System.Collections.Generic;
using Assets.Scripts.Mobs;
using UnityEngine;
public class Spider : PassiveMob
{
	public Spider()
	{
		SetSize(1.2f, 0.4f);
	}

	protected override Material[] GetSkinMaterials()
	{
		return MaterialsLibrary.Instance.Spider;
	}

	protected override void AwakeInternal()
	{
		// The animation lists are filled before base.AwakeInternal runs, and MoveSpeed is set
		// after it, so every task below is built with 0.5.
		_idleAnimations = new List<IAnimation>
		{
			new EmptyAnimation()
		};
		AttackAnimation = new List<IAnimation>
		{
			new AttackSimpleAnimation()
		};
		base.AwakeInternal();
		MoveSpeed = 0.5f;
		PathNavigate.AvoidsWater = true;
		Tasks.AddTask(1, new EntityAiSwimming(this));
		Tasks.AddTask(3, new EntityAiLeapAtTarget(this, 0.4f));
		Tasks.AddTask(4, new EntityAiAttackOnCollide(this, MoveSpeed, true));
		Tasks.AddTask(7, new EntityAiWander(this, MoveSpeed));
		Tasks.AddTask(9, new EntityAiLookIdle(this));
		// Target tasks are the hurt-by-target task and the nearest-Player-by-light-level task, the
		// latter with range 16.
		TargetTasks.AddTask(1, new EntityAiHurtByTarget(this, false));
		TargetTasks.AddTask(2, new EntityAiNearestAttackableTargetByLightLevel(this, typeof(Player), 16f, 0, true, 9));
	}

	public override int MaxHealth
	{
		get
		{
			return 16;
		}
	}

	public override string Id
	{
		get
		{
			return "Spider";
		}
	}

	public override List<ItemStack> GetLoot()
	{
		var list = new List<ItemStack>();
		// A zero count adds no stack. The rare item is added only if CanDropRareItems is set and
		// Random.Range(0, 3) returns 0, a 1 in 3 chance.
		var count = (byte)NGUITools.RandomRange(0, 2);
		if (count != 0)
		{
			list.Add(new ItemStack(ItemSet.Instance[172], count));
		}
		if (CanDropRareItems && Random.Range(0, 3) == 0)
		{
			list.Add(new ItemStack(ItemSet.Instance[173], 1));
		}
		return list;
	}

	public override int AttackPoints
	{
		get
		{
			return 2;
		}
	}

	public override bool IsOnLadder
	{
		get
		{
			// Any horizontal collision counts as being on a ladder, so ladder handling applies
			// whenever the spider is pressed against a wall.
			return IsCollidedHorizontally;
		}
	}
}
