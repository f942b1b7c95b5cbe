/// <summary>
/// Directional chest that marks itself a container and returns a fresh ChestTileEntity on each
/// call. It refuses placement from below or against another chest, and reports activation as
/// handled only in Survival.
/// </summary>
public class ChestBlock : DirectionalBlock, ITileEntityProvider
{
    public ChestBlock(byte id) : base(id, BlockMaterial.Wood)
    {
        BlockContainer = true;
    }

    public override bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        bool notdoubleChest = !(map.GetBlock(hitPosition) is ChestBlock);

        return base.CanBePlaced(map, side, hitPosition) && side != CardinalDirections.Bottom && notdoubleChest;
    }

    public TileEntity CreateNewTileEntity(Map map)
    {
        ChestTileEntity chestTile = new ChestTileEntity();
        return chestTile;
    }

    public override bool OnBlockActivated(Map map, Vector3i position, byte metadata)
    {
        OnBlockClicked(Id, position, metadata);

        return Globals.GameType == GameType.Survival;
    }
}
