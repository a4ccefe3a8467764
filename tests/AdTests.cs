using System;
using System.Collections.Generic;
using System.Linq;
using DalraVo.TransportLayer;
using DalraVo.TransportLayer.Production;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace TransportLayerTests
{
    /// <summary>
    /// Ads through TransportLayer.AdManager, for a user outside a compliant region, so that analytics
    /// are on.
    /// </summary>
    public class AdTests : IDisposable
    {
        private readonly Player player = new Player().WithServer(compliant: false).Start();
        private readonly List<string> results = new List<string>();

        public AdTests()
        {
            player.Until(() => TransportLayer.AnalyticManager.IsEnabled());
            TransportLayer.AdManager.OnInterstitialShowEvent += (unit, result) => results.Add(unit + " " + result);
            TransportLayer.AdManager.OnRewardedVideoShowEvent += (unit, from, result) => results.Add(unit + " " + from + " " + result);
        }

        public void Dispose()
        {
            player.Dispose();
        }

        [Fact]
        public void InterstitialIsLoadedShownAndFallsBackToUnityAds()
        {
            AdManager ads = TransportLayer.AdManager;
            ads.RequestInterstitialAd("interstitial-unit");
            player.Until(() => AdManager.MoPubAdManager.IsInterstitialReady("interstitial-unit"));
            Assert.True(ads.IsInterstitialReady("interstitial-unit"));

            ads.ShowInterstitialAd("interstitial-unit");
            ads.ShowInterstitialAd("interstitial-unit");
            Advertisement.result = ShowResult.Failed;
            ads.ShowInterstitialAd("interstitial-unit");

            Assert.Equal(new[] { "interstitial-unit CLOSE", "video CLOSE", "video ERROR" }, results);
            foreach (string sdk in new[] { "GameAnalytics: NewDesignEvent ", "Firebase: LogEvent ", "Facebook: LogAppEvent " })
            {
                Assert.Contains(sdk + "AD_INT_REQ_FILLED_Mopub", player.Output);
                Assert.Contains(sdk + "AD_INT_SHOW_CLOSE_Mopub", player.Output);
                Assert.Contains(sdk + "AD_INT_SHOW_CLOSE_UnityAds", player.Output);
                Assert.Contains(sdk + "AD_INT_SHOW_ERROR_UnityAds", player.Output);
            }

            ads.RequestInterstitialAd("interstitial-unit");
            player.Until(() => AdManager.MoPubAdManager.IsInterstitialReady("interstitial-unit"));
            ads.DestroyInterstitialAd("interstitial-unit");
            Assert.False(AdManager.MoPubAdManager.IsInterstitialReady("interstitial-unit"));
        }

        [Fact]
        public void DisabledInterstitialBlocksTheUnityAdsFallbackToo()
        {
            AdManager ads = TransportLayer.AdManager;
            ads.DisableInterstitial();
            Assert.False(ads.IsInterstitialReady("interstitial-unit"));
            ads.ShowInterstitialAd("interstitial-unit");
            Assert.DoesNotContain("UnityAds: Show", player.Output);
            Assert.Empty(results);

            ads.EnableInterstitial();
            ads.RequestInterstitialAd("interstitial-unit");
            player.Until(() => AdManager.MoPubAdManager.IsInterstitialReady("interstitial-unit"));
        }

        [Fact]
        public void FailedRequestsAreRetriedAfterTheConfiguredWaitsUntilFilled()
        {
            List<float> requests = new List<float>();
            Action<string, string> failed = (unit, error) => requests.Add(StandInHost.Time);
            MoPubManager.OnInterstitialFailedEvent += failed;
            MoPubAndroid.RequestError = "No ads found for ad unit";

            TransportLayer.AdManager.RequestInterstitialAd("interstitial-unit");
            player.Until(() => requests.Count == 4);
            MoPubAndroid.RequestError = null;
            player.Until(() => AdManager.MoPubAdManager.IsInterstitialReady("interstitial-unit"));
            MoPubManager.OnInterstitialFailedEvent -= failed;

            // Remote settings give the waits {0, 5, 30}: the last one repeats.
            Assert.Equal(new double[] { 5, 30, 30 }, requests.Zip(requests.Skip(1), (a, b) => Math.Round(b - a)));
            Assert.Equal(4, player.Count("GameAnalytics: NewDesignEvent AD_INT_REQ_NO_FILL_Mopub"));
            Assert.Equal(1, player.Count("GameAnalytics: NewDesignEvent AD_INT_REQ_FILLED_Mopub"));
        }

        [Theory]
        [InlineData("No ads found", "NO_FILL")]
        [InlineData("Network connection lost", "ERROR")]
        public void FailureTextTellsNoFillFromError(string error, string status)
        {
            MoPubAndroid.RequestError = error;
            TransportLayer.AdManager.RequestRewardedVideo("rewarded-unit");
            TransportLayer.AdManager.CreateBanner("banner-unit", AdPosition.BottomCenter);
            player.Until(() => player.Output.Contains("AD_REW_REQ_" + status + "_Mopub"));

            Assert.Contains("GameAnalytics: NewDesignEvent AD_BANNER_REQ_" + status + "_Mopub", player.Output);
            Assert.False(TransportLayer.AdManager.IsBannerReady("banner-unit"));
        }

        [Fact]
        public void RewardedVideoGivesTheSelectedRewardWithItsFromTag()
        {
            AdManager ads = TransportLayer.AdManager;
            ads.RequestRewardedVideo("rewarded-unit");
            player.Until(() => AdManager.MoPubAdManager.HasRewardedVideo("rewarded-unit"));
            Assert.True(ads.HasRewardedVideo("rewarded-unit"));

            Reward gems = ads.GetAvailableRewards("rewarded-unit").Single(r => r.Label == "gems");
            ads.SelectReward("rewarded-unit", gems);
            ads.ShowRewardedVideo("rewarded-unit", "shop");
            ads.ShowRewardedVideo("rewarded-unit", "daily");

            Assert.Contains("MoPub: SelectReward rewarded-unit gems 5", player.Output);
            Assert.Equal(new[] { "rewarded-unit shop REWARD", "rewardedVideo daily REWARD" }, results);
            Assert.Contains("Facebook: LogAppEvent AD_REW_SHOW_REWARD_Mopub", player.Output);
            Assert.Contains("Facebook: LogAppEvent AD_REW_SHOW_REWARD_UnityAds", player.Output);
        }

        [Theory]
        [InlineData("Video failed", true, "REWARD")]
        [InlineData("Video failed", false, "ERROR")]
        [InlineData(null, false, "CLOSE")]
        public void RewardWinsOverAPlayErrorAndCloseIsLeft(string playError, bool rewarded, string result)
        {
            TransportLayer.AdManager.RequestRewardedVideo("rewarded-unit");
            player.Until(() => AdManager.MoPubAdManager.HasRewardedVideo("rewarded-unit"));
            MoPubAndroid.PlayError = playError;
            MoPubAndroid.GrantReward = rewarded;
            Advertisement.result = ShowResult.Skipped;

            TransportLayer.AdManager.ShowRewardedVideo("rewarded-unit", "shop");
            TransportLayer.AdManager.ShowRewardedVideo("rewarded-unit", "shop");

            Assert.Equal(new[] { "rewarded-unit shop " + result, "rewardedVideo shop CLOSE" }, results);
        }

        [Fact]
        public void RestartDestroysLoadedBannersAndLetsPendingRequestsStartAgain()
        {
            AdManager ads = TransportLayer.AdManager;
            ads.CreateBanner("banner-unit", AdPosition.BottomCenter);
            MoPubAndroid.RequestError = "No ads found";
            ads.RequestRewardedVideo("rewarded-unit");
            player.Until(() => player.Output.Contains("AD_REW_REQ_NO_FILL_Mopub"));

            ads.Restart();
            Assert.Contains("MoPub: DestroyBanner banner-unit", player.Output);
            MoPubAndroid.RequestError = null;
            ads.RequestRewardedVideo("rewarded-unit");
            player.Until(() => AdManager.MoPubAdManager.HasRewardedVideo("rewarded-unit"));
        }

        [Fact]
        public void BannerIsCreatedShownHiddenAndDestroyed()
        {
            AdManager ads = TransportLayer.AdManager;
            Assert.False(ads.IsBannerReady("banner-unit"));
            ads.CreateBanner("banner-unit", AdPosition.BottomCenter);
            Assert.Contains("MoPub: CreateBanner banner-unit BottomCenter", player.Output);
            Assert.True(ads.IsBannerReady("banner-unit"));
            Assert.True(ads.IsBannerShown("banner-unit"));

            ads.HideBanner("banner-unit");
            Assert.False(ads.IsBannerShown("banner-unit"));
            ads.ShowBanner("banner-unit");
            Assert.True(ads.IsBannerShown("banner-unit"));

            ads.DestroyBanner("banner-unit");
            Assert.Contains("MoPub: DestroyBanner banner-unit", player.Output);
            Assert.False(ads.IsBannerReady("banner-unit"));

            ads.DisableBanner();
            Assert.False(ads.IsBannerEnabled());
            ads.CreateBanner("banner-unit", AdPosition.TopCenter);
            Assert.DoesNotContain("TopCenter", player.Output);
            ads.EnableBanner();
            Assert.True(ads.IsBannerEnabled());
        }
    }
}
