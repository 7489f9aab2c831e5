// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api), an ad service that can't be had here:
// ads load when asked, log what they show, and close after a moment of real time.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api;

public class AdRequest
{
    public class Builder
    {
        public Builder AddTestDevice(string deviceId) { return this; }
        public AdRequest Build() { return new AdRequest(); }
    }
}

public enum AdSize { SmartBanner }
public enum AdPosition { Bottom }

public class Reward : EventArgs
{
    public string Type;
    public double Amount;
}

public class AdFailedToLoadEventArgs : EventArgs { }

public class BannerView
{
    public BannerView(string adUnitId, AdSize size, AdPosition position) { }
    public void LoadAd(AdRequest request) { }
    public void Show() { Debug.Log("Ad: banner shown"); }
    public void Hide() { Debug.Log("Ad: banner hidden"); }
    public void Destroy() { }
}

public class InterstitialAd
{
    bool loaded;
    public event EventHandler<EventArgs> OnAdClosed;
    public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
    public InterstitialAd(string adUnitId) { }
    public void LoadAd(AdRequest request) { loaded = true; }
    public bool IsLoaded() { return loaded; }
    public void Destroy() { }

    public void Show()
    {
        loaded = false;
        Debug.Log("Ad: interstitial shown");
        Engine.Later(1, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
    }
}

/// <summary>The video rewards when it ends, and the player closes it at once.</summary>
public class RewardBasedVideoAd
{
    public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();
    bool loaded;
    public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
    public event EventHandler<Reward> OnAdRewarded;
    public event EventHandler<EventArgs> OnAdClosed;
    public event EventHandler<EventArgs> OnAdLeavingApplication;
    public void LoadAd(AdRequest request, string adUnitId) { loaded = true; }
    public bool IsLoaded() { return loaded; }

    public void Show()
    {
        loaded = false;
        Debug.Log("Ad: reward video shown");
        Engine.Later(1, () =>
        {
            OnAdRewarded?.Invoke(this, new Reward { Type = "ball", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        });
    }
}
