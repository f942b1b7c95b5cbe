using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/TablePositioned")]
[ExecuteInEditMode]
public class UITablePositioned : UIWidgetContainer
{
    public int columns;
    public Direction direction;
    public PivotPosition pivotPosition;
    public VerticalPivotPosition VectivalPivotPosition;
    public bool sorted;
    public bool hideInactive = true;
    public bool keepWithinPanel;
    public Vector2 padding = Vector2.zero;
    public bool repositionNow;
    public OnReposition onReposition;
    private UIPanel mPanel;
    private UIScrollView mDrag;
    private bool mStarted;
    private readonly List<Transform> mChildren = new List<Transform>();

    public static int SortByName( Transform a, Transform b )
    {
        return string.CompareOrdinal(a.name, b.name);
    }

    public List<Transform> children
    {
        get
        {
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
        int num1 = (columns <= 0 ? 1 : children.Count / columns + 1);
        int num2 = (columns <= 0 ? children.Count : columns);
        Bounds[,] bounds1 = new Bounds[num1, num2];
        Bounds[] bounds2 = new Bounds[num2];
        Bounds[] bounds3 = new Bounds[num1];
        int index1 = 0;
        int index2 = 0;
        for (int index3 = 0, childrenCount = children.Count; index3 < childrenCount; ++index3)
        {
            Transform child = children[index3];
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(child);
            Vector3 localScale = child.localScale;
            b.min = Vector3.Scale(b.min, localScale);
            b.max = Vector3.Scale(b.max, localScale);
            bounds1[index2, index1] = b;
            bounds2[index1].Encapsulate(b);
            bounds3[index2].Encapsulate(b);
            if (++index1 >= columns && columns > 0)
            {
                index1 = 0;
                ++index2;
            }
        }
        int index4 = 0;
        int index5 = 0;
        for (int index3 = 0, childrenCount = children.Count; index3 < childrenCount; ++index3)
        {
            Transform child = children[index3];
            Bounds bounds4 = bounds1[index5, index4];
            Bounds bounds5 = bounds2[index4];
            Bounds bounds6 = bounds3[index5];
            Vector3 localPosition = child.localPosition;
            localPosition.x = x + bounds4.extents.x - bounds4.center.x;
            localPosition.x += bounds4.min.x - bounds5.min.x + padding.x;
            if (direction == Direction.Down)
            {
                localPosition.y = -y - bounds4.extents.y - bounds4.center.y;
                localPosition.y += (bounds4.max.y - bounds4.min.y - bounds6.max.y + bounds6.min.y) * 0.5f - padding.y;
            }
            else
            {
                localPosition.y = y + bounds4.extents.y - bounds4.center.y;
                localPosition.y -= (bounds4.max.y - bounds4.min.y - bounds6.max.y + bounds6.min.y) * 0.5f - padding.y;
            }
            x += bounds5.max.x - bounds5.min.x + padding.x*2;
            child.localPosition = localPosition;
            if (++index4 >= columns && columns > 0)
            {
                index4 = 0;
                ++index5;
                x = 0f;
                y += bounds6.size.y + padding.y * 2;
            }
        }
        RepositionPivot(children);
    }

    public void RepositionPivot( List<Transform> children)
    {
        var width = 0f;
        var height = 0f;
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
            mChildren.Clear();
            List<Transform> transformList = children;
            if (transformList.Count > 0)
            {
                RepositionVariableSize(transformList);
            }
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
