// Stand-in for the UI toolkit's UIPopupList: a drop-down list of string items; setting its value runs
// onChange with UIPopupList.current set. The host picks an item with `type PATH ITEM` (see UICamera).
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : UIWidgetContainer
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public int fontSize = 16;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value)
				return;
			mSelectedItem = value;
			var previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}

	void Start()
	{
		if (string.IsNullOrEmpty(mSelectedItem) && items.Count > 0)
			value = items[0];
	}
}
