/*
 * Callbacks for a skippable video ad: loaded, failed to load, shown, finished and closed.
 */
namespace AppodealAds.Unity.Common
{
	public interface ISkippableVideoAdListener
	{
		void onSkippableVideoLoaded();

		void onSkippableVideoFailedToLoad();

		void onSkippableVideoShown();

		void onSkippableVideoFinished();

		void onSkippableVideoClosed();
	}
}
