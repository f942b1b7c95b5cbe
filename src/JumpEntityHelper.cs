/// <summary>
/// Holds a jump request until DoJump copies it to the entity's IsJumping and clears it, so each
/// request lasts for one DoJump call.
/// </summary>
public class JumpEntityHelper
{
    private readonly LivingEntity _entity;
    private bool _isJumping;

    public JumpEntityHelper(LivingEntity livingEntity)
    {
        _entity = livingEntity;
    }

    public void SetJumping()
    {
        _isJumping = true;
    }

    public void DoJump()
    {
        _entity.IsJumping = _isJumping;
        _isJumping = false;
    }
}
