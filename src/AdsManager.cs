/*
 * Singleton component that starts Unity Ads, an AdMob top banner, an AdMob interstitial and
 * OneSignal push once its Start runs, then serves ad requests from other code. The instance getter
 * creates the hosting object on first access, and Unity calls Start on a later frame, so the ad
 * calls below run only after that. ShowUnityAds reports through a callback whether the video was
 * watched to the end. ShowInter shows the cached interstitial if it has loaded and always requests
 * a replacement, sharing the interstitial field with CreateInter.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;
using OneSignalPush.MiniJSON;

public class AdsManager : MonoBehaviour
{
    private static AdsManager _instance = null;

    public static AdsManager instance
    {
        get
        {
            // _instance is assigned only in this getter, so the first access creates the
            // ADSManager object and later accesses return that same component.
            if (_instance == null)
            {
                /* You are calling instance without having an AdsManager Named GameObject, Creating new one here*/
                _instance = new GameObject("ADSManager").AddComponent<AdsManager>();
            }
            return _instance;
        }
    }

    const string UnityAdsId = "";

    const string AdmobBannerId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
    const string AdmobInterId = "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY";

    const string OneSignalAppId = "";

    const string TestDeviceID = "";

    void Start()
    {
        // Keeps this object, and with it the banner and interstitial fields, across scene loads.
        DontDestroyOnLoad(transform);

        Advertisement.Initialize(UnityAdsId, false);
        ShowBanner();
        // Runs at startup so an interstitial is already requested before the first ShowInter call.
        CreateInter();
        OneSignal.StartInit(OneSignalAppId).HandleNotificationOpened(delegate(OSNotificationOpenedResult a)
        {
            return;
        }).EndInit();
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    public bool IsInitializedUnityAds()
    {
        return Advertisement.isInitialized;
    }

    /// <summary>
    /// The callback gets true only for Finished; Skipped and Failed both give false.
    /// </summary>
    public void ShowUnityAds(Action<bool> result)
    {
        var options = new ShowOptions
        {
            resultCallback = (a) =>
            {
                switch (a)
                {
                    case ShowResult.Finished:
                        result(true);
                        break;
                    case ShowResult.Skipped:
                        result(false);
                        break;
                    case ShowResult.Failed:
                        result(false);
                        break;
                }
            }
        };
        Advertisement.Show(options);
    }

    
    GoogleMobileAds.Api.InterstitialAd interstitial;
    GoogleMobileAds.Api.BannerView bannerView;

    private void ShowBanner()
    {
        bannerView = new GoogleMobileAds.Api.BannerView(AdmobBannerId, AdSize.SmartBanner, AdPosition.Top);
        // Only the banner request registers the simulator and TestDeviceID as test devices; the
        // interstitial request below registers none.
        AdRequest request = new AdRequest.Builder().AddTestDevice(AdRequest.TestDeviceSimulator).AddTestDevice(TestDeviceID).Build();
        bannerView.LoadAd(request);
    }

    private void CreateInter()
    {
        // The previous interstitial is destroyed before its field is overwritten by the new one.
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }
        this.interstitial = new InterstitialAd(AdmobInterId);
        AdRequest request = new AdRequest.Builder().Build();
        this.interstitial.LoadAd(request);
    }

    /// <summary>
    /// A new interstitial is requested after every call, whether or not one was shown, so the next
    /// call can use a fresh ad; the one it replaces is destroyed.
    /// </summary>
    public void ShowInter()
    {
        if (this.interstitial != null && this.interstitial.IsLoaded())
        {
            this.interstitial.Show();
        }
        CreateInter();
    }

    static OneSignal.NotificationOpened su;
}
