/*
 * Room creation window built on InputWnd. It collects a room name, a password and a read-only
 * flag, and lets the user pick one of the saved games. Show fills a table of ListItem rows from
 * the given games and preselects one. SetControlsState switches between the main form and the
 * saved-games list, which takes the form's place while the user chooses. The chosen row is exposed
 * as SelectedItem, and enabling the window asks AdsManager to show a banner.
 */
using System.Collections.Generic;
using Assets.Scripts.Enums;
using Assets.Scripts.Tools.FileProcessing;
using UnityEngine;

public class CreateRoomWnd : InputWnd
{
	#region Variables

	public ListItem ListItem;
    public UIInput PasswordInput;
    public UIButtonAdv SelectRoomBtn;
    public GameObject SavedGamesList;
    public UITablePositioned SavedGamesTable;
    public UIToggle ReadOnlyChkBx;
    public UIButtonAdv SavedGamesCancelButton;

    public string Password { get { return PasswordInput.value; } }

	public bool IsReadOnly { get { return ReadOnlyChkBx.value; } } 

	public ListItem SelectedItem { get; private set; }

    /// <summary>
    /// Static, so the preferred game outlives this window. AddItems preselects the first row equal
    /// to it, or the first row when it is null.
    /// </summary>
    public static SavedGame SelectedItemGame { get; set; }

	private List<SavedGame> _savedGames;

    private UIScrollView _scrollView;

    #endregion Variables

    public override bool Enabled 
    {
		get { return base.Enabled; }
		set
		{
			base.Enabled = value;
		    if (value)
		    {
		        AdsManager.ShowBannerAd(LocationType.UploadWorld);
		    }
		}
	}

	private void Start()
	{
        transform.ChangeLabelFont();
	}

	#region Unity methods

	protected override void Awake()
	{
		base.Awake();

		SelectRoomBtn.Clicked += SelectRoomBtnOnClick;
        SavedGamesCancelButton.Clicked += SavedGamesCancelButtonOnClick;

		transform.FindChild("_WindowLabel").GetComponentInChildren<UILabel>().text = Language.Get(LangResources.CreateRoomWnd.CREATE_ROOM);

		CancelButton.Label.text = Language.Get(LangResources.CreateRoomWnd.BACK);
        SavedGamesCancelButton.Label.text = Language.Get(LangResources.Common.CANCEL);
		OkButton.Label.text = Language.Get(LangResources.CreateRoomWnd.START);
		
		ReadOnlyChkBx.GetComponentInChildren<UILabel>().text = Language.Get(LangResources.MultiPlayerWnd.READONLY);
	    PasswordInput.label.text = Language.Get(LangResources.CreateRoomWnd.ENTER_ROOM_PASS);
	    Input.label.text = Language.Get(LangResources.CreateRoomWnd.ENTER_ROOM_NAME);

        // Halves the window on tablets and desktops when ChangeSize is set.
        if (ChangeSize)
        {
            if (DeviceInfo.IsTablet || DeviceInfo.IsDesktop)
            {
                transform.localScale = Vector3.one * 0.5f;
            }
        }

        _scrollView = SavedGamesList.GetComponentInChildren<UIScrollView>();
    }

	private void AddItems()
	{
		// Old rows are removed first. Unity's Destroy takes effect at the end of the frame, so
		// childCount does not shrink during this loop.
		for (int i = 0; i < SavedGamesTable.transform.childCount; i++) 
		{
			Transform chield = SavedGamesTable.transform.GetChild(i);
			Destroy(chield.gameObject);
		}

		// Reset before rebuilding, so a null or empty list leaves nothing selected.
		SelectedItem = null;

		if (_savedGames == null || _savedGames.Count == 0)
			return;

	    int index = 0;

		for (int i = 0; i < _savedGames.Count; i++) 
		{
			SavedGame item = _savedGames[i];
		    ListItem listItem = NGUITools.AddChild(SavedGamesTable.gameObject, ListItem.gameObject).GetComponent<ListItem>();
		    // Rows are named in list order, for example 00000 and 00001.
		    listItem.name = (index++).ToString("00000");
            listItem.Text = item.GameName;
            listItem.SetValue(item);
		    listItem.OnClick += ListItemOnOnClick;

		    // Only the first match is selected: row 0 when SelectedItemGame is null, otherwise the
		    // first row whose game equals it. If no row matches, SelectedItem stays null and the
		    // button keeps its old text.
		    if (SelectedItem == null)
		    {
                if (SelectedItemGame == null || SelectedItemGame.Equals(item)) 
		        {
		            SelectedItem = listItem;
		            SelectRoomBtn.Label.text = listItem.Text;
		        }
            }
		}

		SavedGamesTable.Reposition();
	}

	#endregion Unity methods

	#region Handles Events

	/// <summary>
	/// Switches to the saved-games list and resets its scroll through DelayedStart, after the list
	/// has been activated.
	/// </summary>
	private void SelectRoomBtnOnClick()
	{
        SetControlsState(false);
		
        Label.text = Language.Get(LangResources.CreateRoomWnd.SELECT_SAVED_ROOM);
	    this.DelayedStart(() => { _scrollView.ResetPosition(); }, null);
	}

	private void ListItemOnOnClick(ListItem selectedItem)
	{
        SetControlsState(true);

		Label.text = Language.Get(LangResources.CreateRoomWnd.CREATE_ROOM);

        SelectedItem = selectedItem;

        SelectRoomBtn.Label.text = selectedItem.Text;
	}

    private void SavedGamesCancelButtonOnClick()
    {
        SetControlsState(true);
        Label.text = Language.Get(LangResources.CreateRoomWnd.CREATE_ROOM);
    }

	/// <summary>
	/// The list is stored before AddItems reads it, and SetControlsState(true) runs last so the
	/// form, not the list, is visible.
	/// </summary>
	public void Show(List<SavedGame> savedGames)
	{
		PasswordInput.value = string.Empty;
		_savedGames = savedGames;
		base.Show();

		AddItems();
        SetFocusOnInput(true);

		SetControlsState(true);
	}

	private void SetControlsState(bool state)
	{
	    // The list and the form are never shown together: true shows the form controls and hides
	    // the list, and false does the reverse.
	    SavedGamesList.gameObject.SetActive(!state);

        PasswordInput.gameObject.SetActive(state);
        SelectRoomBtn.gameObject.SetActive(state);
        OkButton.gameObject.SetActive(state);
        CancelButton.gameObject.SetActive(state);
        Input.gameObject.SetActive(state);

        SavedGamesTable.Reposition();
		Background.gameObject.SetActive(state);
		ReadOnlyChkBx.gameObject.SetActive(state);
	}

	#endregion Handles Events
}
