using UnityEngine;

/// <summary>
/// What a moving object (a thrown entity) struck: a block face or an entity, and where.
/// </summary>
public class MovingObjectPosition
{
    public int BlockX;
    public int BlockY;
    public int BlockZ;
    public int SideHit;

    /// <summary>
    /// The entity struck, or null for a block.
    /// </summary>
    public Entity EntityHit;

    /// <summary>
    /// The point struck, in engine space.
    /// </summary>
    public Vector3 HitVec;

    public MovingObjectPosition(int x, int y, int z, int side, Vector3 hitVec)
    {
        BlockX = x;
        BlockY = y;
        BlockZ = z;
        SideHit = side;
        HitVec = hitVec;
    }
}
