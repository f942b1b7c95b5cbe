// Stand-in for the UI toolkit's UIRect: the base of widgets and panels, with the four anchors
// (each a target transform, a relative point on it and an absolute offset in pixels).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			Set(relative, absolute);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	Camera mCam;

	/// <summary>The camera that draws this rect: the UI camera of its root (else the scene's UI camera).</summary>
	public Camera anchorCamera
	{
		get
		{
			if (mCam == null)
			{
				UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
				UICamera ui = root != null ? root.GetComponentInChildren<UICamera>() : null;
				if (ui == null) ui = Object.FindObjectOfType<UICamera>();
				mCam = ui != null ? ui.GetComponent<Camera>() : null;
			}
			return mCam;
		}
	}

	public Transform cachedTransform { get { return transform; } }

	public GameObject cachedGameObject { get { return gameObject; } }

	public bool isAnchored
	{
		get { return leftAnchor.target || rightAnchor.target || topAnchor.target || bottomAnchor.target; }
	}

	public abstract float alpha { get; set; }

	public void ResetAnchors()
	{
	}

	public void ResetAndUpdateAnchors()
	{
		ResetAnchors();
		UpdateAnchors();
	}

	public void UpdateAnchors()
	{
		if (isAnchored)
			OnAnchor();
	}

	/// <summary>Places the rectangle after its anchors.</summary>
	protected virtual void OnAnchor()
	{
	}

	/// <summary>The point of an anchor in the space of this rectangle's parent; false without a target.</summary>
	protected bool GetAnchorPoint(AnchorPoint anchor, bool horizontal, out float point)
	{
		point = 0f;
		if (anchor == null || !anchor.target)
			return false;
		var parent = transform.parent;
		var widget = anchor.target.GetComponent<UIWidget>();
		Vector3 world;
		if (widget != null)
		{
			var corners = widget.worldCorners;
			world = Vector3.Lerp(corners[0], corners[2], anchor.relative);
		}
		else
			world = anchor.target.position;
		var local = parent != null ? parent.InverseTransformPoint(world) : world;
		point = (horizontal ? local.x : local.y) + anchor.absolute;
		return true;
	}

	protected virtual void Start()
	{
		UpdateAnchors();
	}
}
