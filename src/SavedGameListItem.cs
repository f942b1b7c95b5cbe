/*
 * A saved-game row shows the name, date, game type and an optional screenshot, and re-raises its
 * delete and upload clicks as events carrying the row itself. Init fills the labels and stores the
 * SavedGame as the row's value. When the screenshot file exists, Init starts a coroutine that
 * loads it through a file URL, sharing textures through a cache the caller passes in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Enums;
using Assets.Scripts.Tools.FileProcessing;
using UnityEngine;

public class SavedGameListItem : ListItem
{
    public UIButtonAdv DeleteButton;
    public UIButtonAdv UploadOnlineButton;
    public UITexture ScreenshotTexture;
    public UILabel DateLabel;
    public UILabel GameTypeLbl;

    public event Action<SavedGameListItem> OnDeleteClick;
    public event Action<SavedGameListItem> OnUploadOnlineButtonClick;

    void DeleteButtonOnClick()
    {
        if (OnDeleteClick != null) OnDeleteClick(this);
    }

    void UploadOnlineButtonOnClick()
    {
        if (OnUploadOnlineButtonClick != null) OnUploadOnlineButtonClick(this);
    }

    protected override void Awake()
    {
        base.Awake();
        DeleteButton.Clicked += DeleteButtonOnClick;
        DeleteButton.Label.text = Language.Get("SinglePlayerWnd_DELETE");
        UploadOnlineButton.Clicked += UploadOnlineButtonOnClick;
        UploadOnlineButton.Label.text = Language.Get("SinglePlayerWnd_UPLOAD_ONLINE");
    }

    public void Init(SavedGame savedGame, Dictionary<string, Texture2D> screenshotCache)
    {
        Text = savedGame.GameName;
        // Day/month/year with a 12-hour clock and an AM/PM designator.
        DateLabel.text = savedGame.DateTime.ToString("dd/MM/yyyy hh:mm tt");
        GameTypeLbl.text = savedGame.GameType.ToString();
        // Survival saves lose the upload button entirely.
        if (savedGame.GameType == GameType.Survival) Destroy(UploadOnlineButton.gameObject);
        SetValue(savedGame);

        if (!savedGame.Screenshot.Exists) return;
        var uri = WWW.EscapeURL(savedGame.Screenshot.FullName, System.Text.Encoding.UTF8).Replace("%2f", "/").Replace("%5c", "\\").Replace("+", "%20");
        var url = string.Format("file:///{0}", uri);
        StartCoroutine(LoadImageUrl(url, screenshotCache));
    }

    IEnumerator LoadImageUrl(string imagePath, Dictionary<string, Texture2D> screenshotCache)
    {
        Texture2D screenshot;
        // The full URL is the cache key; a miss downloads once, caches the non-readable texture
        // and disposes the request, while a hit assigns at once without yielding.
        if (!screenshotCache.TryGetValue(imagePath, out screenshot))
        {
            var www = new WWW(imagePath);
            yield return www;
            screenshot = www.textureNonReadable;
            screenshotCache[imagePath] = screenshot;
            www.Dispose();
        }
        ScreenshotTexture.mainTexture = screenshot;
    }
}
