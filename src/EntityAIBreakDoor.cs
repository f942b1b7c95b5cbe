/*
 * Counts update ticks while the owner stays near a closed door and breaks the door block on the
 * 240th tick, using the base class's TargetDoor and stored position.
 */
using UnityEngine;


public class EntityAiBreakDoor : EntityAiDoorInteract
{
    private int _breakingTime;

    public EntityAiBreakDoor(LivingEntity livingEntity)
        : base(livingEntity)
    {
    }

    public override bool ShouldExecute()
    {
        return base.ShouldExecute() && !TargetDoor.IsDoorOpen(MapInstance, EntityPosX, EntityPosY, EntityPosZ);
    }

    public override bool ContinueExecuting()        
    { 
        var distanceSqr = LivingEntity.GetDistanceSqr(-EntityPosX,EntityPosY,EntityPosZ);
        // Squared distance, so below 4.0 means within 2 units; the task also ends once the door
        // opens or more than 240 ticks have passed.
        return _breakingTime <= 240 && !TargetDoor.IsDoorOpen(MapInstance, EntityPosX, EntityPosY, EntityPosZ) && distanceSqr < 4.0D;
    }

    public override void StartExecuting()
    {
        base.StartExecuting();
        _breakingTime = 0;
    }

    public override void UpdateTask()        
    { 
        base.UpdateTask();
        if (Random.Range(0, 20) == 0)
        {
        }
        ++_breakingTime;
        if (_breakingTime == 240)
        {
            TargetDoor.BreakBlock(MapInstance, new Vector3i(EntityPosX, EntityPosY, EntityPosZ), null);
        }
    }
}
