/*
 * An empty clip sequence, for when nothing should play.
 */
using System.Collections.Generic;

public class EmptyAnimation : IAnimation
{
    public IEnumerable<string> GetAnimation()
    {
        yield break;
    }
}
