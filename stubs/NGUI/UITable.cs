// Stand-in for the UI toolkit's UITable (lays its children out in rows and columns sized after their
// widgets) and UIGrid (lays them out in fixed cells). Children are taken by name when sorted, else in
// their order; inactive ones are left out when hideInactive is set.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reposition runs once in Start and again in LateUpdate only when repositionNow is set, which it
/// clears; UITable sizes each column by its widest child and each row by its tallest, while UIGrid
/// steps by fixed cell sizes.
/// </summary>
public class UITable : UIWidgetContainer
{
	public enum Direction
	{
		Down,
		Up,
	}

	public delegate void OnReposition();

	public int columns;
	public Direction direction = Direction.Down;
	public bool sorted;
	public bool hideInactive = true;
	public bool keepWithinPanel;
	public Vector2 padding = Vector2.zero;
	public bool repositionNow;
	public OnReposition onReposition;

	public List<Transform> GetChildList()
	{
		return NGUITools.GetChildList(transform, hideInactive, sorted);
	}

	public void Reposition()
	{
		var list = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(list.Count, 1);
		int rows = (list.Count + cols - 1) / cols;
		var childBounds = new Bounds[list.Count];
		var colWidth = new float[cols];
		var rowHeight = new float[rows];
		for (int i = 0; i < list.Count; i++)
		{
			var b = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
			var scale = list[i].localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			childBounds[i] = b;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
		}
		float rowStart = 0f;
		for (int row = 0; row < rows; row++)
		{
			float colStart = 0f;
			for (int col = 0; col < cols && row * cols + col < list.Count; col++)
			{
				int i = row * cols + col;
				var b = childBounds[i];
				var pos = list[i].localPosition;
				pos.x = colStart + padding.x - b.min.x;
				pos.y = direction == Direction.Down
					? -(rowStart + padding.y) - b.max.y
					: rowStart + padding.y - b.min.y;
				list[i].localPosition = pos;
				colStart += colWidth[col] + padding.x * 2f;
			}
			rowStart += rowHeight[row] + padding.y * 2f;
		}
		if (keepWithinPanel)
		{
			var scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (scrollView != null)
			{
				scrollView.UpdateScrollbars(true);
				scrollView.RestrictWithinBounds(true);
			}
		}
		if (onReposition != null)
			onReposition();
	}

	void Start()
	{
		Reposition();
	}

	void LateUpdate()
	{
		if (!repositionNow)
			return;
		repositionNow = false;
		Reposition();
	}
}

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

	public List<Transform> GetChildList()
	{
		return NGUITools.GetChildList(transform, hideInactive, sorted);
	}

	public void Reposition()
	{
		var list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int place = maxPerLine > 0 ? i % maxPerLine : i;
			var pos = list[i].localPosition;
			if (arrangement == Arrangement.Horizontal)
			{
				pos.x = cellWidth * place;
				pos.y = -cellHeight * line;
			}
			else
			{
				pos.x = cellWidth * line;
				pos.y = -cellHeight * place;
			}
			list[i].localPosition = pos;
		}
	}

	void Start()
	{
		Reposition();
	}

	void LateUpdate()
	{
		if (!repositionNow)
			return;
		repositionNow = false;
		Reposition();
	}
}
