/*
 * Forwards custom analytics events to Unity Analytics, copying string parameter values into the
 * object-valued dictionary that CustomEvent takes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Analytics;

public static class AnalyticsWrapper
{
    public static void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
    {
        Analytics.CustomEvent(eventName, parameters.ToDictionary(k => k.Key, k => (object) k.Value));
    }

    public static void LogEvent(string eventName)
    {
        Analytics.CustomEvent(eventName);
    }
}
