/*
 * Offers the player timed rewarded video ads and shows a bottom banner through the Appodeal
 * plugin. Start sets up the SDK, registers this object as the rewarded-video listener, starts the
 * banner poll and begins the first offer wait. WaitForAd delays, waits out any race, computes
 * adReward and slides the offer in. ShowVideoAd then either spends a ticket or plays a video whose
 * callbacks pause time, mute sound and call GiveReward. The waitingForAd flag keeps a single offer
 * timer running, and each GiveReward or closed video starts the next one.
 */
using UnityEngine;
using System.Collections;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
public class AdController : MonoBehaviour, IRewardedVideoAdListener
{
    public bool showingAdOffer;
    public bool showingAd;
    public float longWait;
    public float shortWait;

    private double adReward;
    private bool showedFirstOffer;
    private int noOfAdsShown;
    private bool canceledAd;

    public bool waitingForAd;

    public delegate void OnAdWatchedEvent();
    public event OnAdWatchedEvent OnAdWatched;

    public System.DateTime lastTimeAdShown;

    private static AdController _instance;
    /// <summary>
    /// Finds the scene's AdController on first access and caches it, so later calls skip the
    /// search. It returns null while no such object exists.
    /// </summary>
    public static AdController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AdController>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Checks once per frame until the SDK can show a bottom banner. It shows the banner only if
    /// the player has bought nothing.
    /// </summary>
    IEnumerator AdBannerCountdown()
    {
        while (!Appodeal.canShow(Appodeal.BANNER_BOTTOM))
        {
            yield return null;
        }
        if (!IAPController.Instance.BoughtAnything)
        {
            ShowBannerAd();
        }
    }

    void Start()
    {
        string appKey = "YOUR_APPODEAL_APP_KEY";
        Appodeal.disableNetwork("startapp");
        Appodeal.disableNetwork("inmobi");
        Appodeal.setTabletBanners(true);
        Appodeal.initialize(appKey, Appodeal.REWARDED_VIDEO | Appodeal.BANNER);
        Appodeal.setRewardedVideoCallbacks(this);
        StartCoroutine(AdBannerCountdown());
        WaitForNewAd();
    }

    private void GenerateAdReward()
    {
        float mod = 2;

        int min = 30;
        int max = 60;

        // Integer division happens before the conversion to float. With 7 starts, 7/3 = 2, so
        // startGroup = 3.
        float startGroup = ((StatsController.Instance.Stats.noOfGameStarts / 3) + 1);

        // mod shrinks toward 1 as starts grow. One or two starts give startGroup 1 and mod 2, so
        // the range is 60 to 120. Three to five starts give mod 1.5.
        mod = 1 + (1/startGroup);

        // With mod 1.5 the float range is 45 to 90.
        float rand = Random.Range(min * mod, max * mod);
        // Random.Range with ints excludes the maximum, so the multiplier is 10 to 14. Example:
        // rand 50, rpps 2, rppt 1 and multiplier 12 give 100 + 600 = 700.
        adReward = (MoneyController.Instance.rpps * rand) + (MoneyController.Instance.rppt * Random.Range(10, 15) * rand);
       
    }

    public void CancelAd()
    {
        // canceledAd makes the next WaitForAd use the long wait. waitingForAd is cleared before
        // WaitForNewAd, otherwise that call would start nothing.
        canceledAd = true;
        waitingForAd = false;
        showingAdOffer = false;
        UIController.Instance.SlideAdOffer(false);
        WaitForNewAd();
    }

    public void WaitForNewAd()
    {
        // WaitForAd sets waitingForAd on its first step, which runs inside StartCoroutine. A
        // second call in the same frame, such as from both the finished and closed callbacks, is
        // therefore ignored.
        if (!waitingForAd)
        {
            StartCoroutine(WaitForAd());
        }
    }

    IEnumerator WaitForAd()
    {
        waitingForAd = true;

        // The long wait applies on the first game start before its first offer, after a cancel,
        // and after every fifth ad (5, 10, ...). Later offers on the first start wait half as
        // long, and all others use shortWait.
        if ((StatsController.Instance.Stats.noOfGameStarts == 1 && !showedFirstOffer) || canceledAd || (noOfAdsShown % 5 == 0 && noOfAdsShown != 0))
        {
            yield return new WaitForSeconds(longWait);
        }
        else if (StatsController.Instance.Stats.noOfGameStarts == 1 && showedFirstOffer)
        {
            yield return new WaitForSeconds(longWait / 2f);
        }
        else
        {
            yield return new WaitForSeconds(shortWait);
        }

        canceledAd = false;

        // No offer slides in during the four race states. The coroutine holds here one frame at a
        // time until the state leaves them.
        while (GameController.Instance.gameState == GameState.DriveToRace || GameController.Instance.gameState == GameState.CountdownToRace || GameController.Instance.gameState == GameState.Race || GameController.Instance.gameState == GameState.DriveFromRace)
        {
            yield return null;
        }

        showedFirstOffer = true;

        GenerateAdReward();

        UIController.Instance.AdRewardText.text = adReward.ToGoodString(true);
        UIController.Instance.SlideAdOffer(true);
        
        showingAdOffer = true;
    }

    public void ShowVideoAd()
    {
        // With no tickets left a real video plays. Otherwise one ticket is spent and the reward is
        // given at once, with no video.
        if (TicketsController.Instance.NumberOfTicketsLeft == 0)
        {
            StartCoroutine(ShowVideoAdCoroutine());
        }
        else
        {
            TicketsController.Instance.NumberOfTicketsLeft--;
            waitingForAd = false;
            GiveReward();
        }

        noOfAdsShown++;
        showingAdOffer = false;
        UIController.Instance.SlideAdOffer(false);
    }

    IEnumerator ShowVideoAdCoroutine()
    {
        while (!Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            yield return null;
        }

        showingAd = true;
        // waitingForAd is cleared before the video starts so that the WaitForNewAd calls made from
        // the callbacks can start the next timer.
        waitingForAd = false;
            lastTimeAdShown = System.DateTime.Now;
        Appodeal.show(Appodeal.REWARDED_VIDEO);
    }

    IEnumerator ClearShowingAdAfterWait()
    {
        yield return new WaitForSeconds(3f);

        showingAd = false;
    }

    private void GiveReward()
    {
        // Only one destination gets the reward, and AdFromStart takes priority over a waiting
        // quest. Only the plain offer adds adReward to the stats total.
        if (!GameController.Instance.AdFromStart && !QuestController.Instance.waitingForAdToEnd)
        {
            UIController.Instance.ShowEarnedPoints(adReward, 0, true, false);
            StatsController.Instance.Stats.RPEarnedFromAds += adReward;
        }
        else if (GameController.Instance.AdFromStart)
        {
            UIController.Instance.ShowEarnedPointsFromStartAd(true);
        }
        else if (QuestController.Instance.waitingForAdToEnd)
        {
            QuestController.Instance.GiveRewardFromAd();
        }

        // Alert anything that's listening for a watched ad
        if (OnAdWatched != null)
        {
            OnAdWatched();
        }

        // showingAd stays true for three more seconds. During that time
        // onRewardedVideoFailedToLoad still reacts.
        StartCoroutine(ClearShowingAdAfterWait());
        WaitForNewAd();
    }

    public void onRewardedVideoLoaded()
    {
        
    }

    public void onRewardedVideoFailedToLoad()
    {
        // This reacts only after a video was requested through ShowVideoAdCoroutine or during the
        // three seconds after a reward.
        if (showingAd)
        {
            if (GameController.Instance.AdFromStart)
            {
                UIController.Instance.ShowEarnedPointsFromStartAd(false);
            }
            WaitForNewAd();
            UIController.Instance.ShowNoAdPanel();
        }
    }

    IEnumerator Mute(bool mute)
    {
        SoundsController.Instance.Mute(mute);
        yield return null;
    }

    public void onRewardedVideoShown()
    {
        // A time scale of zero freezes scaled time, so the WaitForSeconds timers in this class
        // pause while the video is up.
        Time.timeScale = 0f;

        StartCoroutine(Mute(true));
    }

    public void onRewardedVideoFinished(int amount, string name)
    {
        Time.timeScale = 1f;
        StartCoroutine(Mute(false));

        // adReward is a double and the analytics call takes a float, so larger values are clamped
        // to float.MaxValue.
        float analyticsReward = adReward > float.MaxValue ? float.MaxValue : (float)adReward;

        PluginsController.Instance.RegisterCurrencyEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "RP", analyticsReward, "adReward", "offeredAd");
        GiveReward();
    }

    public void onRewardedVideoClosed(bool finished)
    {
        Time.timeScale = 1f;
        StartCoroutine(Mute(false));
        // This reports false to the start flow whatever value the finished argument has.
        if (GameController.Instance.AdFromStart)
        {
            UIController.Instance.ShowEarnedPointsFromStartAd(false);
        }

        WaitForNewAd();
    }

    public void HideRewardedAd()
    {

    }

	private void ShowBannerAd () 
    {
        Appodeal.setTabletBanners(true); 
        Appodeal.show(Appodeal.BANNER_BOTTOM);
    }

    public void CheckIfBought()
    {
        if (IAPController.Instance.BoughtAnything)
        {
            HideBannerAd();
        }
    }

    public void HideBannerAd()
    {
        Debug.Log(string.Format("Hide banner, BP: {0}, BD: {1}, BB: {2}, BD: {3}, BM: {4}",
            IAPController.Instance.BoughtPaint, IAPController.Instance.BoughtDyno, IAPController.Instance.BoughtEarningsBonus,
            IAPController.Instance.BoughtDriveForFree, IAPController.Instance.BoughtMoneyEver));

        Appodeal.hide(Appodeal.BANNER);
    }

    public void ResetGame()
    {
        showingAdOffer = false;
        showingAd = false;
        waitingForAd = false;
        adReward = 0;
        // Setting showedFirstOffer to true skips the first-start waits. StopAllCoroutines ends any
        // pending offer wait, banner poll or video wait, so waitingForAd is cleared to let
        // WaitForNewAd start again.
        showedFirstOffer = true;
        StopAllCoroutines();
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            Appodeal.onResume();
        }
    }
}
