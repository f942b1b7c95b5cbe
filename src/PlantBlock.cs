/// <summary>
/// Base class for cross-shaped plants. Placement needs a Ground-material block directly below the
/// target cell, which is the hit position plus the side, one step down. When the block below
/// becomes null, the plant harvests and breaks itself.
/// </summary>
public class PlantBlock : CrossBlock
{
    public PlantBlock(byte id, BlockMaterial material)
        : base(id, material)
    {
    }

    public override bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        Block block = map.GetBlock(hitPosition + (Vector3i)side + Vector3i.Down);
        if (block == null || block.Material != BlockMaterial.Ground)
        {
            return false;
        }
        return base.CanBePlaced(map, side, hitPosition);
    }

    public override void OnNeighborBlockChange(Map map, Vector3i position)
    {
        Block block = map.GetBlock(position + Vector3i.Down);
        if (block == null)
        {
            HarvestBlock(map, position);
            BreakBlock(map, position);
        }
    }
}
