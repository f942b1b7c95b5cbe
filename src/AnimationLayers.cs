/// <summary>
/// Animation layers of the mob models; a higher layer plays over the lower ones.
/// </summary>
public enum AnimationLayers
{
    MobJump = 1
}
