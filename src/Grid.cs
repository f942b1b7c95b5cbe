/*
 * Stores values in a fixed-size 2D array addressed by world X/Z, where the array index is the
 * coordinate minus MinX or MinZ and the array is laid out [z, x]. Min and Max are both inclusive.
 * Resize slides the window to new bounds of the same size without reallocating. It walks the cells
 * in an order chosen from the shift direction, so each cell is read before it is overwritten.
 * Cells still inside the old window are copied, and the newly exposed ones are cleared. Get and
 * Set do no range check, so callers use IsCorrectIndex first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// simple-grid - replacement for dictionary with fixed sizes.
/// </summary>
public class Grid<T> : IEnumerable, IEnumerable<T>
{
    // ReSharper disable once InconsistentNaming
    private readonly T[,] _grid;
    /// <summary>
    /// Reusable buffer for Resize, so that shifting the window does not allocate a new index list
    /// each time.
    /// </summary>
    private List<Vector2i> _resultList = new List<Vector2i>();

    public Grid (Vector2i min, Vector2i max)
    {
        MinX = min.X;
        MinZ = min.Z;
        MaxX = max.X;
        MaxZ = max.Z;
        // The first dimension is Z and the second is X, matching the [z, x] indexing in Get and
        // Set.
        _grid = new T[Bounds.Size.Z, Bounds.Size.X];
    }

    /// <summary>
    /// Walks the raw array in row-major order: all X cells of the first Z row, then the next row.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return _grid.GetEnumerator();
    }

    public Bounds2i Bounds
    {
        get { return new Bounds2i(new Vector2i(MinX, MinZ), new Vector2i(MaxX, MaxZ)); }
    }

    public void Set(T obj, Vector2i pos)
    {
        Set(obj, pos.X, pos.Z);
    }

    /// <summary>
    /// A position outside the bounds gives an index outside the array, which throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void Set(T obj, int x, int z)
    {
        // grid must be big enough to hold all objects within z-bounds for optimal access
        _grid[z - MinZ, x - MinX] = obj;
    }

    public T Get(Vector2i pos)
    {
        return Get(pos.X, pos.Z);
    }

    public T Get(int x, int z)
    {
        return _grid[z - MinZ, x - MinX];
    }

    public bool IsCorrectIndex(Vector2i pos)
    {
        return IsCorrectIndex(pos.X, pos.Z);
    }

    /// <summary>
    /// Both ends are inclusive. With MinX 0 and MaxX 2, x = 2 is valid and x = 3 is not.
    /// </summary>
    public bool IsCorrectIndex(int x, int z)
    {
        if (x < MinX || z < MinZ)
        {
            return false;
        }

        if (x > MaxX || z > MaxZ)
        {
            return false;
        }

        return true;
    }

    public int MinX { get; private set; }

    public int MinZ { get; private set; }

    public int MaxX { get; private set; }

    public int MaxZ { get; private set; }

    public IEnumerable<Vector2i> SafeEnumerator(Vector2i deltaShift)
    {
        // returns back positions relative to grid start(zero based). You can use resulting position to check array, but
        // use actual position for calling functions that need one

        //returns grid indices in correct direction
        // In reality we simply need to iterate in oposite direction from sift offset
        //0 0 0
        //0 1 0
        //0 0 0
        //the only safe offset between old and new is (0,0)
        //where everything is copyed as-is and must be created
        //every another variant will copy only part of the array
        if (deltaShift.X >= 0)
        {
            // A zero component counts as positive, so an unshifted axis is walked in ascending
            // order.
            if (deltaShift.Z >= 0)
            {
                for (int x = 0; x <= MaxX - MinX; x++)
                {
                    for (int z = 0; z <= MaxZ - MinZ; z++)
                    {
                        yield return new Vector2i(x, z);
                    }
                }
            }
            else
            {
                for (int x = 0; x <= MaxX - MinX; x++)
                {
                    for (int z = MaxZ - MinZ; z >= 0; z--)
                    {
                        yield return new Vector2i(x, z);
                    }
                }
            }

        }
        else
        {
            if (deltaShift.Z >= 0)
            {
                for (int x = MaxX - MinX; x >= 0; x--)
                {
                    for (int z = 0; z <= MaxZ - MinZ; z++)
                    {
                        yield return new Vector2i(x, z);
                    }
                }
            }
            else
            {
                for (int x = MaxX - MinX; x >= 0; x--)
                {
                    for (int z = MaxZ - MinZ; z >= 0; z--)
                    {
                        yield return new Vector2i(x, z);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Produces the same order as SafeEnumerator, but builds it eagerly into the caller's list,
    /// which is cleared first.
    /// </summary>
    public void SafeGetVector2IList(Vector2i deltaShift, ref List<Vector2i> resultList)
    {
        resultList.Clear();
        //returns grid indices in correct direction
        // In reality we simply need to iterate in oposite direction from sift offset
        //0 0 0
        //0 1 0
        //0 0 0
        //the only safe offset between old and new is (0,0)
        //where everything is copyed as-is and must be created
        //every another variant will copy only part of the array
        if (deltaShift.X >= 0)
        {
            if (deltaShift.Z >= 0)
            {
                for (int x = 0; x <= MaxX - MinX; x++)
                {
                    for (int z = 0; z <= MaxZ - MinZ; z++)
                    {
                        resultList.Add(new Vector2i(x, z));
                    }
                }
            }
            else
            {
                for (int x = 0; x <= MaxX - MinX; x++)
                {
                    for (int z = MaxZ - MinZ; z >= 0; z--)
                    {
                        resultList.Add(new Vector2i(x, z));
                    }
                }
            }

        }
        else
        {
            if (deltaShift.Z >= 0)
            {
                for (int x = MaxX - MinX; x >= 0; x--)
                {
                    for (int z = 0; z <= MaxZ - MinZ; z++)
                    {
                        resultList.Add(new Vector2i(x, z));
                    }
                }
            }
            else
            {
                for (int x = MaxX - MinX; x >= 0; x--)
                {
                    for (int z = MaxZ - MinZ; z >= 0; z--)
                    {
                        resultList.Add(new Vector2i(x, z));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets every cell to default(T), which is null for reference types. The bounds stay
    /// unchanged.
    /// </summary>
    public void Clear()
    {
        for (int x = 0; x <= MaxX - MinX; x++)
        {
            for (int z = 0; z <= MaxZ - MinZ; z++)
            {
                _grid[z, x] = default (T);
            }
        }
    }

    public void Resize(Bounds2i newBounds)
    {
        // Only a shift is supported. A change in size throws before any cell is touched.
        if (Bounds.Size != newBounds.Size)
        {
            throw new NotSupportedException("Free change of grid size unsupported for now");
        }
        Bounds2i oldBounds = Bounds;
        // The delta is measured in cells. A positive X means the window moves toward larger X, so
        // new index i takes old index i + delta.
        Vector2i deltaShift = newBounds.Min - oldBounds.Min;

        SafeGetVector2IList(deltaShift, ref _resultList);

        for (int i = 0; i < _resultList.Count; i++)
        {
            // Example: old bounds (0,0)-(2,2) with a new Min of (1,0) give a delta of (1,0). Index
            // (0,z) copies old (1,z) and index (1,z) copies old (2,z). Index (2,z) maps to world
            // (3,z), which is outside the old bounds, so it is cleared. The ascending X order
            // reads each source before it is overwritten.
            if (oldBounds.Contains(_resultList[i] + newBounds.Min))
            {
                _grid[_resultList[i].Z, _resultList[i].X] = _grid[_resultList[i].Z + deltaShift.Z, _resultList[i].X + deltaShift.X];
            }
            else
            {
                _grid[_resultList[i].Z, _resultList[i].X] = default (T);
            }
        }

        // The bounds change only after the data has moved, so Get and Set during the copy still
        // apply the old offsets.
        lock (this)
        {
            MinX = newBounds.Min.X;
            MinZ = newBounds.Min.Z;
            MaxX = newBounds.Max.X;
            MaxZ = newBounds.Max.Z;
        }
    }

    /// <summary>
    /// Exposes the backing array itself. Indexing it is zero-based [z, x] and skips the Min
    /// offsets.
    /// </summary>
    public T[,] GridArray { get { return _grid; } }

    #region IEnumerable<T> implementation

    /// <summary>
    /// Yields the same row-major order as the non-generic enumerator.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
        return ((IEnumerable)_grid).Cast<T>().GetEnumerator();
    }

    #endregion
}
