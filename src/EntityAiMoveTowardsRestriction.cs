/*
 * When the mob is outside its home distance, picks a random block position toward the zero vector,
 * passing limits 16 and 7, then paths there and stays active until the navigator has no path.
 */
using UnityEngine;

public class EntityAiMoveTowardsRestriction : EntityAIBase
{
    readonly Mob _entity;
    private float _movePosX;
    private float _movePosY;
    private float _movePosZ;
    private readonly float _movementSpeed;

    public EntityAiMoveTowardsRestriction(Mob creatureEntity, float speed)
    {
        _entity = creatureEntity;
        _movementSpeed = speed;
        MutexBits = 1;
    }
    public override bool ShouldExecute()
    {
        if (_entity.IsWithinHomeDistance(_entity.Position3i))
        {
            return false;
        }
        // The coordinates are kept for StartExecuting, which the scheduler calls only after this
        // returns true.
        Vector3? new_pos = RandomPositionGenerator.FindRandomTargetBlockTowards(_entity, 16, 7, new Vector3());
        if (new_pos == null)
        {
            return false;
        }
        _movePosX = new_pos.Value.x;
        _movePosY = new_pos.Value.y;
        _movePosZ = new_pos.Value.z;
        return true;
    }

    public override bool ContinueExecuting()
    {
        return !_entity.PathNavigate.NoPath();
    }

    public override void StartExecuting()
    {
        _entity.PathNavigate.TryMoveToXYZ(_movePosX, _movePosY, _movePosZ, _movementSpeed);
    }
}
