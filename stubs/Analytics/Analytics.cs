// Stand-in for the engine's analytics service (UnityEngine.Analytics.Analytics): events are not sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName)
		{
		}

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
		}
	}
}
