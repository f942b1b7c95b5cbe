/*
 * A report-abuse window lets the player pick one named enemy from a list, read that player's chat
 * history, type a description, and then send or cancel. Show stores the enemies, enables input,
 * subscribes Escape to cancel and starts a coroutine that rebuilds the rows and lays out the chat
 * label once frames end. Every close goes through OnClosed, which hides the window, clears the
 * enabled flag and static IsShowing, drops the Escape handler and raises Closed with the result. A
 * failed check instead hands control to the shared message window until it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Tools;
using static Assets.Scripts.Enums.LangResources;
using UnityEngine;

public class ReportAbuseWnd : MonoBehaviour
{
    public enum Result
    {
        Cancel,
        Report
    }

    public UIButtonAdv CancelButton;
    public UIButtonAdv ReportButton;
    public ListImageItem ListItem;
    public UITable Table;
    public UIInput Input;
    public UILabel Messages;
    public UIScrollView Panel;

    /// <summary>
    /// Gates every button and row click; it is false while hidden and while a validation message
    /// box is open.
    /// </summary>
    bool _enabled;

    List<PlayerInfo> _enemies;

    public event Action<Result> Closed;

    public static bool IsShowing { get; private set; }

    void OnClosed(Result result)
    {
		Visible = false;
        _enabled = false;
	    IsShowing = false;
	    // Pairs with the += in Show; without this removal each later Show would stack another
	    // Escape subscription.
	    PlayerInput.Instance.EscapePressed -= CancelButtonOnClick;
        if (Closed != null) Closed(result);
    }

    public void Close(Result result)
    {
        OnClosed(result);
    }

    public ListImageItem SelectedItem { get; set; }

	/// <summary>
	/// Showing also requests the banner ad for this location and clears the selection and chat
	/// text, while hiding only deactivates the object.
	/// </summary>
	private bool Visible
	{
		set
		{
			gameObject.SetActive(value);
			if (value) AdsManager.ShowBannerAd(LocationType.ReportAbuse);

			if (value)
			{
				SelectedItem = null;
				Messages.text = null;
			}
		}
	}

	void Start ()
	{
		transform.ChangeLabelFont();
	}

	void Awake()
    {
        CancelButton.Clicked += CancelButtonOnClick;
        ReportButton.Clicked += ReportButtonOnClick;
        CancelButton.GetComponentInChildren<UILabel>().text = Language.Get("Common_CANCEL");
        ReportButton.GetComponentInChildren<UILabel>().text = Language.Get("ReportAbuseWnd_SEND");

        transform.Find("0.Lbl").GetComponentInChildren<UILabel>().text = Language.Get("HUD_REPORT_ABUSE");
        transform.Find("1.Input").GetComponentInChildren<UILabel>().text = Language.Get("ReportAbuseWnd_ENTER_ABUSE");
        transform.Find("2.SelectUser").GetComponentInChildren<UILabel>().text = Language.Get("ReportAbuseWnd_SELECT_USER");
    }

    IEnumerator ShowCoroutine()
    {
        yield return new WaitForEndOfFrame();

        // Destroy takes effect at the end of the frame, so the second wait below keeps Reposition
        // from counting the old rows.
        foreach (Transform child in Table.GetChildList())
        {
            Destroy(child.gameObject);
        }

        var itemNumber = 0;
        foreach (var enemy in _enemies)
        {
            // Players with a null or empty name get no row, so row numbers count only shown
            // players.
            if (string.IsNullOrEmpty(enemy.Name)) continue;
            var item = NGUITools.AddChild(transform.parent.gameObject, ListItem.gameObject).GetComponent<ListImageItem>();
            var skin = SkinHelper.GetSkin(enemy.SkinId);
            item.Sprite = skin.Id;
            item.Text = enemy.Name;
            // Four-digit zero padding (0001, 0002, …) keeps name order equal to insertion order up
            // to 9999 rows.
            item.name = (++itemNumber).ToString("0000");
            item.SetValue(enemy);
            item.transform.parent = Table.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            item.OnClick += ListItemOnOnClick;
        }
        yield return new WaitForEndOfFrame();

        Table.Reposition();

        var screenWidth = Tools.NGUIScreenResolution.x;
        var tableBounds = NGUIMath.CalculateRelativeWidgetBounds(Table.transform);
        var tableWidth = tableBounds.size.x;
        // The chat label sits right of the table with a gap of 3% of screen width and fills the
        // rest less 5%, e.g. screen 1000 and table 400 give x = panel parent x + 430 and width
        // 550.
        Messages.transform.localPosition = new Vector3(
            Panel.transform.parent.localPosition.x + tableWidth + screenWidth * 0.03f,
            Panel.transform.parent.localPosition.y - screenWidth * 0.02f,
            Messages.transform.localPosition.z
        );
        Messages.width = (int)(screenWidth - tableWidth - screenWidth * 0.05f);
        Input.label.width = (int)(screenWidth * 0.99f);
        // Removing the anchor after sizing stops it from updating the label's position.
        Destroy(Input.label.GetComponent<UIAnchor>());
    }

    void CancelButtonOnClick()
    {
        if (!_enabled) return;
        Audio.PlayButtonClick();
        OnClosed(Result.Cancel);
    }

    void ReportButtonOnClick()
    {
        if (!_enabled) return;
        Audio.PlayButtonClick();
        // A missing selection or a blank description (whitespace counts as blank) shows an error
        // box, hides the chat text and list and disables this window until MessageWndOnClosed
        // restores them; Closed is not raised.
        if (SelectedItem == null)
        {
            HUD.Instance.MessageWnd.Show(Errors.Error, Assets.Scripts.Enums.LangResources.Messages.ChoosePlayer);
            HUD.Instance.MessageWnd.Closed += MessageWndOnClosed;
            Messages.gameObject.SetActive(false);
            Panel.gameObject.SetActive(false);
            PlayerInput.Instance.EscapePressed -= CancelButtonOnClick;
	        _enabled = false;
        }
        else if (string.IsNullOrEmpty(Input.value.Trim()))
        {
			HUD.Instance.MessageWnd.Show(Errors.Error, Assets.Scripts.Enums.LangResources.Messages.EnterReportDescr);
			HUD.Instance.MessageWnd.Closed += MessageWndOnClosed;
			Messages.gameObject.SetActive(false);
			Panel.gameObject.SetActive(false);
			PlayerInput.Instance.EscapePressed -= CancelButtonOnClick;
			_enabled = false;
        }
        else
        {
            OnClosed(Result.Report);
        }
    }

	/// <summary>
	/// Undoes the validation-failure state: Escape is subscribed again, the chat text and list
	/// reappear and input is re-enabled.
	/// </summary>
	void MessageWndOnClosed(DefaultWnd.Result result)
	{
		PlayerInput.Instance.EscapePressed += CancelButtonOnClick;
		Messages.gameObject.SetActive(true);
		Panel.gameObject.SetActive(true);
		_enabled = true;
	}

    void ListItemOnOnClick(ListItem item)
    {
        if (!_enabled) return;
        SelectedItem = (ListImageItem)item;
        var name = item.GetValue<PlayerInfo>().Name;
        var history = ChatHistory.Get(name);
        // History lines are joined with CRLF; with no history the label shows the localized
        // no-messages text formatted with the player's name.
        Messages.text = history == null || !history.Any()
            ? string.Format(Assets.Scripts.Enums.LangResources.Messages.NoMessagesFromPlayer, name)
            : string.Join("\r\n", history.ToArray());
    }

    public void Show(List<PlayerInfo> enemies)
    {
		PlayerInput.Instance.EscapePressed += CancelButtonOnClick;
		_enabled = true;
        _enemies = enemies;
        // Description and selection are reset on every Show, and Visible also clears the chat
        // text.
        Input.value = string.Empty;
        SelectedItem = null;
        Visible = true;
        StartCoroutine(ShowCoroutine());
	    IsShowing = true;
    }
}
