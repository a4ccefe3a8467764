/*
 * Puts banners, interstitials and rewarded videos behind one facade. Most calls go to a shared
 * MoPub manager, and interstitial and rewarded display fall back to a shared Unity Ads manager
 * when MoPub has nothing ready. Both backends are held in static fields, so every instance of this
 * class drives the same two managers. The constructor subscribes to both backends' show events,
 * and the Delegates region re-raises them through this class's own events, so callers get one
 * stream whichever network served the ad. InitializeMoPub should run before EnableBanner or
 * EnableInterstitial, since those pass on the ad-unit arrays it fills.
 */
namespace DalraVo.TransportLayer.Production
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using DalraVo.SDK.Scripts;

    using UnityEngine;

    public class AdManager : IAdManager
    {
        /// <summary>
        /// Static, so these managers and their event subscriptions are shared by all AdManager
        /// instances.
        /// </summary>
        public static MoPubAdManager MoPubAdManager = new MoPubAdManager();
        public static UnityAdsManager UnityAdsManager = new UnityAdsManager();

        /// <summary>
        /// These arrays are filled from config in InitializeMoPub and stay null until it runs.
        /// </summary>
        private string[] interstitialMoPubAdUnits;
        private string[] rewardedVideoMoPubAdUnits;
        private string[] bannerMoPubAdUnits;
        private string[] rewardedRichMediaMoPubAdUnits;

        private int[] rewardedRequestIntervals = new int[]
        {
            0
        };

        /// <summary>
        /// Defaults to false, so interstitials count as enabled until DisableInterstitial. It gates
        /// readiness and display for both networks, not just MoPub.
        /// </summary>
        private bool isInterstitialDisabled;

        private string rewardedShowFrom;

        /// <summary>
        /// Each construction adds another set of handlers to the static managers. With two
        /// instances alive, every backend event would be forwarded twice.
        /// </summary>
        public AdManager()
        {
            MoPubAdManager.OnInterstitialShowEvent += MoPubAdManager_OnInterstitialShowEvent;
            MoPubAdManager.OnRewardedVideoShowEvent += MoPubAdManager_OnRewardedVideoShowEvent;

            UnityAdsManager.OnInterstitialShowEvent += UnityAdsManager_OnInterstitialShowEvent;
            UnityAdsManager.OnRewardedShowEvent += UnityAdsManager_OnRewardedShowEvent;
        }

        public void InitializeMoPub(MonoBehaviour container, MoPubAdManagerConfig moPubAdManagerConfig)
        {
            // Select keeps config order, so index 0 is the first configured unit of each kind.
            interstitialMoPubAdUnits =
                moPubAdManagerConfig.InterstitialAdUnits.Select(
                    l => l.id).ToArray();

            rewardedVideoMoPubAdUnits =
                moPubAdManagerConfig.RewardedAdUnits.Select(
                    l => l.id).ToArray();

            bannerMoPubAdUnits =
                moPubAdManagerConfig.BannerAdUnits.Select(
                    l => l.id).ToArray();

            rewardedRichMediaMoPubAdUnits =
                moPubAdManagerConfig.RichMediaAdUnits.Select(
                    l => l.id).ToArray();

            // The SDK is initialized once, with the first unit of the first non-empty list,
            // checked in the order interstitial, rewarded, banner, rich media. For example, with
            // no interstitial units and rewarded units ["r1","r2"], Initialize gets "r1". If all
            // four lists are empty, Initialize is skipped.
            if (interstitialMoPubAdUnits.Length > 0)
            {
                MoPubAdManager.Initialize(container, interstitialMoPubAdUnits[0]);
            }
            else if (rewardedVideoMoPubAdUnits.Length > 0)
            {
                MoPubAdManager.Initialize(container, rewardedVideoMoPubAdUnits[0]);
            }
            else if (bannerMoPubAdUnits.Length > 0)
            {
                MoPubAdManager.Initialize(container, bannerMoPubAdUnits[0]);
            }
            else if (rewardedRichMediaMoPubAdUnits.Length > 0)
            {
                MoPubAdManager.Initialize(container, rewardedRichMediaMoPubAdUnits[0]);
            }

            // These setup calls run whether or not Initialize was called, possibly with empty
            // arrays.
            MoPubAdManager.SetupInterstitial(interstitialMoPubAdUnits);
            MoPubAdManager.SetupRewardedVideo(rewardedVideoMoPubAdUnits);
            MoPubAdManager.SetupBanner(bannerMoPubAdUnits);
            MoPubAdManager.SetupRichMedia(rewardedRichMediaMoPubAdUnits);
        }

        public bool IsMoPubSdkInitialized()
        {
            return MoPubAdManager.IsSdkInitialized();
        }

        public void InitializeUnityAds(MonoBehaviour container, UnityAdsManagerConfig unityAdsManagerConfig)
        {
            // Unity Ads is set up from the game id and two placement names in config,
            // independently of MoPub.
            UnityAdsManager.Initialize(
                unityAdsManagerConfig.gameId,
                unityAdsManagerConfig.interstitialPlacement,
                unityAdsManagerConfig.rewardedPlacement);
        }

        public bool IsUnityAdsSdkInitialized()
        {
            return UnityAdsManager.IsInitialized();
        }

        /// <summary>
        /// A null app id is passed through unchanged.
        /// </summary>
        public void ReportApplicationOpen(string iTunesAppId = null)
        {
            MoPubAdManager.ReportApplicationOpen(iTunesAppId);
        }

        public void Restart()
        {
            MoPubAdManager.Restart();
        }

        public void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50)
        {
            MoPubAdManager.CreateBanner(adUnitId, position, bannerType);
        }
    
        public bool IsBannerReady(string adUnitId)
        {
            return MoPubAdManager.IsBannerReady(adUnitId);
        }

        public bool IsBannerShown(string adUnitId)
        {
            return MoPubAdManager.IsBannerShown(adUnitId);
        }

        public void ShowBanner(string adUnitId)
        {
            MoPubAdManager.ShowBanner(adUnitId);
        }

        public void HideBanner(string adUnitId)
        {
            MoPubAdManager.HideBanner(adUnitId);
        }

        public void DestroyBanner(string adUnitId)
        {
            MoPubAdManager.DestroyBanner(adUnitId);
        }

        public void DisableBanner()
        {
            MoPubAdManager.DisableBanner();
        }

        /// <summary>
        /// Re-enabling hands back the banner units stored by InitializeMoPub, which are null if it
        /// has not run.
        /// </summary>
        public void EnableBanner()
        {
            MoPubAdManager.EnableBanner(bannerMoPubAdUnits);
        }

        public bool IsBannerEnabled()
        {
            return MoPubAdManager.IsBannerEnabled();
        }

        #region Interstitial

        public event Action<string, AdResult> OnInterstitialShowEvent;

        public void SetInterstitialParameters(int[] requestWaitIntervals)
        {
            MoPubAdManager.SetInterstitialParameters(requestWaitIntervals);
        }

        public void RequestInterstitialAd(string adUnitId)
        {
            MoPubAdManager.RequestInterstitialAd(adUnitId);
        }

        /// <summary>
        /// MoPub is preferred, and adUnitId only reaches MoPub. The Unity Ads branch uses the
        /// placement given at its initialization. If neither network is ready, nothing is shown and
        /// no event comes from this call.
        /// </summary>
        public void ShowInterstitialAd(string adUnitId)
        {
            if (isInterstitialDisabled == false)
            {
                if (MoPubAdManager.IsInterstitialReady(adUnitId))
                {
                    MoPubAdManager.ShowInterstitialAd(adUnitId);
                }
                else if (UnityAdsManager.IsInterstitialReady())
                {
                    UnityAdsManager.ShowInterstitial();
                }
            }
        }

        /// <summary>
        /// Uses the same fallback as ShowInterstitialAd, so true means one of the two networks had
        /// an ad at the time of the check. It is always false while interstitials are disabled.
        /// </summary>
        public bool IsInterstitialReady(string adUnitId)
        {
            if (isInterstitialDisabled == false)
            {
                return MoPubAdManager.IsInterstitialReady(adUnitId) || UnityAdsManager.IsInterstitialReady();
            }
            return false;
        }

        public void DestroyInterstitialAd(string adUnitId)
        {
            MoPubAdManager.DestroyInterstitialAd(adUnitId);
        }

        public void DisableInterstitial()
        {
            MoPubAdManager.DisableInterstitialAd();
            // The flag is what blocks the Unity Ads fallback, which DisableInterstitialAd on MoPub
            // does not reach.
            isInterstitialDisabled = true;
        }

        public void EnableInterstitial()
        {
            // Passes the stored interstitial units back so MoPub can resume with the configured
            // list.
            MoPubAdManager.EnableInterstitialAd(interstitialMoPubAdUnits);
            isInterstitialDisabled = false;
        }

        public bool IsInterstitialEnabled()
        {
            return !isInterstitialDisabled;
        }

        #endregion

        #region Rewarded Video

        public event Action<string, string, AdResult> OnRewardedVideoShowEvent;

        public void SetRewardedVideoParameters(int[] requestWaitIntervals)
        {
            MoPubAdManager.SetRewardedVideoParameters(requestWaitIntervals);
        }

        public void RequestRewardedVideo(string adUnitId)
        {
            MoPubAdManager.RequestRewardedVideo(adUnitId);
        }

        public bool HasRewardedVideo(string adUnitId)
        {
            // True if either network is ready, matching the fallback order in ShowRewardedVideo.
            return MoPubAdManager.HasRewardedVideo(adUnitId) || UnityAdsManager.IsRewardedReady();
        }

        public List<Reward> GetAvailableRewards(string adUnitId)
        {
            // Rewards come only from MoPub, even when HasRewardedVideo is true only because Unity
            // Ads is ready.
            return MoPubAdManager.GetAvailableRewards(adUnitId);
        }

        public void SelectReward(string adUnitId, Reward selectedReward)
        {
            MoPubAdManager.SelectReward(adUnitId, selectedReward);
        }

        /// <summary>
        /// The from tag goes to whichever network shows the ad and comes back as the second
        /// argument of OnRewardedVideoShowEvent.
        /// </summary>
        public void ShowRewardedVideo(string adUnitId, string from)
        {
            if (MoPubAdManager.HasRewardedVideo(adUnitId))
            {
                MoPubAdManager.ShowRewardedVideo(adUnitId, from);
            }
            else if (UnityAdsManager.IsRewardedReady())
            {
                UnityAdsManager.ShowRewarded(from);
            }
        }

        #endregion

        #region Delegates

        private void MoPubAdManager_OnInterstitialShowEvent(string adUnitId, AdResult adResult)
        {
            // An event with no subscribers is null, and invoking it would throw
            // NullReferenceException.
            if (OnInterstitialShowEvent != null)
            {
                OnInterstitialShowEvent(adUnitId, adResult);
            }
        }

        private void MoPubAdManager_OnRewardedVideoShowEvent(string adUnitId, string from, AdResult adResult)
        {
            if (OnRewardedVideoShowEvent != null)
            {
                OnRewardedVideoShowEvent(adUnitId, from, adResult);
            }
        }

        /// <summary>
        /// Unity Ads interstitial results go out through the same event as MoPub's, so subscribers
        /// cannot tell from the event alone which network served the ad.
        /// </summary>
        private void UnityAdsManager_OnInterstitialShowEvent(string adUnitId, AdResult adResult)
        {
            if (OnInterstitialShowEvent != null)
            {
                OnInterstitialShowEvent(adUnitId, adResult);
            }
        }

        /// <summary>
        /// Unity Ads rewarded results share OnRewardedVideoShowEvent with MoPub's, and they carry
        /// the same from tag that was passed to ShowRewarded.
        /// </summary>
        private void UnityAdsManager_OnRewardedShowEvent(string adUnitId, string from, AdResult adResult)
        {
            if (OnRewardedVideoShowEvent != null)
            {
                OnRewardedVideoShowEvent(adUnitId, from, adResult);
            }
        }

        #endregion
    }
}
