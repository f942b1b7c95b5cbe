/*
 * Runs an entity's tasks once per OnUpdateTasks call. Every third call does a full pass in list
 * order: it stops running tasks that are now blocked or done, and starts idle tasks that pass
 * CanUse and ShouldExecute. Other calls only stop tasks whose ContinueExecuting fails. Each call
 * then starts the newly chosen tasks and calls UpdateTask on every running one.
 */
using System.Collections.Generic;

/// <summary>
/// Pairs a task with its priority; in CanUse, a lower Priority value ranks higher.
/// </summary>
public class EntityAITaskEntry
{
    public EntityAIBase Action;
    public int Priority;
    public readonly EntityAITasks Tasks;

    public EntityAITaskEntry(EntityAITasks entityTasks, int prority, EntityAIBase aiTask)
    {
        Tasks = entityTasks;
        Priority = prority;
        Action = aiTask;
    }
}

public class EntityAITasks
{
    public List<EntityAITaskEntry> TaskEntries = new List<EntityAITaskEntry>();
    private readonly List<EntityAITaskEntry> _executingTaskEntries = new List<EntityAITaskEntry>();
    const int UpdateTickPeriod = 3;
    private int _tickCount;

    public EntityAITasks()
    {

    }

    public void AddTask(int prority, EntityAIBase aiTask)
    {
        TaskEntries.Add(new EntityAITaskEntry(this, prority, aiTask));
    }

    public void RemoveTask(EntityAIBase aiTask)
    {
        for (var ii = 0; ii < TaskEntries.Count; ii++)
        {
            var entityAiTaskEntry = TaskEntries[ii];
            if (entityAiTaskEntry == null)
            {
                continue;
            }
            var entityAiBase = entityAiTaskEntry.Action;
            if (entityAiBase != aiTask)
            {
                continue;
            }
            // A running task gets ResetTask before it is dropped.
            if (_executingTaskEntries.Contains(entityAiTaskEntry))
            {
                entityAiBase.ResetTask();
                _executingTaskEntries.Remove(entityAiTaskEntry);
            }
            TaskEntries.Remove(entityAiTaskEntry);
            return;
        }
    }

    public void OnUpdateTasks()
    {
        var entriesToStart = new List<EntityAITaskEntry>();
        // The counter starts at 0, so calls 0, 3, 6 and so on do the full pass.
        if ((_tickCount++ % UpdateTickPeriod) == 0)
        {
            for (var ii = 0; ii < TaskEntries.Count; ii++)
            {
                var entityAiTaskEntry = TaskEntries[ii];
                var isExecuting = _executingTaskEntries.Contains(entityAiTaskEntry);
                if (entityAiTaskEntry == null)
                {
                    continue;
                }
                if (isExecuting)
                {
                    if (CanUse(entityAiTaskEntry) && CanContinue(entityAiTaskEntry))
                    {
                        continue;
                    }
                    // A stopped task falls through and may start again in this same pass if it
                    // still qualifies.
                    entityAiTaskEntry.Action.ResetTask();
                    _executingTaskEntries.Remove(entityAiTaskEntry);
                }
                if (CanUse(entityAiTaskEntry) && entityAiTaskEntry.Action.ShouldExecute())
                {
                    entriesToStart.Add(entityAiTaskEntry);
                    // Added at once, so entries later in the list see it as running when CanUse
                    // checks them in this pass.
                    _executingTaskEntries.Add(entityAiTaskEntry);
                }
            }
        }
        else
        {
            for (var ii = 0; ii < _executingTaskEntries.Count; ii++)
            {
                var entityAiTaskEntry = _executingTaskEntries[ii];
                if (entityAiTaskEntry != null && !entityAiTaskEntry.Action.ContinueExecuting())
                {
                    entityAiTaskEntry.Action.ResetTask();
                    _executingTaskEntries.RemoveAt(ii);
                    // Steps back after RemoveAt so the entry that moved into this index is not
                    // skipped.
                    ii--;
                }
            }
        }

        for (var ii = 0; ii < entriesToStart.Count; ii++)
        {
            var entityAiTaskEntry = entriesToStart[ii];
            if (entityAiTaskEntry != null)
            {
                entityAiTaskEntry.Action.StartExecuting();
            }
        }
        // Tasks started in this call also get their first UpdateTask now.
        for (var ii = 0; ii < _executingTaskEntries.Count; ii++)
        {
            var entityAiTaskEntry = _executingTaskEntries[ii];
            if (entityAiTaskEntry != null)
            {
                entityAiTaskEntry.Action.UpdateTask();
            }
        }
    }

    private bool CanContinue(EntityAITaskEntry aiTask)
    {
        return aiTask.Action.ContinueExecuting();
    }

    private bool CanUse(EntityAITaskEntry aiTask)
    {
        for (var ii = 0; ii < TaskEntries.Count; ii++)
        {
            var entityAiTaskEntry = TaskEntries[ii];
            if (entityAiTaskEntry == null || entityAiTaskEntry == aiTask)
                continue;
            // The other entry ranks the same or higher, so it blocks only if it is running and its
            // mask overlaps; a priority 3 task with mask 1 is refused while a priority 1 task with
            // mask 5 runs, since 1 & 5 is 1.
            if (aiTask.Priority >= entityAiTaskEntry.Priority)
            {
                if (_executingTaskEntries.Contains(entityAiTaskEntry) && !AreTasksCompatible(aiTask, entityAiTaskEntry))
                {
                    return false;
                }
            }
            else if (_executingTaskEntries.Contains(entityAiTaskEntry) && !entityAiTaskEntry.Action.IsInterruptible)
            {
                return false;
            }
        }
        return true;
    }

    private bool AreTasksCompatible(EntityAITaskEntry firstTask, EntityAITaskEntry secondTask)
    {
        // A mask of 0 shares no bit, so such a task is compatible with every other task.
        return (firstTask.Action.MutexBits & secondTask.Action.MutexBits) == 0;
    }
}
