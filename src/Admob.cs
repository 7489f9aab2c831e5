/*
 * Wraps the Google Mobile Ads banner, interstitial and rewarded video for one component. Start
 * calls Init, which shows or hides the banner according to the serialized flag and, for a
 * non-duplicated instance, starts the interstitial load loop, hooks the rewarded video events and
 * begins loading a video. The ad objects are static, so every instance shares them, and only a
 * non-duplicated instance's OnDestroy releases them. Interstitial and video loads restart
 * themselves after close or load failure. Reward results reach subscribers through
 * OnVideoCompleted one frame later, by way of the Reward coroutine.
 */
using System;
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;

public class Admob : Singleton<Admob>
{
    [SerializeField]
    private bool isShowBanner;

    private const string bannerId = "ca-app-pub-0000000000000000/BANNER_AD_UNIT_ID";
    private const string interstitialId = "ca-app-pub-0000000000000000/INTERSTITIAL_AD_UNIT_ID";
    private const string videoId = "ca-app-pub-0000000000000000/VIDEO_AD_UNIT_ID";
    private const string nativeId = "ca-app-pub-0000000000000000/NATIVE_AD_UNIT_ID";

    // TEST-DEVICES
    private string[] testDevices = new string[]
    {
        "TEST_DEVICE_ID_1",
        "TEST_DEVICE_ID_2",
        "TEST_DEVICE_ID_3",
    };



    private static BannerView bannerView;
    private static InterstitialAd interstitial;
    private static RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Time scale captured just before an interstitial is shown and restored when it closes, so
    /// gameplay stays paused at 0 during the ad.
    /// </summary>
    private float lastTimeScale;

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Raised both for real rewards and for the not-ready case, so subscribers must check
    /// RewardEvent.IsRewarded to tell them apart.
    /// </summary>
    public event EventHandler<RewardEvent> OnVideoCompleted;
    public event EventHandler OnVideoClose;


    private void Start()
    {
        Init();

        // Init runs before this check, so a duplicated instance still shows or hides the shared
        // static banner before it is destroyed.
        if (duplicated)
        {
            // make sure 2 AdMob aren't created
            DestroyObject(gameObject);
        }
    }

    private void Init()
    {
        if (isShowBanner)
        {
            ShowBanner();
        }
        else
        {
            HideBanner();
        }

        if (!duplicated)
        {
            StartCoroutine(RequestInterstitial());
            RegisterEvents();

            // RegisterEvents just above assigns rewardBasedVideo, so this check relies on that
            // order; a load starts only when no video is ready yet.
            if (!rewardBasedVideo.IsLoaded())
            {
                StartCoroutine(LoadVideo());
            }
        }

        // Set for duplicated instances as well, even though they skip the ad setup.
        IsInitialized = true;
    }

    protected override bool IsReInit()
    {
        return true;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Only the non-duplicated instance tears down the static ads and handlers; a destroyed
        // duplicate leaves them in place.
        if (!duplicated)
        {
            if (bannerView != null)
            {
                bannerView.Destroy();
                bannerView = null;
            }

            if (interstitial != null)
            {
                interstitial.Destroy();
                interstitial = null;
            }
            UnRegisterEvents();
        }
    }

    private void RegisterEvents()
    {
        // The null check keeps the handlers from being attached twice, and UnRegisterEvents clears
        // the field so a later call can attach them again.
        if (rewardBasedVideo == null)
        {
            // Get singleton reward based video ad reference.
            rewardBasedVideo = RewardBasedVideoAd.Instance;

            // Called when an ad request failed to load.
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            // Called when the user should be rewarded for interacting with the ad.
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        }
    }

    private void UnRegisterEvents()
    {
        if (rewardBasedVideo != null)
        {
            rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
            rewardBasedVideo = null;
        }
    }

    /// <summary>
    /// Every entry in testDevices is added to each request, whether for banner, interstitial or
    /// video.
    /// </summary>
    private AdRequest GetAdRequest()
    {
        var request = new AdRequest.Builder();
        foreach (var testDevice in testDevices)
        {
            request.AddTestDevice(testDevice);
        }
        return request.Build();
    }

    private void RequestBanner()
    {
        bannerView = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Bottom);
        bannerView.LoadAd(GetAdRequest());
    }

    /// <summary>
    /// Drops any old ad and polls until reachability reports a local area network; on carrier data
    /// alone it keeps polling. It then creates the ad, attaches handlers that restart this
    /// coroutine on close or load failure, and loads after one more wait.
    /// </summary>
    private IEnumerator RequestInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.Destroy();
            interstitial = null;
        }
        do
        {
            yield return CoroutineUtilities.WaitForRealTime(1);
        }
        while (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork);
        // After the Destroy above, the field is normally null here, so each new ad gets its own
        // fresh handlers.
        if (interstitial == null)
        {
            interstitial = new InterstitialAd(interstitialId);
            interstitial.OnAdClosed += (sender, args) =>
            {
                // Restores the value saved by ShowInterstitial, then starts loading the next ad.
                Time.timeScale = lastTimeScale;
                StartCoroutine(RequestInterstitial());
            };
            interstitial.OnAdFailedToLoad += (sender, args) => 
            {
                StartCoroutine(RequestInterstitial());
            };
        }
        yield return CoroutineUtilities.WaitForRealTime(2);
        interstitial.LoadAd(GetAdRequest());
    }

    public void ShowBanner()
    {
        if (bannerView == null)
        {
            RequestBanner();
        }

        // The banner is created and loaded on first use, so ShowBanner works even before any
        // request.
        bannerView.Show();
    }

    public void HideBanner()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }

    public bool IsInterstitialLoaded
    {
        get { return interstitial != null && interstitial.IsLoaded(); }
    }

    public void ShowInterstitial()
    {
        // Does nothing when no ad is loaded, so the time scale is only changed for an ad that will
        // actually show.
        if (interstitial != null && interstitial.IsLoaded())
        {
            lastTimeScale = Time.timeScale;
            Time.timeScale = 0;
            interstitial.Show();
        }
    }

    private void RequestRewardBasedVideo()
    {
        rewardBasedVideo.LoadAd(GetAdRequest(), videoId);
    }

    public bool IsVideoLoaded
    {
        get { return rewardBasedVideo != null && rewardBasedVideo.IsLoaded(); }
    }

    public void ShowVideo()
    {
        // When nothing is loaded, a not-rewarded event with a retry message goes out through the
        // same delayed path as a real reward.
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
        else
        {
            // VIDEO NOT READY
            RewardEvent e = new RewardEvent()
            {
                IsRewarded = false,
                Type = string.Empty,
                Amount = 0,
                Message = "Video not ready\nTry again!",
            };
            ProcessReward(e);
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        Debug.Log("Admob::HandleRewardBasedVideoRewarded");
        string type = args.Type;
        double amount = args.Amount;
        Debug.Log("User rewarded with: " + amount + " " + type);

        // No event is built without subscribers; Reward checks again a frame later, since
        // subscribers may change meanwhile.
        if (OnVideoCompleted != null)
        {
            RewardEvent e = new RewardEvent()
            {
                IsRewarded = true,
                Type = args.Type,
                Amount = args.Amount,
                Message = "Rewarded!",
            };
            ProcessReward(e);
        }
        // The closed handler also starts LoadVideo, so one viewing can start two load loops.
        StartCoroutine(LoadVideo());
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        StartCoroutine(LoadVideo());
    }

    private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Debug.Log("Admob::HandleRewardBasedVideoClosed");
        if (OnVideoClose != null)
        {
            OnVideoClose(sender, args);
        }
        StartCoroutine(LoadVideo());
    }

    private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("Admob::HandleRewardBasedVideoLeftApplication");
    }

    /// <summary>
    /// Polls until a local area network is reported, then requests the next rewarded video.
    /// </summary>
    private IEnumerator LoadVideo()
    {
        do
        {
            yield return CoroutineUtilities.WaitForRealTime(1);
        }
        while (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork);
        RequestRewardBasedVideo();
    }










    /// <summary>
    /// Virtual, so a subclass can change how results are delivered.
    /// </summary>
    protected virtual void ProcessReward(RewardEvent e)
    {
        Debug.Log("Admob::ProcessReward");
        StartCoroutine(Reward(e));
    }

    IEnumerator Reward(RewardEvent e)
    {
        // Waiting one frame raises the event from the coroutine on the next frame, not inside the
        // ad callback or the ShowVideo call.
        yield return null;
        var handler = OnVideoCompleted;
        if (handler != null)
        {
            Debug.Log("Admob::handler");
            handler(this, e);
        }
    }
}
