using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    public class GDPRService : MonoBehaviour
    {
        public delegate void AcceptenceEvent(bool accepted);

        public static event AcceptenceEvent OnConsentChanged;
        public static event AcceptenceEvent OnTermsAcceptanceChanged;
        public static event AcceptenceEvent OnUserCompliancyChanged;
        public static event AcceptenceEvent OnUserBlockChanged;

        public delegate void AnalyticsEvent(string eventString);
        public static event AnalyticsEvent OnAnalyticsEvent;

        public delegate void Callback();
        public static event Callback OnUpdateDone;
        public static event Callback OnDeleteRequest;

        private static GDPRService instance;

        [SerializeField]
        private string privacyPolicyHash;

        [SerializeField]
        private TextAsset termsOfUse;

        [SerializeField]
        private TextAsset privacyPolicy;

        [SerializeField]
        private TextAsset consentInformation;

        private const string COMPLIANT = "GDPR_COMPLAINT";
        private const string TERMS_ACCEPTENCE = "GDPR_TERMS_ACCEPTED";
        private const string TERMS_CONTENT = "GDPR_TERMS_CONTENT";
        private const string TERMS_HASH = "GDPR_HASH_TERMS";
        private const string PRIVACY_CONSENT = "GDPR_PRIVACY_CONSENT";
        private const string PRIVACY_CONTENT = "GDPR_PRIVACY_CONTENT";
        private const string PRIVACY_HASH = "GDPR_HASH_PRVICAY";
        private const string PRIVACY_CONSENT_SENT = "GDPR_PRIVACY_CONSENT_SENT";
        private const string LAST_UPDATE = "GDPR_LASTUPDATE";
        private const string AID = "GDPR_ADID";

        private const string ROOT_URL = "https://gdpr.studio.example";
        private const string API_URL = "https://gdpr.studio.example/v1";

        private string API_KEY;

        private const string COMPLIANCY_URL = "https://gdpr.studio.example/v1?api_key=";
        private const string PRIVACY_URL = "https://gdpr.studio.example/v1/privacy?api_key=";
        private const string TERMS_URL = "https://gdpr.studio.example/v1/terms?api_key=";
        private const string CONSENT_URL = "https://gdpr.studio.example/v1/consent?api_key=";
        private const string INFO_URL = "https://gdpr.studio.example/v1/info?api_key=";

        private int compliancyTimeout;
        private int updateTimeout;
        private int minimumTimeout;

        private bool compliancyCheckFailed;

        private string advertisingId;

        private bool sendingConsent;

        [SerializeField]
        private SimpleDialog dialog;
        [SerializeField]
        private SimpleDialog smallDialog;
        [SerializeField]
        private MultiTabDialog settingsDialog;
        [SerializeField]
        private FormDialog dataRequestDialog;
        [SerializeField]
        private ToggleDialog toggleDialog;

        [SerializeField]
        private RectTransform loadingOverlay;

        [SerializeField]
        private GDPRConfig gdprConfig;

        private bool Loading { set { if (loadingOverlay != null) loadingOverlay.gameObject.SetActive(value); } }

        private static string Event_DialogSettings = "UI_Dialog_Settings";
        private static string Event_DialogDeleteData = "UI_Dialog_DeleteData";
        private static string Event_DialogRequestData = "UI_Dialog_RequestData";
        private static string Event_DialogChangeConsent = "UI_Dialog_ChangeConsent";
        private static string Event_DialogTerms = "UI_Dialog_Terms";
        private static string Event_DialogPolicy = "UI_Dialog_Policy";
        private static string Event_DialogError = "UI_Dialog_Error";
        private static string Event_Update_Policy = "Update_Policy";
        private static string Event_Update_Terms = "Update_Terms";
        private static string Event_Update_Compliancy = "Update_Compliancy";
        private static string Event_Terms_Updated = "Terms_Updated";
        private static string Event_TermsAccepted = "Terms_Accepted";
        private static string Event_Policy_Updated = "Policy_Updated";
        private static string Event_ConsentGiven = "Consent_Given";
        private static string Event_ConsentNotGiven = "Consent_NotGiven";
        private static string Event_ConsentChange_Given = "ConsentChange_Given";
        private static string Event_ConsentChange_NotGiven = "ConsentChange_NotGiven";
        private static string Event_Compliancy_Compliant = "Compliancy_Compliant";
        private static string Event_Compliancy_NotCompliant = "Compliancy_NotCompliant";
        private static string Event_Compliancy_Changed = "Compliancy_Changed";
        private static string Event_ADID_NA = "ADID_NA";
        private static string Event_ADID_Changed = "ADID_Changed";

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        void Awake()
        {
            if (instance == null)
                instance = this;
            else
                Destroy(this);

            API_KEY = gdprConfig.apiKey;
            compliancyTimeout = gdprConfig.compliancyTimeout;
            minimumTimeout = gdprConfig.minimumTimeout;
            updateTimeout = gdprConfig.updateTimeout;
        }

        public static GDPRService GetInstance()
        {
            return instance;
        }

        public void Initialize()
        {
            Reset();

            Loading = false;
            if (settingsDialog != null)
                settingsDialog.Initialize();

            if (PlayerPrefs.GetInt(PRIVACY_CONSENT_SENT, -1) == 0)
            {
                StartCoroutine(SendConsentInfo());
            }

            if (!Application.RequestAdvertisingIdentifierAsync(HandleAdvertisingIdentifierCallback))
            {
                advertisingId = "NA";
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ADID_NA);
                if (PlayerPrefs.GetInt(TERMS_ACCEPTENCE, 0) == 1)
                    OnConsentGiven();
            }

            if (PlayerPrefs.HasKey(COMPLIANT))
            {
                Debug.Log(PlayerPrefs.GetInt(COMPLIANT, 0));
                if (OnUserCompliancyChanged != null) OnUserCompliancyChanged(IsCompliant());
                if (PlayerPrefs.GetInt(COMPLIANT, 0) == 1)
                    ShowDialogsIfNeeded();

                if (GetUTCTimeAsMilliseconds() - Convert.ToInt64(PlayerPrefs.GetString(LAST_UPDATE)) > 7 * 24 * 60 * 60 * 1000) // 1 Week
                {
                    if (PlayerPrefs.GetInt(COMPLIANT) == 0)
                    {
                        OnUserCompliancyChanged += CompliancyChanged;
                        StartCoroutine(CheckIfUserGDPRCompliant());
                    }
                    else
                    {
                        if (OnUserCompliancyChanged != null) OnUserCompliancyChanged(IsCompliant());
                        StartCoroutine(CheckNewVersions(true));
                    }
                }
            }
            else
            {
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(true);
                Loading = true;
                OnUserCompliancyChanged += CompliancyChanged;
                OnUpdateDone += ShowDialogsIfNeeded;
                StartCoroutine(CheckIfUserGDPRCompliant());
            }
        }

        void Reset()
        {
            StopAllCoroutines();
            sendingConsent = false;
            OnUserCompliancyChanged -= CompliancyChanged;
            OnUpdateDone -= ShowDialogsIfNeeded;

            if (dialog != null) dialog.Hide();
            if (smallDialog != null) smallDialog.Hide();
            if (dataRequestDialog != null) dataRequestDialog.Hide();
            if (toggleDialog != null) toggleDialog.Hide();
            if (settingsDialog != null) settingsDialog.Hide();

            Loading = false;
            if (OnUserBlockChanged != null)
                OnUserBlockChanged(false);
        }

        IEnumerator CheckIfUserGDPRCompliant()
        {
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Update_Compliancy);

            UnityWebRequest request = new UnityWebRequest(COMPLIANCY_URL + API_KEY, UnityWebRequest.kHttpVerbGET);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = compliancyTimeout;

            yield return request.Send();
            Debug.Log(request.responseCode);
            Debug.Log(request.error);
            if (request.responseCode == 200 && !request.isNetworkError)
            {
                compliancyCheckFailed = false;
                try
                {
                    Debug.Log(request.downloadHandler.text);
                    GDPRResponse response = JsonUtility.FromJson<GDPRResponse>(request.downloadHandler.text);
                    if (response.status / 100 % 10 == 0)
                    {
                        SetCompliancy(response.data.gdpr_compliant);
                        if (OnUserCompliancyChanged != null)
                            OnUserCompliancyChanged(IsCompliant());
                    }
                    else if (OnUserCompliancyChanged != null) OnUserCompliancyChanged(IsCompliant());
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.ToString());
                    if (OnUserCompliancyChanged != null) OnUserCompliancyChanged(IsCompliant());
                }
            }
            else
            {
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Check_Compliancy", request.responseCode, request.isNetworkError, request.error));
                compliancyCheckFailed = true;
                Debug.Log(request.responseCode);
                Debug.Log("Error occured");
                if (OnUserCompliancyChanged != null)
                    OnUserCompliancyChanged(IsCompliant());
            }
            PlayerPrefs.SetString(LAST_UPDATE, GetUTCTimeAsMilliseconds().ToString());
        }

        IEnumerator CheckNewVersions(bool background = false)
        {
            if (compliancyCheckFailed)
            {
                if (OnUpdateDone != null) OnUpdateDone();
                yield break;
            }

            int timeout;

            if (background)
                timeout = updateTimeout;
            else
                timeout = minimumTimeout;

            Debug.Log("Check new versions");
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Update_Policy);

            UnityWebRequest request = new UnityWebRequest(PRIVACY_URL + API_KEY + "&version=" + PlayerPrefs.GetString(PRIVACY_HASH, privacyPolicyHash), UnityWebRequest.kHttpVerbGET);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = timeout;
            // Request privacy check

            Debug.Log("Check policy");
            yield return request.Send();
            Debug.Log(request.responseCode);
            if (request.responseCode == 200 && !request.isNetworkError)
            {
                try
                {
                    Debug.Log(request.downloadHandler.text);
                    GDPRResponse response = JsonUtility.FromJson<GDPRResponse>(request.downloadHandler.text);
                    if (response.status / 100 % 10 == 0 && response.data.is_modified)
                    {
                        if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Policy_Updated);
                        Debug.Log("Policy updated");
                        // Policy modified
                        PlayerPrefs.SetInt(PRIVACY_CONSENT, -1);
                        PlayerPrefs.SetString(PRIVACY_HASH, response.data.hash);
                        PlayerPrefs.SetString(PRIVACY_CONTENT, response.data.content);
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.ToString());
                }
            }
            else
            {
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Check_Policy", request.responseCode, request.isNetworkError, request.error));
                if (OnUpdateDone != null) OnUpdateDone();
                yield break;
            }

            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Update_Terms);

            // Request terms check
            request = new UnityWebRequest(TERMS_URL + API_KEY + "&version=" + PlayerPrefs.GetString(TERMS_HASH), UnityWebRequest.kHttpVerbGET);
            GDPRResponse termsResponse = null;
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = timeout;
            Debug.Log("Check terms");
            yield return request.Send();
            if (request.responseCode == 200 && !request.isNetworkError)
            {
                try
                {
                    Debug.Log(request.downloadHandler.text);
                    termsResponse = JsonUtility.FromJson<GDPRResponse>(request.downloadHandler.text);
                    if (termsResponse.status / 100 % 10 == 0 && termsResponse.data.is_modified)
                    {
                        if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Terms_Updated);
                        Debug.Log("Terms updated");
                        PlayerPrefs.SetInt(TERMS_ACCEPTENCE, 0);
                        if (OnTermsAcceptanceChanged != null)
                            OnTermsAcceptanceChanged(false);
                        PlayerPrefs.SetString(TERMS_HASH, termsResponse.data.hash);
                        PlayerPrefs.SetString(TERMS_CONTENT, termsResponse.data.content);
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.ToString());
                }
            }
            else
            {
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Check_Terms", request.responseCode, request.isNetworkError, request.error));
                if (OnUpdateDone != null) OnUpdateDone();
                yield break;
            }

            PlayerPrefs.SetString(LAST_UPDATE, GetUTCTimeAsMilliseconds().ToString());
            if (OnUpdateDone != null) OnUpdateDone();
        }

        public void ShowDialogsIfNeeded()
        {
            OnUpdateDone -= ShowDialogsIfNeeded;
            if (OnUserBlockChanged != null)
                OnUserBlockChanged(true);

            if (PlayerPrefs.GetInt(TERMS_ACCEPTENCE, 0) == 0)
            {
                ShowTermsDialog();
            }
            else if (PlayerPrefs.GetInt(PRIVACY_CONSENT, -1) == -1)
            {
                ShowConsentDialog();
            }
            else
            {
                Debug.Log("No need to show dialogs");
                if (OnConsentChanged != null)
                    OnConsentChanged(IsConsentGiven());
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(false);
            }
            Loading = false;
        }

        void ShowConsentDialog()
        {
            if ("NA".Equals(advertisingId))
            {
                OnConsentGiven();
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(false);
                return;
            }

            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogPolicy);

            dialog.SetPositiveTitle("Accept");
            dialog.SetNegativeTitle("Deny");
            dialog.SetTitle("Privacy Policy");
            dialog.SetContent(GetPrivacyContent());
            dialog.SetCancelable(false);
            dialog.ActivateNegativeButton(true);
            dialog.AddOnPositiveListener(OnConsentGiven);
            dialog.AddOnPositiveListener(delegate () { if (OnUserBlockChanged != null) OnUserBlockChanged(false); });
            dialog.AddOnNegativeListener(delegate () { OnConsentNotGiven(); if (OnUserBlockChanged != null) OnUserBlockChanged(false); });
            dialog.Show();
        }

        void ShowTermsDialog()
        {
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogTerms);

            dialog.SetPositiveTitle("Accept");
            dialog.SetNegativeTitle("Deny");
            dialog.SetTitle("Terms Of Use");
            dialog.SetContent(GetTermsContent());
            dialog.SetCancelable(false);
            dialog.AddOnPositiveListener(OnTermsAccepted);
            dialog.Show();
        }

        void OnTermsAccepted()
        {
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_TermsAccepted);

            PlayerPrefs.SetInt(TERMS_ACCEPTENCE, 1);
            if (OnTermsAcceptanceChanged != null)
                OnTermsAcceptanceChanged(true);
            if (PlayerPrefs.GetInt(PRIVACY_CONSENT, -1) == -1)
                ShowConsentDialog();
            else
            {
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(false);
            }
        }

        void OnConsentGiven()
        {
            SetConsent(true);
        }

        void OnConsentNotGiven()
        {
            SetConsent(false);
        }

        IEnumerator SendConsentInfo()
        {
            if (sendingConsent) yield break;
            Debug.Log("sending consent info");
            sendingConsent = true;
            UnityWebRequest request = new UnityWebRequest(CONSENT_URL + API_KEY, UnityWebRequest.kHttpVerbPOST);


            string platform = Application.platform.ToString();
#if UNITY_ANDROID
			platform = RuntimePlatform.Android.ToString();
#endif
#if UNITY_IOS
			platform = RuntimePlatform.IPhonePlayer.ToString();
#endif

            if (advertisingId == null)
                yield return new WaitUntil(() => advertisingId != null);

            if (advertisingId.Equals("NA"))
            {
                PlayerPrefs.SetInt(PRIVACY_CONSENT, 1);
                PlayerPrefs.SetInt(PRIVACY_CONSENT_SENT, 1);
                sendingConsent = false;
                yield break;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
                yield return new WaitUntil(() => Application.internetReachability != NetworkReachability.NotReachable);
            string activities = string.Empty;
            if (IsConsentGiven())
                activities = "all";
            GDPRRequest requestData = new GDPRRequest(advertisingId, platform, PlayerPrefs.GetString(PRIVACY_HASH, privacyPolicyHash), string.Empty, activities);
            Debug.Log(JsonUtility.ToJson(requestData));

            byte[] dataBytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(requestData));
            request.uploadHandler = new UploadHandlerRaw(dataBytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = updateTimeout;

            yield return request.Send();

            if (request.responseCode == 200)
            {
                PlayerPrefs.SetInt(PRIVACY_CONSENT_SENT, 1);
            }
            else if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Compliancy", request.responseCode, request.isNetworkError, request.error));
            sendingConsent = false;
        }

        IEnumerator SendInfoRequest(string email)
        {
            Loading = true;
            email = email.Trim();
            Debug.Log(email);
            if (email == null || email.Equals(string.Empty))
            {
                ShowErrorDialog();
                Loading = false;
                yield break;
            }

            UnityWebRequest request = new UnityWebRequest(INFO_URL + API_KEY, UnityWebRequest.kHttpVerbPOST);

            if (advertisingId == null)
                yield return new WaitUntil(() => advertisingId != null);

            string platform = Application.platform.ToString();
#if UNITY_ANDROID
			platform = RuntimePlatform.Android.ToString();
#endif
#if UNITY_IOS
			platform = RuntimePlatform.IPhonePlayer.ToString();
#endif

            GDPRRequest requestData = new GDPRRequest(advertisingId, platform, PlayerPrefs.GetString(PRIVACY_HASH, privacyPolicyHash), email, null);
            byte[] dataBytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(requestData));
            request.uploadHandler = new UploadHandlerRaw(dataBytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = updateTimeout;

            yield return request.Send();

            if (request.responseCode != 200 || request.isNetworkError)
            {
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Compliancy", request.responseCode, request.isNetworkError, request.error));
                Debug.Log(request.downloadHandler.text);
                ShowErrorDialog();
            }

            Loading = false;
        }

        IEnumerator SendDeleteInfoRequest(string email)
        {
            Loading = true;
            email = email.Trim();
            if (email == null || email.Equals(string.Empty))
            {
                ShowErrorDialog();
                Loading = false;
                yield break;
            }

            UnityWebRequest request = new UnityWebRequest(INFO_URL + API_KEY, UnityWebRequest.kHttpVerbDELETE);

            if (advertisingId == null)
                yield return new WaitUntil(() => advertisingId != null);

            string platform = Application.platform.ToString();
#if UNITY_ANDROID
			platform = RuntimePlatform.Android.ToString();
#endif
#if UNITY_IOS
			platform = RuntimePlatform.IPhonePlayer.ToString();
#endif

            GDPRRequest requestData = new GDPRRequest(advertisingId, platform, PlayerPrefs.GetString(PRIVACY_HASH, privacyPolicyHash), email, null);
            byte[] dataBytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(requestData));
            request.uploadHandler = new UploadHandlerRaw(dataBytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = updateTimeout;

            yield return request.Send();

            if (request.responseCode == 200 && !request.isNetworkError)
            {
                if (OnDeleteRequest != null) OnDeleteRequest();
            }
            else
            {
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(GetNetworkErrorEventString("Compliancy", request.responseCode, request.isNetworkError, request.error));
                Debug.Log(request.downloadHandler.text);
                ShowErrorDialog();
            }

            Loading = false;
        }

        void CompliancyChanged(bool compliant)
        {
            OnUserCompliancyChanged -= CompliancyChanged;
            if (compliant)
            {
                StartCoroutine(CheckNewVersions(false));
            }
            else
            {
                OnUpdateDone -= ShowDialogsIfNeeded;
                Loading = false;
                if (OnUserBlockChanged != null)
                    OnUserBlockChanged(false);
            }

        }

        public void ShowSettings()
        {
            if (settingsDialog == null)
                return;

            OnUpdateDone += OpenSettings;
            if (OnUserBlockChanged != null)
                OnUserBlockChanged(true);
            Loading = true;
            StartCoroutine(CheckNewVersions(false));
        }

        void OpenSettings()
        {
            OnUpdateDone -= OpenSettings;
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogSettings);

            settingsDialog.SetTitle("Example Studio");
            settingsDialog.SetContent(0, GetPrivacyContent());
            settingsDialog.SetContent(1, GetTermsContent());
            settingsDialog.SetTabTitle(0, "Privacy Policy");
            settingsDialog.SetTabTitle(1, "Terms of Use");
            settingsDialog.SetPositiveTitle("Request My Data");
            settingsDialog.SetNegativeTitle("Delete My Data");
            settingsDialog.SetNeutralTitle("Change Consent Status");
            settingsDialog.AddOnPositiveListener(RequestData);
            settingsDialog.AddOnNegativeListener(DeleteData);
            settingsDialog.AddOnNeutralListener(ChangeConsent);
            settingsDialog.AddOnCloseListener(delegate () { if (OnUserBlockChanged != null) OnUserBlockChanged(false); });
            settingsDialog.SetCancelable(false);
            settingsDialog.SetAutoHide(false);
            settingsDialog.ActivateNegativeButton(true);
            if ("NA".Equals(advertisingId) || !IsCompliant())
                settingsDialog.ActivateNeutralButton(false);
            settingsDialog.Show();
            Loading = false;
        }

        void RequestData()
        {
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogRequestData);

            dataRequestDialog.Clear();
            dataRequestDialog.SetTitle("Request My Data");
            dataRequestDialog.SetPositiveTitle("Send");
            dataRequestDialog.SetNegativeTitle("Cancel");
            dataRequestDialog.SetContent("Please enter your email address below to view your data. We will send your data to this email address as soon as possible.");
            dataRequestDialog.SetCancelable(true);
            dataRequestDialog.ActivateNegativeButton(true);
            dataRequestDialog.AddOnPositiveListener(delegate () { StartCoroutine(SendInfoRequest(dataRequestDialog.GetData())); });
            dataRequestDialog.Show();
        }

        void DeleteData()
        {
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogDeleteData);

            dataRequestDialog.Clear();
            dataRequestDialog.SetTitle("Delete My Data");
            dataRequestDialog.SetPositiveTitle("Cancel");
            dataRequestDialog.SetNegativeTitle("Delete");
            dataRequestDialog.SetContent("Once you delete your data you will lose all progress and will no longer be able to continue your current game.\n\nPlease enter your email address below so that we can inform you once all your data is deleted.\n\n<b>Are you sure you want to delete your data?</b>");
            dataRequestDialog.SetCancelable(true);
            dataRequestDialog.ActivateNegativeButton(true);
            dataRequestDialog.AddOnNegativeListener(delegate () { StartCoroutine(SendDeleteInfoRequest(dataRequestDialog.GetData())); });
            dataRequestDialog.Show();
        }

        void ChangeConsent()
        {
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogChangeConsent);

            toggleDialog.SetTitle("Change Consent Status");
            toggleDialog.SetPositiveTitle("Close");
            toggleDialog.SetContent(GetConsentInformationContent());
            toggleDialog.SetCancelable(false);
            toggleDialog.ActivateToggle(true);
            toggleDialog.SetToggle(IsConsentGiven());
            toggleDialog.ActivateNegativeButton(false);
            toggleDialog.AddOnPositiveListener(delegate () { SetConsent(toggleDialog.GetToggle()); });
            toggleDialog.Show();
        }

        void ShowErrorDialog()
        {
            if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_DialogError);

            smallDialog.SetTitle("Something Went Wrong");
            smallDialog.SetContent("We couldn't handle your request. Please check the information you provided and your connection. Then try again.");
            smallDialog.SetPositiveTitle("Close");
            smallDialog.ActivateNegativeButton(false);
            smallDialog.SetCancelable(true);
            smallDialog.Show();
        }

        public string GetPrivacyContent()
        {
            if (PlayerPrefs.HasKey(PRIVACY_CONTENT))
                return PlayerPrefs.GetString(PRIVACY_CONTENT);
            if (privacyPolicy != null)
                return privacyPolicy.text;
            return "";
        }

        public string GetTermsContent()
        {
            if (PlayerPrefs.HasKey(TERMS_CONTENT))
                return PlayerPrefs.GetString(TERMS_CONTENT);
            if (termsOfUse != null)
                return termsOfUse.text;
            return "";
        }

        public string GetConsentInformationContent()
        {
            if (consentInformation != null)
                return consentInformation.text;
            return "";
        }

        string GetNetworkErrorEventString(string context, long code, bool isError, string error)
        {
            return string.Format("Context: {0} - ResponseCode: {1} - IsError: {2} - Error: {3}", context, code, isError, error);
        }

        public bool IsConsentGiven()
        {
            if (PlayerPrefs.HasKey(PRIVACY_CONSENT))
                return PlayerPrefs.GetInt(PRIVACY_CONSENT) == 1;
            else
                return false;
        }

        public bool IsCompliant()
        {
            if (PlayerPrefs.HasKey(COMPLIANT))
                return PlayerPrefs.GetInt(COMPLIANT) == 1;
            else
                return false;
        }

        void SetConsent(bool given)
        {
            if (PlayerPrefs.HasKey(PRIVACY_CONSENT))
                if (PlayerPrefs.GetInt(PRIVACY_CONSENT) == (given ? 1 : 0)) return;

            if (given)
            {
                if (PlayerPrefs.HasKey(PRIVACY_CONSENT))
                {
                    if (PlayerPrefs.GetInt(PRIVACY_CONSENT) != 1)
                    {
                        if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ConsentChange_Given);
                    }
                }
                else if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ConsentGiven);
                PlayerPrefs.SetInt(PRIVACY_CONSENT, 1);
            }

            else
            {
                if (PlayerPrefs.HasKey(PRIVACY_CONSENT))
                {
                    if (PlayerPrefs.GetInt(PRIVACY_CONSENT) != 0)
                    {
                        if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ConsentChange_NotGiven);
                    }
                }
                else if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ConsentNotGiven);
                PlayerPrefs.SetInt(PRIVACY_CONSENT, 0);
            }
            PlayerPrefs.SetInt(PRIVACY_CONSENT_SENT, 0);
            StartCoroutine(SendConsentInfo());
            Debug.Log("consent changed to: " + given);
            if (OnConsentChanged != null) OnConsentChanged(given);
        }

        void SetCompliancy(bool status)
        {
            if (PlayerPrefs.HasKey(COMPLIANT))
            {
                if (PlayerPrefs.GetInt(COMPLIANT) == (status ? 1 : 0)) return;
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Compliancy_Changed);
            }

            if (status)
            {
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Compliancy_Compliant);
                PlayerPrefs.SetInt(COMPLIANT, 1);
            }
            else
            {
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_Compliancy_NotCompliant);
                PlayerPrefs.SetInt(COMPLIANT, 0);
            }
        }

        long GetUTCTimeAsMilliseconds()
        {
            return (long)DateTime.Now.ToUniversalTime().Subtract(UnixEpoch).TotalMilliseconds;
        }

        void HandleAdvertisingIdentifierCallback(string advertisingID, bool trackingEnabled, string errorMsg)
        {
            advertisingId = advertisingID;
            if (advertisingId == null)
            {
                advertisingId = "NA";
                if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ADID_NA);
                OnConsentGiven();
            }
            // Check if advertising id is changed since last use
            else if (PlayerPrefs.HasKey(AID))
            {
                if (!PlayerPrefs.GetString(AID).Equals(advertisingId))
                {
                    Debug.Log("id changed");
                    if (OnAnalyticsEvent != null) OnAnalyticsEvent(Event_ADID_Changed);
                    PlayerPrefs.SetInt(PRIVACY_CONSENT, -1);
                    if (OnConsentChanged != null)
                        OnConsentChanged(false);
                }
            }
            PlayerPrefs.SetString(AID, advertisingId);
        }
    }
}
