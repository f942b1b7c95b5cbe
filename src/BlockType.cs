/// <summary>
/// Block shape: either a full cube or a flat block.
/// </summary>
public enum BlockType
{
	Cube,
	Flat,
}
