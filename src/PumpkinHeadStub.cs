using UnityEngine;

/// <summary>
/// Marker component whose type lets PumpkinHead.HeadPrefab be assigned only a prefab that carries
/// it.
/// </summary>
public class PumpkinHeadStub : MonoBehaviour
{
}
