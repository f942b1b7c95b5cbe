/*
 * A cross-ad variant that hides one more block sprite each time the base rotation cycle finishes,
 * and shows all the blocks again once none are left or the ad is toggled.
 */
using UnityEngine;

public class BuildCrossAd : CrossAd
{
    public UISprite[] Blocks;

    public override bool Enabled
    {
        get { return base.Enabled; }
        set
        {
            base.Enabled = value;
            Reset();
        }
    }

    protected override void RightActorTweenOnFinished()
    {
        base.RightActorTweenOnFinished();
        if (!Finished)
            return;

        // Disables the first block that is still enabled and returns; only when every block is
        // already hidden does control reach Reset.
        foreach (var block in Blocks)
        {
            if (!block.enabled) continue;

            block.enabled = false;
            return;
        }

        Reset();
    }

    private void Reset()
    {
        foreach (var block in Blocks)
            block.enabled = true;
    }
}
