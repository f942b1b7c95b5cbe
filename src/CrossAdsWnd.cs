/*
 * Window with a close cross. When an AdsService exists, its background is anchored between the
 * service's top and bottom banner fields. The cross is anchored near the background's top-right
 * corner, with a different size and inset depending on whether the banner cover is shown. This is
 * applied in Awake and again on each CoverChanged event.
 */
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Tools;
using UnityEngine;

public class CrossAdsWnd : DefaultWnd
{
    #region Public fields
    public UISprite Cross;
    #endregion Public fields

    #region Private Data
    private AdsService _adsService = null;
    #endregion Private Data

    #region Public methods
    protected override void Awake()
    {
        base.Awake();

        Background.spriteName = "Window/Background_cubes";
        _adsService = FindObjectOfType<AdsService>();
        if (_adsService)
        {
            Background.topAnchor.Set(_adsService.TopBannerField.transform, 0.0f, -25.0f);
            Background.bottomAnchor.Set(_adsService.BottomBannerField.transform, 1.0f, 25.0f);
        }

        // Applies the current cover state at once rather than waiting for the first CoverChanged
        // event.
        OnBannerCoverShowenChanged(AdsManager.IsBanneCoverShoven, AdPivot.TopCentered, 0);
		if (_adsService)
			_adsService.CoverChanged += OnBannerCoverShowenChanged;
    }

    public override void Show()
    {
        base.Show();
        // base.Show may halve the window's scale; this line only resets the background's own local
        // scale.
        Background.transform.localScale = Vector3.one;
    }
    #endregion Public Methods

    #region Private methods
    private void OnBannerCoverShowenChanged(bool isShoven, AdPivot adPivot, int height)
    {
        if(isShoven)
        {
            // All four anchors are measured from the background's top and right edges (factor 1).
            // With the cover shown the cross is 15 units square and inset by 10; otherwise it is
            // 12 units square and inset by 15.
            Cross.topAnchor.Set(Background.transform, 1.0f, -10f);
            Cross.bottomAnchor.Set(Background.transform, 1.0f, -25.0f);
			Cross.rightAnchor.Set(Background.transform, 1.0f, -10.0f);
			Cross.leftAnchor.Set(Background.transform, 1.0f, -25.0f);
        }
        else
        {
            Cross.topAnchor.Set(Background.transform, 1.0f, -15.0f);
            Cross.bottomAnchor.Set(Background.transform, 1.0f, -27.0f);
			Cross.rightAnchor.Set(Background.transform, 1.0f, -15.0f);
			Cross.leftAnchor.Set(Background.transform, 1.0f, -27.0f);
        }
    }
    #endregion Private Methods
}
