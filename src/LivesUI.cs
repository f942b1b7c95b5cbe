/*
 * Lives row drawing "life" sprites, with poison and highlight variants.
 */
using UnityEngine;

public class LivesUI : PoisonableStatsUIBase
{
    protected override void AwakeInternal()
    {
        SpritePrefix = "life";
        base.AwakeInternal();
    }    
}
