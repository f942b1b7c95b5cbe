/*
 * Stats row that can switch to highlighted and poisoned sprite variants, built by adding suffixes
 * to the prefix names.
 */
using UnityEngine;

public class PoisonableStatsUIBase : StatsUIBase
{
    protected bool IsPoisoned;
    
    public void SetValue(int val, bool highLighted, bool? isPoisoned = null)
    {
        // Null keeps the previous poison state. For example, "eat" highlighted and poisoned gives
        // "eat-full-hl-poisoned"; the empty sprite never gets suffixes.
        if (isPoisoned != null)
        {
            IsPoisoned = isPoisoned.Value;
        }
        string spriteName = SpritePrefix + "-full";
        string halfName = SpritePrefix + "-half";
        if (highLighted)
        {
            spriteName += "-hl";
            halfName += "-hl";
        }
        if (IsPoisoned)
        {
            spriteName += "-poisoned";
            halfName += "-poisoned";
        }
        SetValue(val, spriteName, halfName, SpritePrefix + "-empty");
    }
}
