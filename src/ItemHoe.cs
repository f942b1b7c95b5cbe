/*
 * Turns dirt or grassy dirt into farmland when the ray hits the top face of such a block. One
 * point of tool damage is applied before the map write, so it is spent even when
 * SetBlockAndRecompute returns false. Only a successful write sends NotifyBlockChange.
 */
using UnityEngine;

class ItemHoe : ItemTool
{
    public ItemHoe(byte id, ToolMaterial toolMaterial) : base(id, 1, toolMaterial)
    {
    }

    public override void OnItemUse(Map map, ItemStack itemStack, Ray ray)
    {
        Vector3i? placePosition, hitPosition;
        map.GetPositions(ray, out placePosition, out hitPosition);
        if (placePosition == null || hitPosition == null)
        {
            return;
        }
        var blockSide = RayBoxCollision.GetBlockSide(map, ray);
        Vector3i placeCell = placePosition.Value;
        Vector3i position = hitPosition.Value;
        var block = map.GetBlock(position);
        if (block != null && blockSide == CardinalDirections.Top && (block.Id == BlockSet.DIRT_ID || block.Id == BlockSet.DIRT_WITH_GRASS_ID))
        {
            itemStack.DamageItem(1);
            if (map.SetBlockAndRecompute(new BlockData(BlockSet.FARMLAND_ID, 1, 1, 1), position, true))
            {
                map.NotifyBlockChange(placeCell);
            }
        }
    }

    /// <summary>
    /// Breaking any block with a hoe reports false.
    /// </summary>
    public override bool OnBlockDestroyed(Map map, ItemStack itemStack, byte id, Vector3i position)
    {
        return false;
    }
}
