/*
 * Turns an entity and a target into a PathEntity of grid points. The public CreateEntityPathTo
 * overloads convert the target to block coordinates and reach one private routine. That routine
 * resets per-search state, opens start and end through OpenPoint, searches from the start in AddToPath and
 * reads back the Previous chain in CreateEntityPath. GetCollideBlockType classifies the blocks an
 * entity-sized box would cover, and GetSafePoint and FindPathOptions use it to accept neighbours,
 * step-ups and bounded drops. The point cache and buffers are instance state that each search
 * resets or overwrites, so searches must not overlap.
 */
using System.Collections.Generic;
using UnityEngine;

internal partial class PathFinder  {
    private Map _map;
    private bool _isWoddenDoorAllowed;
    private bool _isMovementBlockAllowed;
    private bool _isPathingInWater;
    private bool _canEntityDrown;
    private Path _path = new Path();
    /// <summary>
    /// Holds one PathPoint per coordinate key for the current search, so every lookup of a
    /// coordinate shares the same instance.
    /// </summary>
    private Dictionary<int, PathPoint> _pointMap = new Dictionary<int, PathPoint>();
    /// <summary>
    /// Scratch buffer refilled from index 0 by FindPathOptions; only the first count entries it
    /// returns belong to the latest call.
    /// </summary>
    private PathPoint[] _pathOptions = new PathPoint[32];

    public PathFinder(Map map, bool isWoddenDoorAllowed, bool isMovementlockAllowed, bool isPathingInWater, bool canEntityDrown) {
        this._map = map;
        this._isWoddenDoorAllowed = isWoddenDoorAllowed;
        this._isMovementBlockAllowed = isMovementlockAllowed;
        this._isPathingInWater = isPathingInWater;
        this._canEntityDrown = canEntityDrown;
    }

    public PathEntity CreateEntityPathTo(Entity fromEntity, Entity toEntity, float minDistance) {
        return this.CreateEntityPathTo(fromEntity, toEntity.Position.x + 0.5f, toEntity.BoundingBox.MinY + 0.5f, toEntity.Position.z + 0.5f, minDistance);
    }

    /// <summary>
    /// Adds 0.5 to centre the target in its block, e.g. block (4, 7, 2) becomes (4.5, 7.5, 2.5).
    /// </summary>
    public PathEntity CreateEntityPathTo(Entity entity, int x, int y, int z, float maxDistance) {
        return this.CreateEntityPathTo(entity, (float)x + 0.5f, (float)y + 0.5f, (float)z + 0.5f, maxDistance);
    }

    private PathEntity CreateEntityPathTo(Entity entity, float x, float y, float z, float maxDistance) {
        // Both must be cleared first, since cached points would otherwise carry links and
        // distances from the previous search.
        this._path.ClearPath();
        this._pointMap.Clear();
        bool pathingInWater = this._isPathingInWater;
        // Rounds the feet height to the nearest block: MinY 3.6 gives floor(4.1) = 4.
        int num = Mathf.FloorToInt(entity.BoundingBox.MinY + 0.5f);
        // An entity that can drown and is in water starts from the first block above the run of
        // ids 8 and 9 in its column, and the search runs with water pathing off until the flag is
        // restored after AddToPath.
        if (this._canEntityDrown && entity.IsInWater) {
            num = (int)entity.BoundingBox.MinY;
            int id = this._map.GetBlock(Mathf.FloorToInt(entity.Position.x), num, Mathf.FloorToInt(entity.Position.z)).Id;
            while (id == 8 || id == 9) {
                num++;
                id = this._map.GetBlock(Mathf.FloorToInt(entity.Position.x), num, Mathf.FloorToInt(entity.Position.z)).Id;
            }
            pathingInWater = this._isPathingInWater;
            this._isPathingInWater = false;
        }
        PathPoint start = this.OpenPoint(Mathf.FloorToInt(entity.BoundingBox.MinX + 0.5f), num, Mathf.FloorToInt(entity.BoundingBox.MinZ + 0.5f));
        // The target arrives with its half block added; subtracting half the width gives the start's
        // reference, the minimum corner plus half a block: x 10.5 with width 0.6 gives floor(10.2) = 10,
        // as an entity of that block (MinX 9.7) starts from.
        PathPoint end = this.OpenPoint(Mathf.FloorToInt(x - entity.Width * 0.5f), Mathf.FloorToInt(y), Mathf.FloorToInt(z - entity.Width * 0.5f));
        PathPoint unused = new PathPoint(Mathf.FloorToInt(entity.Width + 1f), Mathf.FloorToInt(entity.Height + 1f), Mathf.FloorToInt(entity.Width + 1f));
        PathEntity pathEntity = this.AddToPath(entity, start, end, unused, maxDistance);
        this._isPathingInWater = pathingInWater;
        return pathEntity;
    }

    private PathEntity AddToPath(Entity entity, PathPoint start, PathPoint end, PathPoint unused, float maxDistance) {
        // Seeds the start: nothing travelled yet, and the squared distance to end serves as both
        // the next-step and the target estimate.
        start.TotalPathDistance = 0f;
        start.DistanceToNext = start.SqrDistanceTo(end);
        start.DistanceToTarget = start.DistanceToNext;
        this._path.ClearPath();
        this._path.AddPoint(start);
        // Takes the open point nearest the target until end is reached; failing that, the path
        // leads to the closest point reached, and to none when that is the start.
        PathPoint closest = start;
        while (!this._path.IsPathEmpty) {
            PathPoint current = this._path.Dequeue();
            if (current == end) {
                return this.CreateEntityPath(start, end);
            }
            if (current.SqrDistanceTo(end) < closest.SqrDistanceTo(end)) {
                closest = current;
            }
            current.IsFirst = true;
            int count = this.FindPathOptions(entity, current, unused, end, maxDistance);
            for (int i = 0; i < count; i++) {
                PathPoint option = this._pathOptions[i];
                float total = current.TotalPathDistance + current.SqrDistanceTo(option);
                if (!option.IsAssigned || total < option.TotalPathDistance) {
                    option.Previous = current;
                    option.TotalPathDistance = total;
                    option.DistanceToNext = option.SqrDistanceTo(end);
                    if (option.IsAssigned) {
                        this._path.ChangeDistance(option, total + option.DistanceToNext);
                    } else {
                        option.DistanceToTarget = total + option.DistanceToNext;
                        this._path.AddPoint(option);
                    }
                }
            }
        }
        return closest == start ? null : this.CreateEntityPath(start, closest);
    }

    private int FindPathOptions(Entity entity, PathPoint currentPoint, PathPoint pathPoint1, PathPoint targetPoint, float maxDistance) {
        int num = 0;
        // b is the step-up height passed to GetSafePoint: 1 when the check one block above the
        // current point returns 1.
        byte b = 0;
        if (this.GetCollideBlockType(entity, -currentPoint.X, currentPoint.Y + 1, currentPoint.Z, pathPoint1) == 1) {
            b = 1;
        }
        PathPoint safePoint = this.GetSafePoint(entity, currentPoint.X, currentPoint.Y, currentPoint.Z + 1, pathPoint1, b);
        PathPoint safePoint2 = this.GetSafePoint(entity, currentPoint.X - 1, currentPoint.Y, currentPoint.Z, pathPoint1, b);
        PathPoint safePoint3 = this.GetSafePoint(entity, currentPoint.X + 1, currentPoint.Y, currentPoint.Z, pathPoint1, (int)b);
        PathPoint safePoint4 = this.GetSafePoint(entity, currentPoint.X, currentPoint.Y, currentPoint.Z - 1, pathPoint1, (int)b);
        // Squared so it can be compared with SqrDistanceTo without a square root, e.g. 16 becomes
        // 256.
        maxDistance *= maxDistance;
        if (safePoint != null && !safePoint.IsFirst && safePoint.SqrDistanceTo(targetPoint) < maxDistance) {
            this._pathOptions[num++] = safePoint;
        }
        if (safePoint2 != null && !safePoint2.IsFirst && safePoint2.SqrDistanceTo(targetPoint) < maxDistance) {
            this._pathOptions[num++] = safePoint2;
        }
        if (safePoint3 != null && !safePoint3.IsFirst && safePoint3.SqrDistanceTo(targetPoint) < maxDistance) {
            this._pathOptions[num++] = safePoint3;
        }
        if (safePoint4 != null && !safePoint4.IsFirst && safePoint4.SqrDistanceTo(targetPoint) < maxDistance) {
            this._pathOptions[num++] = safePoint4;
        }
        return num;
    }

    private PathPoint GetSafePoint(Entity entity, int x, int y, int z, PathPoint pathPoint, int distance) {
        PathPoint pathPoint2 = null;
        // pathPoint supplies the box size through its X, Y and Z, not a position.
        int num = this.GetCollideBlockType(entity, -x, y, z, pathPoint);
        // A result of 2 returns at once, with no drop check below it.
        if (num == 2) {
            return this.OpenPoint(x, y, z);
        }
        if (num == 1) {
            pathPoint2 = this.OpenPoint(x, y, z);
        }
        if (pathPoint2 == null && distance > 0 && num != -3 && num != -4 && this.GetCollideBlockType(entity, -x, y + distance, z, pathPoint) == 1) {
            pathPoint2 = this.OpenPoint(x, y + distance, z);
            y += distance;
        }
        if (pathPoint2 != null) {
            int num2 = 0;
            int num3 = 0;
            // Lowers the point while the box below is open (1). With SafeDistance 3 from y 10:
            // open at 9, 8 and 7 moves the point to 7; if 6 is open too, num2 has reached 3 and
            // the candidate is rejected.
            while (y > 0) {
                num3 = this.GetCollideBlockType(entity, -x, y - 1, z, pathPoint);
                if (this._isPathingInWater && num3 == -1) {
                    return null;
                }
                if (num3 != 1) {
                    break;
                }
                if (num2++ >= entity.SafeDistance) {
                    return null;
                }
                y--;
                if (y > 0) {
                    pathPoint2 = this.OpenPoint(x, y, z);
                }
            }
            // The fall ended on lava the entity cannot handle, so the candidate is rejected.
            if (num3 == -2) {
                return null;
            }
        }
        return pathPoint2;
    }

    private PathPoint OpenPoint(int x, int y, int z) {
        int key = PathPoint.MakeHash(x, y, z);
        PathPoint pathPoint;
        this._pointMap.TryGetValue(key, out pathPoint);
        if (pathPoint == null) {
            pathPoint = new PathPoint(x, y, z);
            this._pointMap.Add(key, pathPoint);
        }
        return pathPoint;
    }

    public int GetCollideBlockType(Entity entity, int x, int y, int z, PathPoint pathPoint) {
        return PathFinder.GetCollideBlockType(entity, x, y, z, pathPoint, this._isPathingInWater, this._isMovementBlockAllowed, this._isWoddenDoorAllowed);
    }

    /// <summary>
    /// Scans the box from (x, y, z) with extent pathPoint.X × Y × Z, e.g. size (2, 3, 2) checks 12
    /// blocks. Codes: 0 blocked, -1 ids 8 or 9 with water pathing on, -2 unhandled lava, 1 clear, 2
    /// clear but containing ids 8 or 9. The first blocking block ends the scan; a zero extent
    /// checks nothing and returns 1.
    /// </summary>
    public static int GetCollideBlockType(Entity entity, int x, int y, int z, PathPoint pathPoint, bool pathingInWater, bool movementBlockAllowed, bool woddenDoorAllowed) {
        bool flag = false;
        for (int i = x; i < x + pathPoint.X; i++) {
            for (int i2 = y; i2 < y + pathPoint.Y; i2++) {
                for (int i3 = z; i3 < z + pathPoint.Z; i3++) {
                    BlockData blockData = Map.Instance.GetBlockData(i, i2, i3);
                    int id = blockData.Id;
                    if (id > 0) {
                        if (id != 8 && id != 9) {
                            if (!woddenDoorAllowed && id == 62) {
                                return 0;
                            }
                        } else {
                            if (pathingInWater) {
                                return -1;
                            }
                            flag = true;
                        }
                        // Obstacles block unless movementBlockAllowed is set and the id is 62;
                        // lava-material obstacles give -2 instead, or are passed over when the
                        // entity has HandleLavaMovement.
                        if (blockData.IsObstacle) {
                            if (!movementBlockAllowed || id != 62) {
                                BlockMaterial material = blockData.Block.Material;
                                if (material != BlockMaterial.Lava) {
                                    return 0;
                                }
                                if (!entity.HandleLavaMovement) {
                                    return -2;
                                }
                            }
                        }
                    }
                }
            }
        }
        if (!flag) {
            return 1;
        }
        return 2;
    }

    private PathEntity CreateEntityPath(PathPoint start, PathPoint end) {
        // Counts the chain from end through Previous, then fills an array of that size backwards
        // so the earliest point is at index 0 and end is last: A ← B ← end gives [A, B, end].
        int num = 1;
        PathPoint previous = end;
        while (previous.Previous != null) {
            previous = previous.Previous;
            num++;
        }
        PathPoint[] array = new PathPoint[num];
        previous = end;
        num--;
        array[num] = end;
        while (previous.Previous != null) {
            previous = previous.Previous;
            array[--num] = previous;
        }
        return new PathEntity(array);
    }
}     /* class PathFinder */
