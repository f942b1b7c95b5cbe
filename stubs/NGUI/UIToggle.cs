// Stand-in for the UI toolkit's UIToggle: a check box (or, with a group number, a radio button) whose
// value flips when clicked; setting it runs onChange with UIToggle.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
				startsActive = value;
			else if (group == 0 || value || optionCanBeNone || !mIsActive)
				Set(value);
		}
	}

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }

	void Start()
	{
		if (mStarted)
			return;
		mStarted = true;
		mIsActive = !startsActive;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled)
			value = !value;
	}

	void Set(bool state)
	{
		if (state && group != 0)
		{
			foreach (var toggle in list.ToArray())
				if (toggle != this && toggle.group == group)
				{
					if (toggle.mStarted)
						toggle.Set(false);
					else
						toggle.startsActive = false;
				}
		}
		if (mIsActive == state)
			return;
		mIsActive = state;
		var previous = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = previous;
	}
}
