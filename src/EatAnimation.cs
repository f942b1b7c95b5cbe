/*
 * Yields EatBegin, then EatDo repeated a count from RandomRange(1, 5), then EatEnd. The count is
 * redrawn on every enumeration.
 */
using System.Collections.Generic;
using System.Linq;

public class EatAnimation : IAnimation
{
    public IEnumerable<string> GetAnimation()
    {
        yield return "EatBegin";

        foreach (string anim in Enumerable.Repeat("EatDo", NGUITools.RandomRange(1, 5))) 
        {
            yield return anim;
        }

        yield return "EatEnd";
    }
}
