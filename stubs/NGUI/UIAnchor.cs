// Stand-in for the UI toolkit's UIAnchor (puts its object on a side of a container widget, or of the
// UI's virtual screen when there is none, plus an offset relative to that size) and UIStretch.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public GameObject container;
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;

	static readonly Vector2[] SidePoints =
	{
		new Vector2(0f, 0f), new Vector2(0f, 0.5f), new Vector2(0f, 1f), new Vector2(0.5f, 1f), new Vector2(1f, 1f),
		new Vector2(1f, 0.5f), new Vector2(1f, 0f), new Vector2(0.5f, 0f), new Vector2(0.5f, 0.5f),
	};

	void Update()
	{
		Vector3 min, max;
		var widget = container != null ? container.GetComponent<UIWidget>() : null;
		if (widget != null)
		{
			var corners = widget.worldCorners;
			min = corners[0];
			max = corners[2];
		}
		else
		{
			var root = NGUITools.FindInParents<UIRoot>(gameObject);
			if (root == null)
				return;
			float height = root.activeHeight;
			float width = Screen.height > 0 ? height * Screen.width / Screen.height : height;
			min = root.transform.TransformPoint(new Vector3(-width * 0.5f, -height * 0.5f));
			max = root.transform.TransformPoint(new Vector3(width * 0.5f, height * 0.5f));
		}
		var point = SidePoints[(int)side] + relativeOffset;
		var pos = new Vector3(min.x + (max.x - min.x) * point.x, min.y + (max.y - min.y) * point.y,
			transform.position.z);
		transform.position = pos;
		if (pixelOffset != Vector2.zero)
			transform.localPosition += (Vector3)pixelOffset;
		if (runOnlyOnce)
			enabled = false;
	}
}

public class UIStretch : MonoBehaviour
{
}
