/*
 * Every offer first stores its item in CurrentItem, then answers through CoinsGained or
 * CoinsGainFailed. WatchVideo fails at once with NoRewardedAds when no rewarded ad is cached.
 * Otherwise it subscribes a handler and shows the ad, and the handler credits CurrentItem to
 * Account.Instance when the ad is dismissed. The remaining offers only log and fail, so
 * CoinsGained is raised only through the video path.
 */
using System;

/// <summary>
/// Runs the free-coin offers. A rewarded video pays its coins when the ad is dismissed; the social and
/// web offers need their outside services (Twitter check, Facebook, a visit check) that this build does
/// not have, so they report their failure and pay nothing.
/// </summary>
class FreeCoinsManager
{
    public enum CoinsGainFailedReason
    {
        NoRewardedAds,
        CheckTweetProblem,
        CheckTwitterFollowProblem,
        ProblemToVisitWebSite
    }

    public enum FBAction
    {
        Invite,
        Post
    }

    private static FreeCoinsManager _instance;

    public static FreeCoinsManager Instance
    {
        get { return _instance ?? (_instance = new FreeCoinsManager()); }
    }

    #region Events

    public event Action<FreeCoinsItem> CoinsGained;
    public event Action<CoinsGainFailedReason> CoinsGainFailed;

    #endregion

    public FreeCoinsItem CurrentItem { get; private set; }

    #region Offers

    public void WatchVideo(WatchVideoFreeCoins item)
    {
        CurrentItem = item;
        if (!AdsManager.IsRewardedAdCached())
        {
            OnCoinsGainFailed(CoinsGainFailedReason.NoRewardedAds);
            return;
        }

        // The handler is subscribed before ShowRewardedAd, so it is already in place when the ad
        // is shown.
        AdsManager.RewardedAdDismissed += OnRewardedAdDismissed;
        AdsManager.ShowRewardedAd();
    }

    public void FollowOnTwitter(TwitterFollowFreeCoins item, string data)
    {
        CurrentItem = item;
        Logger.Log(Logger.LogComponents.Community, "No Twitter service: follow of " + data + " not checked");
        OnCoinsGainFailed(CoinsGainFailedReason.CheckTwitterFollowProblem);
    }

    public void PostOnTwitter(TwitterPostFreeCoins item, string data)
    {
        CurrentItem = item;
        Logger.Log(Logger.LogComponents.Community, "No Twitter service: tweet of " + data + " not checked");
        OnCoinsGainFailed(CoinsGainFailedReason.CheckTweetProblem);
    }

    public void ProcessFBAction(FBAction action, InviteFBFreeCoins item)
    {
        // The cast to FreeCoinsItem makes the call bind to the private overload instead of calling
        // this method again.
        ProcessFBAction(action, (FreeCoinsItem) item);
    }

    public void ProcessFBAction(FBAction action, PostFBFreeCoins item)
    {
        ProcessFBAction(action, (FreeCoinsItem) item);
    }

    public void VisitWebSite(VisitWebSiteFreeCoins item)
    {
        VisitPage(item);
    }

    public void VisitGooglePlus(GooglePlusFreeCoins item)
    {
        VisitPage(item);
    }

    public void FollowInstagram(InstagramFreeCoins item)
    {
        VisitPage(item);
    }

    public void FollowYoutubeChannel(YoutubeFreeCoins item)
    {
        VisitPage(item);
    }

    public void VisitCommunity(VisiCommunityFreeCoins item)
    {
        VisitPage(item);
    }

    #endregion

    #region Private methods

    private void ProcessFBAction(FBAction action, FreeCoinsItem item)
    {
        CurrentItem = item;
        Logger.Log(Logger.LogComponents.Community, "No Facebook service: " + action + " not done");
        // Both Facebook actions report ProblemToVisitWebSite, the same reason as the page visits.
        OnCoinsGainFailed(CoinsGainFailedReason.ProblemToVisitWebSite);
    }

    private void VisitPage(FreeCoinsItem item)
    {
        CurrentItem = item;
        Logger.Log(Logger.LogComponents.Community, "No visit check service: " + item.Id + " not checked");
        OnCoinsGainFailed(CoinsGainFailedReason.ProblemToVisitWebSite);
    }

    private void OnRewardedAdDismissed()
    {
        // Unsubscribing first makes each WatchVideo pay at most once, since later dismissals no
        // longer reach this handler.
        AdsManager.RewardedAdDismissed -= OnRewardedAdDismissed;
        // The item credited is whatever CurrentItem holds at dismissal time.
        var item = CurrentItem;
        item.Purchased(Account.Instance);
        OnCoinsGained(item);
    }

    private void OnCoinsGained(FreeCoinsItem item)
    {
        // With no subscriber the event is null and nothing is raised.
        if (CoinsGained != null)
            CoinsGained(item);
    }

    private void OnCoinsGainFailed(CoinsGainFailedReason reason)
    {
        if (CoinsGainFailed != null)
            CoinsGainFailed(reason);
    }

    #endregion
}
