/*
 * Base window with a title, an optional content table and OK/Cancel buttons, which reports through
 * Closed how it was closed. Show hooks Escape, halves the scale on tablets and desktops, and
 * activates the window. When Content is set, Show also starts a coroutine that repositions the
 * table and fits the background to it over the next two frames. OK, Cancel, Escape and Close all
 * go through the virtual OnClosed, which plays a click, hides the window when HideOnClose is set
 * and raises Closed. The static IsShowing tracks whether a window is open.
 */
using Assets.Scripts.Enums;
using Assets.Scripts.Multiplayer;
using System;
using System.Collections;
using UnityEngine;

public class DefaultWnd : MonoBehaviour
{
    /// <summary>
    /// OK gives LeftButton, while Cancel and Escape give RightButton.
    /// </summary>
    public enum Result
	{
		LeftButton = 0, 
        RightButton = 1, 
        MiddleButton = 2
	}

	#region Public fields

	public UISprite Background;
	public UITablePositioned Content;
	public UILabel Label;
	public UIButtonAdv CancelButton;
	public UIButtonAdv OkButton;

	public int Border = 7;

	public bool ChangeSize = true;
	public bool HideOnClose = true;

    /// <summary>
    /// Shared by all DefaultWnd instances: the latest Show, Hide or destroy of any window sets it.
    /// </summary>
    public static bool IsShowing { get; private set; }

	public event Action<Result> Closed;

	#endregion Public fields

    public Vector3 Position
    {
		get { return CachedTransform.localPosition; }
		set { CachedTransform.localPosition = value; }
	}

	public Transform CachedTransform { get; private set; }

	#region Event handles

	private void CancelButtonOnClick()
	{
		OnClosed(Result.RightButton);
	}

	private void OkButtonOnClick()
	{
		OnClosed(Result.LeftButton);
	}
	#endregion

	public virtual bool Enabled 
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	/// <summary>
	/// The window hides before Closed is raised, so handlers may show it again. With HideOnClose
	/// false the window stays open and Escape stays hooked.
	/// </summary>
	protected virtual void OnClosed(Result result)
	{
		Audio.PlayButtonClick();
		if (HideOnClose)
            Hide();

		if (Closed != null)
            Closed(result);
	}

    private void Start()
    {
        transform.ChangeLabelFont();
    }

    #region Unity methods

    /// <summary>
    /// CancelButton is optional here, but OkButton must be assigned.
    /// </summary>
    protected virtual void Awake()
    {
        if (CancelButton)
        {
            CancelButton.Clicked += CancelButtonOnClick;
        }
        OkButton.Clicked += OkButtonOnClick;
        
        CachedTransform = transform;
    }

	private void OnDestroy() 
	{
		IsShowing = false;
	}

	#endregion

	public virtual void Hide()
	{
		// Unhooks only Escape, because this class never subscribes to Return.
		PlayerInput.Instance.EscapePressed -= PlayerInputOnEscapePressed;
		Enabled = false;
		IsShowing = false;
	}

	#region Handles Events

	protected virtual void PlayerInputOnEscapePressed()
	{
        OnClosed(Result.RightButton);
	}

	protected virtual void PlayerInputOnReturnBtnPressed()
	{
	    OnClosed(Result.LeftButton);
	}

	#endregion

	/// <summary>
	/// Waits a frame so the content can lay out, repositions the table, then waits another frame
	/// before measuring its bounds.
	/// </summary>
	protected virtual IEnumerator Reposition()
	{
        yield return null;
        Content.Reposition();

        yield return null;
        ChangePosition();
    }

    protected virtual void ChangePosition()
    {
        // The background height is the content height plus Border, so 120 + 7 = 127. The content
        // is then moved by half its height plus the padding.
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(Content.transform);
        var height = bounds.size.y + Border;
        Background.SetVector2Scale(Background.width, height);
        Content.transform.localPosition = new Vector2(Content.transform.localPosition.x, bounds.extents.y + Content.padding.y);
    }

	public void Show(string label)
	{
		Show(label, LangResources.Windows.Ok, LangResources.Windows.Cancel);
	}

	public void Show(string label, string leftBtn, string rightBtn)
	{
		Label.text = label;
		// A null or empty label hides that button.
		OkButton.Enabled = !string.IsNullOrEmpty(leftBtn);
		OkButton.Label.text = leftBtn;


        if (CancelButton)
        {
            CancelButton.Enabled = !string.IsNullOrEmpty(rightBtn);
            CancelButton.Label.text = rightBtn;
        }
		Show();
	}

	public virtual void Show()
	{
		// Removing before adding keeps a single Escape subscription when Show is called more than
		// once.
		PlayerInput.Instance.EscapePressed -= PlayerInputOnEscapePressed;
		PlayerInput.Instance.EscapePressed += PlayerInputOnEscapePressed;

        if (ChangeSize)
        {
            if (DeviceInfo.IsTablet || DeviceInfo.IsDesktop)
            {
                transform.localScale = Vector3.one * 0.5f;
            }
        }

        Enabled = true;

		if (Content != null)
			StartCoroutine(Reposition());
		
        IsShowing = true;
    }

	public virtual void Close(Result result = Result.LeftButton)
	{
		OnClosed(result);
	}
}
