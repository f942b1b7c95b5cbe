// Stand-in for the UI toolkit's EventDelegate: a callback kept in a list that widgets execute
// when their event happens (onChange, onSubmit, onFinished, onClick). Only the members the scripts call.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	public Callback callback;
	public bool oneShot;

	public EventDelegate(Callback call)
	{
		callback = call;
	}

	public void Execute()
	{
		if (callback != null)
			callback();
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		// A callback may add or remove delegates of the same list while it runs.
		foreach (var del in list.ToArray())
		{
			if (!list.Contains(del))
				continue;
			if (del.oneShot)
				list.Remove(del);
			del.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null)
			return null;
		foreach (var del in list)
			if (del.callback == callback)
				return del;
		var added = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(added);
		return added;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return false;
		return list.RemoveAll(del => del.callback == callback) > 0;
	}
}
