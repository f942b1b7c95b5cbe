/*
 * Finds the nearest destroyable block along a ray. It rounds the ray's start and end to whole
 * cells and scans every cell in the box between them. Each block is tested against its own size
 * and centre offset, and the smallest hit distance is kept. Map X is mirrored from Unity X: cells
 * are read at -x, and hit points go through InvertXCoord before the face lookup. The Raycast
 * overloads nudge the hit point slightly along the ray to pick the block that was struck. They can
 * then step to the neighbouring cell across the face reported by GetBlockSide, which compares the
 * hit's offset from the block centre with half the block size.
 */
using Assets.Scripts;
using Assets.Scripts.Tools;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class RayBoxCollision
{
    //lockY - for buildings physics raycast
    public static Vector3? Intersection(Map map, Ray ray, float distance, bool lockY = false)
    {
        //-------input
        Vector3 startPoint = ray.origin;
        Vector3 endPoint = ray.origin + (ray.direction * distance);

        int startX = Vector3i.RoundToInt(startPoint.x);
        int startY = Vector3i.RoundToInt(startPoint.y);
        int startZ = Vector3i.RoundToInt(startPoint.z);

        int endX = Vector3i.RoundToInt(endPoint.x);
        int endY = Vector3i.RoundToInt(endPoint.y);
        int endZ = Vector3i.RoundToInt(endPoint.z);

        // With lockY the scan covers only the starting row of Y cells.
        if (lockY)
        {
            endY = startY;
        }

        // The bounds are sorted so each loop runs upward. The direction of the ray doesn't matter
        // here, because every block is tested on its own and the minimum distance is kept.
        int temp;
        if (startX > endX)
        {
            temp = startX;
            startX = endX;
            endX = temp;
        }
        if (startY > endY)
        {
            temp = startY;
            startY = endY;
            endY = temp;
        }
        if (startZ > endZ)
        {
            temp = startZ;
            startZ = endZ;
            endZ = temp;
        }

        // A miss returns float.MaxValue, so Mathf.Min leaves nearest unchanged. A hit exactly at
        // the maximum distance is reported as no hit.
        float nearest = distance;

        for (int z = startZ; z <= endZ; z++)
        {
            for (int y = startY; y <= endY; y++)
            {
                for (int x = startX; x <= endX; x++)
                {
                    // The map is read at -x, while the box is placed at Unity +x plus the block's
                    // centre offset.
                    var blockData = map.GetBlockData(-x, y, z);
                    Block block = blockData.Block;

                    Vector3i currentPos = new Vector3i(-x, y, z);

                    float dist;
                    if (blockData.IsDestroyable)
                    {
                        dist = RayBoxIntersection(ray, new Vector3(x, y, z) + block.GetCenterOffset(blockData, map, currentPos), block.GetSize(blockData, map, currentPos));
                        nearest = Mathf.Min(nearest, dist);
                    }
                }
            }
        }

        // Example: a ray from (0.4, 1, 0) along +X with distance 3 scans x 0..3 in the single row
        // y 1, z 0. If it hits a box 1.5 away, the result is origin + direction * 1.5.
        if (!Mathf.Approximately(nearest, distance))
        {
            return ray.origin + ray.direction * nearest;
        }
        return null;
    }

    public static float RayBoxIntersection(Ray ray, Vector3 center, Vector3 size)
    {
        //returns distance to box. Note that unlike Intersection(), this method doesn't check if the distance <= max ray distance
        Bounds bounds = new Bounds(center, size);

        // A zero direction returns 0, which Intersection then takes as a hit at the ray origin.
        if (ray.direction == Vector3.zero)
        {
            return 0;
        }

        float dist;

        bool hit = bounds.IntersectRay(ray, out dist);

        if (hit)
        {
            DrawBounds.ForDebug(bounds, Color.black, 0f);
            return dist;
        }
        // A miss is float.MaxValue, so callers comparing with Mathf.Min ignore it.
        return float.MaxValue;
    }

    public static Vector3i? Raycast(Map map, bool inside, Ray worldRay)
    {
        Vector3? hit = Intersection(map, worldRay, Globals.InteractionDistance);
        if (hit.HasValue)
        {
            Vector3 mVector3I = hit.Value;
            // The hit lies on the block's surface. Moving it 0.01 along the ray puts it inside the
            // struck block, so the conversion lands on that block and not on its neighbour.
            Vector3i p = Vector3i.Unity2MapPosition(mVector3I + (worldRay.direction * 0.01f));

            // When not inside, the result is the empty cell across the face that was hit, which is
            // where a placed block would go.
            if (!inside)
            {
                CardinalDirections dir = GetBlockSide(
                        mVector3I.InvertXCoord(),
                        p,
                        map
                    );

                p += dir;
            }

            return p;
        }

        return null;
    }

    /// <summary>
    /// Same as the overload above, with a caller-chosen reach in place of
    /// Globals.InteractionDistance.
    /// </summary>
    public static Vector3i? Raycast(Map map, bool inside, Ray worldRay, float interactionDistance)
    {
        Vector3? hit = Intersection(map, worldRay, interactionDistance);
        if (hit.HasValue)
        {
            Vector3 mVector3I = hit.Value;
            Vector3i p = Vector3i.Unity2MapPosition(mVector3I + (worldRay.direction * 0.01f));

            if (!inside)
            {
                CardinalDirections dir = GetBlockSide(
                        mVector3I.InvertXCoord(),
                        p,
                        map
                    );

                p += dir;
            }

            return p;
        }

        return null;
    }

    /// <summary>
    /// On a miss, all three outputs are null. On a hit, it gives the struck block, the cell across
    /// the hit face, and the exact hit point.
    /// </summary>
    public static void Raycast(Map map, Ray worldRay, out Vector3i? blockPos, out Vector3i? outBlockPos, out Vector3? intersectionPos)
    {
        blockPos = null;
        outBlockPos = null;
        intersectionPos = Intersection(map, worldRay, Globals.InteractionDistance);
        if (intersectionPos.HasValue)
        {
            Vector3 mVector3I = intersectionPos.Value;
            blockPos = Vector3i.Unity2MapPosition(mVector3I + (worldRay.direction * 0.01f));

            CardinalDirections dir = GetBlockSide(
                    mVector3I.InvertXCoord(),
                    blockPos.Value,
                    map);

            outBlockPos = blockPos == null ? (Vector3i?)null : blockPos.Value + dir;
        }
    }

    /// <summary>
    /// intersectionPos must already be X-inverted. The block's centre offset is mirrored on X to
    /// the same space before the offset from the block centre is taken.
    /// </summary>
    private static CardinalDirections GetBlockSide(Vector3 intersectionPos, Vector3i targetPos, Map map)
    {
        var blockData = map.GetBlockData(targetPos);
        Vector3 blockSize = blockData.Size / 2;

        Vector3 blockOffset = blockData.CenterOffset;
        blockOffset.x = blockOffset.x * -1;

        Vector3 pos = intersectionPos - targetPos - blockOffset;
        // Rounding to four decimals absorbs float error so that Mathf.Approximately can match a
        // face exactly.
        pos = RoundVec(pos, 4);

        // The faces are checked in the order X, Y, Z, and the first match wins, so hits on edges
        // or corners resolve to an X face. Example: a unit block hit at offset (0.5, 0.2, 0.1)
        // returns West.
        if (Mathf.Approximately(pos.x, blockSize.x))
        {
            return CardinalDirections.West;
        }
        if (Mathf.Approximately(pos.x, -blockSize.x))
        {
            return CardinalDirections.East;
        }
        if (Mathf.Approximately(pos.y, blockSize.y))
        {
            return CardinalDirections.Top;
        }
        if (Mathf.Approximately(pos.y, -blockSize.y))
        {
            return CardinalDirections.Bottom;
        }
        if (Mathf.Approximately(pos.z, blockSize.z))
        {
            return CardinalDirections.North;
        }
        if (Mathf.Approximately(pos.z, -blockSize.z))
        {
            return CardinalDirections.South;
        }
        // None means the point lies on no face within rounding, for example a hit point inside the
        // box.
        return CardinalDirections.None;
    }

    /// <summary>
    /// Casts the ray twice, once for the hit point and once through Raycast for the struck block.
    /// It returns None if either misses.
    /// </summary>
    public static CardinalDirections GetBlockSide(Map map, Ray worldRay)
    {
        Vector3? hit = Intersection(map, worldRay, Globals.InteractionDistance);

        Vector3i? inBlockPos = Raycast(map, true, worldRay)?.InvertXCoord();
        inBlockPos = inBlockPos == null ? (Vector3i?)null : Vector3i.Unity2MapPosition(inBlockPos.Value);

        if (inBlockPos == null || hit == null)
        {
            return CardinalDirections.None;
        }

        return GetBlockSide(hit.Value.InvertXCoord(), inBlockPos.Value, map);
    }

    /// <summary>
    /// Rounds each component to the given number of decimal places using Math.Round's default
    /// midpoint rule.
    /// </summary>
    static Vector3 RoundVec(Vector3 vec, int digits)
    {
        vec.x = (float) Math.Round(vec.x, digits);
        vec.y = (float) Math.Round(vec.y, digits);
        vec.z = (float) Math.Round(vec.z, digits);
        return vec;
    }
}
