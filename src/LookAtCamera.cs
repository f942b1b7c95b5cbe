/*
 * Turns this object toward a camera, the assigned one or else Camera.main, re-aiming every 0.1
 * seconds from a coroutine that OnEnable starts again each time the object is enabled.
 */
using System.Collections;
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    private Transform _mainCameraTransform;
        
    public Camera Camera;

    private void Awake()
    {
        _mainCameraTransform = Camera == null ? Camera.main.transform : Camera.transform;
    }

    private void OnEnable()
    {
        StartCoroutine(UpdateRotation());
    }

    private IEnumerator UpdateRotation()
    {
        while (true)
        {
            gameObject.transform.LookAt(_mainCameraTransform);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
