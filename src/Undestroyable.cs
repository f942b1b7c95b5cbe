using UnityEngine;

/// <summary>
/// Undestroyable script. Put to object for "undestroyable" it.
/// Sets on awake "DontDestroyOnLoad".
/// </summary>
public class Undestroyable : MonoBehaviour
{
    private static Undestroyable _instance;

    private void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);            
        }
    }
}
