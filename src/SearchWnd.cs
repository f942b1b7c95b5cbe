/*
 * A room-search window built on an input dialog keeps the typed text when the dialog closes, shows
 * received rooms as rows sorted by a comparator built from that text, and hides itself and raises
 * ItemSelected when a row is clicked. Paging is a one-shot chain: a page of exactly 50 subscribes
 * to the panel's bottom-reached event. That handler asks Multiplayer for more rooms starting at
 * the current row count and subscribes AppendItems to the reply. AppendItems unsubscribes itself
 * and feeds AddItems. The bottom loader is on while a request is pending and off when results
 * arrive or the window hides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Assets.Scripts.Enums.LangResources;
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class SearchWnd : InputWnd
{
    public BottomItemLoader BottomItemLoader;
    public RoomListItem ListItem;
    public UIScrollViewAdv ResultPanel;
    public UITablePositioned ResultTable;
    public UIAnchor BottomAnchor;

    string _lastSearchText;

    public event Action<RoomPack> ItemSelected;

    void ListItemOnClick(ListItem item)
    {
        Audio.PlayButtonClick();
        Hide();
        OnItemSelected(item.GetValue<RoomPack>());
    }

    void Start()
    {
        transform.ChangeLabelFont();
    }

    protected override void Awake()
    {
        base.Awake();
        BottomItemLoader.Enabled = false;
        Label.text = Language.Get("SearchWnd_SEARCH_RESULTS");
        Input.label.text = Language.Get("MainMenu_ROOMNAME");
        Hide();
        if (AdsService) BottomAnchor.container = AdsService.BottomBannerField.gameObject;
    }

    void OnEnable()
    {
        if (BottomItemLoader.gameObject.activeSelf) BottomItemLoader.Enabled = true;
        Input.label.text = Language.Get("MainMenu_ROOMNAME");
    }

    public override void Show(string wndName, string message, string inputText, bool showText,
        string leftBtn, string rightBtn, int maxChars = 0, UIInput.KeyboardType type = UIInput.KeyboardType.Default,
        bool isPassword = false, bool focus = false, bool multiLine = true, bool changePanelDepth = false,
        bool trueTypeFont = true)
    {
        base.Show(wndName, message, inputText, showText, leftBtn, rightBtn, maxChars, type, isPassword, focus, multiLine,
            false, true);
        Input.label.multiLine = false;
        Input.value = string.Empty;
    }

    public void AddItems(List<RoomPack> roomPack)
    {
        // The count is taken before rows with already-shown Ids are dropped, so paging still sees
        // a full page of 50 even when some rooms repeat.
        roomPack.Sort(new RoomPack.RoomComparatorByName(_lastSearchText));
        BottomItemLoader.Enabled = false;
        var alreadyPersistingItems = ResultTable.transform.GetComponentsInChildren<RoomListItem>().Select(i => i.GetValue<RoomPack>().Id).ToList();
        var receivedCount = roomPack.Count;
        roomPack.RemoveAll(rp => alreadyPersistingItems.Contains(rp.Id));

        // When nothing new remains, one placeholder row with the no-results text is added, with no
        // click handler.
        if (roomPack.Count == 0)
        {
            RoomListItem item = Instantiate(ListItem);
            item.Text = Language.Get("SearchWnd_NORESULTS");
            item.BottomLabel.text = null;
            item.HasPassword = false;
            item.IsReadOnly = false;
            item.transform.parent = ResultTable.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
        }
        else
        {
            // Numbering continues from the existing rows with five-digit padding, so with 50 rows
            // present the next is 00051 and name order matches arrival order.
            int itemNumber = alreadyPersistingItems.Count;
            foreach (RoomPack room in roomPack)
            {
                RoomListItem item = Instantiate(ListItem);
                item.name = (++itemNumber).ToString("00000");
                item.Text = room.Name;
                item.HasPassword = room.HasPassword;
                item.IsReadOnly = room.IsReadOnly;
                item.SetBottomText(room);
                item.SetValue(room);
                item.transform.parent = ResultTable.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.OnClick += ListItemOnClick;
            }
            // Only exactly 50 received rooms arm the next page; any other count leaves paging
            // unarmed.
            if (receivedCount == 50) ResultPanel.BottomReached += ResultPanelOnBottomReached;
        }
        ResultTable.Reposition();
        ResultPanel.StopScroll();
        ResultPanel.ResetPosition();
    }

    void AppendItems(List<RoomPack> roomPack)
    {
        Multiplayer.Instance.SearchRoomListed -= AppendItems;
        AddItems(roomPack);
    }

    public void ClearLists()
    {
        ResultPanel.ResetPosition();
        foreach (ListItem item in ResultTable.GetComponentsInChildren<ListItem>())
        {
            Destroy(item.gameObject);
        }

        ResultTable.Reposition();
        ResultPanel.transform.localPosition = Vector3.zero;
        // The clip region keeps its size but is recentred at 0,0, and momentum is cleared so the
        // list does not keep drifting.
        ResultPanel.panel.baseClipRegion = new Vector4(0, 0,
            ResultPanel.panel.baseClipRegion.z, ResultPanel.panel.baseClipRegion.w);
        ResultPanel.currentMomentum = Vector3.zero;
    }

    public override bool Enabled
    {
        get
        {
            return base.Enabled;
        }
        set
        {
            base.Enabled = value;
            if (value) AdsManager.ShowBannerAd(LocationType.SearchWorld);
        }
    }

    protected override void OnClosed(Result result)
    {
        // The text is saved before the base close and written back after it, so the input still
        // shows the search text and later pages reuse it.
        _lastSearchText = Input.value;
        base.OnClosed(result);
        Input.value = _lastSearchText;

        // A left-button close with empty text returns before unsubscribing, so paging stays armed;
        // otherwise the pending handler is removed, a left-button close turns on the loader, and
        // any other result throws.
        if (result == Result.LeftButton && string.IsNullOrEmpty(Input.value))
            return;

        ResultPanel.BottomReached -= ResultPanelOnBottomReached;

        switch (result)
        {
            case Result.LeftButton:
                BottomItemLoader.Enabled = true;
                break;
            case Result.RightButton:
                break;
            default:
                throw new ArgumentOutOfRangeException("result");
        }
    }

    void OnItemSelected(RoomPack roomPack)
    {
        if (ItemSelected != null) ItemSelected(roomPack);
    }

    void ResultPanelOnBottomReached()
    {

        // The handler unsubscribes itself, so one bottom reach sends one request, with the current
        // row count as the offset.
        BottomItemLoader.Enabled = true;
        ResultTable.Reposition();
        ResultPanel.BottomReached -= ResultPanelOnBottomReached;
        Multiplayer.Instance.SearchRoomListed += AppendItems;
        Multiplayer.Instance.RoomSearch(_lastSearchText, ResultTable.transform.childCount);
    }

    /// <summary>
    /// OnEnable turns the loader back on if its object is still active.
    /// </summary>
    public override void Hide()
    {
        BottomItemLoader.Enabled = false;
        base.Hide();
    }
}
