/*
 * Shows the EULA text in a scrollable window and reports the user's choice through the Closed
 * event. A click is ignored while the clicked button's object is inactive. Otherwise the window
 * deactivates itself and then raises Closed with Accept or Decline.
 */
using System;
using UnityEngine;

public class EulaWnd : MonoBehaviour
{
    public enum Result
    {
        Accept,
        Decline
    }
    public UIButtonAdv AcceptButton;
    public UIButtonAdv DeclineButton;
    public UIScrollView ScrollView;
    public UISprite BackInner;
    public UIPanel ScrollPanel;
    public UILabel Label;

    #region events

    public event Action<Result> Closed;
  
    #endregion

    void Awake()
    {
        // Resources.Load returns null when no "eula" text asset exists, and the label then keeps
        // whatever text it already had.
        var textAsset = Resources.Load<TextAsset>("eula");
        if (textAsset == null)
            Logger.LogError(Logger.LogComponents.GUI, "Did not load EULA text!");
        else
            Label.text = textAsset.text;

        AcceptButton.Clicked += AcceptButtonOnClicked;
        DeclineButton.Clicked += DeclineButtonOnClicked;
        ScrollView.ResetPosition();
    }

    void DeclineButtonOnClicked()
    {
        if (DeclineButton.Enabled)
            OnClosed(Result.Decline);
    }

    void AcceptButtonOnClicked()
    {
        if (AcceptButton.Enabled)
            OnClosed(Result.Accept);
    }

    void OnClosed(Result result)
    {
        // The window is deactivated before handlers run, so a handler that reactivates it is not
        // undone.
        Enabled = false;

        // notify about result
        if (Closed != null)
            Closed(result);
    }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    /// <summary>
    /// Decline path that does nothing while the decline button is inactive.
    /// </summary>
    void OnClosed()
    {
        if (!DeclineButton.Enabled)
            return;

        Enabled = false;

        // notify about result
        if (Closed != null)
            Closed(Result.Decline);
    }
}
