/*
 * A paged room list. AddItems appends a row for each room not already listed and names each row
 * with a zero-padded running index. After a full page of 50, it waits for the scroll view to reach
 * the bottom, then shows the loader and raises EndReached with the current row count. Clear
 * destroys the rows and, while the list is active, resets the loader, table and scroll after 0.1
 * s.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class List : MonoBehaviour
{
    public BottomItemLoader BottomItemLoader;
    public UIScrollViewAdv Panel;

    public RoomType RoomType;

    public UITablePositioned Table;
    public UILabel Label;
    
    public event Action<RoomType, int> EndReached;

    private void OnListEndReached()
    {
        if (EndReached != null)
            EndReached(RoomType, Table.transform.childCount);
    }

    void Start ()
	{
        if (DeviceInfo.Is3To4RatioOrBigger)
        {
            // Screens with a 3:4 ratio or wider shrink the table by 1.3 and scale the label by
            // 0.7692308, which is 1/1.3. Other screens enlarge the table by 1.1.
            Table.transform.localScale /= 1.3f;
            ((UIWidget)Label).SetVector2Scale(0.7692308f);
        }
        else
        {
            Table.transform.localScale *= 1.1f;
        }
	}

    void OnEnable()
    {
        if (BottomItemLoader.gameObject.activeSelf)
        {
            BottomItemLoader.Enabled = true;
        }
    }

    public void AddItems(List<RoomPack> roomPack, RoomListItem itemPrefab, Action<ListItem> onClickReciever)
    {
        BottomItemLoader.Enabled = false;

        // Ids of the rows already present. Incoming rooms with these ids are removed from roomPack
        // in place, so the caller's list changes.
        var alreadyPersistingItems = Table.transform.GetComponentsInChildren<RoomListItem>().Select(i => i.GetValue<RoomPack>().Id).ToList();
        var receivedCount = roomPack.Count;
        roomPack.RemoveAll(rp => alreadyPersistingItems.Contains(rp.Id));

        // Numbering continues from the existing rows: with 50 present, the first new row is named
        // 00050.
        var itemIndex = alreadyPersistingItems.Count;
        foreach (var room in roomPack)
        {
            var ri = NGUITools.AddChild(Table.gameObject, itemPrefab.gameObject).GetComponent<RoomListItem>();
            ri.name = (itemIndex++).ToString("00000");

            ri.Text = room.Name;
            ri.HasPassword = room.HasPassword;
            // In RoomsReadOnly lists the row's read-only flag is false; in other lists it follows
            // the room.
            ri.IsReadOnly = RoomType != RoomType.RoomsReadOnly ? room.IsReadOnly : false;
            ri.SetBottomText(room);
            ri.SetValue(room);
            ri.OnClick += onClickReciever;
        }

        Table.Reposition();

        // The count is taken before duplicates are removed, so 50 received rooms re-arm paging
        // even if all of them were duplicates. Any other count adds no subscription, so no further
        // EndReached is raised.
        if (receivedCount == 50)
            Panel.BottomReached += PanelOnBottomReached;
    }

    public void Clear()
    {
        var items = Table.GetComponentsInChildren<RoomListItem>();
        foreach (var item in items)
            Destroy(item.gameObject);

        if (gameObject.activeInHierarchy)
        {
            this.DelayedStart(ClearDelayed, 0.1f);
        }
    }

    private void ClearDelayed()
    {
        BottomItemLoader.Enabled = true;
        Table.Reposition();
        Panel.ResetPosition();
    }

    private void PanelOnBottomReached()
    {
        // Unsubscribes at once so that one bottom hit requests one page. The next full page from
        // AddItems re-arms it.
        Panel.BottomReached -= PanelOnBottomReached;

        BottomItemLoader.Enabled = true;

        Table.Reposition();
        OnListEndReached();
    }
}
