/// <summary>
/// Data attached to one block of a chunk (a chest, a furnace): its chunk-local position, the chunk
/// holding it, the id it is saved under and the tick handler.
/// </summary>
public abstract class TileEntity
{
	public int X { get; set; }

	public int Y { get; set; }

	public int Z { get; set; }

	public Chunk Chunk { get; set; }

	public abstract string Id { get; }

	public bool HasInventory
	{
		get { return this is IInventory; }
	}

	/// <summary>
	/// Called on every game tick while the tile entity is in a loaded chunk.
	/// </summary>
	public virtual void UpdateEntity()
	{
	}
}
