/*
 * A coroutine wakes every 10 seconds and, when no save is running and Enabled is set, queues a
 * below-normal background task through ThreadProcessor. That task writes every changed map chunk,
 * except stubs, through FileProcessor and logs how long the write took. Saving is true only while
 * the task body runs.
 */
using Assets.Scripts.Tools.FileProcessing;
using static Assets.Scripts.Tools.Tools;
using System.Collections;
using System.Linq;
using UnityEngine;

public class AutoSaver : MonoBehaviour
{
    private const int AutoSaveSeconds = 10;
    private bool _isDebug;
    private readonly Timer _timer = new Timer();

    public bool Saving { get; private set; }

    public float SavingTime { get { return _timer.ElapsedTime; } }

    void OnEnable()
    {
        _isDebug = Debug.isDebugBuild;
        Saving = false;
        Enabled = true;
        StartCoroutine(RunCoroutine());
    }

    public bool Enabled { get; set; }

    private IEnumerator RunCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(AutoSaveSeconds);

            // Saving is checked before queuing, but it is set only inside AutoSave, so it covers a
            // save in progress rather than one that is merely queued.
            if (Saving == false & Enabled)
            {
                ThreadProcessor.AddTask(AutoSave, ThreadProcessor.Priority.BelowNormal, null, ThreadProcessor.TaskType.AutoSave);
            }
        }

    }

    private void AutoSave()
    {
        Saving = true;
        try
        {
            Logger.Log(Logger.LogComponents.Chunk, "AUTOSAVING!");

            _timer.StartTimer();

            // Empty map slots come back as null and are skipped, and stub chunks are never written
            // even if flagged as changed.
            var lchunksToSave = Map.Instance
                        .Where(c => { return c != null && (c.WasChanged && (!(c is StubChunk))); }).ToList();
            FileProcessor.Instance.Save(lchunksToSave);

            _timer.StopTimer();
            var line = string.Format("Autosaved {0:0} ms", _timer.ElapsedTime);

            Logger.Log(Logger.LogComponents.Chunk, line);
        }
        finally
        {
            Saving = false;
        }
    }
}
