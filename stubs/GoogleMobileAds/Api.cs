// Plain stand-in for the Google Mobile Ads SDK: no ads are fetched or drawn. LoadAd raises
// OnAdLoaded a frame later, or OnAdFailedToLoad with no network; Show plays the ad to its end at
// once. Each event is logged.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void SetiOSAppPauseOnBackground(bool pause) { }
        public static void Initialize(string appId) => Debug.Log("MobileAds.Initialize " + appId);
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize { public static readonly AdSize SmartBanner = new AdSize(); }
    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs { public string Message { get; set; } }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>What the three ad kinds share: loading, and the events that every show raises.</summary>
    public abstract class Ad
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        bool _loaded;
        protected string Kind => GetType().Name;

        public bool IsLoaded() => _loaded;

        protected void Load()
        {
            _loaded = false;
            PlayerLoop.NextFrame(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Raise("OnAdFailedToLoad", OnAdFailedToLoad, new AdFailedToLoadEventArgs { Message = "Network Error" });
                    return;
                }
                _loaded = true;
                Raise("OnAdLoaded", OnAdLoaded, EventArgs.Empty);
            });
        }

        protected void Play(Action whilePlaying)
        {
            _loaded = false;
            Raise("OnAdOpening", OnAdOpening, EventArgs.Empty);
            whilePlaying();
            Raise("OnAdClosed", OnAdClosed, EventArgs.Empty);
        }

        protected void Raise<T>(string name, EventHandler<T> handler, T args)
        {
            Debug.Log($"{Kind}: {name}");
            handler?.Invoke(this, args);
        }
    }

    public class BannerView : Ad
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public void LoadAd(AdRequest request) { Load(); OnAdLoaded += (s, e) => Debug.Log("BannerView: shown"); }
        public void Hide() => Debug.Log("BannerView: hidden");
        public void Destroy() { }
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => Load();
        public void Show() => Play(() => { });
        public void Destroy() { }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        internal static void Reset() => Instance = new RewardBasedVideoAd();

        public void LoadAd(AdRequest request, string adUnitId) => Load();

        public void Show() => Play(() =>
        {
            Raise("OnAdStarted", OnAdStarted, EventArgs.Empty);
            Raise("OnAdRewarded", OnAdRewarded, new Reward { Type = "coins", Amount = 1 });
        });
    }
}
