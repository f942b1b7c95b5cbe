/*
 * Runs an action later on a MonoBehaviour's coroutines: after some seconds of game time, after a
 * yield instruction (null: the next frame), or after some seconds of real time, which pass while
 * the game time is stopped.
 */
using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    public static void DelayedStart(this MonoBehaviour behaviour, Action action, float seconds)
    {
        behaviour.StartCoroutine(Delayed(action, new WaitForSeconds(seconds)));
    }

    public static void DelayedStart(this MonoBehaviour behaviour, Action action, YieldInstruction instruction)
    {
        behaviour.StartCoroutine(Delayed(action, instruction));
    }

    public static void DelayedStartPause(this MonoBehaviour behaviour, Action action, float seconds)
    {
        behaviour.StartCoroutine(DelayedRealtime(action, seconds));
    }

    private static IEnumerator Delayed(Action action, YieldInstruction instruction)
    {
        yield return instruction;
        action();
    }

    private static IEnumerator DelayedRealtime(Action action, float seconds)
    {
        var end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
        action();
    }
}
