// Stand-in for the UI toolkit's NGUIMath: widget bounds and texture-rectangle conversions the scripts call.
using UnityEngine;

public static class NGUIMath
{
	public static int RepeatIndex(int val, int max)
	{
		if (max < 1)
			return 0;
		while (val < 0) val += max;
		while (val >= max) val -= max;
		return val;
	}

	/// <summary>A rectangle in 0..1 texture coordinates (y up) as pixels (y down from the top).</summary>
	public static Rect ConvertToPixels(Rect rect, int width, int height, bool round)
	{
		var final = rect;
		if (round)
		{
			final.xMin = Mathf.RoundToInt(rect.xMin * width);
			final.xMax = Mathf.RoundToInt(rect.xMax * width);
			final.yMin = Mathf.RoundToInt((1f - rect.yMax) * height);
			final.yMax = Mathf.RoundToInt((1f - rect.yMin) * height);
		}
		else
		{
			final.xMin = rect.xMin * width;
			final.xMax = rect.xMax * width;
			final.yMin = (1f - rect.yMax) * height;
			final.yMax = (1f - rect.yMin) * height;
		}
		return final;
	}

	/// <summary>A rectangle in pixels (y down from the top) as 0..1 texture coordinates (y up).</summary>
	public static Rect ConvertToTexCoords(Rect rect, int width, int height)
	{
		var final = rect;
		if (width != 0f && height != 0f)
		{
			final.xMin = rect.xMin / width;
			final.xMax = rect.xMax / width;
			final.yMin = 1f - rect.yMax / height;
			final.yMax = 1f - rect.yMin / height;
		}
		return final;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>The bounds of the enabled widgets of the active objects under content, in relativeTo's space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		if (content == null || relativeTo == null)
			return new Bounds(Vector3.zero, Vector3.zero);
		bool any = false;
		var min = Vector3.zero;
		var max = Vector3.zero;
		foreach (var widget in content.GetComponentsInChildren<UIWidget>())
		{
			if (!widget.enabled)
				continue;
			foreach (var corner in widget.worldCorners)
			{
				var v = relativeTo.InverseTransformPoint(corner);
				if (!any)
				{
					min = max = v;
					any = true;
				}
				else
				{
					min = Vector3.Min(min, v);
					max = Vector3.Max(max, v);
				}
			}
		}
		if (!any)
			return new Bounds(Vector3.zero, Vector3.zero);
		var b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}
}
