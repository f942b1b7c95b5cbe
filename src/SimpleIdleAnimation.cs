/*
 * A one-clip sequence that yields the given name, which is "Idle" by default.
 */
using System.Collections.Generic;

public class SimpleIdleAnimation : IAnimation
{
    private readonly string _animationName;

    public SimpleIdleAnimation(string animationName = "Idle")
    {
        _animationName = animationName;
    }

    public IEnumerable<string> GetAnimation()
    {
        yield return _animationName;
    }
}
