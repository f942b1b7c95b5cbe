/*
 * Abstract base for scheduled tasks: ShouldExecute decides a start, ContinueExecuting defaults to
 * it, and MutexBits marks which tasks conflict.
 */

public abstract class EntityAIBase
{
    public abstract bool ShouldExecute();
    protected Map MapInstance{ get { return Entity.Map; } }
    public int MutexBits { get; set; }
    public bool IsInterruptible { get { return true; } }

    public virtual bool ContinueExecuting()
    {
        return ShouldExecute();
    }

    public virtual void StartExecuting(){}

    public virtual void ResetTask(){}

    public virtual void UpdateTask(){}
}
