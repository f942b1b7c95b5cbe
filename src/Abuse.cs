/*
 * Forwards two UI callbacks to the Closed and ReportAbuse events, passing an empty string to
 * ReportAbuse, and stores itself in Instance during Awake.
 */
using System;
using UnityEngine;

public class Abuse : MonoBehaviour
{
    public GameObject CancelButton;
    public GameObject ReportButton;
    public GameObject TextButton;

    public event Action Closed;
    public event Action<string> ReportAbuse;

    public void OnReportAbuse()
    {
        // Subscribers get no report text from here, only the signal that a report was requested.
        if (ReportAbuse != null)
            ReportAbuse(string.Empty);
    }

    public void OnClosed()
    {
        if (Closed != null)
            Closed();
    }

    public Abuse Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void Show()
    {     
    }
}
