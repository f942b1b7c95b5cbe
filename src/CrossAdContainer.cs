/*
 * Holds several cross-ads and shows one at a time. It starts from a random ad and moves to the
 * next one each time Show is called. A click on any ad is relayed as Clicked, with the ad's name
 * stored in ClickedCrossAdName.
 */
using System;
using UnityEngine;

public class CrossAdContainer : MonoBehaviour
{
    private int _lastItem;

    public CrossAd[] Ads;

    public event Action Clicked;

    public string ClickedCrossAdName { get; private set; }

    public bool Enabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
    
    private void CrossAdOnClicked(string crossAdName)
    {
        ClickedCrossAdName = crossAdName;
        OnClicked();
    }

    public void Close()
    {
        Enabled = false;
    }

    public void Show()
    {
        Enabled = true;
        SetAd(_lastItem);
    }

    private void OnClicked()
    {
        var handler = Clicked;
        if (handler != null) handler();
    }

    private void SetAd(int index)
    {
        // _lastItem reaches Ads.Length after the last ad, so it wraps. With three ads, showing
        // index 2 leaves 3, and the next Show uses 0.
        if (index >= Ads.Length)
            index = 0; 

        foreach (var ad in Ads)
            ad.Enabled = false;

        Ads[index].Enabled = true;

        // Stores the index of the next ad to show, not the one just shown.
        _lastItem = (++index); 
    }

    private void Start()
    {
        _lastItem = UnityEngine.Random.Range(0, Ads.Length);

        foreach (var ad in Ads)
            ad.Clicked += CrossAdOnClicked;
    }
}
