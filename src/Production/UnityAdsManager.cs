/*
 * Shows Unity Ads interstitial and rewarded placements and reports how each show ended. Initialize
 * stores the two placement ids and starts the SDK. The ready checks and Show calls use those
 * stored ids, so Initialize must run first. The SDK result callback maps the show result to an
 * AdResult, sends an analytics event, then raises the matching C# event with the placement.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace DalraVo.TransportLayer.Production
{
    public class UnityAdsManager : IUnityAdsManager
    {
        #region Variables
        private string interstitialPlacement;
        private string rewardedPlacement;
        /// <summary>
        /// ShowRewarded sets this and the result callback reads it, so a second ShowRewarded before
        /// that callback replaces it.
        /// </summary>
        private string rewardedShowFrom;
        #endregion

        #region Constructors
        public UnityAdsManager()
        {
        }
        #endregion

        #region Public Methods
        public void Initialize(string gameId, string interstitialPlacement, string rewardedPlacement)
        {
            this.interstitialPlacement = interstitialPlacement;
            this.rewardedPlacement = rewardedPlacement;
            Advertisement.Initialize(gameId);
        }

        public bool IsInitialized()
        {
            return Advertisement.isInitialized;
        }

        public event Action<string, AdResult> OnInterstitialShowEvent;
        public bool IsInterstitialReady()
        {
            return Advertisement.IsReady(interstitialPlacement);
        }

        public void ShowInterstitial()
        {
            // When the placement isn't ready, nothing is shown and no event is raised.
            if (IsInterstitialReady())
            {
                var options = new ShowOptions();
                options.resultCallback = HandleInterstitialShowResult;
                Advertisement.Show(interstitialPlacement, options);
            }
        }
        #endregion

        #region Private Methods
        private void HandleInterstitialShowResult(ShowResult result)
        {
            Log($"HandleInterstitialShowResult: {result}");
            // For interstitials, Finished and Skipped both count as CLOSE; only Failed becomes
            // ERROR.
            if (result == ShowResult.Failed)
            {
                FireInterstitialShowEvent(AdResult.ERROR);
            }
            else
            {
                FireInterstitialShowEvent(AdResult.CLOSE);
            }
        }

        private void FireInterstitialShowEvent(AdResult result)
        {
            // Builds names such as AD_INT_SHOW_CLOSE, which SendAnalyticEvent extends to
            // AD_INT_SHOW_CLOSE_UnityAds. The analytics call runs before subscribers are notified.
            SendAnalyticEvent($"{AdAnalyticEvents.AD_INT_SHOW.ToString()}_{result}");
            if (OnInterstitialShowEvent != null)
            {
                OnInterstitialShowEvent(interstitialPlacement, result);
            }
        }

        public event Action<string, string, AdResult> OnRewardedShowEvent;
        public bool IsRewardedReady()
        {
            return Advertisement.IsReady(rewardedPlacement);
        }

        public void ShowRewarded(string from)
        {
            if (IsRewardedReady())
            {
                rewardedShowFrom = from;
                var options = new ShowOptions();
                options.resultCallback = HandleRewardedShowResult;
                Advertisement.Show(rewardedPlacement, options);
            }
        }

        private void HandleRewardedShowResult(ShowResult result)
        {
            Log($"HandleRewardedShowResult: {result}");
            // Unlike interstitials, only Finished earns REWARD; Skipped becomes CLOSE and Failed
            // becomes ERROR.
            if (result == ShowResult.Failed)
            {
                FireRewardedShowEvent(AdResult.ERROR);
            }
            else if (result == ShowResult.Finished)
            {
                FireRewardedShowEvent(AdResult.REWARD);
            }
            else
            {
                FireRewardedShowEvent(AdResult.CLOSE);
            }
        }

        private void FireRewardedShowEvent(AdResult result)
        {
            SendAnalyticEvent($"{AdAnalyticEvents.AD_REW_SHOW.ToString()}_{result}");
            if (OnRewardedShowEvent != null)
            {
                // Passes the caller's 'from' tag, saved by ShowRewarded, along with the placement
                // and the result.
                OnRewardedShowEvent(rewardedPlacement, rewardedShowFrom, result);
            }
        }

        public void SendAnalyticEvent(string eventName)
        {
            // Any exception from the analytics call is caught and logged, so the Fire methods
            // still go on to raise their C# event.
            try
            {
                TransportLayer.AnalyticManager.SendEvent($"{eventName}_UnityAds", new AnalyticPlatform[] {AnalyticPlatform.GameAnalytics, AnalyticPlatform.Firebase, AnalyticPlatform.Facebook});
            }
            catch(Exception)
            {
                Debug.Log("Send Analytic exception - AdManager");
            }
        }

        private void Log(string log)
        {

        }
        #endregion
    }
}
