/// <summary>
/// Placeholder chunk whose position can be moved to answer lookups for missing columns.
/// </summary>
public class StubChunk : Chunk
{
    public StubChunk() : base(Vector2i.Zero, true) {
    }

    public void SetPosition(Vector2i position)
    {
        Position = position;
    }
}
