/*
 * Runs the multiplayer room browser, which has three room lists: by player number, read-only and
 * by rating. PopulateRoomList fills the list that matches each room type. A full Refresh, or
 * scrolling to the end of a list, asks Multiplayer.Instance.ListRooms for more rooms. Clicking a
 * room raises RoomSelected and then Closed with Join, and the buttons and Escape raise Closed with
 * their own results. Enabled toggles the GameObject, the static IsShoving flag, a delayed banner
 * ad and the Escape subscription, so showing and hiding should go through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class MultiPlayerWnd : MonoBehaviour
{
    public UIButtonAdv CancelButton;

    public RoomListItem ListItem;

    public UIButtonAdv CreateRoomButton;

    public UIButtonAdv RefreshButton;

    public UIButtonAdv SearchButton;

    public List OnlineList;

    public List EntranceList;

    public List RatingList;

    public UIWidget TopPoint;

    public UIAnchor BottomPoint;

    private AdsService _adsService;

    private Camera _camera;

    public enum Result
    {
        Cancel,
        Upload,
        Search,
        Join
    }

    /// <summary>
    /// Raised after the window has hidden itself, except for Upload, where the window is still
    /// active when listeners run.
    /// </summary>
    public event Action<Result> Closed;

    public event Action<RoomPack> RoomSelected;

    /// <summary>
    /// Holds the last value assigned to Enabled on any instance, and is set before the GameObject
    /// is toggled.
    /// </summary>
    public static bool IsShoving { get; private set; }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set
        {
            IsShoving = value;

            gameObject.SetActive(value);
            if (value)
                Reposition();

            // The banner request runs half a second after the window is shown, through
            // DelayedStart.
            if (value)
                this.DelayedStart(
                    () =>
                    AdsManager.ShowBannerAd(LocationType.MultiplayerSelectMap),
                    0.5f);

            // Escape is handled only while the window is shown, and each hide removes one
            // subscription.
            if (value)
                PlayerInput.Instance.EscapePressed += CancelButtonOnClick;
            else
                PlayerInput.Instance.EscapePressed -= CancelButtonOnClick;
        }
    }

    private void Start()
    {
        transform.ChangeLabelFont();
    }

    private void Awake()
    {
        _adsService = FindObjectOfType<AdsService>();
        // Without an AdsService, TopPoint and BottomPoint keep their scene settings. Otherwise the
        // top edge follows the top banner with a -5 offset, and the bottom anchor is confined to
        // the bottom banner field.
        if (_adsService)
        {
            TopPoint.topAnchor.Set(_adsService.TopBannerField.transform, 0, -5);
            BottomPoint.container = _adsService.BottomBannerField.gameObject;
        }

        _camera = FindObjectOfType<Camera>();
        CreateRoomButton.Clicked += UploadButtonOnClick;
        RefreshButton.Clicked += RefreshButtonButtonOnClick;
        SearchButton.Clicked += SearchButtonButtonOnClick;
        CancelButton.Clicked += CancelButtonOnClick;
        OnlineList.EndReached += OnEndReached;
        // The online panel is pinned to the camera's left edge (relative 0), from 10 units left of
        // it to 300 units right of it, a band about 310 wide.
        OnlineList.GetComponentInChildren<UIPanel>().leftAnchor.Set(_camera.transform, 0, -10);
        OnlineList.GetComponentInChildren<UIPanel>().rightAnchor.Set(_camera.transform, 0, 300);

        // The read-only list keeps its scene layout and only gets paging.
        EntranceList.EndReached += OnEndReached;

        RatingList.EndReached += OnEndReached;
        // The rating panel mirrors the online one on the right edge (relative 1), spanning from
        // 300 units left of it to the edge itself.
        RatingList.GetComponentInChildren<UIPanel>().leftAnchor.Set(_camera.transform, 1, -300);
        RatingList.GetComponentInChildren<UIPanel>().rightAnchor.Set(_camera.transform, 1, 0);

        CancelButton.Label.text = Language.Get("SinglePlayerWnd_BACK");
        CreateRoomButton.Label.text = Language.Get("MultiPlayerWnd_UPLOAD");
        RefreshButton.Label.text = Language.Get("MultiPlayerWnd_REFRESH");
        SearchButton.Label.text = Language.Get("MultiPlayerWnd_SEARCH");

        OnlineList.Label.text = Language.Get("MultiPlayerWnd_ONLINE_USERS");
        EntranceList.Label.text = Language.Get("MultiPlayerWnd_READONLY");
        RatingList.Label.text = Language.Get("MultiPlayerWnd_RATING");
    }

    /// <summary>
    /// Passes disable=false, so the window stays enabled and the Escape handler stays subscribed
    /// while listeners handle Upload.
    /// </summary>
    private void UploadButtonOnClick()
    {
        OnClosed(Result.Upload, false);
    }

    private void RefreshButtonButtonOnClick()
    {
        Audio.PlayButtonClick();
        Refresh();
    }

    private void SearchButtonButtonOnClick()
    {
        OnClosed(Result.Search);
    }

    private void CancelButtonOnClick()
    {
        OnClosed(Result.Cancel);
    }

    /// <summary>
    /// Routes rooms to the list for the given type, and any other RoomType value is ignored.
    /// </summary>
    public void PopulateRoomList(List<RoomPack> roomPack, RoomType type)
    {
        switch (type)
        {
            case RoomType.RoomsByPlayerNumber:
                OnlineList.AddItems(roomPack, ListItem, ListItemOnClick);
                break;
            case RoomType.RoomsReadOnly:
                EntranceList.AddItems(roomPack, ListItem, ListItemOnClick);
                break;
            case RoomType.RoomsByRating:
                RatingList.AddItems(roomPack, ListItem, ListItemOnClick);
                break;
        }
    }

    /// <summary>
    /// RoomSelected fires before Closed(Join), so Closed listeners can already act on the chosen
    /// room.
    /// </summary>
    private void ListItemOnClick(ListItem item)
    {
        OnRoomSelected(item.GetValue<RoomPack>());
        OnClosed(Result.Join);
    }

    /// <summary>
    /// Each list reports its own room type and item count, and both are passed unchanged to
    /// ListRooms.
    /// </summary>
    private void OnEndReached(RoomType roomType, int itemCount)
    {
        Multiplayer.Instance.ListRooms(roomType, itemCount);
    }

    /// <summary>
    /// Hides the window before notifying unless disable is false.
    /// </summary>
    private void OnClosed(Result result, bool disable = true)
    {
        if (disable)
            Enabled = false;
        if (Closed != null)
            Closed(result);
    }

    private void OnRoomSelected(RoomPack roomPack)
    {
        if (RoomSelected != null)
            RoomSelected(roomPack);
    }

    public void Close()
    {
        OnClosed(Result.Cancel);
    }

    public void ClearLists()
    {
        OnlineList.Clear();
        EntranceList.Clear();
        RatingList.Clear();
    }

    /// <summary>
    /// The lists are cleared first, so each request starts at count 0, matching the now-empty
    /// lists.
    /// </summary>
    public void Refresh()
    {
        ClearLists();
        Multiplayer.Instance.ListRooms(RoomType.RoomsByPlayerNumber, 0);
        Multiplayer.Instance.ListRooms(RoomType.RoomsReadOnly, 0);
        Multiplayer.Instance.ListRooms(RoomType.RoomsByRating, 0);
    }

    /// <summary>
    /// Called whenever Enabled is set to true, so all three tables re-lay out their rows on each
    /// show.
    /// </summary>
    public void Reposition()
    {
        OnlineList.Table.Reposition();
        EntranceList.Table.Reposition();
        RatingList.Table.Reposition();
    }
}
