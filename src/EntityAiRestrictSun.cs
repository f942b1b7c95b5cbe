/// <summary>
/// Sets the navigator's IsAvoidSun flag while it is day and clears it when the task stops; with
/// mask 0, this task never conflicts with others.
/// </summary>
public class EntityAiRestrictSun : EntityAIBase
{
    readonly Mob _entity;

    public EntityAiRestrictSun(Mob entity)
    {
        _entity = entity;
    }

    public override bool ShouldExecute()
    {
        return TimeController.IsDay();
    }

    public override void StartExecuting()
    {
        _entity.PathNavigate.IsAvoidSun = true;
    }

    public override void ResetTask()
    {
        _entity.PathNavigate.IsAvoidSun = false;
    }
}
