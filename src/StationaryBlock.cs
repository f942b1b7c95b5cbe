/*
 * A fluid block that adds nothing to the base fluid behaviour; only its id and material vary.
 */
using UnityEngine;

public class StationaryBlock : FluidBlock
{
    public StationaryBlock(byte id, BlockMaterial blockMaterial) : base(id, blockMaterial)
    {
    }
}
