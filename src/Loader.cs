using UnityEngine;

/// <summary>
/// The loading spinner: shown while its object is active.
/// </summary>
public class Loader : MonoBehaviour
{
    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
}
