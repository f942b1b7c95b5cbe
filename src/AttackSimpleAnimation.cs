/*
 * A single-clip sequence containing only Attack.
 */
using System.Collections.Generic;

public class AttackSimpleAnimation : IAnimation
{
    public IEnumerable<string> GetAnimation()
    {
        yield return "Attack";
    }
}
