/*
 * A block cursor that either shows a static cube material or plays a breaking animation. The
 * animation runs in a coroutine that steps the texture offset across a strip of frames.
 */
using System.Collections;
using UnityEngine;

public class CubeCursor : MonoBehaviour
{
    private const int SpriteCount = 10;
    /// <summary>
    /// Each frame is 1/16 of the texture width, and only the first 10 frames are used.
    /// </summary>
    private const float SpriteStep = 0.0625f;
    private const string AnimateName = "Animate";

    public Material BreakCursorMaterial;
    public Material CubeCursorMaterial;

    private MeshRenderer _meshRenderer;
    private int _x;

    public bool Enabled
    {
        get
        {
            return gameObject.activeSelf; }
        set
        {
            gameObject.SetActive(value); 
        }
    }

    private void Awake()
    {
        _meshRenderer = transform.GetComponent<MeshRenderer>();
    }

    private IEnumerator Animate(float time)
    {
        while (true)
        {
            // The offset goes 0, 0.0625, … 0.5625, and then _x wraps back to 0.
            _meshRenderer.material.mainTextureOffset = new Vector2(SpriteStep*(_x++), 0);
            if(_x > SpriteCount-1)
                _x = 0;
            yield return new WaitForSeconds(time);
        }
    }

    public void Hide()
    {
        Enabled = false;
        StopAllCoroutines();
        _x = 0;
    }

    public void Show(bool @break, float breakTime)
    {
        Enabled = true;

        if (@break)
        {
            // Stopping the coroutine and resetting _x first restarts the animation at frame 0
            // instead of running two coroutines at once.
            StopAllCoroutines();
            _x = 0;

            _meshRenderer.material = BreakCursorMaterial; 
            // The ten frames span breakTime, so a 2 s break advances one frame every 0.2 s.
            StartCoroutine(AnimateName, breakTime / 10);
        }
        else
        {
            StopAllCoroutines();
            _x = 0;
            _meshRenderer.material = CubeCursorMaterial;
        }
    }
}
