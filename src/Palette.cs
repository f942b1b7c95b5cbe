using System.Collections.Generic;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Tools;
using UnityEngine;

public class Palette : MonoBehaviour
{
    #region Inspector
    /// <summary>
    /// The items in the palette.
    /// </summary>
    public UIGrid Items;

    /// <summary>
    /// The drag panel that makes up the background of the palette, that we must enable when dragging.  
    /// </summary>
    public UIDragScrollView DragPanelContents;
    #endregion

    /// <summary>
    /// Our UIPanel component.
    /// </summary>
    private UIPanel _uiPanel;

    /// <summary>
    /// The scroll bar for these palettes.
    /// It is null if there is no scroll bar.
    /// </summary>
    public UIScrollBar ScrollBar;

    /// <summary>
    /// Returns the attached UIScrollView Component.
    /// </summary>
    public UIScrollView UIScrollView { get; private set; }

    /// <summary>
    /// Gets or sets the Cell Size. This sets the cell's width and height. Sets the size of the buttons of the palette, as well.
    /// </summary>
    public float CellSize
    {
        get { return Items.cellHeight; }
        set
        {
            Items.cellHeight = Items.cellWidth = value;

            //Set the scale of the palette buttons.
            for (int i = 0; i < ToolButtons.Count; i++)
                ToolButtons[i].Scale = new Vector2(value - 1f, value - 1f);
        }
    }

    /// <summary>
    /// The size of the rectangle that surrounds the palette.
    /// </summary>
    public Vector2 Size
    {
        get
        {
            var clipRegion = _uiPanel.baseClipRegion;
            return new Vector2(clipRegion.z + Tools.BigMargin + ScrollBarScale.x, _uiPanel.baseClipRegion.w);
        }
    }

    /// <summary>
    /// Returns the scroll bars scale.
    /// This is zero if there is no scroll bar.
    /// </summary>
    public Vector3 ScrollBarScale
    {
        get
        {
            return ScrollBar ? (Vector3)ScrollBar.foregroundWidget.GetVector2Scale() : Vector3.zero;
        }
    }

    /// <summary>
    /// The tool buttons in this palette.
    /// </summary>
    private List<ToolBtn> _toolButtons;
    public List<ToolBtn> ToolButtons
    {
        get { return _toolButtons ?? (_toolButtons = new List<ToolBtn>()); }
    }

    /// <summary>
    /// Gets the scroll bar's X scale.
    /// </summary>
    public float ScrollBarsXScale
    {
        get { return ScrollBar.backgroundWidget.width; }
    }

    private void Awake()
    {
        _uiPanel = Items.GetComponent<UIPanel>();
        UIScrollView = Items.GetComponent<UIScrollView>();
    }

    public void InitCoroutine(float scaleY, int maxItemsPerLine, Vector2 palettesPos)
    {
        #region Transform

        //Set the Features Position.
        transform.localPosition = new Vector2(palettesPos.x + CellSize * 0.5f, palettesPos.y);
        #endregion

        //true if we need a scroll bar.
        #region Background
        //Do we need a scroll bar for this palette?
        bool scroll = scaleY < CellSize * Mathf.CeilToInt((float)Items.transform.childCount / maxItemsPerLine);
        if (scroll)
        {
            ScrollBar.backgroundWidget.SetVector2Scale(ScrollBarsXScale, scaleY);
            ScrollBar.foregroundWidget.SetVector2Scale(ScrollBarsXScale, scaleY);
        }
        else Destroy(ScrollBar.gameObject);


        //The top position of the background.
        float x = -(scaleY - CellSize) * 0.5f;

        //The width of the clip region.
        float width = maxItemsPerLine * CellSize;

        //The x position of the top left corner of the background.
        float y = (width - CellSize) * 0.5f;

        //Set the panel's background.
        _uiPanel.baseClipRegion = new Vector4(y, x, width, scaleY);
        _uiPanel.clipOffset = Vector2.zero;

        #endregion

        #region Grid
        //Set Max items per line.
        Items.maxPerLine = maxItemsPerLine;

        //Reposition/Display the items in their original position.
        Items.Reposition();

        //Reset the local position of the grid.
        Items.transform.localPosition = Vector3.zero;
        #endregion

        #region Scroll Bar
        //Set the scroll bar's local position.
        if (scroll)
            ScrollBar.transform.localPosition = new Vector2(-Items.transform.localPosition.x +
                                                            CellSize * (maxItemsPerLine - 0.5f) + Tools.BigMargin,
                                                    Items.transform.localPosition.y +
                                                    CellSize * 0.5f);
        #endregion

        #region Drag Panel Position (Optional)
        if (DragPanelContents != null)
        {
            DragPanelContents.transform.localPosition = new Vector2(y, x);
            DragPanelContents.transform.localScale = new Vector2(width, scaleY);
        }
        #endregion
    }

    /// <summary>
    /// Adds the Button to the tool buttons list.
    /// </summary>
    public void AddButton(ToolBtn toolBtn)
    {
        ToolButtons.Add(toolBtn);
    }

    public void Reset()
    {
        //Reset the scrollview.
        UIScrollView.ResetPosition();
    }
}
