/*
 * Runs tasks off the main thread and hands work back to it. Tasks of priority MainThread wait in a
 * queue that the scene singleton's Update empties, so they always run later, never inside AddTask.
 * Other tasks run one at a time on a single background worker, higher priority first and in order
 * of arrival within a priority; a task's callback is then queued for the main thread. The queues
 * are static, so a task queued while scenes change still runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class ThreadProcessor : MonoBehaviour
{
    public enum Priority
    {
        MainThread,
        High,
        Normal,
        BelowNormal,
        Low
    }

    public enum TaskType
    {
        Default,
        AutoSave
    }

    private class Task
    {
        public Action Action;
        public Action Callback;
        public TaskType Type;
    }

    private static readonly object _sync = new object();
    private static readonly List<Task> _mainThreadTasks = new List<Task>();
    private static readonly List<Task>[] _backgroundTasks =
    {
        null, new List<Task>(), new List<Task>(), new List<Task>(), new List<Task>()
    };
    private static Thread _worker;
    private static int _runningTasks;
    private static int _mainThreadId = -1;

    public static ThreadProcessor Instance { get; private set; }

    public static bool IsMainThread
    {
        get { return Thread.CurrentThread.ManagedThreadId == _mainThreadId; }
    }

    /// <summary>
    /// Number of tasks waiting in the queues or running on the worker.
    /// </summary>
    public int QueuedTasksCount
    {
        get
        {
            lock (_sync)
            {
                var count = _mainThreadTasks.Count + _runningTasks;
                for (var i = 1; i < _backgroundTasks.Length; i++)
                {
                    count += _backgroundTasks[i].Count;
                }
                return count;
            }
        }
    }

    #region MonoBehaviour

    private void Awake()
    {
        Instance = this;
        _mainThreadId = Thread.CurrentThread.ManagedThreadId;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Update()
    {
        // Only the tasks present now run in this frame; tasks they add wait for the next one.
        Task[] tasks;
        lock (_sync)
        {
            tasks = _mainThreadTasks.ToArray();
            _mainThreadTasks.Clear();
        }

        for (var i = 0; i < tasks.Length; i++)
        {
            Run(tasks[i].Action);
        }
    }

    #endregion

    public static void AddTask(Action task, Priority priority = Priority.Normal, Action callback = null, TaskType taskType = TaskType.Default)
    {
        var item = new Task { Action = task, Callback = callback, Type = taskType };
        lock (_sync)
        {
            if (priority == Priority.MainThread)
            {
                _mainThreadTasks.Add(item);
                return;
            }

            _backgroundTasks[(int)priority].Add(item);
            if (_worker == null)
            {
                _worker = new Thread(Work) { IsBackground = true, Name = "ThreadProcessor" };
                _worker.Start();
            }
            Monitor.Pulse(_sync);
        }
    }

    /// <summary>
    /// Drops every task not yet started.
    /// </summary>
    public void Clear()
    {
        lock (_sync)
        {
            _mainThreadTasks.Clear();
            for (var i = 1; i < _backgroundTasks.Length; i++)
            {
                _backgroundTasks[i].Clear();
            }
        }
    }

    /// <summary>
    /// Drops the tasks of the given type not yet started.
    /// </summary>
    public void Clear(TaskType taskType)
    {
        lock (_sync)
        {
            _mainThreadTasks.RemoveAll(t => t.Type == taskType);
            for (var i = 1; i < _backgroundTasks.Length; i++)
            {
                _backgroundTasks[i].RemoveAll(t => t.Type == taskType);
            }
        }
    }

    private static void Work()
    {
        while (true)
        {
            Task task = null;
            lock (_sync)
            {
                while (task == null)
                {
                    for (var i = 1; i < _backgroundTasks.Length && task == null; i++)
                    {
                        if (_backgroundTasks[i].Count > 0)
                        {
                            task = _backgroundTasks[i][0];
                            _backgroundTasks[i].RemoveAt(0);
                        }
                    }
                    if (task == null)
                    {
                        Monitor.Wait(_sync);
                    }
                }
                _runningTasks++;
            }

            Run(task.Action);

            lock (_sync)
            {
                if (task.Callback != null)
                {
                    _mainThreadTasks.Add(new Task { Action = task.Callback, Type = task.Type });
                }
                _runningTasks--;
            }
        }
    }

    private static void Run(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }
}
