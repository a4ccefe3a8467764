using System;

using UnityEngine;

using DalraVo.GDPRService;
using DalraVo.TransportLayer.Production;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// ScriptOrder attribute forces the TransportLayer to be executed before anything other scripts.
    /// The execution priority helps to sear side effects in Awake and Start methods.
    /// </summary>
    [ScriptOrder(-1000)]
    public class TransportLayer : MonoBehaviour
    {
        #region Private Variables
        private static TransportLayer instance;

        private bool autorotateToPortrait;
        private bool autorotateToPortraitUpsideDown;
        private bool autorotateToLandscapeLeft;
        private bool autorotateToLandscapeRight;
        private ScreenOrientation screenOrientation;
        #endregion

        #region Public Variables
        public static AdManager AdManager = new AdManager();
        public static AnalyticManager AnalyticManager = new AnalyticManager();
        public static CrossPromotionManager CrossPromotionManager = new CrossPromotionManager();
        public static NotificationManager NotificationManager = new NotificationManager();
        public static AppTrackingManager AppTrackingManager = new AppTrackingManager();
        public static SocialPlatformManager SocialPlatformManager = new SocialPlatformManager();
        public static ShareMediaManager ShareMediaManager = new ShareMediaManager();
        public static NativeStore NativeStore = new NativeStore();
        public static RemoteSettingsManager RemoteSettingsManager = new RemoteSettingsManager();
        public static IAPStoreManager IAPStoreManager = new IAPStoreManager();
        public static event Action AppStoreClosedEvent;

        public static RatingSystem RatingSystem;

        /// <summary>
        /// Gets the singleton instance for TransportLayer.
        /// </summary>
        public static TransportLayer Instance
        {
            get { return instance; }
        }

        public IAPServerValidatorSettings IAPServerValidatorSettings;
        public IAPStoreCatalog IAPStoreCatalog;

        public MoPubAdManagerConfig AndroidMoPubAdManagerConfig;
        public MoPubAdManagerConfig IOSMoPubAdManagerConfig;
        public static MoPubAdManagerConfig MoPubAdManagerConfig;

        public UnityAdsManagerConfig AndroidUnityAdsManagerConfig;
        public UnityAdsManagerConfig IOSUnityAdsManagerConfig;
        public static UnityAdsManagerConfig UnityAdsManagerConfig;

        public AdManagerParametersConfig AdManagerParametersConfig;
        public CrossPromotionConfig CrossPromotionConfig;
        public NotificationManagerConfig NotificationManagerConfig;
        public AppTrackingManagerConfig AppTrackingManagerConfig;
        public RemoteSettingsConfig RemoteSettingsConfig;
        public RatingSystemConfig RatingSystemConfig;

        public GameObject coroutineRunnerPrefab;

        public GameObject GDPRObject;
        #endregion

        #region Private Methods

        private void Awake()
        {
            if (Instance == null)
            {
                instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
                return;
            }

            gameObject.name = "TransportLayer";

            // Switch the config files with the regard with the platform type.
            #if UNITY_ANDROID
            MoPubAdManagerConfig = AndroidMoPubAdManagerConfig;
            UnityAdsManagerConfig = AndroidUnityAdsManagerConfig;
            #endif
            #if UNITY_IOS
            MoPubAdManagerConfig = IOSMoPubAdManagerConfig;
            UnityAdsManagerConfig = IOSUnityAdsManagerConfig;
            #endif

            // Load the settings we stored on the server or on device. If it is missing, it loads default values.
            if (!RemoteSettings.HasKey(RemoteSettingsConfig.remoteSettingsKey) || string.IsNullOrEmpty(RemoteSettings.GetString(RemoteSettingsConfig.remoteSettingsKey)))
            {
                RemoteSettingsManager.EncryptedString = RemoteSettingsConfig.defaultSettings;
            }
            else
            {
                RemoteSettingsManager.EncryptedString = RemoteSettings.GetString(RemoteSettingsConfig.remoteSettingsKey);
            }

            RatingSystem = new RatingSystem(this.RatingSystemConfig);

            RemoteSettings.Updated += RemoteSettings_Updated;

            // Remember the screen rotation settings to restore them after the native rating page.
            autorotateToPortrait = UnityEngine.Screen.autorotateToPortrait;
            autorotateToPortraitUpsideDown = UnityEngine.Screen.autorotateToPortraitUpsideDown;
            autorotateToLandscapeLeft = UnityEngine.Screen.autorotateToLandscapeLeft;
            autorotateToLandscapeRight = UnityEngine.Screen.autorotateToLandscapeRight;
            screenOrientation = UnityEngine.Screen.orientation;

            // Client events.
            GDPRService.GDPRService.OnConsentChanged += new GDPRService.GDPRService.AcceptenceEvent(this.GDPRService_OnConsentChanged);
            GDPRService.GDPRService.OnUserCompliancyChanged += new GDPRService.GDPRService.AcceptenceEvent(this.GDPRService_OnUserCompliancyChanged);
            NotificationManager.OnInitialized += new Action(this.NotificationManager_OnInitialized);
        }

        private void Start()
        {
            // Managers needs to be initialized wherever TransportLayer started.
            // Those managers needs to be initialized as soon as possible while you
            // don't need them immediately after TransportLayer is started.
            AdManager.InitializeMoPub(Instantiate(coroutineRunnerPrefab, transform).GetComponent<CoroutineRunner>(), MoPubAdManagerConfig);
            AdManager.InitializeUnityAds(Instantiate(coroutineRunnerPrefab, transform).GetComponent<CoroutineRunner>(), UnityAdsManagerConfig);
            AdManager.SetInterstitialParameters(AdManagerParametersConfig.interstitialRequestWaitIntervals);
            AdManager.SetRewardedVideoParameters(AdManagerParametersConfig.rewardedRequestWaitIntervals);

            CrossPromotionManager.Initialize(Instantiate(coroutineRunnerPrefab, transform).GetComponent<CoroutineRunner>(), CrossPromotionConfig);

            SocialPlatformManager.Initialize(false);

            IAPStoreManager.Initialize(
                Instantiate(coroutineRunnerPrefab, transform).GetComponent<CoroutineRunner>(),
                IAPServerValidatorSettings,
                IAPStoreCatalog);


            if (GDPRService.GDPRService.GetInstance() != null)
            {
                GDPRService.GDPRService.GetInstance().Initialize();
            }

            NotificationManager.SetRequiresUserPrivacyConsent(true);

            if (SocialPlatformManager.IsLoggedin)
            {
                SocialPlatformManager.Authenticate();
            }

            SessionCounter.OnSessionCountChanged += OnSessionChanged;

            // Increase session count by 1.
            SessionCounter.SessionCount++;
            SessionCounter.DayCountCalculation();
        }

        public void InitializeNotificationManager()
        {
            NotificationManager.Initialize(NotificationManagerConfig);
        }

        #region Client Events Methods
        /// <summary>
        /// Runs when the session count changes.
        /// Requests cross promotion ad.
        /// </summary>
        private void OnSessionChanged()
        {
            CrossPromotionManager.RequestAd(SessionCounter.SessionCount);
            AdManager.Restart();
            RemoteSettings.ForceUpdate();

            if (GDPRService.GDPRService.GetInstance() != null)
            {
                GDPRService.GDPRService.GetInstance().Initialize();
            }
        }

        /// <summary>
        /// Loads on server settings.
        /// </summary>
        private void RemoteSettings_Updated()
        {
            RemoteSettingsManager.EncryptedString = RemoteSettings.GetString(RemoteSettingsConfig.remoteSettingsKey);

            AdManager.SetInterstitialParameters(AdManagerParametersConfig.interstitialRequestWaitIntervals);
            AdManager.SetRewardedVideoParameters(AdManagerParametersConfig.rewardedRequestWaitIntervals);
        }

        private void OnApplicationPause(bool paused)
        {
            SocialPlatformManager.OnApplicationPause(paused);
            SessionCounter.Instance.OnApplicationPause(paused);
            AnalyticManager.OnApplicationPause(paused);
        }

        private void AppStoreClosed()
        {
            if (AppStoreClosedEvent != null)
            {
                AppStoreClosedEvent();
            }

            // Handle possible screen orientation problem on iOS rating method.
            // The last portrait value before the native rating page should be set.
            UnityEngine.Screen.autorotateToPortrait = autorotateToPortrait;
            UnityEngine.Screen.autorotateToPortraitUpsideDown = autorotateToPortraitUpsideDown;
            UnityEngine.Screen.autorotateToLandscapeLeft = autorotateToLandscapeLeft;
            UnityEngine.Screen.autorotateToLandscapeRight = autorotateToLandscapeRight;
        }

        /// <summary>
        /// Occurs when the player gives GDPR consent.
        /// </summary>
        /// <param name="accepted">True when player accepts the consent.</param>
        private void GDPRService_OnConsentChanged(bool accepted)
        {
            #if CG_GDPRS_INT
            Debug.Log("GDPRService_OnConsentChanged");
            #endif

            if (NotificationManager.IsInitialized())
            {
                NotificationManager.UserDidProvideConsent(accepted);
            }

            if (accepted == true)
            {
                if (AnalyticManager.IsInitialized() == false)
                {
                    AnalyticManager.Initialize();
                }

                AnalyticManager.EnableAnalytics();

                if (AppTrackingManager.IsInitialized() == false)
                {
                    AppTrackingManager.Initialize(AppTrackingManagerConfig);
                }

                AppTrackingManager.StopTracking(false);
            }
            else
            {
                //Destroy all Analytic Data
                AnalyticManager.DisableAnalytics();

                AppTrackingManager.StopTracking(true);
            }
        }

        /// <summary>
        /// Occurs when the compliancy of the user changed.
        /// </summary>
        /// <param name="isCompliant">Is user compliant</param>
        private void GDPRService_OnUserCompliancyChanged(bool isCompliant)
        {
            #if CG_GDPRS_INT
            Debug.Log("GDPRService_OnUserCompliancyChanged");
            #endif

            if (isCompliant == false)
            {
                if (NotificationManager.IsInitialized())
                {
                    NotificationManager.UserDidProvideConsent(true);
                }

                if (AnalyticManager.IsInitialized() == false)
                {
                    AnalyticManager.Initialize();
                }

                AnalyticManager.EnableAnalytics();

                if (AppTrackingManager.IsInitialized() == false)
                {
                    AppTrackingManager.Initialize(AppTrackingManagerConfig);
                }

                AppTrackingManager.StopTracking(false);
            }
        }

        /// <summary>
        /// Handles to proper GDPR consent provision when NotificationManager initialization completed.
        /// </summary>
        private void NotificationManager_OnInitialized()
        {
            if (GDPRService.GDPRService.GetInstance().IsCompliant() == false)
            {
                NotificationManager.UserDidProvideConsent(true);
            }
            else
            {
                NotificationManager.UserDidProvideConsent(GDPRService.GDPRService.GetInstance().IsConsentGiven());
            }
        }

        #endregion

        #endregion
    }
}
