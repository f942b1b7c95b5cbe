/*
 * Button with an icon sprite. AwakeInternal snapshots the icon's four anchors and sprite name, so
 * Reset can restore them after SetIconSprite has changed them. Every sprite change also sets the
 * button's normalSprite to the same name.
 */
using UnityEngine;

public class UIIconButton : UIButtonAdv
{
    public UISprite Icon;

    private UIRect.AnchorPoint _bottomAnchor;
    private UIRect.AnchorPoint _leftAnchor;
    private UIRect.AnchorPoint _rightAnchor;
    private UIRect.AnchorPoint _topAnchor;
    private string _spriteName;

    protected override void AwakeInternal()
    {
        base.AwakeInternal();

        _bottomAnchor = Icon.bottomAnchor;
        _leftAnchor = Icon.leftAnchor;
        _rightAnchor = Icon.rightAnchor;
        _topAnchor = Icon.topAnchor;
        _spriteName = Icon.spriteName;
    }

    public void Reset()
    {
        Icon.bottomAnchor = _bottomAnchor;
        Icon.leftAnchor = _leftAnchor;
        Icon.rightAnchor = _rightAnchor;
        Icon.topAnchor = _topAnchor;
        normalSprite = Icon.spriteName = _spriteName;
    }

    public void SetIconSprite(string spriteName)
    {
        normalSprite = Icon.spriteName = spriteName;
    }

    public void SetIconSprite(string spriteName, UIRect.AnchorPoint left, UIRect.AnchorPoint right, UIRect.AnchorPoint bottom, UIRect.AnchorPoint top)
    {
        SetIconSprite(spriteName);

        // All four anchors are retargeted to the background transform before they are assigned,
        // overriding any target the caller set.
        left.target = right.target = bottom.target = top.target = Background.transform;
        Icon.bottomAnchor = bottom;
        Icon.leftAnchor = left;
        Icon.rightAnchor = right;
        Icon.topAnchor = top;
    }
}
