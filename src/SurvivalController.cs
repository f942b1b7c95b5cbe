/*
 * Turns world, mob, toolbox and player events into dropped item entities, and keeps chunk tile
 * entities and random-tick entries in step with block changes. Awake locates the Map and Toolbox,
 * hands the map to InteractableItem and hooks the Chunk notifications. Start hooks map, toolbox,
 * mob and player events, and OnDestroy removes every hook. When tile entities are added they are
 * tied to TimeController.Tick, and furnaces also to their state changes; removal unties both.
 * Every drop goes through AddDroppableItem, which spawns an entity in the chunk containing the
 * position.
 */
using System;
using UnityEngine;

public class SurvivalController : MonoBehaviour
{
	private const string DroppableItemId = "Item";

	/// <summary>
	/// Per-axis scale for the drop direction; _directionVector is a shared static buffer that each
	/// drop handler resets before use.
	/// </summary>
	private static readonly Vector3 ScaleVector = new Vector3(0.2f, 0.4f, 0.2f);
	private static Vector3 _directionVector = new Vector3(1f, 1f, 1f);

	public event Action PlayerDie;

	private Map _map;
	private Toolbox _toolBox;
	private Vector2 _screenCenter;

	private void Awake()
	{
		_map = (Map)FindObjectOfType(typeof(Map));
		_toolBox = (Toolbox)FindObjectOfType(typeof(Toolbox));

		// Static, so every InteractableItem ticks against this map.
		InteractableItem.Map = _map;
		Chunk.NotifyAddTileEntity += AddTileEntity;
		Chunk.NotifyRemoveTileEntity += RemoveTileEntity;
		Chunk.NotifyAddInteractableItem += AddInteractableItem;
		Chunk.NotifyRemoveInteractableItem += RemoveInteractableItem;

		// Screen centre is captured once, so later aiming uses the screen size at Awake.
		_screenCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
	}

	private void Start()
	{
		_map.BlockRemoved += OnBlockRemove;
		_map.BlockAdded += OnBlockAdd;
		_map.BlockHarvested += OnBlockHarvested;

		_toolBox.LongPress += OnPaletteLongPress;

		Mob.Killed += MobOnKilled;
		Mob.Harvested += MobOnHarvested;

		Player.Instance.DieAction += OnPlayerDie;
	}

	private void MobOnHarvested(Mob mob)
	{
		// A null resource list drops nothing.
		var itemStacks = mob.GetResources();
		if (itemStacks == null)
		{
			return;
		}

		for (var i = 0; i < itemStacks.Count; i++)
		{
			var itemStack = itemStacks[i];
			AddDroppableItem(itemStack, mob.transform.position);
		}
	}


	private void OnDestroy()
	{
		_map.BlockRemoved -= OnBlockRemove;
		_map.BlockAdded -= OnBlockAdd;
		_map.BlockHarvested -= OnBlockHarvested;

		_toolBox.LongPress -= OnPaletteLongPress;

		Mob.Killed -= MobOnKilled;
		Mob.Harvested -= MobOnHarvested;

		// The player may already be gone when this object is destroyed.
		if (Player.Instance != null)
		{
			Player.Instance.DieAction -= OnPlayerDie;
		}

		Chunk.NotifyAddTileEntity -= AddTileEntity;
		Chunk.NotifyRemoveTileEntity -= RemoveTileEntity;
		Chunk.NotifyAddInteractableItem -= AddInteractableItem;
		Chunk.NotifyRemoveInteractableItem -= RemoveInteractableItem;
	}

	public void AddInteractableItem(Block block, Vector3i position, Chunk chunk)
	{
		chunk.AddInteractableItem(new InteractableItem(block, position));
	}

	public void RemoveInteractableItem(InteractableItem interactableItem, Chunk chunk)
	{
		chunk.RemoveInteractableItem(interactableItem);
	}

	/// <summary>
	/// Drop all content when player died
	/// </summary>
	private void OnPlayerDie()
	{
		var inventory = Player.Instance.Inventory;

		var ray = Player.Instance.Camera.ScreenPointToRay(_screenCenter);
		// The horizontal part comes from the camera ray with a fixed upward 0.5, then each axis is
		// scaled. Example: ray (1,0,0) gives (0.2,0.2,0).
		_directionVector.Set(ray.direction.x, 0.5f, ray.direction.z);
		_directionVector.x *= ScaleVector.x;
		_directionVector.y *= ScaleVector.y;
		_directionVector.z *= ScaleVector.z;

		for (var i = 0; i < inventory.Contents.Length; i++)
		{
			var itemStack = inventory.Contents[i];
			if (itemStack == null)
			{
				continue;
			}

			// Copies are dropped because the inventory is cleared afterwards.
			var droppableItem = AddDroppableItem(itemStack.Copy(), Player.Instance.transform.position, true);
			// The same random angle about all three axes scatters each stack in a different
			// direction.
			float angle = UnityEngine.Random.Range(0f, 360f);
			droppableItem.DropItem(Quaternion.Euler(angle, angle, angle) * _directionVector);
		}

		for (var i = 0; i < inventory.ArmorContents.Length; i++)
		{
			var itemStack = inventory.ArmorContents[i];
			if (itemStack == null)
			{
				continue;
			}

			var droppableItem = AddDroppableItem(itemStack.Copy(), Player.Instance.transform.position, true);
			float angle = UnityEngine.Random.Range(0f, 360f);
			droppableItem.DropItem(Quaternion.Euler(angle, angle, angle) * _directionVector);
		}

		inventory.Clear();
		inventory.CheckInventoryItems();

		// Raised only after everything has been dropped and the inventory emptied.
		if (PlayerDie != null)
		{
			PlayerDie();
		}
	}

	/// <summary>
	/// Drop item from palette in slot when long press on it
	/// </summary>
	public void OnPaletteLongPress(ItemStack itemStack)
	{
		if (itemStack == null)
		{
			return;
		}

		var ray = Player.Instance.Camera.ScreenPointToRay(_screenCenter);
		_directionVector.Set(ray.direction.x, 0.5f, ray.direction.z);
		_directionVector.x *= ScaleVector.x;
		_directionVector.y *= ScaleVector.y;
		_directionVector.z *= ScaleVector.z;

		// A copy is dropped before the original is removed from the inventory.
		var droppableItem = AddDroppableItem(itemStack.Copy(), Player.Instance.transform.position, true);
		droppableItem.DropItem(_directionVector);

		Player.Instance.Inventory.RemoveItemStackFromInventory(itemStack);
		Player.Instance.Inventory.CheckInventoryItems();
	}

	private void OnFurnaceChangedState(FurnaceTileEntity furnaceTileEntity)
	{
		// Chunk-local coordinates become world coordinates, then the block is switched between
		// burning and idle by FurnaceBurnTime > 0.
		var worldPos = Chunk.ToWorldPosition(
			furnaceTileEntity.Chunk.Position,
			furnaceTileEntity.X,
			furnaceTileEntity.Y,
			furnaceTileEntity.Z);

		FurnaceBlock.UpdateFurnaceBlockState(furnaceTileEntity.FurnaceBurnTime > 0,
			_map,
			worldPos.x,
			worldPos.y,
			worldPos.z);
	}

	private void MobOnKilled(Mob mob)
	{
		var loot = mob.GetLoot();
		if (loot != null)
		{
			for (var i = 0; i < loot.Count; i++)
			{
				var itemStack = loot[i];
				var droppableItem = AddDroppableItem(itemStack, mob.transform.position);
			}
		}

		// Marks the mob's chunk changed even when there is no loot.
		mob.Chunk.WasChanged = true;
	}

	private void OnBlockHarvested(Vector3i position, System.Collections.Generic.List<ItemStack> itemStacks, byte id)
	{
		for (var i = 0; i < itemStacks.Count; i++)
		{
			var droppableItem = AddDroppableItem(itemStacks[i], Vector3i.Map2UnityPosition(position));
		}

		// The held item is told about the broken block, and the inventory is rechecked to drop
		// stacks flagged for removal.
		if (Player.Instance.Inventory.CurrentItem != null)
		{
			Player.Instance.Inventory.CurrentItem.OnBlockDestroyed(_map, id, position);
			Player.Instance.Inventory.CheckInventoryItems();
		}
	}

	private void OnBlockRemove(Vector3i position, BlockData blockData)
	{
		if (blockData.HasTileEntity)
		{
			var chunkPosition = Chunk.ToChunkPosition(position);
			var chunk = _map.GetChunk(chunkPosition);
			var tileEntity = chunk.GetChunkBlockTileEntity(position);
			if (tileEntity != null)
			{
				if (tileEntity.HasInventory)
				{
					var inventory = (IInventory)tileEntity;
					for (var i = 0; i < inventory.Contents.Length; i++)
					{
						var itemStack = inventory.Contents[i];
						if (itemStack != null)
						{
							// The stack objects themselves are passed on, not copies.
							AddDroppableItem(itemStack, Vector3i.Map2UnityPosition(position), true);
						}
					}
				}

				// The tile entity no longer needs tick updates
				TimeController.Instance.Tick -= tileEntity.UpdateEntity;

				chunk.RemoveTileEntity(tileEntity);

				if (tileEntity is FurnaceTileEntity)
				{
					((FurnaceTileEntity)tileEntity).NotifyFurnaceChangeState -= OnFurnaceChangedState;
				}
			}
		}
		else if(blockData.Block.NeedsRandomTicks)
		{
			var chunkPosition = Chunk.ToChunkPosition(position);
			var chunk = _map.GetChunk(chunkPosition);
			// Count is read once and the loop stops at the first match, so a removal never shifts
			// an index still to be visited.
			for (int i = chunk.InteractableItems.Count, j = 0; j < i; j++)
			{
				var interactableItem = chunk.InteractableItems[j];
				if (interactableItem.Position == position)
				{
					chunk.RemoveInteractableItem(interactableItem);
					break;
				}
			}
		}
	}

	/// <summary>
	/// isDrop is passed to Initialize unchanged; handlers dropping player items set it true.
	/// </summary>
	public DroppableItem AddDroppableItem(ItemStack itemStack, Vector3 position, bool isDrop = false)
	{
		// The Unity position is converted to map coordinates to find the owning chunk.
		var chunkPosition = Chunk.ToChunkPosition(Vector3i.Unity2MapPosition(position));
		var chunk = _map.GetChunk(chunkPosition);
		var droppableItem = (DroppableItem)EntityList.Instance.Instantiate(DroppableItemId, position, chunk);
		droppableItem.Initialize(itemStack, isDrop);
		return droppableItem;
	}

	private void OnBlockAdd(Vector3i position, BlockData blockData)
	{
		var chunkPosition = Chunk.ToChunkPosition(position);
		var chunk = _map.GetChunk(chunkPosition);
		if (blockData.HasTileEntity)
		{
			var tileEntity = blockData.Block.CreateTileEntity(_map);
			AddTileEntity(tileEntity, chunk, position);
		}
		else if(blockData.Block.NeedsRandomTicks)
		{
			var interactable = new InteractableItem(blockData.Block, position);
			chunk.AddInteractableItem(interactable);
		}
		else
		{
			// A plain block replacing a random-tick block removes the old entry at that position.
			for (int i = chunk.InteractableItems.Count, j = 0; j < i; j++)
			{
				var interactableItem = chunk.InteractableItems[j];
				if (interactableItem.Position == position)
				{
					chunk.RemoveInteractableItem(interactableItem);
					break;
				}
			}
		}
	}

	public void AddTileEntity(TileEntity tileEntity, Chunk chunk, Vector3i position)
	{
		// Subscribe the tile entity to the tick updates
		TimeController.Instance.Tick += tileEntity.UpdateEntity;

		chunk.AddTileEntity(tileEntity, position);
		if (tileEntity is FurnaceTileEntity)
		{
			((FurnaceTileEntity)tileEntity).NotifyFurnaceChangeState += OnFurnaceChangedState;
		}
	}

	public void RemoveTileEntity(TileEntity tileEntity, Chunk chunk)
	{
		// Unsubscribe the tile entity from the tick updates
		TimeController.Instance.Tick -= tileEntity.UpdateEntity;

		chunk.RemoveTileEntity(tileEntity);
		// The furnace handler is detached so state changes of removed furnaces stop updating
		// blocks.
		if (tileEntity is FurnaceTileEntity)
		{
			((FurnaceTileEntity)tileEntity).NotifyFurnaceChangeState -= OnFurnaceChangedState;
		}
	}
}
