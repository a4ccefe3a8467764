/*
 * Wraps the MoPub Android plugin for three ad formats: banner, interstitial and rewarded video. It
 * keeps a per-unit AdRequestData status (NONE, REQUESTING, FILLED, NO_FILL, ERROR) in one
 * dictionary per format. Callers register unit ids through the Setup or Enable methods and then
 * request loads; interstitial and rewarded requests run as coroutines that wait through an
 * interval schedule and retry until an SDK load callback marks the unit FILLED. The SDK callbacks
 * subscribed in Initialize update those statuses and send analytics events, and for rewarded video
 * they collect a result that is reported to listeners when the ad closes. Interstitial and
 * rewarded show methods reset the unit to NONE, so each ad must be requested again before the next
 * show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Every lookup is keyed by ad unit id string; an id not registered in the matching dictionary
    /// is ignored by requests, readiness checks and status callbacks.
    /// </summary>
    public class MoPubAdManager : IMoPubAdManager
    {
        /// <summary>
        /// Set by Initialize; the request, show, destroy and restart paths call StartCoroutine or
        /// StopCoroutine on it, so Initialize must come before any of them.
        /// </summary>
        private MonoBehaviour container = null;
        /// <summary>
        /// One cached one-second wait, yielded repeatedly while the device is offline, so the
        /// polling loop does not build a new WaitForSeconds on each pass.
        /// </summary>
        private WaitForSeconds wf1sec = new WaitForSeconds(1);
        // 배너
        private Dictionary<string, AdRequestData> bannerAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
        /// <summary>
        /// Per banner unit, whether the banner counts as visible: true on registration, after
        /// destroy and after a failed load, and false only after HideBanner on a FILLED unit.
        /// IsBannerShown combines this flag with the FILLED check.
        /// </summary>
        private Dictionary<string, bool> bannerAdUnitShownMapping = new Dictionary<string, bool>();
        // 인터스 셋업, 갯수, 코루틴 핸들러
        private Dictionary<string, AdRequestData> interstitialAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
        /// <summary>
        /// Raised only from the dismiss callback and always with AdResult.CLOSE; handlers receive
        /// the unit id.
        /// </summary>
        public event Action<string, AdResult> OnInterstitialShowEvent;
        /// <summary>
        /// Seconds to wait before each interstitial request attempt. The default single zero entry
        /// means no delay until SetInterstitialParameters replaces the array.
        /// </summary>
        private int[] interstitialRequestIntervals = new int[1];
        // 리워드 셋업, 갯수, 코루틴핸들러
        private Dictionary<string, AdRequestData> rewardedAdUnitRequestMapping = new Dictionary<string, AdRequestData>();
        /// <summary>
        /// Outcome of the current rewarded show per unit: set to ERROR on a failed play or to
        /// REWARD on a granted reward, then read and reset to NONE when the video closes.
        /// </summary>
        private Dictionary<string, AdResult> rewardedAdUnitResultMapping = new Dictionary<string, AdResult>();
        /// <summary>
        /// Raised on close with the unit id, the from tag given to ShowRewardedVideo, and ERROR,
        /// REWARD or CLOSE.
        /// </summary>
        public event Action<string, string, AdResult> OnRewardedVideoShowEvent;
        /// <summary>
        /// Seconds between rewarded request attempts, used the same way as
        /// interstitialRequestIntervals.
        /// </summary>
        private int[] rewardedRequestIntervals = new int[1];
        private Coroutine requestRewardedAdRoutine = null;
        private bool rewardedAdRequesting = false;
        /// <summary>
        /// Tag from the latest ShowRewardedVideo call, shared by all rewarded units; a later show
        /// on any unit replaces it before the close callback passes it to listeners.
        /// </summary>
        private string rewardedShowFrom = null;

        #region Mopub API Callbacks

        /// <summary>
        /// Stores the coroutine host and subscribes the callbacks only while the SDK reports itself
        /// uninitialized. It then starts SDK initialization with one of the app's ad unit ids; with
        /// a null id it only logs a warning and the SDK is not initialized.
        /// </summary>
        public void Initialize(MonoBehaviour container, string anyAdUnitId) {
            this.container = container;
            if (!MoPubAndroid.IsSdkInitialized)
            {
                SubscribeEvents();
            }
            if (anyAdUnitId != null)
            {
                MoPubAndroid.InitializeSdk(anyAdUnitId);
            }
            else {
                Debug.LogWarning("AnyAdUnitId is null");
            }
        }

        /// <summary>
        /// These handlers are what move unit statuses out of REQUESTING, so without them a request
        /// coroutine would wait on its WaitUntil indefinitely.
        /// </summary>
        void SubscribeEvents() {
            MoPubManager.OnSdkInitalizedEvent += OnSdkInitializedEvent; 
            
            // Subscribe to banner-related events
            MoPubManager.OnAdLoadedEvent += OnAdLoadedEvent;
            MoPubManager.OnAdFailedEvent += OnAdFailedEvent;
            MoPubManager.OnAdClickedEvent += OnAdClickedEvent;
            MoPubManager.OnAdExpandedEvent += OnAdExpandedEvent;
            MoPubManager.OnAdCollapsedEvent += OnAdCollapsedEvent;

            // Subscribe to interstitial-related events
            MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
            MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailedEvent;
            MoPubManager.OnInterstitialShownEvent += OnInterstitialShownEvent;
            MoPubManager.OnInterstitialClickedEvent += OnInterstitialClickedEvent;
            MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissedEvent;
            MoPubManager.OnInterstitialExpiredEvent += OnInterstitialExpiredEvent;

            // Subscribe to rewarded video events            
            MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
            MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
            MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpiredEvent;
            MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShownEvent;
            MoPubManager.OnRewardedVideoClickedEvent += OnRewardedVideoClickedEvent;
            MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
            MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
            MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplicationEvent;
        }

        public bool IsSdkInitialized()
        {
            return MoPubAndroid.IsSdkInitialized;
        }

        public void EnableLocationSupport(bool shouldUseLocation)
        {
            MoPubAndroid.EnableLocationSupport(shouldUseLocation);
        }

        public void ReportApplicationOpen(string iTunesAppId = null)
        {
            MoPubAndroid.ReportApplicationOpen(iTunesAppId);
        }

        public string GetSdkName()
        {
            return MoPub.SdkName;
        }
        #endregion

        /// <summary>
        /// Resets all three formats to NONE. Registered units stay registered, so later Request
        /// calls can load them again.
        /// </summary>
        public void Restart()
        {
            RestartInterstitial();
            RestartRewardedVideo();
            RestartBanner();
        }

        /// <summary>
        /// Stops each unit's coroutine and sets it to NONE. DestroyInterstitialAd then also clears
        /// the stored routine handle, which is what lets RequestInterstitialAd start a new routine.
        /// </summary>
        public void RestartInterstitial() {
            foreach (var data in interstitialAdUnitRequestMapping) {
                if (data.Value.requestRoutine != null) {
                    container.StopCoroutine(data.Value.requestRoutine);
                }
                data.Value.requestStatus = AdRequestStatus.NONE;
                DestroyInterstitialAd(data.Key);
            }
        }

        /// <summary>
        /// Like the other restarts, this clears requestRoutine after stopping it, so
        /// RequestRewardedVideo can start a new routine for these units.
        /// </summary>
        public void RestartRewardedVideo()
        {
            foreach (var data in rewardedAdUnitRequestMapping)
            {
                if (data.Value.requestRoutine != null)
                {
                    container.StopCoroutine(data.Value.requestRoutine);
                }
                data.Value.requestRoutine = null;
                data.Value.requestStatus = AdRequestStatus.NONE;
            }
        }

        /// <summary>
        /// DestroyBanner calls the SDK only for units whose status is not already NONE, so the
        /// order matters: the status is reset to NONE only after that call has checked it.
        /// </summary>
        public void RestartBanner()
        {
            foreach (var data in bannerAdUnitRequestMapping)
            {
                if (data.Value.requestRoutine != null)
                {
                    container.StopCoroutine(data.Value.requestRoutine);
                }
                DestroyBanner(data.Key);
                data.Value.requestStatus = AdRequestStatus.NONE;
            }
        }

        /// <summary>
        /// Appends a _Mopub suffix and sends to GameAnalytics, Firebase and Facebook; for example
        /// AD_INT_REQ_FILLED becomes AD_INT_REQ_FILLED_Mopub. Any exception from the analytics
        /// layer is caught and only logged, so an ad callback does not fail because of analytics.
        /// </summary>
        public void SendAnalyticEvent(string eventName)
        {
            try
            {
                TransportLayer.AnalyticManager.SendEvent(string.Format("{0}_{1}", eventName, "Mopub"),
                new AnalyticPlatform[] { 
                    AnalyticPlatform.GameAnalytics,
                    AnalyticPlatform.Firebase,
                    AnalyticPlatform.Facebook
                });
            }
            catch (System.Exception) { Debug.Log("Send Analytic exception - AdManager"); }
        }

        #region Banner
        /// <summary>
        /// Loads the SDK banner plugins for the given ids, then registers each new id as NONE and
        /// shown. Ids already registered keep their state, and a null array does nothing.
        /// </summary>
        public void SetupBanner(string[] bannerAdUnits) {
            if (bannerAdUnits != null) {
                MoPubAndroid.LoadBannerPluginsForAdUnits(bannerAdUnits);
                foreach (string adUnitId in bannerAdUnits) {
                    if (!bannerAdUnitRequestMapping.ContainsKey(adUnitId)) {
                        bannerAdUnitRequestMapping.Add(adUnitId, new AdRequestData(AdRequestStatus.NONE));
                        bannerAdUnitShownMapping.Add(adUnitId, true);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on registered units. The position is cast to the SDK enum by underlying value,
        /// so both enums must keep matching values. The status stays NONE until OnAdLoadedEvent
        /// marks it FILLED.
        /// </summary>
        public void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50) {
            if (bannerAdUnitRequestMapping.ContainsKey(adUnitId)) {
                MoPubAndroid.CreateBanner(adUnitId, (MoPubBase.AdPosition)position);
            }
        }

        public bool IsBannerReady(string adUnitId) {
            AdRequestData adRequestData;
            if (bannerAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData)) {
                return adRequestData.requestStatus == AdRequestStatus.FILLED;
            }
            return false;
        }

        public bool IsBannerShown(string adUnitId) {
            // Readiness is checked first. The indexer would throw KeyNotFoundException for an
            // unregistered id, but IsBannerReady returns false for such ids, so the && stops
            // before reaching it.
            return IsBannerReady(adUnitId) && bannerAdUnitShownMapping[adUnitId];
        }

        public void ShowBanner(string adUnitId) {
            // The SDK call is made even for a unit that is not ready; the shown flag changes only
            // once the banner has loaded.
            MoPubAndroid.ShowBanner(adUnitId, true);
            if (IsBannerReady(adUnitId)) {
                bannerAdUnitShownMapping[adUnitId] = true;
            }
        }

        public void HideBanner(string adUnitId) {
            // The SDK hides the banner in every case, but the flag turns false only for a FILLED
            // unit.
            MoPubAndroid.ShowBanner(adUnitId, false);
            if (IsBannerReady(adUnitId)) {
                bannerAdUnitShownMapping[adUnitId] = false;
            }
        }

        public void RefreshBanner(string adUnitId, string keywords) {
            MoPubAndroid.RefreshBanner(adUnitId, keywords, string.Empty);
        }

        /// <summary>
        /// Calls the SDK destroy only for units that have left NONE, that is, after a load callback
        /// reported FILLED, NO_FILL or ERROR. It then marks the unit NONE and resets the shown flag
        /// to true. Unknown ids change nothing.
        /// </summary>
        public void DestroyBanner(string adUnitId) {
            AdRequestData adRequestData;
            if (bannerAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData)) {
                if (adRequestData.requestStatus != AdRequestStatus.NONE) { 
                    MoPubAndroid.DestroyBanner(adUnitId);
                }
                adRequestData.requestStatus = AdRequestStatus.NONE;
            }
            if (bannerAdUnitShownMapping.ContainsKey(adUnitId)) {
                bannerAdUnitShownMapping[adUnitId] = true;
            }
        }

        /// <summary>
        /// Destroys every registered banner and then forgets all units, so IsBannerEnabled returns
        /// false and banner callbacks for those ids are ignored until EnableBanner registers them
        /// again.
        /// </summary>
        public void DisableBanner() {
            RestartBanner();
            bannerAdUnitRequestMapping.Clear();
            bannerAdUnitShownMapping.Clear();
        }
        /// <summary>
        /// Registers ids like SetupBanner but without loading the SDK plugins; existing entries are
        /// left untouched.
        /// </summary>
        public void EnableBanner(string[] bannerAdUnits) {
            // 디제이블을 했으면 엔에블을 반드시 해주어야 재시작이 된다
            if (bannerAdUnits != null) {
                foreach (string adUnitId in bannerAdUnits) {
                    if (!bannerAdUnitRequestMapping.ContainsKey(adUnitId)) {
                        bannerAdUnitRequestMapping.Add(adUnitId, new AdRequestData(AdRequestStatus.NONE));
                        bannerAdUnitShownMapping.Add(adUnitId, true);
                    }
                }
            }
        }

        public bool IsBannerEnabled() {
            // A format counts as enabled when at least one unit is registered.
            return bannerAdUnitRequestMapping.Count > 0;
        }
        #endregion

        #region Interstitial
        /// <summary>
        /// Loads the interstitial plugins, then registers new ids as NONE. Duplicates and a null
        /// array are skipped.
        /// </summary>
        public void SetupInterstitial(string[] interstitialAdUnits)
        {
            if (interstitialAdUnits != null) {
                MoPubAndroid.LoadInterstitialPluginsForAdUnits(interstitialAdUnits);
                foreach (string adUnitId in interstitialAdUnits)
                {
                    if (!interstitialAdUnitRequestMapping.ContainsKey(adUnitId))
                    {
                        interstitialAdUnitRequestMapping.Add(adUnitId, new AdRequestData(AdRequestStatus.NONE));
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a reference to the caller's array without copying it. Running routines index it on
        /// every pass, so later edits to that array change their waits.
        /// </summary>
        public void SetInterstitialParameters(int[] requestWaitIntervals)
        {
            interstitialRequestIntervals = requestWaitIntervals;
        }

        /// <summary>
        /// Starts at most one request coroutine per unit: while the stored handle is non-null,
        /// further calls do nothing. Unregistered ids are ignored.
        /// </summary>
        public void RequestInterstitialAd(string adUnitId)
        {
            if (interstitialAdUnitRequestMapping.ContainsKey(adUnitId) && interstitialAdUnitRequestMapping[adUnitId].requestRoutine == null)
            {
                interstitialAdUnitRequestMapping[adUnitId].requestRoutine = container.StartCoroutine(RequestInterstitialRoutine(adUnitId));
            }
        }
        
        /// <summary>
        /// Shows only a FILLED unit, then stops any routine and sets NONE with a cleared handle.
        /// The unit then reads as not ready, and RequestInterstitialAd can load a new ad. The show
        /// result arrives later through OnInterstitialDismissedEvent.
        /// </summary>
        public void ShowInterstitialAd(string adUnitId)
        {
            if (IsInterstitialReady(adUnitId))
            {
                MoPubAndroid.ShowInterstitialAd(adUnitId);
                if (interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out AdRequestData adRequestData)) {
                    if (adRequestData.requestRoutine != null) {
                        container.StopCoroutine(adRequestData.requestRoutine);
                    }
                    adRequestData.requestRoutine = null;
                    adRequestData.requestStatus = AdRequestStatus.NONE;
                }
            }
        }

        /// <summary>
        /// FILLED is set only by OnInterstitialLoadedEvent; expiry, show, destroy and restart put
        /// it back to NONE.
        /// </summary>
        public bool IsInterstitialReady(string adUnitId)
        {
            AdRequestData adRequestData;
            if (interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
            {
                return adRequestData.requestStatus == AdRequestStatus.FILLED;
            }
            return false;
        }

        /// <summary>
        /// Local reset only: stops the request routine and sets NONE without any SDK call.
        /// </summary>
        public void DestroyInterstitialAd(string adUnitId) {
            AdRequestData adRequestData;
            if (interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData)) {
                if (adRequestData.requestRoutine != null) {
                    container.StopCoroutine(adRequestData.requestRoutine);
                }
                adRequestData.requestRoutine = null;
                adRequestData.requestStatus = AdRequestStatus.NONE;
            }
        }

        /// <summary>
        /// Stops and resets every unit, then removes them all, so IsInterstitialEnabled returns
        /// false and later load callbacks for those ids change nothing.
        /// </summary>
        public void DisableInterstitialAd() {
            RestartInterstitial();
            interstitialAdUnitRequestMapping.Clear();
        }

        /// <summary>
        /// Registers ids without loading SDK plugins, unlike SetupInterstitial.
        /// </summary>
        public void EnableInterstitialAd(string[] interstitialAdUnits) {
            if (interstitialAdUnits != null) {
                foreach (string adUnitId in interstitialAdUnits) {
                    if (!interstitialAdUnitRequestMapping.ContainsKey(adUnitId)) {
                        interstitialAdUnitRequestMapping.Add(adUnitId, new AdRequestData(AdRequestStatus.NONE));
                    }
                }
            }
        }

        public bool IsInterstitialEnabled() {
            return interstitialAdUnitRequestMapping.Count > 0;
        }

        #endregion

        #region Rewarded

        /// <summary>
        /// Besides its request state, each new id gets a result entry at NONE. The failed-to-play,
        /// reward and close callbacks act only on ids present in that second dictionary.
        /// </summary>
        public void SetupRewardedVideo(string[] rewardedAdUnits)
        {
            if (rewardedAdUnits != null) {
                MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(rewardedAdUnits);
                foreach (string adUnitId in rewardedAdUnits)
                {
                    if (!rewardedAdUnitRequestMapping.ContainsKey(adUnitId))
                    {
                        rewardedAdUnitRequestMapping.Add(adUnitId, new AdRequestData(AdRequestStatus.NONE));
                        rewardedAdUnitResultMapping.Add(adUnitId, AdResult.NONE);
                    }
                }
            }
        }

        /// <summary>
        /// Rich media units are registered exactly like rewarded video units and share their
        /// dictionaries, intervals and callbacks.
        /// </summary>
        public void SetupRichMedia(string[] richMediaAdUnits)
        {
            SetupRewardedVideo(richMediaAdUnits);
        }

        public void SetRewardedVideoParameters(int[] requestWaitIntervals)
        {
            rewardedRequestIntervals = requestWaitIntervals;
        }

        /// <summary>
        /// Same single-routine guard as RequestInterstitialAd, using the rewarded dictionary.
        /// </summary>
        public void RequestRewardedVideo(string adUnitId)
        {
            if (rewardedAdUnitRequestMapping.ContainsKey(adUnitId) && rewardedAdUnitRequestMapping[adUnitId].requestRoutine == null) { 
                rewardedAdUnitRequestMapping[adUnitId].requestRoutine = container.StartCoroutine(RequestRewardedAdRoutine(adUnitId));
            }
        }

        /// <summary>
        /// Asks the SDK directly, so the answer does not depend on the FILLED status kept in
        /// rewardedAdUnitRequestMapping.
        /// </summary>
        public bool HasRewardedVideo(string adUnitId)
        {
            return MoPubAndroid.HasRewardedVideo(adUnitId);
        }

        /// <summary>
        /// Copies the SDK rewards into this layer's Reward type, keeping Amount and Label; an empty
        /// SDK array gives an empty list.
        /// </summary>
        public List<Reward> GetAvailableRewards(string adUnitId)
        {
            List<Reward> rewards = new List<Reward>();
            MoPubBase.Reward[] moPubRewards = MoPubAndroid.GetAvailableRewards(adUnitId);
            foreach (MoPubBase.Reward moPubReward in moPubRewards)
            {
                rewards.Add(new Reward
                {
                    Amount = moPubReward.Amount,
                    Label = moPubReward.Label
                });
            }
            return rewards;
        }

        /// <summary>
        /// Converts the chosen Reward back to the SDK type field by field before passing it on.
        /// </summary>
        public void SelectReward(string adUnitId, Reward selectedReward)
        {
            MoPubAndroid.SelectReward(adUnitId, new MoPubBase.Reward()
            {
                Amount = selectedReward.Amount,
                Label = selectedReward.Label
            });
        }

        /// <summary>
        /// Readiness comes from HasRewardedVideo, not from the stored status. The from tag is
        /// stored before showing so the close callback can report it. Afterwards the unit is reset
        /// the same way as after an interstitial show, so a new request can run.
        /// </summary>
        public void ShowRewardedVideo(string adUnitId, string from)
        {
            if (HasRewardedVideo(adUnitId))
            {
                rewardedShowFrom = from;
                MoPubAndroid.ShowRewardedVideo(adUnitId, null);
                if (rewardedAdUnitRequestMapping.TryGetValue(adUnitId, out AdRequestData adRequestData)) { 
                    if (adRequestData.requestRoutine != null) {
                        container.StopCoroutine(adRequestData.requestRoutine);
                    }
                    adRequestData.requestRoutine = null;
                    adRequestData.requestStatus = AdRequestStatus.NONE;
                }
            }
        }

        #endregion

        /// <summary>
        /// Request loop for one rewarded unit. Only a NONE unit starts a load. It is marked
        /// REQUESTING, and then each pass waits for network, waits the current interval, asks the
        /// SDK for an ad and waits until a callback moves the status off REQUESTING. The loop ends
        /// only on FILLED; NO_FILL, ERROR or expiry lead to another pass. REQUESTING or FILLED
        /// units only log.
        /// </summary>
        private IEnumerator RequestRewardedAdRoutine(string adUnitId, int intervalIndex = 0)
        {
            if (rewardedAdUnitRequestMapping.TryGetValue(adUnitId, out AdRequestData adRequestData))
            {
                if (adRequestData.requestStatus == AdRequestStatus.NONE)
                {
                    rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.REQUESTING;
                    // A start index past the end is clamped to the last interval.
                    if (intervalIndex >= rewardedRequestIntervals.Length)
                    {
                        intervalIndex = rewardedRequestIntervals.Length - 1;
                    }

                    while (true) {
                        // Polls once a second while offline; the interval wait begins only after
                        // connectivity returns.
                        while (Application.internetReachability == NetworkReachability.NotReachable) {
                            yield return wf1sec;
                        }

                        yield return new WaitForSeconds(rewardedRequestIntervals[intervalIndex]);
                        MoPubAndroid.RequestRewardedVideo(adUnitId, null, null, null, 99999d, 99999d, null);

                        // Advances the schedule and then holds at the last entry. With intervals
                        // {5, 10, 30}, the first request comes after 5 s, the second after 10 s,
                        // and every further retry after 30 s.
                        intervalIndex++;
                        if (intervalIndex >= rewardedRequestIntervals.Length)
                        {
                            intervalIndex = rewardedRequestIntervals.Length - 1;
                        }
                        // Completes once a load, failure or expiry callback changes the status.
                        // The lambda indexes the dictionary each time it is checked.
                        yield return new WaitUntil(() => rewardedAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.REQUESTING);

                        if (rewardedAdUnitRequestMapping[adUnitId].requestStatus == AdRequestStatus.FILLED) {
                            break;
                        }
                    }
                }
                else if (adRequestData.requestStatus == AdRequestStatus.REQUESTING)
                {
                    Log("Rewarded already requesting");
                }
                else if (adRequestData.requestStatus == AdRequestStatus.FILLED)
                {
                    Log("Rewarded already loaded");
                } 
                // Reached after FILLED or after a log branch. Clearing the handle lets
                // RequestRewardedVideo start a routine again.
                rewardedAdUnitRequestMapping[adUnitId].requestRoutine = null;
            }
            else {
                Log(string.Format("AdUnitId not found : {0}", adUnitId));
            }
        }

        /// <summary>
        /// Same request loop as the rewarded one, driven by interstitialRequestIntervals and the
        /// interstitial callbacks.
        /// </summary>
        private IEnumerator RequestInterstitialRoutine(string adUnitId, int intervalIndex = 0) {

            if (interstitialAdUnitRequestMapping.TryGetValue(adUnitId, out AdRequestData adRequestData))
            {
                if (adRequestData.requestStatus == AdRequestStatus.NONE)
                {
                    interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.REQUESTING;

                    if (intervalIndex >= interstitialRequestIntervals.Length) {
                        intervalIndex = interstitialRequestIntervals.Length - 1;
                    }

                    while (true) {
                        while (Application.internetReachability == NetworkReachability.NotReachable) {
                            yield return wf1sec;
                        }

                        yield return new WaitForSeconds(interstitialRequestIntervals[intervalIndex]);
                        MoPubAndroid.RequestInterstitialAd(adUnitId, string.Empty, string.Empty);

                        intervalIndex++;
                        if (intervalIndex >= interstitialRequestIntervals.Length)
                        {
                            intervalIndex = interstitialRequestIntervals.Length - 1;
                        }
                        yield return new WaitUntil(() => interstitialAdUnitRequestMapping[adUnitId].requestStatus != AdRequestStatus.REQUESTING);

                        if (interstitialAdUnitRequestMapping[adUnitId].requestStatus == AdRequestStatus.FILLED) {
                            break;
                        }
                    }
                }
                else if (adRequestData.requestStatus == AdRequestStatus.REQUESTING)
                {
                    Log("Interstitial already requesting");
                }
                else if (adRequestData.requestStatus == AdRequestStatus.FILLED)
                {
                    Log("Interstitial already loaded");
                }
                interstitialAdUnitRequestMapping[adUnitId].requestRoutine = null;
            }
            else {
                Log(string.Format("AdUnitId not found : {0}", adUnitId));
            }
        }

        #region Callbacks - Ad
        /// <summary>
        /// Only logs; SDK readiness is read through IsSdkInitialized.
        /// </summary>
        void OnSdkInitializedEvent(string adUnitId)
        {
            Log(string.Format("OnSdkInitializedEvent: {0}", adUnitId));
        }

        /// <summary>
        /// Marks a registered banner unit FILLED and reports the fill to analytics; the height is
        /// only logged.
        /// </summary>
        void OnAdLoadedEvent(string adUnitId, float height)
        {
            Log(string.Format("OnAdLoadedEvent: {0} height: {1}", adUnitId, height));
            if (bannerAdUnitRequestMapping.ContainsKey(adUnitId)) {
                bannerAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.FILLED;
                SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_REQ.ToString(), AdRequestStatus.FILLED));
            }
        }
        /// <summary>
        /// Lowercases the SDK message and classifies it. Text containing "no ads for ad unit" or
        /// "no ads found" becomes NO_FILL and anything else ERROR, each with its own analytics
        /// event. The shown flag returns to true in both cases.
        /// </summary>
        void OnAdFailedEvent(string adUnitId, string error)
        {
            Log(string.Format("OnAdFailedEvent {0} load banner {1}", adUnitId, error));
            if (bannerAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                error = error.ToLower();
                if (error.Contains("no ads for ad unit") || error.Contains("no ads found"))
                {
                    bannerAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NO_FILL;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_REQ.ToString(), AdRequestStatus.NO_FILL));
                }
                else
                {
                    bannerAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_REQ.ToString(), AdRequestStatus.ERROR));
                }
            }
            if (bannerAdUnitShownMapping.ContainsKey(adUnitId)) {
                bannerAdUnitShownMapping[adUnitId] = true;
            }
        }
        /// <summary>
        /// Logging only, like the expanded and collapsed handlers below.
        /// </summary>
        void OnAdClickedEvent(string adUnitId)
        {
            Log(string.Format("OnAdClickedEvent: {0}", adUnitId));
        }
        void OnAdExpandedEvent(string adUnitId)
        {
            Log(string.Format("OnAdExpandedEvent: {0}", adUnitId));
        }
        void OnAdCollapsedEvent(string adUnitId)
        {
            Log(string.Format("OnAdCollapsedEvent: {0}", adUnitId));
        }
        #endregion

        #region Callbacks - Interstitial
        /// <summary>
        /// Marks a registered interstitial FILLED, which ends its request coroutine's loop and
        /// makes IsInterstitialReady return true.
        /// </summary>
        void OnInterstitialLoadedEvent(string adUnitId)
        {
            if (interstitialAdUnitRequestMapping.ContainsKey(adUnitId)) { 
                interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.FILLED;
                SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_REQ.ToString(), AdRequestStatus.FILLED));
            }

        }
        /// <summary>
        /// Uses the same message classification as banner failures. Either result ends the
        /// coroutine's current wait and leads to another request after the next interval.
        /// </summary>
        void OnInterstitialFailedEvent(string adUnitId, string error)
        {
            Log(string.Format("OnInterstitialFailedEvent {0} load interstitial {1}", adUnitId, error));
            if (interstitialAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                error = error.ToLower();
                if (error.Contains("no ads for ad unit") || error.Contains("no ads found"))
                {
                    interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NO_FILL;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_REQ.ToString(), AdRequestStatus.NO_FILL));
                }
                else  
                {
                    interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_REQ.ToString(), AdRequestStatus.ERROR));

                }
            }
        }

        /// <summary>
        /// Logging only; listeners are told on dismiss, not on show.
        /// </summary>
        void OnInterstitialShownEvent(string adUnitId)
        {
            Log(string.Format("OnInterstitialShownEvent: {0}", adUnitId));
        }
        void OnInterstitialClickedEvent(string adUnitId)
        {
            Log(string.Format("OnInterstitialClickedEvent: {0}", adUnitId));
        }
        /// <summary>
        /// Sends the close analytic and raises OnInterstitialShowEvent with CLOSE for every
        /// dismiss, whether or not the unit is registered.
        /// </summary>
        void OnInterstitialDismissedEvent(string adUnitId)
        {
            Log(string.Format("OnInterstitialDismissedEvent: {0}", adUnitId));
            SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_SHOW.ToString(), AdResult.CLOSE));
            if (OnInterstitialShowEvent != null)
            {
                OnInterstitialShowEvent(adUnitId, AdResult.CLOSE);
            }
        }
        /// <summary>
        /// An expired ad returns to NONE, so IsInterstitialReady returns false and a new
        /// RequestInterstitialAd call is needed to load again.
        /// </summary>
        void OnInterstitialExpiredEvent(string adUnitId)
        {
            Log(string.Format("OnInterstitialExpiredEvent: {0}", adUnitId));
            if (interstitialAdUnitRequestMapping.ContainsKey(adUnitId)) {
                interstitialAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NONE;
            }
        }
        #endregion

        #region Callbacks - Rewarded
        /// <summary>
        /// Marks the unit FILLED, which ends its request loop; ShowRewardedVideo itself checks the
        /// SDK rather than this status.
        /// </summary>
        void OnRewardedVideoLoadedEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoLoadedEvent: {0}", adUnitId));
            if (rewardedAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.FILLED;
                SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_REQ.ToString(), AdRequestStatus.FILLED));
            }
        }
        /// <summary>
        /// Same NO_FILL or ERROR classification as the other failure callbacks, with rewarded
        /// analytics events.
        /// </summary>
        void OnRewardedVideoFailedEvent(string adUnitId, string error)
        {
            Log(string.Format("OnRewardedVideoFailedEvent {0} load rewarded video {1}", adUnitId, error));
            if (rewardedAdUnitRequestMapping.ContainsKey(adUnitId))
            {
                error = error.ToLower();
                if (error.Contains("no ads for ad unit") || error.Contains("no ads found"))
                {
                    rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NO_FILL;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_REQ.ToString(), AdRequestStatus.NO_FILL));
                }
                else {
                    rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.ERROR;
                    SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_REQ.ToString(), AdRequestStatus.ERROR));
                }
            }
        }
        /// <summary>
        /// Returns the unit to NONE, so a new RequestRewardedVideo call is needed to load again.
        /// </summary>
        void OnRewardedVideoExpiredEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoExpiredEvent: {0}", adUnitId));
            if (rewardedAdUnitRequestMapping.ContainsKey(adUnitId)) {
                rewardedAdUnitRequestMapping[adUnitId].requestStatus = AdRequestStatus.NONE;
            }
        }
        void OnRewardedVideoShownEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoShownEvent: {0}", adUnitId));
        }
        void OnRewardedVideoClickedEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoClickedEvent: {0}", adUnitId));
        }
        /// <summary>
        /// Records ERROR so the close callback reports a failed show; the request status is not
        /// touched.
        /// </summary>
        void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
        {
            Log(string.Format("OnRewardedVideoFailedToPlayEvent {0} play rewarded video {1}", adUnitId, error));
            if (rewardedAdUnitResultMapping.ContainsKey(adUnitId)) {
                rewardedAdUnitResultMapping[adUnitId] = AdResult.ERROR;
            }
        }
        /// <summary>
        /// Records REWARD. Label and amount are only logged, so listeners learn that a reward was
        /// earned but not its size.
        /// </summary>
        void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
        {
            Log(string.Format("OnRewardedVideoReceivedRewardEvent for ad unit id {0} - currency: {1} - amount: {2}", adUnitId, label, amount));
            if (rewardedAdUnitResultMapping.ContainsKey(adUnitId)) {
                rewardedAdUnitResultMapping[adUnitId] = AdResult.REWARD;
            }
        }
        /// <summary>
        /// Reports the collected outcome once, on close. NONE yields CLOSE, meaning no reward and
        /// no play error were recorded. Analytics and the event are both skipped when no listener
        /// is attached, but the result still resets to NONE so the next show starts clean. Example:
        /// a failed play followed by close sends AD_REW_SHOW_ERROR_Mopub and raises the event with
        /// ERROR.
        /// </summary>
        void OnRewardedVideoClosedEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoClosedEvent: {0}", adUnitId));
            if (rewardedAdUnitResultMapping.ContainsKey(adUnitId)) {
                AdResult adResult = rewardedAdUnitResultMapping[adUnitId];
                if (OnRewardedVideoShowEvent != null)
                {
                    if (adResult == AdResult.ERROR)
                    {
                        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW.ToString(), AdResult.ERROR));
                        OnRewardedVideoShowEvent(adUnitId, rewardedShowFrom, AdResult.ERROR);
                    }
                    else if (adResult == AdResult.REWARD)
                    {
                        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW.ToString(), AdResult.REWARD));
                        OnRewardedVideoShowEvent(adUnitId, rewardedShowFrom, AdResult.REWARD);
                    }
                    else {
                        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW.ToString(), AdResult.CLOSE));
                        OnRewardedVideoShowEvent(adUnitId, rewardedShowFrom, AdResult.CLOSE);
                    }
                }
                rewardedAdUnitResultMapping[adUnitId] = AdResult.NONE;
            }
        }
        void OnRewardedVideoLeavingApplicationEvent(string adUnitId)
        {
            Log(string.Format("OnRewardedVideoLeavingApplicationEvent: {0}", adUnitId));
        }

        #endregion

        /// <summary>
        /// Has an empty body, so every Log call in this class produces no output;
        /// SendAnalyticEvent's exception message uses Debug.Log directly instead.
        /// </summary>
        private void Log(string log) {
        }
   }
}
