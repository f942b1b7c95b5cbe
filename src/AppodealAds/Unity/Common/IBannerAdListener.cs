/*
 * Callbacks for banner ad events: loaded, failed to load, shown and clicked.
 */
namespace AppodealAds.Unity.Common
{
	public interface IBannerAdListener
	{
		void onBannerLoaded();

		void onBannerFailedToLoad();

		void onBannerShown();

		void onBannerClicked();
	}
}
