// Stand-in for Google AdMob: a loaded banner shows; an interstitial loads for a unit id without blanks,
// shows once and is used up.
namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Top
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView
    {
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.position = position;
        }

        public void LoadAd(AdRequest request) => UnityEngine.Debug.Log("AdMob: banner shown at " + position);
    }

    public class InterstitialAd
    {
        /// <summary>Interstitials made and not yet destroyed, each holding a native ad.</summary>
        public static int undestroyed;

        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
            undestroyed++;
        }

        public void LoadAd(AdRequest request) => loaded = !adUnitId.Contains(' ');
        public bool IsLoaded() => loaded;

        public void Destroy() => undestroyed--;

        public void Show()
        {
            if (loaded)
            {
                loaded = false;
                UnityEngine.Debug.Log("AdMob: interstitial shown");
            }
        }
    }
}

namespace GoogleMobileAds.Common
{
    /// <summary>Only here so that the namespace the game imports exists.</summary>
    public static class Namespace
    {
    }
}
