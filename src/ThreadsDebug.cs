/*
 * Shows the number of tasks queued in the ThreadProcessor singleton, refreshed once per second;
 * the singleton is read in Start, so it must exist by then.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class ThreadsDebug : MonoBehaviour
{
    private UILabel _label;
    private ThreadProcessor _threads;

    void Awake()
    {
        _label = GetComponent<UILabel>();
    }

    void Start()
    {
        _threads = ThreadProcessor.Instance;
        StartCoroutine(UpdateLabel());
    }

    IEnumerator UpdateLabel()
    {
        while (true)
        {
            _label.text = string.Format("Tasks: {0}",
                _threads.QueuedTasksCount);
            yield return new WaitForSeconds(1);
        }
    }
}
