/*
 * Shows armor as a row of icon sprites, and hides the row whenever SetValue gets zero or less.
 */
using UnityEngine;

public class ArmorUI : StatsUIBase
{
    private int _lastValue;

    public override bool Enabled
    {
        get { return base.Enabled; }
        set
        {
            // A request from outside to show the row is dropped while the last value set is zero.
            if (value && _lastValue == 0)
            {
                return;
            }
            base.Enabled = value;
        }
    }

    protected override void AwakeInternal()
    {
        SpritePrefix = "armor";
        base.AwakeInternal();
    }

    public override void SetValue(int val)
    {
        _lastValue = val;
        bool enabled = val > 0;
        Enabled = enabled;
        if (enabled)
        {
            base.SetValue(val);
        }
    }
}
