/// <summary>
/// Block ids by name, compared with Block.Id; equal to the BlockSet ids.
/// </summary>
public static class BlockIdentifier
{
	public const byte Stone = 1;
	public const byte DirtGrass = 2;
	public const byte Bedrock = 7;
	public const byte WoodenLog = 17;
	public const byte SparseLeaves = 18;
	public const byte DenseLeaves = 118;
}
