/*
 * Creates a new TileEntity, given the map.
 */
using Assets.Scripts.Map;

public interface ITileEntityProvider
{
	TileEntity CreateNewTileEntity(Map map);
}
