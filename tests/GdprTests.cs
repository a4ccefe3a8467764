/*
 * Tests the GDPR consent flow end to end against a local GdprServer. It covers the terms and
 * privacy dialogs, the consent record the server stores, how consent switches analytics and
 * AppsFlyer on or off, and the settings menu's data requests. Each Player.Start acts as a new
 * process on the same device: statics and the scene are reset, while PlayerPrefs and the data path
 * persist. Later starts in a test therefore see what earlier ones saved. Press and Until run
 * frames until a button or condition appears, failing after ten seconds.
 */
using System;
using System.Linq;
using DalraVo.GDPRService;
using DalraVo.TransportLayer;
using UnityEngine;
using Xunit;

namespace TransportLayerTests
{
    public class GdprTests
    {
        [Fact]
        public void FirstStartShowsTermsThenConsentAndSendsTheConsent()
        {
            using (Player player = new Player().WithServer(compliant: true).Start())
            {
                player.Until(() => Scene.Describe().Contains("== Terms Of Use =="));
                Assert.Contains("Server terms v1", Scene.Describe());
                // The terms dialog offers only Accept, while the privacy dialog below also offers
                // Deny.
                Assert.EndsWith("[Accept]", Scene.Describe());
                player.Press("Accept");

                player.Until(() => Scene.Describe().Contains("== Privacy Policy =="));
                Assert.Contains("Server privacy v1", Scene.Describe());
                Assert.EndsWith("[Accept] [Deny]", Scene.Describe());
                player.Press("Accept");

                // The accepted consent is stored as a record whose text starts with "consent " and
                // whose activities value is "all".
                player.Until(() => player.Server.Records.Count == 1);
                Assert.StartsWith("consent ", player.Server.Records[0]);
                Assert.Contains("\"activities\":\"all\"", player.Server.Records[0]);
                Assert.True(TransportLayer.AnalyticManager.IsEnabled());
                Assert.Contains("AppsFlyer: init", player.Output);
                Assert.Equal("(no dialog)", Scene.Describe());

                // This second start reuses the saved answers, so no dialog may appear, and the
                // cross-promotion session counter has reached 2.
                player.Start();
                Assert.Contains("CrossPromotion: RequestAd for session 2", player.Output);
                Assert.True(TransportLayer.AnalyticManager.IsEnabled());
                StandInHost.Frame(1);
                Assert.Equal("(no dialog)", Scene.Describe());
            }
        }

        [Fact]
        public void DenyingConsentLeavesAnalyticsAndTrackingOff()
        {
            using (Player player = new Player().WithServer(compliant: true).Start())
            {
                player.Press("Accept");
                // After Deny the server receives empty activities, analytics stays off, AppsFlyer
                // is never initialized and tracking is stopped.
                player.Press("Deny");

                player.Until(() => player.Server.Records.Count == 1);
                Assert.Contains("\"activities\":\"\"", player.Server.Records[0]);
                Assert.False(TransportLayer.AnalyticManager.IsEnabled());
                Assert.DoesNotContain("AppsFlyer: init", player.Output);
                Assert.Contains("AppsFlyer: stopTracking True", player.Output);
            }
        }

        [Theory]
        [InlineData(false, 1000)]
        [InlineData(true, 1500)]
        public void UserNotKnownToBeInACompliantRegionSeesNoDialogAndIsTracked(bool compliant, int status)
        {
            using (Player player = new Player().WithServer(compliant))
            {
                // The status is set before Start so the first check already sees it. For both rows
                // the game must track without asking and send nothing.
                player.Server.CompliancyStatus = status;
                player.Start();
                player.Until(() => TransportLayer.AnalyticManager.IsEnabled());
                Assert.True(TransportLayer.AppTrackingManager.IsInitialized());
                StandInHost.Frame(1);
                Assert.Equal("(no dialog)", Scene.Describe());
                Assert.Empty(player.Server.Records);
            }
        }

        [Fact]
        public void ConsentLeftUnansweredIsAskedAtTheNextStart()
        {
            using (Player player = new Player().WithServer(compliant: true).Start())
            {
                player.Press("Accept");
                player.Until(() => Scene.Describe().Contains("== Privacy Policy =="));

                // Terms acceptance is kept across the restart, so the single Accept here answers
                // the privacy dialog and produces the one consent record.
                player.Start();
                player.Press("Accept");
                player.Until(() => player.Server.Records.Count == 1);
                Assert.Contains("\"activities\":\"all\"", player.Server.Records[0]);
            }
        }

        [Fact]
        public void ConsentThatDidNotReachTheServerIsSentAtTheNextStart()
        {
            using (Player player = new Player().WithServer(compliant: true).Start())
            {
                player.AcceptTermsAndConsent();
                // Clearing the saved sent flag makes the next start send the stored consent again,
                // giving a second record.
                PlayerPrefs.SetInt("GDPR_PRIVACY_CONSENT_SENT", 0);

                player.Start();
                player.Until(() => player.Server.Records.Count == 2);
                Assert.StartsWith("consent ", player.Server.Records[1]);
            }
        }

        [Fact]
        public void GDPRServiceStartsAgainWithoutTransportLayer()
        {
            using (Player player = new Player().WithServer(compliant: true).Start())
            {
                player.AcceptTermsAndConsent();

                // The layer's object is destroyed before activation, so the service must be
                // initialized directly and still show nothing, because terms and consent are
                // saved.
                player.Start(configure: layer => UnityEngine.Object.Destroy(layer.gameObject));
                GDPRService.GetInstance().Initialize();
                StandInHost.Frame(1);
                Assert.Equal("(no dialog)", Scene.Describe());
            }
        }

        [Fact]
        public void WithoutAdvertisingIdConsentIsTakenAsGivenAndNothingIsSent()
        {
            using (Player player = new Player().WithoutAdvertisingId().WithServer(compliant: true).Start())
            {
                // Only the terms are accepted; without an advertising id, consent counts as given,
                // analytics turns on and no record is sent.
                player.Press("Accept");

                player.Until(() => TransportLayer.AnalyticManager.IsEnabled());
                Assert.True(GDPRService.GetInstance().IsConsentGiven());
                StandInHost.Frame(1);
                Assert.Equal("(no dialog)", Scene.Describe());
                Assert.Empty(player.Server.Records);
            }
        }

        [Fact]
        public void WeekOldCheckIsRepeatedAndChangedTermsAreShownAgain()
        {
            using (Player player = new Player().WithServer(compliant: true).Start())
            {
                player.AcceptTermsAndConsent();

                player.Server.Terms = "Server terms v2";
                player.Start();
                // Changed terms are not noticed at once, because the last check saved by the first
                // start is recent.
                StandInHost.Frame(1);
                Assert.Equal("(no dialog)", Scene.Describe());

                // The last-update time is stored as milliseconds since the Unix epoch; setting it
                // eight days back makes the next start check the server again.
                long eightDaysAgo = (long)DateTime.UtcNow.AddDays(-8).Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                PlayerPrefs.SetString("GDPR_LASTUPDATE", eightDaysAgo.ToString());
                player.Start();
                // GetInt defaults to 1, so this waits until the check has actually written 0 for
                // the changed terms.
                player.Until(() => PlayerPrefs.GetInt("GDPR_TERMS_ACCEPTED", 1) == 0);

                player.Start();
                player.Until(() => Scene.Describe().Contains("Server terms v2"));
                // Only the new terms are asked for; consent is not asked again.
                player.Press("Accept");
                StandInHost.Frame(1);
                Assert.Equal("(no dialog)", Scene.Describe());
            }
        }

        [Fact]
        public void SettingsSendDataRequestsAndChangeConsent()
        {
            int deleteRequests = 0;
            GDPRService.Callback onDelete = delegate () { deleteRequests++; };
            using (Player player = new Player().WithServer(compliant: true).Start())
            {
                player.AcceptTermsAndConsent();
                // The handler counts delete requests and is removed before the block ends.
                GDPRService.OnDeleteRequest += onDelete;

                GDPRService.GetInstance().ShowSettings();
                player.Until(() => Scene.Describe().Contains("== Example Studio =="));
                Assert.Contains("[Request My Data] [Delete My Data] [Privacy Policy] [Terms of Use] [Change Consent Status] [X]", Scene.Describe());
                player.Press("Terms of Use");
                Assert.Contains("Server terms v1", Scene.Describe());

                player.Press("Request My Data");
                // Tapping the address supplies it to the request, and the server record then
                // contains it.
                player.Press("player@example.com");
                player.Press("Send");
                // Record 0 is the consent, so the info request is record 1.
                player.Until(() => player.Server.Records.Count == 2);
                Assert.StartsWith("info ", player.Server.Records[1]);
                Assert.Contains("player@example.com", player.Server.Records[1]);
                Assert.Equal(0, deleteRequests);

                player.Press("Delete My Data");
                player.Press("player@example.com");
                player.Press("Delete");
                player.Until(() => player.Server.Records.Count == 3);
                Assert.StartsWith("delete ", player.Server.Records[2]);
                // The delete callback fires only after the delete request, not after the info
                // request.
                player.Until(() => deleteRequests == 1);

                player.Press("Change Consent Status");
                player.Press("toggle");
                player.Press("Close");
                // Toggling consent off and closing sends empty activities, turns analytics off and
                // stops tracking.
                player.Until(() => player.Server.Records.Count == 4);
                Assert.Contains("\"activities\":\"\"", player.Server.Records[3]);
                Assert.False(TransportLayer.AnalyticManager.IsEnabled());
                Assert.Contains("AppsFlyer: stopTracking True", player.Output);
                GDPRService.OnDeleteRequest -= onDelete;
            }
        }

        [Fact]
        public void EmptyEmailOrRefusedRequestShowsTheErrorDialog()
        {
            // The server expects a key other than the default, and the assertions below expect the
            // addressed request to be refused.
            using (Player player = new Player().WithServer(compliant: true, apiKey: "another-game-key").Start())
            {
                GDPRService.GetInstance().ShowSettings();
                player.Press("Request My Data");
                // Sending with no address must lead straight to the error dialog.
                player.Press("Send");
                player.Until(() => Scene.Describe().Contains("== Something Went Wrong =="));
                player.Press("Close");

                player.Press("Request My Data");
                player.Press("player@example.com");
                player.Press("Send");
                player.Until(() => Scene.Describe().Contains("== Something Went Wrong =="));
                // The refused request must leave no record on the server.
                Assert.Empty(player.Server.Records);
            }
        }

        [Fact]
        public void SettingsOpenedTwiceActOncePerPress()
        {
            using (Player player = new Player().WithServer(compliant: true).Start())
            {
                player.AcceptTermsAndConsent();

                GDPRService.GetInstance().ShowSettings();
                player.Press("X");
                // Settings are opened a second time after closing, and one Send must still produce
                // one info request.
                GDPRService.GetInstance().ShowSettings();
                player.Press("Request My Data");
                player.Press("player@example.com");
                player.Press("Send");
                player.Until(() => player.Server.Records.Count >= 2);
                // One more second of frames with a condition that never holds lets any duplicate
                // request arrive before counting.
                StandInHost.RunUntil(() => false, 1);

                Assert.Equal(1, player.Server.Records.Count(r => r.StartsWith("info ")));
            }
        }
    }
}
