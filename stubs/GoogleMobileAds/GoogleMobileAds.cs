// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api), the classes the first commit lacks: no ad
// ever loads. A load request raises OnAdFailedToLoad at the next frame (the plug-in answers a load later, never
// inside the call); IsLoaded is always false, so Show has nothing to show.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Action fail = null;
            fail = () =>
            {
                UnityEngine.EngineHost.FrameStarted -= fail;
                if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs());
            };
            UnityEngine.EngineHost.FrameStarted += fail;
        }

        public bool IsLoaded() { return false; }

        public void Show() { }
    }
}
