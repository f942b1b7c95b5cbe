// Stand-in for the UI toolkit's UIWidget: a rectangle of width x height pixels around its pivot,
// with color (alpha), depth and anchors. Nothing is drawn; the state is kept for the scripts to read.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, 2); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, 2); }
	}

	public Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	/// <summary>Where the pivot lies in the rectangle: (0,0) bottom left, (1,1) top right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			int index = (int)mPivot;
			return new Vector2((index % 3) * 0.5f, 1f - (index / 3) * 0.5f);
		}
	}

	/// <summary>Bottom left, top left, top right, bottom right in the widget's own space.</summary>
	public Vector3[] localCorners
	{
		get
		{
			var offset = pivotOffset;
			float x0 = -offset.x * mWidth, y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			var corners = localCorners;
			for (int i = 0; i < 4; i++)
				corners[i] = transform.TransformPoint(corners[i]);
			return corners;
		}
	}

	public UIPanel panel
	{
		get { return NGUITools.FindInParents<UIPanel>(gameObject); }
	}

	public virtual void Invalidate(bool includeChildren)
	{
	}

	protected override void OnAnchor()
	{
		var offset = pivotOffset;
		var pos = transform.localPosition;
		float left, right, bottom, top;
		bool hasLeft = GetAnchorPoint(leftAnchor, true, out left);
		bool hasRight = GetAnchorPoint(rightAnchor, true, out right);
		bool hasBottom = GetAnchorPoint(bottomAnchor, false, out bottom);
		bool hasTop = GetAnchorPoint(topAnchor, false, out top);
		if (hasLeft && hasRight)
		{
			width = Mathf.RoundToInt(right - left);
			pos.x = left + offset.x * (right - left);
		}
		else if (hasLeft)
			pos.x = left + offset.x * mWidth;
		else if (hasRight)
			pos.x = right - (1f - offset.x) * mWidth;
		if (hasBottom && hasTop)
		{
			height = Mathf.RoundToInt(top - bottom);
			pos.y = bottom + offset.y * (top - bottom);
		}
		else if (hasBottom)
			pos.y = bottom + offset.y * mHeight;
		else if (hasTop)
			pos.y = top - (1f - offset.y) * mHeight;
		transform.localPosition = pos;
	}
}
