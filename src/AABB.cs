using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Axis-aligned box in engine space for collisions of entities and blocks. Boxes made by the
/// methods that return a new box come from AABBPool and live until the pool is cleaned (each
/// frame, by TimeController); a box kept longer is made with NewBoundingBox.
/// </summary>
public class AABB
{
    public float MinX;
    public float MinY;
    public float MinZ;
    public float MaxX;
    public float MaxY;
    public float MaxZ;

    private AABB(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
    {
        SetBounds(minX, minY, minZ, maxX, maxY, maxZ);
    }

    public static AABB NewBoundingBox(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
    {
        return new AABB(minX, minY, minZ, maxX, maxY, maxZ);
    }

    public Vector3 Center
    {
        get { return new Vector3((MinX + MaxX) * 0.5f, (MinY + MaxY) * 0.5f, (MinZ + MaxZ) * 0.5f); }
    }

    public Vector3 Size
    {
        get { return new Vector3(MaxX - MinX, MaxY - MinY, MaxZ - MinZ); }
    }

    public void SetBounds(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
    {
        MinX = minX;
        MinY = minY;
        MinZ = minZ;
        MaxX = maxX;
        MaxY = maxY;
        MaxZ = maxZ;
    }

    public void SetBounds(AABB other)
    {
        SetBounds(other.MinX, other.MinY, other.MinZ, other.MaxX, other.MaxY, other.MaxZ);
    }

    public AABB Copy()
    {
        return AABBPool.GetAABB(MinX, MinY, MinZ, MaxX, MaxY, MaxZ);
    }

    /// <summary>
    /// Moves this box.
    /// </summary>
    public void Offset(float x, float y, float z)
    {
        MinX += x;
        MinY += y;
        MinZ += z;
        MaxX += x;
        MaxY += y;
        MaxZ += z;
    }

    /// <summary>
    /// A copy moved by the given amounts.
    /// </summary>
    public AABB GetOffsetBoundingBox(float x, float y, float z)
    {
        return AABBPool.GetAABB(MinX + x, MinY + y, MinZ + z, MaxX + x, MaxY + y, MaxZ + z);
    }

    /// <summary>
    /// A copy stretched along a movement: each side that faces the movement is moved by it.
    /// </summary>
    public AABB AddCoord(float x, float y, float z)
    {
        float minX = MinX, minY = MinY, minZ = MinZ, maxX = MaxX, maxY = MaxY, maxZ = MaxZ;

        if (x < 0f) minX += x;
        if (x > 0f) maxX += x;
        if (y < 0f) minY += y;
        if (y > 0f) maxY += y;
        if (z < 0f) minZ += z;
        if (z > 0f) maxZ += z;

        return AABBPool.GetAABB(minX, minY, minZ, maxX, maxY, maxZ);
    }

    /// <summary>
    /// A copy grown by the given amounts on both sides of each axis (shrunk for negative ones).
    /// </summary>
    public AABB Expand(float x, float y, float z)
    {
        return AABBPool.GetAABB(MinX - x, MinY - y, MinZ - z, MaxX + x, MaxY + y, MaxZ + z);
    }

    /// <summary>
    /// A copy shrunk by the given amounts on both sides of each axis.
    /// </summary>
    public AABB Contract(float x, float y, float z)
    {
        return AABBPool.GetAABB(MinX + x, MinY + y, MinZ + z, MaxX - x, MaxY - y, MaxZ - z);
    }

    /// <summary>
    /// A box of the same size standing with the middle of its bottom at the given feet position.
    /// </summary>
    public AABB TranslateEntityBB(Vector3 feetPosition)
    {
        float halfX = (MaxX - MinX) * 0.5f;
        float halfZ = (MaxZ - MinZ) * 0.5f;
        return AABBPool.GetAABB(feetPosition.x - halfX, feetPosition.y, feetPosition.z - halfZ,
            feetPosition.x + halfX, feetPosition.y + (MaxY - MinY), feetPosition.z + halfZ);
    }

    /// <summary>
    /// True when the boxes overlap; boxes that only touch do not.
    /// </summary>
    public bool IntersectWith(AABB other)
    {
        return other.MaxX > MinX && other.MinX < MaxX &&
               other.MaxY > MinY && other.MinY < MaxY &&
               other.MaxZ > MinZ && other.MinZ < MaxZ;
    }

    public bool IsVec3Inside(Vector3 point)
    {
        return point.x > MinX && point.x < MaxX &&
               point.y > MinY && point.y < MaxY &&
               point.z > MinZ && point.z < MaxZ;
    }

    public float GetAverageEdgeLength()
    {
        return ((MaxX - MinX) + (MaxY - MinY) + (MaxZ - MinZ)) / 3f;
    }

    #region Movement clipping

    /// <summary>
    /// Clips a movement along X of the moving box so that it stops at this box. Only boxes that
    /// overlap this one in Y and Z can be stopped.
    /// </summary>
    public float CalculateXOffset(AABB moving, float offset)
    {
        if (moving.MaxY <= MinY || moving.MinY >= MaxY || moving.MaxZ <= MinZ || moving.MinZ >= MaxZ)
        {
            return offset;
        }

        if (offset > 0f && moving.MaxX <= MinX)
        {
            float distance = MinX - moving.MaxX;
            if (distance < offset)
            {
                offset = distance;
            }
        }
        else if (offset < 0f && moving.MinX >= MaxX)
        {
            float distance = MaxX - moving.MinX;
            if (distance > offset)
            {
                offset = distance;
            }
        }

        return offset;
    }

    /// <summary>
    /// Clips a movement along Y of the moving box so that it stops at this box.
    /// </summary>
    public float CalculateYOffset(AABB moving, float offset)
    {
        if (moving.MaxX <= MinX || moving.MinX >= MaxX || moving.MaxZ <= MinZ || moving.MinZ >= MaxZ)
        {
            return offset;
        }

        if (offset > 0f && moving.MaxY <= MinY)
        {
            float distance = MinY - moving.MaxY;
            if (distance < offset)
            {
                offset = distance;
            }
        }
        else if (offset < 0f && moving.MinY >= MaxY)
        {
            float distance = MaxY - moving.MinY;
            if (distance > offset)
            {
                offset = distance;
            }
        }

        return offset;
    }

    /// <summary>
    /// Clips a movement along Z of the moving box so that it stops at this box.
    /// </summary>
    public float CalculateZOffset(AABB moving, float offset)
    {
        if (moving.MaxX <= MinX || moving.MinX >= MaxX || moving.MaxY <= MinY || moving.MinY >= MaxY)
        {
            return offset;
        }

        if (offset > 0f && moving.MaxZ <= MinZ)
        {
            float distance = MinZ - moving.MaxZ;
            if (distance < offset)
            {
                offset = distance;
            }
        }
        else if (offset < 0f && moving.MinZ >= MaxZ)
        {
            float distance = MaxZ - moving.MinZ;
            if (distance > offset)
            {
                offset = distance;
            }
        }

        return offset;
    }

    #endregion

    /// <summary>
    /// Boxes reused within a frame: GetAABB hands out the next one, CleanPool makes them all free
    /// again.
    /// </summary>
    public static class AABBPool
    {
        private static readonly List<AABB> _pool = new List<AABB>();
        private static int _nextPoolIndex;

        public static AABB GetAABB(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
        {
            AABB aabb;
            if (_nextPoolIndex >= _pool.Count)
            {
                aabb = new AABB(minX, minY, minZ, maxX, maxY, maxZ);
                _pool.Add(aabb);
            }
            else
            {
                aabb = _pool[_nextPoolIndex];
                aabb.SetBounds(minX, minY, minZ, maxX, maxY, maxZ);
            }

            _nextPoolIndex++;
            return aabb;
        }

        public static void CleanPool()
        {
            _nextPoolIndex = 0;
        }
    }
}
