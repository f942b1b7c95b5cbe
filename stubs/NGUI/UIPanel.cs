// Stand-in for the UI toolkit's UIPanel (a group of widgets with a depth and an optional clip region
// that scroll views move over) and UIRoot (the top of the UI with its virtual screen height).
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] int mDepth;
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>Clip region: center (x, y) and size (z, w) in the panel's space; size 0 clips nothing.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public bool hasClipping
	{
		get { return mClipRange.z > 0f && mClipRange.w > 0f; }
	}

	/// <summary>The clip region moved by the clip offset: center and size.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	public bool IsVisible(Vector3 worldPos)
	{
		if (!hasClipping)
			return true;
		var local = transform.InverseTransformPoint(worldPos);
		var clip = finalClipRegion;
		return Mathf.Abs(local.x - clip.x) <= clip.z * 0.5f && Mathf.Abs(local.y - clip.y) <= clip.w * 0.5f;
	}

	/// <summary>The offset that brings the rectangle min..max (panel space) into the clip region:
	/// content larger than the region is moved to cover it, smaller content to lie within it.</summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		if (!hasClipping)
			return Vector3.zero;
		var clip = finalClipRegion;
		var areaMin = new Vector2(clip.x - clip.z * 0.5f, clip.y - clip.w * 0.5f);
		var areaMax = new Vector2(clip.x + clip.z * 0.5f, clip.y + clip.w * 0.5f);
		return new Vector3(ConstrainAxis(min.x, max.x, areaMin.x, areaMax.x),
			ConstrainAxis(min.y, max.y, areaMin.y, areaMax.y), 0f);
	}

	static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		if (max - min > areaMax - areaMin)
		{
			if (min > areaMin) return areaMin - min;
			if (max < areaMax) return areaMax - max;
		}
		else
		{
			if (min < areaMin) return areaMin - min;
			if (max > areaMax) return areaMax - max;
		}
		return 0f;
	}

	public void ConstrainTargetToBounds(Transform target, bool immediate)
	{
		var bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
		var offset = CalculateConstrainOffset(bounds.min, bounds.max);
		if (offset.sqrMagnitude > 0f)
			target.localPosition += offset;
	}

	/// <summary>The panel that a transform belongs to; made on its top object when missing and asked for.</summary>
	public static UIPanel Find(Transform trans, bool createIfMissing, int layer)
	{
		var panel = NGUITools.FindInParents<UIPanel>(trans.gameObject);
		if (panel == null && createIfMissing)
		{
			panel = trans.root.gameObject.AddComponent<UIPanel>();
			trans.root.gameObject.layer = layer;
		}
		return panel;
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	/// <summary>The height of the virtual screen that the UI is laid out in.</summary>
	public int activeHeight
	{
		get { return manualHeight; }
	}
}
