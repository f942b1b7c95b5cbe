/*
 * Checks a game event's type byte against a fixed, shared list of event type codes.
 */
using System.Collections.Generic;

public class UsefullGameEvents
{
    public static readonly List<byte> Events = new List<byte>{ 1, 10, 12, 14, 18, 24, 27, 30, 34, 37, 51};
    
    /// <summary>
    /// Runs a linear search over the eleven codes in Events.
    /// </summary>
    public static bool Contains(GameEvent gameEvent)
    {
        return Events.Contains(gameEvent.EventType);
    }
}
