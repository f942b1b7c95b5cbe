/*
 * Icon button that shows either Icon or IconActive depending on Active. IconActive is hidden at
 * start unless Active was already set.
 */
using UnityEngine;

public class UIStateButton : UIIconButton
{
    private bool _active;

    public UISprite IconActive;

    public bool Active
    {
        get { return _active; }
        set
            {
                _active = value;
                Icon.enabled = !value;
                IconActive.enabled = value;
            }
    }

    protected override void StartInternal()
    {
        base.StartInternal();
        if (!_active)
            IconActive.enabled = false;
    }
}
