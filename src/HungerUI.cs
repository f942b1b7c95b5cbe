/*
 * Hunger row drawing "eat" sprites, with poison and highlight variants.
 */
using UnityEngine;

public class HungerUI : PoisonableStatsUIBase
{
    protected override void AwakeInternal()
    {
        SpritePrefix = "eat";
        base.AwakeInternal();
    }
}
