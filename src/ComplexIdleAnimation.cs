/*
 * Yields the Begin clip, then the Do clip repeated a count from NGUITools.RandomRange(1, 3), then
 * the End clip. The default base gives IdleBegin, IdleDo…, IdleEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ComplexIdleAnimation : IAnimation
{
    private readonly string _animationNameBase;

    public ComplexIdleAnimation(String animationNameBase = "Idle")
    {
        _animationNameBase = animationNameBase;
    }

    public IEnumerable<string> GetAnimation()
    {
        yield return _animationNameBase + "Begin";

        // The iterator body reruns on each enumeration, so every pass draws a fresh repeat count.
        foreach (string anim in Enumerable.Repeat(_animationNameBase + "Do", NGUITools.RandomRange(1, 3))) 
        {
            yield return anim;
        }

        yield return _animationNameBase + "End";
    }
}
