/*
 * Keeps a per-player history of recent chat messages in a static dictionary, parsed from lines of
 * the form "name> message".
 */
using System.Collections.Generic;

public static class ChatHistory
{
    private static readonly Dictionary<string, Queue<string>> History = new Dictionary<string, Queue<string>>();

    public static void Add(string text, bool isSystemMessage)
    {
        // Lines without the "> " separator are ignored. For "Bob> hi" the key is "Bob" and the
        // stored message is "hi".
        var index = text.IndexOf("> ", System.StringComparison.Ordinal);
        if (index < 0)
            return;

        var playerName = text.Substring(0, index);
        var message = text.Substring(index + 2);

        if (!History.ContainsKey(playerName))
        {
            History.Add(playerName, new Queue<string>());
        }
        else
        {
            // Drops the oldest entry when 10 are already held, so each queue keeps at most 10
            // messages.
            if (History[playerName].Count > 9)
                History[playerName].Dequeue();
        }

        History[playerName].Enqueue(message);
    }

    public static Queue<string> Get(string playerName)
    {
        // Returns the live queue, not a copy, or null for a null or unknown name.
        return playerName != null && History.ContainsKey(playerName) ? History[playerName] : null;
    }

    public static void Remove(string playerName)
    {
        if (playerName != null && History.ContainsKey(playerName))
           History.Remove(playerName);
    }

    public static void Clear()
    {
        History.Clear();
    }
}
