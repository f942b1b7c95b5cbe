/*
 * Shrinks the shutter's height from its initial height as progress rises, e.g. 0.25 leaves three
 * quarters.
 */
using UnityEngine;
using Assets.Scripts.Multiplayer;

public class FireIcon : ProgressSprite
{
    public override void SetProgress(float progress)
    {
        Shutter.SetVector2Scale(InitialScale.x, InitialScale.y - InitialScale.y * progress);
    }
}
