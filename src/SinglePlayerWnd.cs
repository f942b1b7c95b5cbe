/*
 * Shows a window listing the saved games, rebuilt each time the object is enabled. OnEnable clears
 * the old rows and starts a coroutine that creates one row per saved game, wires up its click,
 * delete and upload events, and then lays out the table once the frame ends. Every exit (back
 * button, Escape, new game, row click, delete, upload or Close) goes through OnClosed, which hides
 * the window through Enabled and raises Closed with a Result. Callers read SelectedItem to find
 * the row involved. The Enabled setter pairs subscribing and unsubscribing of the Escape and
 * banner handlers with showing and hiding.
 */
using System;
using UnityEngine;

public class SinglePlayerWnd : MonoBehaviour
{
    /// <summary>
    /// Raised by OnClosed after the window is hidden; the empty default delegate lets it be invoked
    /// with no subscribers.
    /// </summary>
    public event Action<Result> Closed = delegate { };

    [SerializeField]
    private ListItem _listItem;

    [SerializeField]
    private UIScrollViewAdv _savedGamesScrollView;

    [SerializeField]
    private UITablePositioned _savedGamesUITable;

    [SerializeField]
    private UIButtonAdv _backButton;

    [SerializeField]
    private UIButtonAdv _newGameButton;

    [SerializeField]
    private UIButtonAdv _moveLeftButton;

    [SerializeField]
    private UIButtonAdv _moveRightButton;

    [SerializeField]
    private UILabel _title;

    [SerializeField]
    private UIAnchor _bottomPoint;

    private AdsService _adsService;
    private System.Collections.Generic.List<Assets.Scripts.Tools.FileProcessing.SavedGame> _savedGames;

    /// <summary>
    /// Passed to every row built in AddItems and kept across rebuilds, so rows share screenshots by
    /// key between showings.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, Texture2D> _mapScreenshotCache = new System.Collections.Generic.Dictionary<string, Texture2D>();

    /// <summary>
    /// Static copy of the last value set through Enabled, readable without a reference to the
    /// window.
    /// </summary>
    public static bool IsShoving { get; private set; }

    public bool Enabled
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            IsShoving = value;
            gameObject.SetActive(value);
            // The ads service can be absent (it is looked up in Awake), and then banner handling
            // is skipped; hiding removes the handler that showing added.
            if (_adsService != null)
            {
                if (value) _adsService.CoverChanged += OnBannerCoverChanged;
                else _adsService.CoverChanged -= OnBannerCoverChanged;
            }
            // While the window is shown, Escape closes it with Cancel, like the back button.
            if (value) PlayerInput.Instance.EscapePressed += CancelButtonOnClick;
            else PlayerInput.Instance.EscapePressed -= CancelButtonOnClick;
        }
    }

    /// <summary>
    /// Set before closing with LoadLevel, DeleteGame or UploadOnline; Cancel and NewGame leave the
    /// previous value in place.
    /// </summary>
    public ListItem SelectedItem { get; private set; }

    public enum Result
    {
        Cancel,
        NewGame,
        LoadLevel,
        DeleteGame,
        UploadOnline
    }

    private void Start()
    {
        transform.ChangeLabelFont();
    }

    private void Awake()
    {
        _backButton.GetComponentInChildren<UILabel>().text = Language.Get("SinglePlayerWnd_BACK");
        _newGameButton.GetComponentInChildren<UILabel>().text = Language.Get("SinglePlayerWnd_CREATE");
        _title.text = Language.Get("SinglePlayerWnd_TITLE");

        _newGameButton.Clicked += NewGameButtonOnClick;
        _backButton.Clicked += CancelButtonOnClick;

        var panel = _savedGamesScrollView.GetComponent<UIPanel>();
        // Sets the clip width to the screen width in UIRoot units and keeps the height: a
        // 1920x1080 screen with manualHeight 720 gives 1920*720/1080 = 1280, using integer
        // division.
        panel.baseClipRegion = new Vector4(0,0, Screen.width * NGUITools.FindActive<UIRoot>()[0].manualHeight/ Screen.height, panel.baseClipRegion.w);

        _adsService = FindObjectOfType<AdsService>();
        // With banners present, the bottom anchor follows the bottom banner field and the title's
        // top edge follows the top banner.
        if (_adsService != null)
        {
            _bottomPoint.container = _adsService.BottomBannerField.gameObject;
            _title.topAnchor.Set(_adsService.TopBannerField.transform, 0, 1);
        }

        Destroy(_moveLeftButton.gameObject);
        Destroy(_moveRightButton.gameObject);
    }

    private void OnEnable()
    {
        Init();
    }

    private System.Collections.IEnumerator AddItems()
    {
        // Clears scroll momentum left over from a previous showing before the rows are rebuilt.
        _savedGamesScrollView.currentMomentum = Vector3.zero;
        _savedGames = FileHelper.Instance.GetSavedGames(false);
        var index = 0;

        foreach (var savedGame in _savedGames)
        {
            var il = NGUITools.AddChild(_savedGamesUITable.gameObject, _listItem.gameObject).GetComponent<SavedGameListItem>();
            // Named after its list position, padded to five digits, so the eighth row is 00007.
            il.name = (index++).ToString("00000");
            il.Init(savedGame, _mapScreenshotCache);
            il.DragScrollView.scrollView = _savedGamesScrollView;
            il.OnClick += ListItemOnOnClick;
            il.OnDeleteClick += OnListItemOnDeleteClick;
            il.OnUploadOnlineButtonClick += OnUploadOnlineButtonClick;

            // Creative saves show only their label; survival saves show the survival label, a line
            // break, then the mob mode in parentheses.
            il.GameTypeLbl.text = savedGame.GameType == GameType.Creative ? string.Format("{0}", Language.Get("NewGameWnd_CREATIVE")) 
                : string.Format("{0}{2}({1})", Language.Get("NewGameWnd_SURVIVAL"), Language.Get(savedGame.MobType == MobType.Peaceful ? "NewGameWnd_PEACEFUL" : "NewGameWnd_NORMAL"),
                System.Environment.NewLine);
        }

        // Rows destroyed by ClearItems are removed only after the current update, so layout waits
        // until the end of the frame.
        yield return new WaitForEndOfFrame();

        _savedGamesUITable.Reposition();

        // A single save resets the scroll position; with several, the view waits another frame and
        // is nudged by a tiny scroll.
        if (_savedGames.Count == 1)
            _savedGamesScrollView.ResetPosition();
        else
        {
            yield return new WaitForEndOfFrame();
            _savedGamesScrollView.Scroll(-0.0005f);
        }

        // Applies the current banner state to the freshly built table; the pivot and height
        // arguments are not read by the handler.
        OnBannerCoverChanged(AdsManager.IsBanneCoverShoven, AdPivot.TopCentered, 0);
    }

    private void OnListItemOnDeleteClick(SavedGameListItem savedGameListItem)
    {
        SelectedItem = savedGameListItem;
        OnClosed(Result.DeleteGame);
    }

    private void OnUploadOnlineButtonClick(SavedGameListItem savedGameListItem)
    {
        SelectedItem = savedGameListItem;
        OnClosed(Result.UploadOnline);
    }

    private void ClearItems()
    {
        // Removes only objects that carry a ListItem under the table.
        foreach (var t in _savedGamesUITable.GetComponentsInChildren<ListItem>())
        {
            Destroy(t.gameObject);
        }
    }

    private void Init()
    {
        ClearItems();
        StartCoroutine(AddItems());
    }

    public void Close()
    {
        OnClosed(Result.Cancel);
    }

    private void CancelButtonOnClick()
    {
        OnClosed(Result.Cancel);
    }

    private void ListItemOnOnClick(ListItem item)
    {
        SelectedItem = item;
        // The row text becomes the world name before Closed is raised, so close handlers already
        // see it.
        Globals.WorldName = item.Text;
        OnClosed(Result.LoadLevel);
    }

    private void NewGameButtonOnClick()
    {
        OnClosed(Result.NewGame);
    }

    private void OnBannerCoverChanged(bool isShoven, AdPivot adPivot, int height)
    {
        // Shrinks the list to 75% while a banner covers the screen and restores full size
        // otherwise.
        _savedGamesUITable.transform.localScale = isShoven ? new Vector3(0.75f, 0.75f, 0.75f) : Vector3.one;
    }

    protected virtual void OnClosed(Result result)
    {
        // Hiding comes first, so the Escape and banner handlers are already detached when Closed
        // subscribers run.
        Enabled = false;
        Closed(result);
    }
}
