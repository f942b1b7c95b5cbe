/*
 * A placeholder chunklet that reports itself fully solid and enclosed, so IsVisible is always
 * false, and returns one stub block for every coordinate. It starts at position zero until
 * SetPosition moves it, and it never subscribes to updates.
 */
using Assets.Scripts.Tools;

// Чанклет-заглушка, используется в начале игры (пока еще не создан реальный чанклет)
// Он же часть чанка, находящегося за пределами игрового мира.

public class ChunkletStub : Chunklet
{
	public ChunkletStub(Chunk chunk)
		: base(Vector3i.Zero, chunk)
	{
	}

	public void SetPosition(Vector3i position)
	{
		Position = position;
	}

	public static readonly BlockData StubBlockData = new BlockData(BlockSet.StubBlock, 0, 1, 1);

	public override bool IsSolid { get { return true; } }

	public override bool IsSurroundedBySolids { get { return true; } }

	public override BlockData GetBlock(Vector3i pos) { return StubBlockData; }

	public override BlockData GetBlock(int x, int y, int z) { return StubBlockData; }
}
