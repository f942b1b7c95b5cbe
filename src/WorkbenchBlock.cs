/*
 * When activated, passes its id, position and metadata to OnBlockClicked, and returns true only in
 * survival games.
 */
using UnityEngine;

public class WorkbenchBlock : Block
{
    public WorkbenchBlock(byte id) : base(id, BlockMaterial.Wood)
    {
    }

    public override bool OnBlockActivated(Map map, Vector3i position, byte metadata)
    {
        OnBlockClicked(Id, position, metadata);
        return Globals.GameType == GameType.Survival;
    }
}
