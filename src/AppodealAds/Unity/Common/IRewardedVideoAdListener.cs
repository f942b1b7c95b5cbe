/*
 * Callbacks for rewarded video ads, where onRewardedVideoFinished passes the reward amount and the
 * reward name.
 */
namespace AppodealAds.Unity.Common
{
	public interface IRewardedVideoAdListener
	{
		void onRewardedVideoLoaded();

		void onRewardedVideoFailedToLoad();

		void onRewardedVideoShown();

		void onRewardedVideoFinished(int amount, string name);

		void onRewardedVideoClosed();
	}
}
