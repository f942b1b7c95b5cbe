/*
 * Models an item stack lying in the world. Each update it falls, slides with ground friction,
 * bounces, merges into nearby stacks of the same item, and disposes itself once it outlives
 * LivePeriod. Initialize must run before updates, since it sets the stack, creation tick, player
 * and mesh that the update reads. When the player touches it, MoveToPlayer parents it to the
 * player and tweens it in, then raises ItemPickedUp and plays the pickup sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Mobs;
using Holoville.HOTween;
using UnityEngine;
using Random = UnityEngine.Random;

public class DroppableItem : Entity
{
	/// <summary>
	/// 3600 ticks; at the 50 ms per tick used by UpdateName this is 180 s of life.
	/// </summary>
	private const int LivePeriod = 60 * 60;
	/// <summary>
	/// Ticks a thrown item waits before pickup: 30 ticks, or 1.5 s at 50 ms per tick.
	/// </summary>
	private const int InactivePeriod = 30;
	private const int MillisecondsTicksMultiplier = 50;

	private Player _player;

	public static event Action<DroppableItem> ItemPickedUp;

	public long CreateTime { get; private set; }
	public ItemStack ItemStack { get; private set; }
	public bool IsMovingToPlayer { get; private set; }
	public bool IsDrop { get; private set; }
	public bool IsBeingDisposed { get; private set; }

	public DroppableItem()
	{
		SetSize(0.25f, 0.25f);
	}

	/// <summary>
	/// Disabled while tweening toward the player.
	/// </summary>
	public override bool Enabled
	{
		get { return !IsMovingToPlayer; }
	}

	public override void OnEntityUpdate()
	{
		if (IsMovingToPlayer)
		{
			return;
		}

		base.OnEntityUpdate();

		Motion.y -= 0.04f;
		NoClip = PushOutOfBlocks(Position.x, BoundingBox.Center.y, Position.z);
		MoveEntity(Motion.x, Motion.y, Motion.z);
		SearchForOtherItemsNearby();

		const float motionHFactor = 0.98f;
		float motionLFactor = 0.98f;

		// On ground, horizontal damping is 0.588 with no block below, else slipperiness times
		// 0.98, so slipperiness 0.6 also gives 0.588.
		if (IsGrounded)
		{
			motionLFactor = 0.588f;

			var block = Map.GetBlock((int)Mathf.Floor(-Position.x), (int)(Mathf.Floor(BoundingBox.MinY) - 1), (int)Mathf.Floor(Position.z));
			if (block != null)
			{
				motionLFactor = block.Slipperiness * 0.98f;
			}
		}

		Motion.x *= motionLFactor;
		Motion.y *= motionHFactor;
		Motion.z *= motionLFactor;

		if (IsGrounded)
		{
			// Bounce: vertical motion of -0.2 becomes -0.196 after damping, then 0.098 upward.
			Motion.y *= -0.50f;
		}

		// Lifetime is not checked while the player is dead, so items do not expire then.
		if (_player.IsDead)
		{
			return;
		}

		if ((TimeController.Instance.Ticks - CreateTime) > LivePeriod)
		{
			Dispose();
		}
	}

	/// <summary>
	/// Every second renames the GameObject with the stack name and remaining minutes and seconds.
	/// </summary>
	private IEnumerator UpdateName()
	{
		while (true)
		{
			var timeLeft = TimeSpan.FromMilliseconds((LivePeriod - (TimeController.Instance.Ticks - CreateTime)) * MillisecondsTicksMultiplier);
			name = string.Format("Droppable {0}, time left: {1}:{2}", ItemStack == null ? "null" : ItemStack.ItemName, timeLeft.Minutes, timeLeft.Seconds);
			yield return new WaitForSeconds(1);
		}
	}

	protected override void AwakeInternal()
	{
		base.AwakeInternal();

		IsBeingDisposed = false;

		// Spawn toss: up to 0.1 sideways on each axis and 0.1 upward.
		Motion.x = Random.Range(-1.0f, 1.0f) * 0.1f;
		Motion.y = 0.1f;
		Motion.z = Random.Range(-1.0f, 1.0f) * 0.1f;
		AtlasResources.Instance.UpdateAtlas += OnAtlasUpdated;
	}

	protected override void DestroyInternal()
	{
		base.DestroyInternal();
		if (AtlasResources.Instance != null)
		{
			AtlasResources.Instance.UpdateAtlas -= OnAtlasUpdated;
		}
	}

	private void SearchForOtherItemsNearby()
	{
		var entities = Map.Instance.GetEntitiesWithinAABB(GetType(), BoundingBox.Expand(0.5f, 0.0f, 0.5f));

		for (var i = 0; i < entities.Count; ++i)
		{
			if (entities[i] as DroppableItem)
			{
				var item = (DroppableItem)entities[i];
				CombineItems(item);
			}
		}
	}

	private void CombineItems(DroppableItem dropItem)
	{
		// Skips itself and returns once this item is already disposing, so it merges at most once.
		if (dropItem.Equals(this) || IsBeingDisposed)
		{
			return;
		}

		// Merges this stack into the other only if ids match and the sum fits: 40+20 into max 64
		// merges, 40+30 does not. The flag is set first so the other item cannot merge back into
		// this one.
		if ((dropItem.ItemStack.ItemId == ItemStack.ItemId) && ((dropItem.ItemStack.StackSize + ItemStack.StackSize) <= ItemStack.MaxStackSize))
		{
			if (dropItem.IsBeingDisposed)
			{
				return;
			}

			IsBeingDisposed = true;
			dropItem.ItemStack.IncreaseItemCount(ItemStack.StackSize);

			Dispose();
		}
	}

	public void DropItem(Vector3 impulse)
	{
		AddVelocity(impulse);
	}

	/// <summary>
	/// Dropped items wait InactivePeriod ticks; every item also needs inventory room.
	/// </summary>
	private bool IsActive()
	{
		if (IsDrop)
		{
			return TimeController.Instance.Ticks - CreateTime > InactivePeriod && _player.Inventory.CanPutToInventory(ItemStack);
		}

		return _player.Inventory.CanPutToInventory(ItemStack);
	}

	/// <summary>
	/// Returns false if inactive, being pushed out, or already moving; otherwise tweens to the
	/// player's origin over 0.3 s and picks up on completion.
	/// </summary>
	public bool MoveToPlayer(Transform player)
	{
		if (!IsActive() || IsPushingOut || IsMovingToPlayer)
		{
			return false;
		}

		IsMovingToPlayer = true;

		transform.parent = player;

		HOTween.To(transform, 0.3f,
			new TweenParms().Prop("localPosition", Vector3.zero)
							.Ease(EaseType.EaseOutQuad)
							.OnComplete(() =>
											{
												IsMovingToPlayer = false;
												PickUpBlock();
											}));

		return true;
	}

	public override void OnCollideWithPlayer(PlayerEntity playerEntity)
	{
		MoveToPlayer(playerEntity.transform);
	}

	public void Initialize(ItemStack itemStack, bool isDrop = false, long createTime = -1)
	{
		if (!gameObject.activeSelf)
		{
			Logger.LogWarning(string.Format("DroppableItem({0})'s active is false", gameObject.name));
			gameObject.SetActive(true);
		}

		ItemStack = itemStack;

		// A non-negative createTime keeps a restored item's age; a negative one starts it now.
		if (createTime >= 0)
		{
			CreateTime = createTime;
		}
		else
		{
			CreateTime = TimeController.Instance.Ticks;
		}

		_player = Player.Instance;
		var item = ItemStack.Item;
		IsDrop = isDrop;

		// Durability is truncated to a byte and passed as mesh metadata.
		Model.SetMesh(item.BuildDrop((byte)itemStack.ItemDurability).ToMesh(null), item.IsBlock ? AtlasResources.Instance.GetBlockMaterials() : AtlasResources.Instance.GetItemMaterials());
		Model.Scale = item.DroppabelItemScale;
	}

	protected GeneratedModel Model
	{
		get { return (GeneratedModel)base.Model; }
	}

	/// <summary>
	/// Left empty so the atlas-supplied materials are not destroyed with the item.
	/// </summary>
	protected override void DestroyMaterial()
	{
	}

	public override string Id
	{
		get { return "Item"; }
	}

	private static void OnItemPickedUp(DroppableItem item)
	{
		if (ItemPickedUp != null)
		{
			ItemPickedUp(item);
		}
	}

	private void PickUpBlock()
	{
		OnItemPickedUp(this);
		Audio.PlayPickup();
	}

	/// <summary>
	/// Swaps the model to the rebuilt atlas materials matching block or item.
	/// </summary>
	private void OnAtlasUpdated()
	{
		if (Model != null)
		{
			Model.SetMaterial(ItemStack.Item.IsBlock ? AtlasResources.Instance.GetBlockMaterials() : AtlasResources.Instance.GetItemMaterials());
		}
	}
}
