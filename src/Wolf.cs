/*
 * Defines the wolf mob: its size, skin, three idle animations, an attack animation, AI and target
 * tasks, and fixed health and attack values. Loot is inherited.
 */
using System.Collections.Generic;
using Assets.Scripts.Mobs;
using UnityEngine;
public class Wolf : PassiveMob
{
	public Wolf()
	{
		SetSize(1.2f, 1.1f);
	}

	protected override Material[] GetSkinMaterials()
	{
		return MaterialsLibrary.Instance.Wolf;
	}

	protected override void AwakeInternal()
	{
		_idleAnimations = new List<IAnimation>
		{
			new SimpleIdleAnimation("Idle"),
			new SimpleIdleAnimation("Idle2"),
			new ComplexIdleAnimation("Idle3")
		};
		AttackAnimation = new List<IAnimation>
		{
			new AttackSimpleAnimation()
		};
		base.AwakeInternal();
		// Set after base.AwakeInternal, so every task below gets 0.3; the collide attack runs at
		// 0.3 * 1.4 = 0.42.
		MoveSpeed = 0.3f;
		PathNavigate.AvoidsWater = true;
		Tasks.AddTask(1, new EntityAiSwimming(this));
		Tasks.AddTask(3, new EntityAiLeapAtTarget(this, 0.4f));
		Tasks.AddTask(4, new EntityAiAttackOnCollide(this, MoveSpeed * 1.4f, true));
		Tasks.AddTask(6, new EntityAiMate(this, MoveSpeed));
		Tasks.AddTask(7, new EntityAiWander(this, MoveSpeed));
		// This task and the next share priority 9.
		Tasks.AddTask(9, new EntityAiWatchClosest(this, typeof(Player), 8f));
		Tasks.AddTask(9, new EntityAiLookIdle(this));
		// Unlike Spider and Zombie, the wolf's hurt-by-target task is built with true.
		TargetTasks.AddTask(1, new EntityAiHurtByTarget(this, true));
		TargetTasks.AddTask(2, new EntityAiNearestAttackableTargetByLightLevel(this, typeof(Player), 16f, 0, true, 9));
	}

	public override int MaxHealth
	{
		get
		{
			return 8;
		}
	}

	public override string Id
	{
		get
		{
			return "Wolf";
		}
	}

	public override int AttackPoints
	{
		get
		{
			return 2;
		}
	}
}
