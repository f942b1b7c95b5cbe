/*
 * Yields FlyBegin, then Fly repeated a count from RandomRange(1, 5), then FlyEnd. The count is
 * redrawn on every enumeration.
 */
using System.Collections.Generic;
using System.Linq;

public class IdleComplexFlyAnimation : IAnimation
{
    public IEnumerable<string> GetAnimation()
    {
        yield return "FlyBegin";

        foreach (string anim in Enumerable.Repeat("Fly", NGUITools.RandomRange(1, 5))) 
        {
            yield return anim;
        }

        yield return "FlyEnd";
    }
}
