/*
 * Wraps the AppLovin and Chartboost ad SDKs behind one controller that rate-limits interstitials
 * and passes rewarded-ad completions to a single callback. Init wires up the SDK events. AppLovin
 * reports through a hidden "AdGob" object that carries AdsObserver, and Chartboost reports through
 * static C# events. Both paths end in LoadedInterstitial or AwardCoins. LastAdShowTime, in
 * unscaled seconds, is the state shared by ShowInterstitial, which checks it, and ForceNextAd,
 * which rewinds it.
 */
using UnityEngine;

public class AdsController : MonoBehaviour
{
    public delegate void RewardedAdFinished();
    /// <summary>
    /// Unscaled time of the last interstitial that passed the cooldown gate; ShowInterstitial
    /// compares it with MinTimeBetweenAds.
    /// </summary>
    public float LastAdShowTime = 0.0f;
    public bool AdsEnabled = true;
    public bool MoreAppsEnabled = true;
    public float MinTimeBetweenAds = 60.0f;
    /// <summary>
    /// True until the first interstitial load event, so only that first load shows an ad without
    /// waiting for the cooldown.
    /// </summary>
    bool _boot = true;
    public bool DisableAppLovin = false;
    public RewardedAdFinished RewardedAdFinishedCallback;
    bool AdFailed;

    GameObject AdGO;

    public void Init()
    {
        if (!DisableAppLovin)
        {
            AppLovin.InitializeSdk();
            AdGO = new GameObject("AdGob");
            AdGO.AddComponent<AdsObserver>();
            // The listener is found by object name, so this string must match the name given to
            // AdGO above.
            AppLovin.SetUnityAdListener("AdGob");


        }

        ChartboostSDK.Chartboost.didCacheInterstitial += Chartboost_didCacheInterstitial;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo += Chartboost_didCompleteRewardedVideo;

    }

    void Chartboost_didCacheInterstitial(ChartboostSDK.CBLocation obj)
    {
        LoadedInterstitial();
    }
    public void LoadedInterstitial()
    {
        // ForceNextAd must run before ShowInterstitial, or the cooldown check would reject the
        // first ad whenever launch happened less than MinTimeBetweenAds ago.
        if (_boot)
        {
            ForceNextAd();
            _boot = false;
            ShowInterstitial();
        }

    }
    float _LastRewardedVieoTime = 0.0f;
    public void AwardCoins()
    {
        // Completion events less than 4 unscaled seconds apart pay out once, e.g. events at 10.0s
        // and 12.5s give one award. Because the stamp starts at 0, an event in the first 4 seconds
        // after launch is also ignored.
        if (Time.unscaledTime - _LastRewardedVieoTime < 4.0f)
            return;
        if (RewardedAdFinishedCallback != null)
        {
            RewardedAdFinishedCallback();
        }

        _LastRewardedVieoTime = Time.unscaledTime;


    }
    void Chartboost_didCompleteRewardedVideo(ChartboostSDK.CBLocation arg1, int arg2)
    {
        AwardCoins();
    }
    public bool IsAdVisible()
    {
        return ChartboostSDK.Chartboost.isAnyViewVisible();
    }
    public void CacheInterstitial()
    {
        if (AdsEnabled && !DisableAppLovin)
        {

            AppLovin.PreloadInterstitial();

        }
    }
    public void ShowInterstitial()
    {
        // For example, with MinTimeBetweenAds at 60 and the last show at 100s, nothing is shown
        // until unscaledTime reaches 160.
        if (AdsEnabled && Time.unscaledTime - LastAdShowTime >= MinTimeBetweenAds)
        {
            if (!DisableAppLovin)
            {
                if (AppLovin.HasPreloadedInterstitial())
                {


                    AppLovin.ShowInterstitial();
                    Debug.Log("************** Interstitial showing");
                }
                else
                {
                    // Falls back to Chartboost when AppLovin has no interstitial preloaded.
                    ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
                }
            }


            // The stamp moves whenever the gate passes, including when DisableAppLovin meant no
            // show call was made.
            LastAdShowTime = Time.unscaledTime;

        }
    }
    public void CacheVideo()
    {
        CacheInterstitial();

    }
    public void ForceNextAd()
    {
        // Moves the stamp back by exactly MinTimeBetweenAds, so the next gate check sees a
        // difference equal to the minimum and passes.
        LastAdShowTime = Time.unscaledTime - MinTimeBetweenAds;
    }
    public void ShowVideo()
    {

        if (AdsEnabled)
        {
            // Shows an interstitial, not a rewarded ad; rewarded ads go through ShowRewardedVideo.
            ShowInterstitial();
        }
    }
    public void ShowMoreApps()
    {
        if (MoreAppsEnabled)
            ChartboostSDK.Chartboost.showMoreApps(ChartboostSDK.CBLocation.Default);


    }
    public void CacheMoreApps()
    {
        if (MoreAppsEnabled)
            ChartboostSDK.Chartboost.cacheMoreApps(ChartboostSDK.CBLocation.Default);


    }
    public void LoadedRewardedVideo()
    {
        // Reached from the LOADEDREWARDED event, so the ad appears only after the load started by
        // ShowRewardedVideo has finished.
        AppLovin.ShowRewardedInterstitial();
    }
    public void ShowRewardedVideo()
    {
        if (!DisableAppLovin)
        {

            // Only starts loading; AdsObserver calls LoadedRewardedVideo when the load event
            // arrives, and that call shows the ad.
            AppLovin.LoadRewardedInterstitial();
        }

    }
}
