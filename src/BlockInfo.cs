/*
 * Holds one block's position, its chunk coordinates, its new and previous type bytes and its data
 * bytes, and isValid checks the chunk and block type against fixed ranges.
 */
using System;

public class BlockInfo
{
	public short x = 0;
	public short y = 0;
	public short z = 0;

	public short chunkX = 0;
	public short chunkZ = 0;
	
    public byte blockType = 0;
    /// <summary>
    /// Starts at 255 rather than 0; isValid does not check this field.
    /// </summary>
    public byte prevBlockType = Byte.MaxValue;
	
	public byte BlockData { get; set; }

    public byte PrevBlockData { get; set; }

	private const int MIN_CHUNK_X_POS = 0;
	private const int MAX_CHUNK_X_POS = 31;
	
	private const int MIN_CHUNK_Z_POS = 0;
	private const int MAX_CHUNK_Z_POS = 31;

    private const int BLOCKS_PER_CHUNK = 16;

    private const int EMPTY_BLOCK_ID = 0;
    private const int LAST_BLOCK_ID = 118;
	
	public bool isValid()
	{
		// x is divided by 16 with integer division, which truncates toward zero, so x = 40 in
		// chunkX = 3 gives 3 + 2 = 5, which must lie in 0..31. z is checked the same way, and
		// blockType must lie in 0..118.
		short position = (short)(chunkX + x / BLOCKS_PER_CHUNK);
		short z1 = (short)(chunkZ + z / BLOCKS_PER_CHUNK);
		
		return inRange(position, MIN_CHUNK_X_POS, MAX_CHUNK_X_POS)
				&& inRange(z1, MIN_CHUNK_Z_POS, MAX_CHUNK_Z_POS)
				&& inRange(blockType, EMPTY_BLOCK_ID, LAST_BLOCK_ID);
	}
	
	private bool inRange(int val, int min, int max)
	{
		if (val >= min && val <= max) {
			return true;
		}
		return false;
	}
}
