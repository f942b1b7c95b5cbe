/*
 * Implements a small cross-shaped block whose data records how it is attached: 1–4 on a side and 5
 * on the block below, with 0 offset like 5. GetMetaData turns the placement side into that value.
 * The offset methods shift the model 0.25 along x or z to match. OnNeighborBlockChange drops the
 * torch when the one neighbour it checks becomes null. Placed torches register with their chunk
 * for particle generation, and GenerateParticle occasionally emits a torch particle.
 */
using UnityEngine;

internal class TorchBlock : CrossBlock
{
    /// <summary>
    /// The size is 0.35 wide and 0.7 tall in every state; only the offset varies.
    /// </summary>
    private static readonly Vector3 Size = new Vector3(0.35f, 0.7f, 0.35f);

    public TorchBlock(byte id) : base(id, BlockMaterial.Torch)
    {
        NeedGenerateParticles = true;
    }

    public override Vector3 GetSize(BlockData blockData)
    {
        return Size;
    }

    public override Vector3 GetCenterOffset(BlockData blockData)
    {
        // Every case lowers the model by 0.15. Side states 1–4 also move it 0.25 along x or z, so
        // data 4 sits at z +0.25. Values above 5 get no offset.
        switch (blockData.Data)
        {
            case 5:
            case 0:
                return new Vector3(0f, -0.15f, 0f);
            case 4:
                return new Vector3(0f, -0.15f, 0.25f);
            case 3:
                return new Vector3(0f, -0.15f, -0.25f);
            case 2:
                return new Vector3(0.25f, -0.15f, 0f);
            case 1:
                return new Vector3(-0.25f, -0.15f, 0f);
            default:
                return Vector3.zero;
        }
    }

    public override Vector3 GetCursorCenterOffset(BlockData blockData, Map map, Vector3i position)
    {
        // Uses the same layout as GetCenterOffset, but shifts 0.3 sideways instead of 0.25.
        switch (blockData.Data)
        {
            case 5:
            case 0:
                return new Vector3(0f, -0.15f, 0f);
            case 4:
                return new Vector3(0f, -0.15f, 0.3f);
            case 3:
                return new Vector3(0f, -0.15f, -0.3f);
            case 2:
                return new Vector3(0.3f, -0.15f, 0f);
            case 1:
                return new Vector3(-0.3f, -0.15f, 0f);
            default:
                return Vector3.zero;
        }
    }

    public override bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        Block block = map.GetBlock(hitPosition);
        // Support is any opaque block that is not leaves, plants or id 44. Id 85 also counts, but
        // only when its top face is clicked. A bottom face never accepts a torch.
        bool hasSupport = (!block.Transparent && block.Material != BlockMaterial.Leaves && block.Material != BlockMaterial.Plants && block.Id != 44) || (block.Id == 85 && side == CardinalDirections.Top);
        return hasSupport && side != CardinalDirections.Bottom && base.CanBePlaced(map, side, hitPosition);
    }

    public override bool IsPlacedRelativePlayer()
    {
        return false;
    }

    public override void OnNeighborBlockChange(Map map, Vector3i position)
    {
        byte data = map.GetBlockData(position).Data;
        bool shouldBreak = false;
        // Each attachment value checks one neighbour, and only a null block there breaks the
        // torch. Data 0 and values above 5 never break here.
        switch (data)
        {
            case 1:
                shouldBreak = map.GetBlock(position + (Vector3i) CardinalDirections.West) == null;
                break;

            case 2:
                shouldBreak = map.GetBlock(position + (Vector3i) CardinalDirections.East) == null;
                break;

            case 3:
                shouldBreak = map.GetBlock(position + (Vector3i) CardinalDirections.South) == null;
                break;

            case 4:
                shouldBreak = map.GetBlock(position + (Vector3i) CardinalDirections.North) == null;
                break;

            case 5:
                shouldBreak = map.GetBlock(position + Vector3i.Down) == null;
                break;
        }
        if (shouldBreak)
        {
            HarvestBlock(map, position);
            BreakBlock(map, position);
        }
    }

    public override BlockMetaData GetMetaData(CardinalDirections direction, Map map, Vector3i cursorPos)
    {
        // Bottom and any unlisted side leave DataLo at its default of 0.
        var result = default(BlockMetaData);
        switch (direction)
        {
            case CardinalDirections.East:
                result.DataLo = 1;
                break;

            case CardinalDirections.West:
                result.DataLo = 2;
                break;

            case CardinalDirections.South:
                result.DataLo = 4;
                break;

            case CardinalDirections.North:
                result.DataLo = 3;
                break;

            case CardinalDirections.Top:
                result.DataLo = 5;
                break;
        }
        return result;
    }

    public override void GenerateParticle(Map map, Vector3i pos)
    {
        base.UpdateTick(map, pos);
        // About one call in 50 emits a particle.
        if (Random.Range(0, 50) == 0)
        {
            var emitterPosition = new Vector3();
            int x = pos.x;
            int y = pos.y;
            int z = pos.z;
            switch (map.GetBlockData(-x, y, z).Data)
            {
                // Side states emit 0.19 off centre, on the same side as their model offset, and
                // 0.38 above the block origin. Other states emit straight above.
                case 1:
                    emitterPosition.Set(x - 0.19f, y + 0.38f, z);
                    break;

                case 2:
                    emitterPosition.Set(x + 0.19f, y + 0.38f, z);
                    break;

                case 3:
                    emitterPosition.Set(x, y + 0.38f, z - 0.19f);
                    break;

                case 4:
                    emitterPosition.Set(x, y + 0.38f, z + 0.19f);
                    break;

                default:
                    emitterPosition.Set(pos.x, pos.y + 0.38f, pos.z);
                    break;
            }
            ParticleGenerator.Instance.GenerateParticle(ParticleGenerator.Instance.TorchParticle, map,
                emitterPosition);
        }
    }

    public override void OnBlockAdded(Map map, int x, int y, int z)
    {
        base.OnBlockAdded(map, x, y, z);
        Vector2i chunkPos = Chunk.ToChunkPosition(x, z);
        Chunk chunk = map.GetChunk(chunkPos);
        chunk.OnAddNeedParticlesBlock(new InteractableItem(this, new Vector3i(-x, y, z)));
    }
}
