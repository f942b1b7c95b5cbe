/*
 * Yields only Fly clips. This is not an iterator, so the count is drawn once per GetAnimation
 * call.
 */
using System.Collections.Generic;
using System.Linq;

public class IdleSimpleFlyAnimation : IAnimation
{
    public IEnumerable<string> GetAnimation()
    {
        return Enumerable.Repeat("Fly", NGUITools.RandomRange(1, 5));
    }
}
