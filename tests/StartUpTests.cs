/*
 * Exercises what happens when the game starts and restarts: remote settings for ad waits, session
 * and day counting, notification consent, kept purchases and social sign-in. Each test drives a
 * Player, whose Start resets every static of the project and rebuilds the scene while files under
 * the persistent data path survive, so a second Start acts as a relaunch on the same device. Tests
 * pass gdpr: false unless they need the consent dialogs and a server.
 */
using System;
using System.IO;
using System.Reflection;
using DalraVo.Security;
using DalraVo.TransportLayer;
using DalraVo.TransportLayer.Production;
using UnityEngine;
using Xunit;

namespace TransportLayerTests
{
    public class StartUpTests
    {
        /// <summary>
        /// Builds the string a remote settings entry carries: the same intervals for both interval
        /// arrays, serialized to JSON and encrypted with the given key.
        /// </summary>
        private static string Settings(int[] intervals, string key = "YOUR_REMOTE_SETTINGS_SECURITY_KEY")
        {
            return DalraVoSecurity.EncryptStringAES(JsonUtility.ToJson(new RemoteSettingsData { adManager = new AdManagerRemoteData(intervals, intervals) }), key);
        }

        private static int[] MoPubInterstitialIntervals()
        {
            // Reads the private interval array from the MoPub manager instance by reflection, to
            // show whether remote settings reached the ad manager itself and not only the config.
            return (int[])typeof(MoPubAdManager).GetField("interstitialRequestIntervals", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AdManager.MoPubAdManager);
        }

        [Fact]
        public void RemoteSettingsReplaceTheAdWaitsAtStartAndOnUpdate()
        {
            using (Player player = new Player().Start(gdpr: false))
            {
                Assert.Equal(new[] { 0, 5, 30 }, player.Layer.AdManagerParametersConfig.interstitialRequestWaitIntervals);
                Assert.Equal(new[] { 0, 5, 30 }, MoPubInterstitialIntervals());

                // The file is written inside the persistent data path, so Player deletes it with
                // that folder on Dispose.
                RemoteSettings.file = Path.Combine(Application.persistentDataPath, "remote.json");
                File.WriteAllText(RemoteSettings.file, "{\"transport_layer_settings\": \"" + Settings(new[] { 2, 4 }) + "\"}");
                RemoteSettings.ForceUpdate();

                Assert.Equal(new[] { 2, 4 }, player.Layer.AdManagerParametersConfig.rewardedRequestWaitIntervals);
                Assert.Equal(new[] { 2, 4 }, MoPubInterstitialIntervals());

                // Start resets RemoteSettings.file with the other statics, so it is set again in
                // configure; that runs before the layer is activated, so the saved settings are
                // read at start.
                player.Start(gdpr: false, configure: layer => RemoteSettings.file = Path.Combine(Application.persistentDataPath, "remote.json"));
                Assert.Equal(new[] { 2, 4 }, MoPubInterstitialIntervals());
            }
        }

        [Theory]
        [InlineData("another key")]
        [InlineData(null)]
        public void SettingsThatDoNotDecryptLeaveTheDefaults(string key)
        {
            // With a null key the entry is plain text that cannot be decrypted at all; otherwise
            // it is encrypted with a key other than the default one.
            string settings = key == null ? "not encrypted at all" : Settings(new[] { 2, 4 }, key);
            using (Player player = new Player().Start(gdpr: false, configure: layer => layer.RemoteSettingsConfig.defaultSettings = settings))
            {
                Assert.Equal(new[] { 30 }, player.Layer.AdManagerParametersConfig.interstitialRequestWaitIntervals);
                Assert.Equal(new[] { 30 }, MoPubInterstitialIntervals());
            }
        }

        [Fact]
        public void EachStartAndLongReturnCountsASession()
        {
            using (Player player = new Player().Start(gdpr: false))
            {
                Assert.Equal(1, SessionCounter.SessionCount);
                // A pause and immediate resume must not count as a new session.
                StandInHost.Pause(true);
                StandInHost.Pause(false);
                Assert.Equal(1, SessionCounter.SessionCount);

                StandInHost.Pause(true);
                FieldInfo pauseTime = typeof(SessionCounter).GetField("pauseTime", BindingFlags.Instance | BindingFlags.NonPublic);
                // Moving the pause start back 61 seconds makes the resume a long return without
                // waiting in real time.
                pauseTime.SetValue(SessionCounter.Instance, DateTime.Now.AddSeconds(-61));
                StandInHost.Pause(false);
                Assert.Equal(2, SessionCounter.SessionCount);
                Assert.Contains("CrossPromotion: RequestAd for session 2", player.Output);
                // Count reads the whole captured output, so the two updates are the one at start
                // and the one on the new session.
                Assert.Equal(2, player.Count("RemoteSettings: updated"));

                player.Start(gdpr: false);
                Assert.Equal(3, SessionCounter.SessionCount);
                Assert.Contains("CrossPromotion: RequestAd for session 3", player.Output);
            }
        }

        [Fact]
        public void DayCountGrowsOnlyOnALaterDay()
        {
            using (Player player = new Player().Start(gdpr: false))
            {
                Assert.Equal(0, SessionCounter.ConsecutiveDayCount);
                player.Start(gdpr: false);
                Assert.Equal(0, SessionCounter.ConsecutiveDayCount);

                // Putting the last session one day back makes the next start fall on a later day;
                // the second Start on the same day left the count at 0.
                SessionCounter.LastSessionDate = DateTime.UtcNow.AddDays(-1).ToString();
                player.Start(gdpr: false);
                Assert.Equal(1, SessionCounter.ConsecutiveDayCount);
            }
        }

        [Fact]
        public void NotificationsFollowTheUsersConsent()
        {
            using (Player player = new Player().WithServer(compliant: true).Start())
            {
                // Waiting for the terms dialog ensures consent is not yet given when notifications
                // start, so the last printed line must report consent as false.
                player.Until(() => Scene.Describe().Contains("== Terms Of Use =="));
                player.Layer.InitializeNotificationManager();
                Assert.Contains("OneSignal: SetRequiresUserPrivacyConsent True", player.Output);
                Assert.Contains("OneSignal: StartInit example-onesignal-app 100000000001", player.Output);
                Assert.EndsWith("OneSignal: UserDidProvideConsent False" + Environment.NewLine, player.Output);

                player.AcceptTermsAndConsent();
                Assert.Contains("OneSignal: UserDidProvideConsent True", player.Output);
            }
        }

        [Fact]
        public void PurchasesOfNonConsumablesAreKeptForTheNextStart()
        {
            using (Player player = new Player().Start(gdpr: false))
            {
                Assert.Equal(PurchaseStatus.NotPurchased, player.Layer.IAPStoreCatalog.GetProductInfo("remove_ads").purchaseStatus);
                player.Layer.IAPStoreCatalog.SetPurchaseStatus("remove_ads", PurchaseStatus.Purchased);
                player.Layer.IAPStoreCatalog.SetPurchaseStatus("coins_100", PurchaseStatus.Purchased);

                player.Start(gdpr: false);
                Assert.Equal(PurchaseStatus.Purchased, player.Layer.IAPStoreCatalog.GetProductInfo("remove_ads").purchaseStatus);
                Assert.Equal(PurchaseStatus.NotPurchased, player.Layer.IAPStoreCatalog.GetProductInfo("coins_100").purchaseStatus);

                // The saved purchase data is the first file in the DalraVo folder; the product id
                // must not appear in it as plain text.
                string saved = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "DalraVo"))[0];
                Assert.DoesNotContain("remove_ads", File.ReadAllText(saved));
                // After the file is overwritten with unreadable content, the next start must fall
                // back to not purchased.
                File.WriteAllText(saved, "damaged");
                player.Start(gdpr: false);
                Assert.Equal(PurchaseStatus.NotPurchased, player.Layer.IAPStoreCatalog.GetProductInfo("remove_ads").purchaseStatus);
            }
        }

        [Fact]
        public void PlayerWhoSignedInIsSignedInAgainAtStart()
        {
            using (Player player = new Player().Start(gdpr: false))
            {
                Assert.False(TransportLayer.SocialPlatformManager.IsLoggedin);
                Assert.False(Social.localUser.authenticated);
                TransportLayer.SocialPlatformManager.Authenticate();
                Assert.True(TransportLayer.SocialPlatformManager.IsLoggedin);

                // Start resets the social manager's statics, so being authenticated again here
                // comes from what the previous sign-in saved.
                player.Start(gdpr: false);
                Assert.True(Social.localUser.authenticated);
            }
        }
    }
}
