// Stand-in for the Appodeal ad network plug-in. No ads are fetched or shown: after initialize a
// rewarded video counts as loaded; showing it calls the listener's shown, finished and closed
// callbacks in that order and loads the next one; a banner is only marked shown or hidden. A
// bottom or top banner is of the BANNER type; BANNER_VIEW is an ad type of its own.
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed(bool finished);
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int BANNER = 4;
        public const int BANNER_BOTTOM = 8;
        public const int BANNER_TOP = 16;
        public const int BANNER_VIEW = 64;
        public const int REWARDED_VIDEO = 128;
        const int BANNER_PLACES = BANNER | BANNER_BOTTOM | BANNER_TOP;
        const int ANY_BANNER = BANNER_PLACES | BANNER_VIEW;

        static int initializedTypes;
        static bool videoLoaded;
        static IRewardedVideoAdListener listener;

        /// <summary>Stand-in switch for tests: every later video load fails.</summary>
        public static bool failLoading;

        /// <summary>Whether a banner is on screen.</summary>
        public static bool bannerShowing { get; private set; }

        public static void initialize(string appKey, int adTypes)
        {
            initializedTypes = adTypes;
            bannerShowing = false;
            videoLoaded = false;
            if ((adTypes & REWARDED_VIDEO) != 0)
                LoadVideo();
        }

        public static void disableNetwork(string network) { }

        public static void setTabletBanners(bool value) { }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener rewardedVideoListener)
        {
            listener = rewardedVideoListener;
        }

        public static bool isLoaded(int adTypes)
        {
            return (adTypes & REWARDED_VIDEO) != 0 ? videoLoaded : canShow(adTypes);
        }

        public static bool canShow(int adTypes)
        {
            if ((adTypes & REWARDED_VIDEO) != 0)
                return videoLoaded;
            if ((adTypes & BANNER_PLACES) != 0)
                return (initializedTypes & BANNER) != 0;
            return (adTypes & BANNER_VIEW) != 0 && (initializedTypes & BANNER_VIEW) != 0;
        }

        public static bool show(int adTypes)
        {
            if ((adTypes & REWARDED_VIDEO) != 0)
            {
                if (!videoLoaded)
                    return false;
                videoLoaded = false;
                listener?.onRewardedVideoShown();
                listener?.onRewardedVideoFinished(1, "reward");
                listener?.onRewardedVideoClosed(true);
                LoadVideo();
                return true;
            }
            if (!canShow(adTypes))
                return false;
            bannerShowing = true;
            return true;
        }

        public static void hide(int adTypes)
        {
            if ((adTypes & ANY_BANNER) != 0)
                bannerShowing = false;
        }

        public static void onResume() { }

        static void LoadVideo()
        {
            videoLoaded = !failLoading;
            if (videoLoaded)
                listener?.onRewardedVideoLoaded();
            else
                listener?.onRewardedVideoFailedToLoad();
        }
    }
}
