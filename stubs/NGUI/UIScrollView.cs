// Stand-in for the UI toolkit's UIScrollView (moves its panel over the content: the panel's object moves
// and its clip offset moves back, so the content shows through another part of the clip region) and
// UIDragScrollView (hands drags on an item to its scroll view). No momentum or spring: moves are immediate.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement = Movement.Horizontal;
	public float scrollWheelFactor = 0.25f;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public Vector3 currentMomentum = Vector3.zero;

	UIPanel mPanel;
	bool mIgnoreCallbacks;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
				mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>The bounds of the content in the panel's space.</summary>
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	bool CanMoveHorizontally { get { return movement != Movement.Vertical; } }

	bool CanMoveVertically { get { return movement != Movement.Horizontal; } }

	protected virtual void Start()
	{
		if (horizontalScrollBar != null)
			EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		if (verticalScrollBar != null)
			EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
		UpdateScrollbars(true);
	}

	void OnScrollBar()
	{
		if (mIgnoreCallbacks)
			return;
		SetDragAmount(horizontalScrollBar != null ? horizontalScrollBar.value : 0f,
			verticalScrollBar != null ? verticalScrollBar.value : 0f);
	}

	public void DisableSpring()
	{
	}

	/// <summary>Moves by the current touch's drag.</summary>
	public virtual void Drag()
	{
		var touch = UICamera.currentTouch;
		if (touch == null)
			return;
		var delta = (Vector3)touch.delta;
		if (!CanMoveHorizontally) delta.x = 0f;
		if (!CanMoveVertically) delta.y = 0f;
		MoveRelative(delta);
		RestrictWithinBounds(true);
	}

	public virtual void Scroll(float delta)
	{
		if (!enabled || !panel.hasClipping)
			return;
		var clip = panel.finalClipRegion;
		if (CanMoveVertically)
			MoveRelative(new Vector3(0f, -delta * scrollWheelFactor * clip.w));
		else
			MoveRelative(new Vector3(delta * scrollWheelFactor * clip.z, 0f));
		RestrictWithinBounds(true);
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		var offset = panel.clipOffset;
		offset.x -= relative.x;
		offset.y -= relative.y;
		panel.clipOffset = offset;
		UpdateScrollbars(false);
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
	}

	public bool RestrictWithinBounds(bool instant)
	{
		var b = bounds;
		var constraint = panel.CalculateConstrainOffset(b.min, b.max);
		if (!CanMoveHorizontally) constraint.x = 0f;
		if (!CanMoveVertically) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f)
			return false;
		MoveRelative(constraint);
		return true;
	}

	/// <summary>Shows the content from its left/top end (0) to its right/bottom end (1).</summary>
	public void SetDragAmount(float x, float y)
	{
		if (!panel.hasClipping)
			return;
		var b = bounds;
		var clip = panel.finalClipRegion;
		float clipLeft = clip.x - clip.z * 0.5f, clipTop = clip.y + clip.w * 0.5f;
		var move = Vector3.zero;
		if (CanMoveHorizontally)
			move.x = clipLeft - x * Mathf.Max(0f, b.size.x - clip.z) - b.min.x;
		if (CanMoveVertically)
			move.y = clipTop + y * Mathf.Max(0f, b.size.y - clip.w) - b.max.y;
		MoveRelative(move);
	}

	public void ResetPosition()
	{
		SetDragAmount(0f, 0f);
	}

	/// <summary>The position is kept as it is moved here; nothing waits to be applied.</summary>
	public void UpdatePosition()
	{
	}

	public void UpdateScrollbars()
	{
		UpdateScrollbars(true);
	}

	/// <summary>Shows on the scroll bars how far the content is scrolled.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (panel == null || !panel.hasClipping || (horizontalScrollBar == null && verticalScrollBar == null))
			return;
		var b = bounds;
		var clip = panel.finalClipRegion;
		mIgnoreCallbacks = true;
		if (horizontalScrollBar != null)
		{
			float hidden = b.size.x - clip.z;
			horizontalScrollBar.value = hidden > 0f ? (clip.x - clip.z * 0.5f - b.min.x) / hidden : 0f;
		}
		if (verticalScrollBar != null)
		{
			float hidden = b.size.y - clip.w;
			verticalScrollBar.value = hidden > 0f ? (b.max.y - clip.y - clip.w * 0.5f) / hidden : 0f;
		}
		mIgnoreCallbacks = false;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null)
			scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled)
			scrollView.Drag();
	}
}
