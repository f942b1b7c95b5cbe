using UnityEngine;

/// <summary>
/// Position and rotation of an entity as last copied on the main thread, for readers on other
/// threads (saving, chunklet switching).
/// </summary>
public interface IThreadSafeEntity
{
    Vector3 SafePosition { get; }

    Quaternion SafeRotation { get; }
}
