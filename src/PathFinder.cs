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
        int startY = Mathf.FloorToInt(entity.BoundingBox.MinY + 0.5f);
        // An entity that can drown and is in water starts from the first block above the run of
        // ids 8 and 9 in its column, and the search runs with water pathing off until the flag is
        // restored after AddToPath.
        if (this._canEntityDrown && entity.IsInWater) {
            startY = (int)entity.BoundingBox.MinY;
            int id = this._map.GetBlock(Mathf.FloorToInt(entity.Position.x), startY, Mathf.FloorToInt(entity.Position.z)).Id;
            while (id == 8 || id == 9) {
                startY++;
                id = this._map.GetBlock(Mathf.FloorToInt(entity.Position.x), startY, Mathf.FloorToInt(entity.Position.z)).Id;
            }
            pathingInWater = this._isPathingInWater;
            this._isPathingInWater = false;
        }
        PathPoint start = this.OpenPoint(Mathf.FloorToInt(entity.BoundingBox.MinX + 0.5f), startY, Mathf.FloorToInt(entity.BoundingBox.MinZ + 0.5f));
        // The target arrives with its half block added; subtracting half the width gives the start's
        // reference, the minimum corner plus half a block: x 10.5 with width 0.6 gives floor(10.2) = 10,
        // as an entity of that block (MinX 9.7) starts from.
        PathPoint end = this.OpenPoint(Mathf.FloorToInt(x - entity.Width * 0.5f), Mathf.FloorToInt(y), Mathf.FloorToInt(z - entity.Width * 0.5f));
        PathPoint entitySize = new PathPoint(Mathf.FloorToInt(entity.Width + 1f), Mathf.FloorToInt(entity.Height + 1f), Mathf.FloorToInt(entity.Width + 1f));
        PathEntity pathEntity = this.AddToPath(entity, start, end, entitySize, maxDistance);
        this._isPathingInWater = pathingInWater;
        return pathEntity;
    }

    private PathEntity AddToPath(Entity entity, PathPoint start, PathPoint end, PathPoint entitySize, float maxDistance) {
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
            int count = this.FindPathOptions(entity, current, entitySize, end, maxDistance);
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

    private int FindPathOptions(Entity entity, PathPoint currentPoint, PathPoint entitySize, PathPoint targetPoint, float maxDistance) {
        int count = 0;
        // stepUp is the step-up height passed to GetSafePoint: 1 when the check one block above the
        // current point returns 1.
        byte stepUp = 0;
        if (this.GetCollideBlockType(entity, -currentPoint.X, currentPoint.Y + 1, currentPoint.Z, entitySize) == 1) {
            stepUp = 1;
        }
        PathPoint pointPlusZ = this.GetSafePoint(entity, currentPoint.X, currentPoint.Y, currentPoint.Z + 1, entitySize, stepUp);
        PathPoint pointMinusX = this.GetSafePoint(entity, currentPoint.X - 1, currentPoint.Y, currentPoint.Z, entitySize, stepUp);
        PathPoint pointPlusX = this.GetSafePoint(entity, currentPoint.X + 1, currentPoint.Y, currentPoint.Z, entitySize, (int)stepUp);
        PathPoint pointMinusZ = this.GetSafePoint(entity, currentPoint.X, currentPoint.Y, currentPoint.Z - 1, entitySize, (int)stepUp);
        // Squared so it can be compared with SqrDistanceTo without a square root, e.g. 16 becomes
        // 256.
        maxDistance *= maxDistance;
        if (pointPlusZ != null && !pointPlusZ.IsFirst && pointPlusZ.SqrDistanceTo(targetPoint) < maxDistance) {
            this._pathOptions[count++] = pointPlusZ;
        }
        if (pointMinusX != null && !pointMinusX.IsFirst && pointMinusX.SqrDistanceTo(targetPoint) < maxDistance) {
            this._pathOptions[count++] = pointMinusX;
        }
        if (pointPlusX != null && !pointPlusX.IsFirst && pointPlusX.SqrDistanceTo(targetPoint) < maxDistance) {
            this._pathOptions[count++] = pointPlusX;
        }
        if (pointMinusZ != null && !pointMinusZ.IsFirst && pointMinusZ.SqrDistanceTo(targetPoint) < maxDistance) {
            this._pathOptions[count++] = pointMinusZ;
        }
        return count;
    }

    private PathPoint GetSafePoint(Entity entity, int x, int y, int z, PathPoint entitySize, int distance) {
        PathPoint safePoint = null;
        // entitySize supplies the box size through its X, Y and Z, not a position.
        int collideType = this.GetCollideBlockType(entity, -x, y, z, entitySize);
        // A result of 2 returns at once, with no drop check below it.
        if (collideType == 2) {
            return this.OpenPoint(x, y, z);
        }
        if (collideType == 1) {
            safePoint = this.OpenPoint(x, y, z);
        }
        if (safePoint == null && distance > 0 && collideType != -3 && collideType != -4 && this.GetCollideBlockType(entity, -x, y + distance, z, entitySize) == 1) {
            safePoint = this.OpenPoint(x, y + distance, z);
            y += distance;
        }
        if (safePoint != null) {
            int fallDistance = 0;
            int collideTypeBelow = 0;
            // Lowers the point while the box below is open (1). With SafeDistance 3 from y 10:
            // open at 9, 8 and 7 moves the point to 7; if 6 is open too, fallDistance has reached 3 and
            // the candidate is rejected.
            while (y > 0) {
                collideTypeBelow = this.GetCollideBlockType(entity, -x, y - 1, z, entitySize);
                if (this._isPathingInWater && collideTypeBelow == -1) {
                    return null;
                }
                if (collideTypeBelow != 1) {
                    break;
                }
                if (fallDistance++ >= entity.SafeDistance) {
                    return null;
                }
                y--;
                if (y > 0) {
                    safePoint = this.OpenPoint(x, y, z);
                }
            }
            // The fall ended on lava the entity cannot handle, so the candidate is rejected.
            if (collideTypeBelow == -2) {
                return null;
            }
        }
        return safePoint;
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

    public int GetCollideBlockType(Entity entity, int x, int y, int z, PathPoint entitySize) {
        return PathFinder.GetCollideBlockType(entity, x, y, z, entitySize, this._isPathingInWater, this._isMovementBlockAllowed, this._isWoddenDoorAllowed);
    }

    /// <summary>
    /// Scans the box from (x, y, z) with extent entitySize.X × Y × Z, e.g. size (2, 3, 2) checks 12
    /// blocks. Codes: 0 blocked, -1 ids 8 or 9 with water pathing on, -2 unhandled lava, 1 clear, 2
    /// clear but containing ids 8 or 9. The first blocking block ends the scan; a zero extent
    /// checks nothing and returns 1.
    /// </summary>
    public static int GetCollideBlockType(Entity entity, int x, int y, int z, PathPoint entitySize, bool pathingInWater, bool movementBlockAllowed, bool woddenDoorAllowed) {
        bool containsWater = false;
        for (int i = x; i < x + entitySize.X; i++) {
            for (int i2 = y; i2 < y + entitySize.Y; i2++) {
                for (int i3 = z; i3 < z + entitySize.Z; i3++) {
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
                            containsWater = true;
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
        if (!containsWater) {
            return 1;
        }
        return 2;
    }

    private PathEntity CreateEntityPath(PathPoint start, PathPoint end) {
        // Counts the chain from end through Previous, then fills an array of that size backwards
        // so the earliest point is at index 0 and end is last: A ← B ← end gives [A, B, end].
        int count = 1;
        PathPoint previous = end;
        while (previous.Previous != null) {
            previous = previous.Previous;
            count++;
        }
        PathPoint[] points = new PathPoint[count];
        previous = end;
        count--;
        points[count] = end;
        while (previous.Previous != null) {
            previous = previous.Previous;
            points[--count] = previous;
        }
        return new PathEntity(points);
    }
}     /* class PathFinder */
