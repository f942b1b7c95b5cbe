/*
 * Death window that offers resurrect, respawn, compass purchase and quit to title. Every button
 * goes through OnClosed, which plays a click and raises Closed with the chosen Result. The window
 * does not hide itself, so callers must call Close. Show and Close switch the object on or off and
 * update the static IsShowing flag together.
 */
using System;
using UnityEngine;

public class DieWnd : MonoBehaviour
{
    public enum Result { Resurrect, Respawn, BuyCompass, QuitToTitle }

    public UISprite Background;
    public UIButtonAdv ResurrectBtn;
    public UIButtonAdv RespawnBtn;
    public UIButtonAdv QuitBtn;
    public UISprite WndBackground;
    public UIButtonAdv BuyCompassBtn;
    public GameObject CompassGroup;
    public UILabel DieLbl;
    public UILabel CompassHint;

    public static bool IsShowing { get; private set; }

    public event Action<Result> Closed;

    private void Awake()
    {
        QuitBtn.Clicked += QuitBtnOnClick;
        RespawnBtn.Clicked += RespawnBtnOnClick;
        ResurrectBtn.Clicked += ResurrectBtnOnClick;

        // Resurrection availability is read only once, here, and Show uses it to decide whether to
        // fill in the label.
        ResurrectBtn.Enabled = StoreManager.Instance.IsResurrectionsAvailable;

        // The compass offer is wired up only while the compass is still locked and on sale;
        // otherwise its group is hidden and nothing here shows it again.
        if (!Account.Instance.IsCompassUnlocked && StoreManager.Instance.IsCompassAvailable)
        {
            Account.Instance.CompassUnlocked += OnCompassUnlocked;
            BuyCompassBtn.Clicked += BuyCompassBtnBtnClick;
        }
        else
        {
            CompassGroup.SetActive(false);
        }
        
        Visible = false;        
    	
    	QuitBtn.Label.text = Language.Get("DieWnd_MainMenu");    	
    	RespawnBtn.Label.text = Language.Get("DieWnd_Respawn");    	
    	BuyCompassBtn.Label.text = Language.Get("DieWnd_BuyCompass");    	
    	CompassHint.text = Language.Get("DieWnd_CompassHint");    	
    }

    private void OnCompassUnlocked()
    {
        Account.Instance.CompassUnlocked -= OnCompassUnlocked;
        CompassGroup.SetActive(false);
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added does no harm, so this runs whether or not Awake
        // subscribed.
        Account.Instance.CompassUnlocked -= OnCompassUnlocked;
    }

    private void RespawnBtnOnClick()
    {
        OnClosed(Result.Respawn);
    }

    private void ResurrectBtnOnClick()
    {
        OnClosed(Result.Resurrect);
    }

    private void BuyCompassBtnBtnClick()
    {
        OnClosed(Result.BuyCompass);
    }

    private void QuitBtnOnClick()
    {
        OnClosed(Result.QuitToTitle);
    }

    private void OnClosed(Result result)
    {
        Audio.PlayButtonClick();
        // With no listener attached, a click only plays the sound.
        if (Closed != null)
        {
            Closed(result);
        }
    }

    /// <summary>
    /// Keeps IsShowing in step with the object's active state.
    /// </summary>
    private bool Visible { set { gameObject.SetActive(value); IsShowing = value; } }
    public void Show()
    {
        Visible = true;
        var resCount = Account.Instance.Resurrections;
        if (ResurrectBtn.Enabled)
        {
            ResurrectBtn.Label.text = string.Format(Language.Get("DieWnd_Resurrect"), resCount);
        }
    }

    public void Close()
    {
        Visible = false;
    }
}
