using UnityEngine;

/// <summary>
/// An block that can receive random ticks updates, for example: ground or fire
/// </summary>
public struct InteractableItem
{
	public Vector3i Position;

	public Block Block;

	public static Map Map;

	public InteractableItem(Block block, Vector3i position)
	{
		Block = block;
		Position = position;
	}

	public void OnTick()
	{
		Block.UpdateTick(Map, Position);
	}
}
