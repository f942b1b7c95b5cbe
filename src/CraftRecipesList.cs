/*
 * Scrollable recipe list. The table's UIPanel clip region and UIScrollView are looked up in Awake.
 * Scale sets the clip size and stretches the scroll bar to that height. Center moves the clip
 * region, table and scroll bar, and records the region so ResetDraggablePanel can restore it.
 */
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class CraftRecipesList : MonoBehaviour
{
    public UITablePositioned Table;
    public UIScrollBar ScrollBar;

    private UIPanel _panel;
    private UIScrollView _uiScrollView;
    private Vector4 _initialPanelClipRange;

    public Vector2 ScrollBarScale
    {
        get { return ScrollBar.foregroundWidget.GetVector2Scale(); }
    }

    public UIPanel Panel
    {
        get { return _panel; }
    }

    public UIScrollView UIScrollView
    {
        get { return _uiScrollView; }
    }

    public Vector2 Scale
    {
        get
        {
            // Clip width and height are the z and w components of the clip region.
            Vector4 t = Panel.baseClipRegion;
            return new Vector2(t.z, Panel.baseClipRegion.w);
        }
        set
        {
            _panel.baseClipRegion = new Vector4(_panel.baseClipRegion.x,
                _panel.baseClipRegion.y, value.x, value.y);

            ScrollBar.backgroundWidget.SetVector2Scale(new Vector2(ScrollBar.backgroundWidget.width, value.y));
            ScrollBar.foregroundWidget.SetVector2Scale(new Vector2(ScrollBar.foregroundWidget.width, value.y));
        }
    }

    public Vector2 Center
    {
        get { return new Vector2(Panel.baseClipRegion.x, Panel.baseClipRegion.y); }
        set
        {
            _panel.baseClipRegion = new Vector4(value.x, value.y,
                _panel.baseClipRegion.z, _panel.baseClipRegion.w);

            // The snapshot is taken only here, so a reset returns to the region as of the last
            // Center, undoing later Scale changes.
            _initialPanelClipRange = _panel.baseClipRegion;

            Table.transform.localPosition = new Vector3(Table.transform.localPosition.x, -value.y);

            // The scroll bar sits right of the table by a big margin plus half the clip width.
            ScrollBar.cachedTransform.localPosition = new Vector2(Table.transform.localPosition.x + Assets.Scripts.Tools.Tools.BigMargin + Scale.x * 0.5f, Table.transform.localPosition.y);
        }
    }

    private void Awake()
    {
        _panel = Table.GetComponent<UIPanel>();
        _uiScrollView = Table.GetComponent<UIScrollView>();
    }

    public void Reposition()
    {
        Table.Reposition();
    }

    public void ResetDraggablePanel()
    {
        _uiScrollView.ResetPosition();

        _panel.baseClipRegion = _initialPanelClipRange;
        // The panel transform is moved to (x, -y) of the saved region, matching the table
        // placement in Center. Momentum is cleared so the view does not keep drifting after the
        // reset.
        _panel.cachedTransform.localPosition = new Vector2(_initialPanelClipRange.x, -_initialPanelClipRange.y);

        _uiScrollView.currentMomentum = Vector3.zero;
    }
}
