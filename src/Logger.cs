/*
 * The project's log: each call joins its message parts and writes them to the engine's log with
 * the component's name in front.
 */
using System;
using UnityEngine;

public static class Logger
{
    /// <summary>
    /// Only the member's name reaches the log, through Format; the numeric values are never
    /// written.
    /// </summary>
    public enum LogComponents
    {
        Common,
        Game,
        GameExit,
        GUI,
        ResolutionUi,
        Environment,
        Chunk,
        FileProcessor,
        NBT,
        Entity,
        AI,
        MobAi,
        Network,
        Transport,
        TcpConnectionListener,
        ProfileEvents,
        Community,
        InApps,
        Purchases,
        StoreItems,
        Ads,
        AdsManager,
        AdsInform,
        Advertisement,
        AdapterDebug,
        Appodeal,
        MmediaAds,
        Other
    }

    /// <summary>
    /// Joins the parts with no separator, so callers supply any spaces; with no parts the message
    /// is empty.
    /// </summary>
    public static void Log(params string[] messages)
    {
        Debug.Log(string.Concat(messages));
    }

    public static void Log(LogComponents component, params string[] messages)
    {
        Debug.Log(Format(component, messages));
    }

    public static void LogWarning(params string[] messages)
    {
        Debug.LogWarning(string.Concat(messages));
    }

    public static void LogWarning(LogComponents component, params string[] messages)
    {
        Debug.LogWarning(Format(component, messages));
    }

    public static void LogError(params string[] messages)
    {
        Debug.LogError(string.Concat(messages));
    }

    public static void LogError(LogComponents component, params string[] messages)
    {
        Debug.LogError(Format(component, messages));
    }

    /// <summary>
    /// Hands the exception straight to the engine, with no component prefix.
    /// </summary>
    public static void LogException(Exception exception)
    {
        Debug.LogException(exception);
    }

    /// <summary>
    /// Writes the one message as it is, with no prefix and no joining.
    /// </summary>
    public static void LogForcibly(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// Chunk with the parts "a" and "b" gives "[Chunk] ab".
    /// </summary>
    private static string Format(LogComponents component, string[] messages)
    {
        return "[" + component + "] " + string.Concat(messages);
    }
}
