/*
 * Lays out a GameObject's child transforms as a grid of variable-sized cells, then shifts the
 * whole grid to the chosen horizontal and vertical pivot. Reposition is the entry point: before
 * Start has run it only sets repositionNow, which LateUpdate turns into a real pass. Once started,
 * it rescans children through the cached children list, places them, keeps them inside a parent
 * scroll view or panel when one was found, and fires onReposition. Placement takes two passes: the
 * first measures every cell, row and column, and the second positions children from those
 * measurements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/TablePositioned")]
[ExecuteInEditMode]
public class UITablePositioned : UIWidgetContainer
{
    /// <summary>
    /// Zero or less puts all children in one row that never wraps.
    /// </summary>
    public int columns;
    public Direction direction;
    public PivotPosition pivotPosition;
    public VerticalPivotPosition VectivalPivotPosition;
    public bool sorted;
    public bool hideInactive = true;
    public bool keepWithinPanel;
    public Vector2 padding = Vector2.zero;
    /// <summary>
    /// Setting this, even from the inspector, makes the next LateUpdate run Reposition.
    /// </summary>
    public bool repositionNow;
    public OnReposition onReposition;
    private UIPanel mPanel;
    private UIScrollView mDrag;
    private bool mStarted;
    /// <summary>
    /// Cache filled lazily by children and emptied at the start of every Reposition.
    /// </summary>
    private readonly List<Transform> mChildren = new List<Transform>();

    /// <summary>
    /// Ordinal comparison, so "Item10" sorts before "Item2".
    /// </summary>
    public static int SortByName( Transform a, Transform b )
    {
        return string.CompareOrdinal(a.name, b.name);
    }

    public List<Transform> children
    {
        get
        {
            // Only rebuilt when empty; if no child qualifies, the scan repeats on every access.
            if (mChildren.Count == 0)
            {
                Transform transform = base.transform;
                mChildren.Clear();
                for (int index = 0; index < transform.childCount; ++index)
                {
                    Transform child = transform.GetChild(index);
                    if ((bool)child && (bool)child.gameObject)
                    {
                        if (!hideInactive || NGUITools.GetActive(child.gameObject))
                            mChildren.Add(child);
                    }
                }
                if (sorted)
                    mChildren.Sort(SortByName);
            }
            return mChildren;
        }
    }

    private void RepositionVariableSize(List<Transform> children)
    {
        float x = 0f;
        float y = 0f;
        // For example, 5 children in 2 columns give 5/2+1 = 3 rows and 2 columns; with columns <=
        // 0 there is one row as wide as the child count.
        int rowCount = (columns <= 0 ? 1 : children.Count / columns + 1);
        int columnCount = (columns <= 0 ? children.Count : columns);
        Bounds[,] cellBounds = new Bounds[rowCount, columnCount];
        Bounds[] columnBounds = new Bounds[columnCount];
        Bounds[] rowBounds = new Bounds[rowCount];
        int column = 0;
        int row = 0;
        for (int i = 0, childrenCount = children.Count; i < childrenCount; ++i)
        {
            Transform child = children[i];
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(child);
            Vector3 localScale = child.localScale;
            // Bounds are scaled by the child's own scale so that differently scaled children are
            // measured at their visual size.
            b.min = Vector3.Scale(b.min, localScale);
            b.max = Vector3.Scale(b.max, localScale);
            cellBounds[row, column] = b;
            columnBounds[column].Encapsulate(b);
            rowBounds[row].Encapsulate(b);
            if (++column >= columns && columns > 0)
            {
                column = 0;
                ++row;
            }
        }
        // The second pass walks cells in the same row-major order as the first, so each child
        // reads back its own measurements.
        int placeColumn = 0;
        int placeRow = 0;
        for (int i = 0, childrenCount = children.Count; i < childrenCount; ++i)
        {
            Transform child = children[i];
            Bounds childBounds = cellBounds[placeRow, placeColumn];
            Bounds childColumnBounds = columnBounds[placeColumn];
            Bounds childRowBounds = rowBounds[placeRow];
            Vector3 localPosition = child.localPosition;
            // These two lines reduce to x - columnMin.x + padding.x, aligning every cell's left
            // edge with its column's leftmost edge.
            localPosition.x = x + childBounds.extents.x - childBounds.center.x;
            localPosition.x += childBounds.min.x - childColumnBounds.min.x + padding.x;
            if (direction == Direction.Down)
            {
                localPosition.y = -y - childBounds.extents.y - childBounds.center.y;
                // The top edge lands at -y - padding.y, moved down by half the gap between the row
                // height and the child height, which centres the child in its row.
                localPosition.y += (childBounds.max.y - childBounds.min.y - childRowBounds.max.y + childRowBounds.min.y) * 0.5f - padding.y;
            }
            else
            {
                localPosition.y = y + childBounds.extents.y - childBounds.center.y;
                localPosition.y -= (childBounds.max.y - childBounds.min.y - childRowBounds.max.y + childRowBounds.min.y) * 0.5f - padding.y;
            }
            // Columns advance by their widest member plus padding on both sides, so a column keeps
            // the same width across rows.
            x += childColumnBounds.max.x - childColumnBounds.min.x + padding.x*2;
            child.localPosition = localPosition;
            if (++placeColumn >= columns && columns > 0)
            {
                placeColumn = 0;
                ++placeRow;
                x = 0f;
                // Rows advance by the tallest cell in the finished row.
                y += childRowBounds.size.y + padding.y * 2;
            }
        }
        RepositionPivot(children);
    }

    public void RepositionPivot( List<Transform> children)
    {
        var width = 0f;
        var height = 0f;
        // Table bounds are measured after placement, and only when a non-Left or non-Top pivot
        // needs them.
        if (pivotPosition != PivotPosition.Left)
        {
            var bounds = NGUIMath.CalculateRelativeWidgetBounds( transform );
            width = bounds.size.x;
        }
        if (VectivalPivotPosition != VerticalPivotPosition.Top)
        {
            var bounds = NGUIMath.CalculateRelativeWidgetBounds( transform );
            height = bounds.size.y;
        }
        for (int i = 0, childrenCount = children.Count; i < childrenCount; i++)
        {
            var child = children[i];
            var localPosition = child.localPosition;
            switch (pivotPosition)
            {
                // For example, a 200-wide table with Center pivot moves each child left by 100
                // plus padding.x, shifting the table by half its width.
                case PivotPosition.Center:
                    localPosition.x -= (width/2 + padding.x);
                    break;
                case PivotPosition.Right:
                    localPosition.x -= (width + padding.x);
                    break;
                case PivotPosition.Left:
                    localPosition.x -= padding.x;
                    break;
            }
            switch (VectivalPivotPosition)
            {
                case VerticalPivotPosition.Center:
                    localPosition.y += (height / 2 + padding.y);
                    break;
                case VerticalPivotPosition.Bottom:
                    localPosition.y += (height + padding.y);
                    break;
                case VerticalPivotPosition.Top:
                    localPosition.y -= padding.y;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            child.localPosition = localPosition;
        }
    }

    public void Reposition()
    {
        if (mStarted)
        {
            Transform transform = base.transform;
            // Clearing first forces children to rescan, picking up added, removed or toggled
            // children.
            mChildren.Clear();
            List<Transform> transformList = children;
            if (transformList.Count > 0)
            {
                RepositionVariableSize(transformList);
            }
            // A parent scroll view takes precedence; both are only looked up in Start when
            // keepWithinPanel is set.
            if (mDrag != null)
            {
                mDrag.UpdateScrollbars(true);
                mDrag.RestrictWithinBounds(true);
            }
            else if (mPanel != null)
                mPanel.ConstrainTargetToBounds(transform, true);
            if (onReposition != null)
                onReposition();
        }
        else
            repositionNow = true;
    }

    private void Start()
    {
        // mStarted is set before Reposition so that the call lays out immediately rather than
        // deferring.
        mStarted = true;
        if (keepWithinPanel)
        {
            mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
            mDrag = NGUITools.FindInParents<UIScrollView>(gameObject);
        }
        Reposition();
    }

    private void LateUpdate()
    {
        if (!repositionNow)
            return;
        repositionNow = false;
        Reposition();
    }

    public delegate void OnReposition();

    public enum Direction
    {
        Down,
        Up,
    }

    public enum PivotPosition
    {
        Left,
        Center,
        Right,
    }

    public enum VerticalPivotPosition
    {
        Top,
        Center,
        Bottom,
    }
}
