// Stand-in for the UI toolkit's UIProgressBar (a value 0..1 shown by a foreground over a background),
// UISlider (a progress bar the user can set) and UIScrollBar (a slider of a scroll view).
// Setting the value runs onChange with UIProgressBar.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float mValue = 1f;

	public Transform cachedTransform { get { return transform; } }

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val)
				return;
			mValue = val;
			var previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}

	/// <summary>Shows the value: the foreground takes that share of the background's width.</summary>
	public virtual void ForceUpdate()
	{
		if (foregroundWidget != null && backgroundWidget != null)
			foregroundWidget.width = Mathf.RoundToInt(backgroundWidget.width * mValue);
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
	/// <summary>A scroll bar's foreground is the thumb: its size is not the value.</summary>
	public override void ForceUpdate()
	{
	}
}
