/*
 * Defines the zombie mob: its animations, AI tasks for sun handling, door breaking and chasing
 * Players, fixed health, loot with a rare drop, and an attack that first turns to face its target.
 * AttackEntityAsMob starts the Attack coroutine, so damage lands only after the rotation finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Mobs;
using Assets.Scripts.Tools;
using UnityEngine;
public class Zombie : EntityMob
{
	protected override void AwakeInternal()
	{
		_idleAnimations = new List<IAnimation>
		{
			new ComplexIdleAnimation("Idle")
		};
		AttackAnimation = new List<IAnimation>
		{
			new AttackSimpleAnimation()
		};
		base.AwakeInternal();
		// Set after base.AwakeInternal; the collide attack runs at 0.23 * 1.5 = 0.345.
		MoveSpeed = 0.23f;
		// Lets path finding go through closed wooden doors, alongside the door-breaking task.
		PathNavigate.CanPassClosedWoodenDoors = true;
		Tasks.AddTask(0, new EntityAiSwimming(this));
		Tasks.AddTask(1, new EntityAiRestrictSun(this));
		Tasks.AddTask(2, new EntityAiFleeSun(this, MoveSpeed));
		Tasks.AddTask(3, new EntityAiBreakDoor(this));
		Tasks.AddTask(4, new EntityAiAttackOnCollide(this, typeof(Player), MoveSpeed * 1.5f, false));
		Tasks.AddTask(5, new EntityAiMoveTowardsRestriction(this, MoveSpeed));
		Tasks.AddTask(6, new EntityAiWander(this, MoveSpeed));
		Tasks.AddTask(7, new EntityAiWatchClosest(this, typeof(Player), 8f));
		Tasks.AddTask(7, new EntityAiLookIdle(this));
		TargetTasks.AddTask(1, new EntityAiHurtByTarget(this, false));
		TargetTasks.AddTask(2, new EntityAiNearestAttackableTarget(this, typeof(Player), 16f, 0, true));
	}

	protected override Material[] GetSkinMaterials()
	{
		return MaterialsLibrary.Instance.Zombie;
	}

	public override string Id
	{
		get
		{
			return "Zombie";
		}
	}

	public override int MaxHealth
	{
		get
		{
			return 20;
		}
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
		// A zero count adds nothing. The rare roll Random.Range(0, 200) < 5 passes 5 times in 200,
		// which is 2.5%.
		var count = (byte)NGUITools.RandomRange(0, 2);
		if (count != 0)
		{
			list.Add(new ItemStack(ItemSet.Instance[70], count));
		}
		if (CanDropRareItems && Random.Range(0, 200) < 5)
		{
			ItemStack rareDropItem = GetRareDropItem();
			if (rareDropItem != null)
			{
				list.Add(rareDropItem);
			}
		}
		return list;
	}

	public override ItemStack GetRareDropItem()
	{
		// Random.Range with ints excludes the upper bound, so each of the three items comes back 1
		// time in 3.
		switch (Random.Range(0, 3))
		{
		case 0:
			return new ItemStack(ItemSet.Instance[107], 1, 0);
		case 1:
			return new ItemStack(ItemSet.Instance[166], 1, 0);
		case 2:
			return new ItemStack(ItemSet.Instance[168], 1, 0);
		default:
			return null;
		}
	}

	protected IEnumerator Attack(Entity entity)
	{
		Model.Stop();
		// The attack animation plays only when the list has entries; one is picked at random.
		if (AttackAnimation != null && AttackAnimation.Count() > 0)
		{
			Model.Play(AttackAnimation.GetRandomItem().GetAnimation());
		}
		var target = entity.Position;
		// Using the zombie's own y keeps the look direction horizontal, so it turns only about the
		// vertical axis.
		var newRotation = Quaternion.LookRotation(new Vector3(target.x, Position.y, entity.Position.z) - Position).eulerAngles;
		// Waiting on Rotate delays the sound and the damage until the turn completes.
		yield return StartCoroutine(Rotate(newRotation));
		PlayAttackSound();
		// AttackPoints isn't overridden here, so damage uses the inherited value.
		entity.DamageEntity(AttackPoints, this);
		yield break;
	}

	public override void AttackEntityAsMob(Entity entity)
	{
		// The attack runs as a coroutine, so this call returns before any damage is dealt.
		StartCoroutine(Attack(entity));
	}
}
