/*
 * Tests the ad manager, the Google ad wrappers and the Firebase analytics calls by driving a
 * Session with scripted player commands (open, tap, wait, adv, net on and off) and checking its
 * log and the ads' streams. Watch turns an ad's observable into a short string, so each outcome
 * can be compared as text: a success, a completed-only stream or an error message.
 */
using System;
using UniRx;
using UnityEngine;
using Xunit;

public class AdTests
{
    /// <summary>
    /// Counts matches by splitting: there is one more piece than there are matches, so "x;x" split
    /// on "x" gives three pieces and a count of 2.
    /// </summary>
    static int Count(string log, string text) => log.Split(text).Length - 1;

    /// <summary>Subscribes and plays the given seconds; returns what the ad's stream gave.</summary>
    static string Watch(IObservable<Unit> ad, float seconds = 0.2f)
    {
        var result = "";
        // Builds the text in stream order: each item adds "next;", completion adds "done" and an
        // error adds only its message, so a one-item success reads "next;done".
        ad.DoOnCompleted(() => result += "done").Subscribe(_ => result += "next;", e => result += e.Message);
        PlayerLoop.Run(seconds);
        return result;
    }

    [Fact]
    public void AdManagerIsMadeOnceKeepsAcrossScenesAndShowsInterstitialsOnlyWhenAllowed()
    {
        using var session = new Session();
        var manager = AdManager.Instance;
        Assert.Contains("MobileAds.Initialize ca-app-pub-3940256099942544~3347511713", session.Log);
        Assert.Contains("BannerView: shown", session.Log);
        // No interstitial is allowed right after start, so opening the museum must not show one;
        // only after a second of play and the test button does the count reach 1.
        Assert.False(manager.CanShowInterstital);
        session.Run("open museum");
        Assert.DoesNotContain("InterstitialAd: OnAdOpening", session.Log);
        session.Run("wait 1", "tap TestButton");
        Assert.Same(manager, AdManager.Instance);
        Assert.Equal(1, Count(session.Log, "MobileAds.Initialize"));
        Assert.Equal(1, Count(session.Log, "InterstitialAd: OnAdOpening"));
        // Watching the hint's reward video turns interstitials off, so going back to the title
        // leaves the count at 1.
        session.Run("adv Command=SendMessage Arg1=DeadEnd Arg2=3", "tap HintButton", "tap Yes");
        Assert.False(manager.CanShowInterstital);
        session.Run("tap TitleButton");
        Assert.Equal(1, Count(session.Log, "InterstitialAd: OnAdOpening"));
    }

    [Fact]
    public void TheRewardVideoFailsWhenNotLoadedOrOfflineAndIsRequestedAgainAfterAReward()
    {
        using var session = new Session(false, "net off");
        var video = AdManager.Instance.GoogleAds.RewardVideo;
        session.Run("net on");
        // The first show fails because nothing loaded while offline, yet it leaves the video
        // loaded; going offline again then fails on the network check even though a video is
        // loaded.
        Assert.Equal("IsNotLoadedRewardMovie", Watch(video.ShowRewardMovieAsObservable()));
        Assert.True(video.IsLoaded);
        session.Run("net off");
        Assert.Equal("NetworkNotReachable", Watch(video.ShowRewardMovieAsObservable()));
        session.Run("net on");
        // A reward that runs to the end requests the next video, so IsLoaded is true again right
        // after.
        Assert.Equal("next;done", Watch(video.ShowRewardMovieAsObservable()));
        Assert.True(video.IsLoaded);
    }

    [Fact]
    public void InterstitialsAndTheBannerReportTheirLoads()
    {
        using var session = new Session(false, "net off");
        var ads = AdManager.Instance.GoogleAds;
        Assert.Contains("Banner: FailedToReceiveAd", session.Log);
        session.Run("net on");
        // The first interstitial fails as not loaded and the second succeeds; a banner shown with
        // true emits one item, while false only completes and hides it.
        Assert.Equal("IsNotLoadedInterstitial", Watch(ads.Interstitial.ShowInterstitialAsObservable()));
        Assert.Equal("next;done", Watch(ads.Interstitial.ShowInterstitialAsObservable()));
        Assert.Equal("next;done", Watch(ads.Banner.ShowBannerAsObservable(true)));
        Assert.Equal("done", Watch(ads.Banner.ShowBannerAsObservable(false)));
        Assert.Contains("BannerView: hidden", session.Log);
    }

    [Fact]
    public void FirebaseStartsOnceAndLogsTheGamesEvents()
    {
        using var session = new Session();
        session.Run("tap TestButton", "adv Command=SendMessage Arg1=DeadEnd Arg2=1");
        // Tapping the test button and reaching a dead end must not start Firebase a second time,
        // so its session setting is logged once.
        Assert.Equal(1, Count(session.Log, "Analytics minimum session: 00:00:10"));
        FirebaseManager.WatchAd("Hint", "First");
        FirebaseManager.StartChapter(2, "タイトル2");
        FirebaseManager.EndChapter(2, "タイトル2");
        Assert.Contains("Analytics event EventWatchAd WatchPlace=Hint WatchAction=First", session.Log);
        Assert.Contains("Analytics event level_start level=2 level_name=タイトル2", session.Log);
        Assert.Contains("Analytics event level_end level=2 level_name=タイトル2", session.Log);
    }
}
