/*
 * Turns an encrypted settings string into ad request wait intervals. Assigning EncryptedString
 * decrypts it with AES, parses the JSON into RemoteSettingsData, and copies the interstitial and
 * rewarded intervals into the TransportLayer instance's ad parameters config. If decryption or
 * parsing throws, the previous data stays and is replaced with defaults only when none exists yet.
 */
using UnityEngine;

using DalraVo.Security;

namespace DalraVo.TransportLayer
{
    [System.Serializable]
    public class RemoteSettingsData
    {
        public AdManagerRemoteData adManager = new AdManagerRemoteData();
    }

    [System.Serializable]
    public class AdManagerRemoteData
    {
        /// <summary>
        /// Both arrays default to a single 30, which a freshly constructed RemoteSettingsData
        /// carries until a string parses.
        /// </summary>
        public int[] interstitialRequestWaitIntervals = new int[] { 30 };
        public int[] rewardedRequestWaitIntervals = new int[] { 30 };

        public AdManagerRemoteData(int[] interstitialRequestWaitIntervals, int[] rewardedRequestWaitIntervals)
        {
            this.interstitialRequestWaitIntervals = interstitialRequestWaitIntervals;
            this.rewardedRequestWaitIntervals = rewardedRequestWaitIntervals;
        }

        public AdManagerRemoteData()
        {
        }
    }

    public class RemoteSettingsManager
    {
        public RemoteSettingsData RemoteSettingsData;
        private readonly string securityKey = "YOUR_REMOTE_SETTINGS_SECURITY_KEY";

        public string EncryptedString
        {
            set
            {
                string plainTextJson = string.Empty;

                try
                {
                    plainTextJson = DalraVoSecurity.DecryptStringAES(value, securityKey);
                }
                catch (System.Exception e)
                {
                    if (RemoteSettingsData == null)
                    {
                        RemoteSettingsData = new RemoteSettingsData();
                    }
                    // Both failure paths return before LoadVariables, so the ad config keeps its
                    // current intervals.
                    return;
                }

                try
                {
                    RemoteSettingsData = JsonUtility.FromJson<RemoteSettingsData>(plainTextJson);
                }
                catch (System.Exception e)
                {
                    if (RemoteSettingsData == null)
                    {
                        RemoteSettingsData = new RemoteSettingsData();
                    }
                    return;
                }

                LoadVariables();
            }
        }

        /// <summary>
        /// Needs TransportLayer.Instance and RemoteSettingsData to be set; the arrays are assigned
        /// by reference, so the config and this data share the same array objects.
        /// </summary>
        public void LoadVariables()
        {
            TransportLayer.Instance.AdManagerParametersConfig.interstitialRequestWaitIntervals = RemoteSettingsData.adManager.interstitialRequestWaitIntervals;
            TransportLayer.Instance.AdManagerParametersConfig.rewardedRequestWaitIntervals = RemoteSettingsData.adManager.rewardedRequestWaitIntervals;
        }
    }
}
