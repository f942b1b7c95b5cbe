using System;
using UnityEngine;

/// <summary>
/// Watches for the system's low-memory warning: raises MemoryWarning, and ChangeViewDistanceClicked
/// when the player chooses to lower the view distance from that warning.
/// </summary>
public class MemoryController : MonoBehaviour
{
    public event Action MemoryWarning;
    public event Action ChangeViewDistanceClicked;

    public void OnMemoryWarning()
    {
        if (MemoryWarning != null)
            MemoryWarning();
    }

    public void OnChangeViewDistanceClicked()
    {
        if (ChangeViewDistanceClicked != null)
            ChangeViewDistanceClicked();
    }
}
