/*
 * Shows a block's name on a label and restarts a colour tween every time text is set, activating
 * the object first if it is off.
 */
using UnityEngine;

public class BlockNameLabel : MonoBehaviour
{
    public UILabel Label;
    public TweenColor TweenColor;

    public string Text
    {
        set
        {
            if (!Enabled)
                Enabled = true;

            Label.text = value;
            // Resetting before Play makes a repeated name restart the tween from its start.
            TweenColor.ResetToBeginning();
            TweenColor.Play(true);
        }
    }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
}
