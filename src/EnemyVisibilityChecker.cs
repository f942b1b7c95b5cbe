/*
 * Raises Visible and Invisible when Unity reports the attached renderer entering or leaving any
 * camera's view; with no subscribers nothing happens.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class EnemyVisibilityChecker : MonoBehaviour
{
    public event Action Visible;

    public event Action Invisible;

    void OnBecameVisible()
    {
        if (Visible != null)
            Visible();
    }
    void OnBecameInvisible()
    {
        if (Invisible != null)
            Invisible();
    }
}
