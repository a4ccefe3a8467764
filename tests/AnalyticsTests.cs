using System;
using System.Collections.Generic;
using DalraVo.TransportLayer;
using DalraVo.TransportLayer.Production;
using UnityEngine;
using Xunit;

namespace TransportLayerTests
{
    public class AnalyticsTests
    {
        [Fact]
        public void EventsReachTheirPlatformsOnlyWhileEnabled()
        {
            using (Player player = new Player().Start(gdpr: false))
            {
                AnalyticManager analytics = TransportLayer.AnalyticManager;
                // Sent before Initialize and EnableAnalytics, so no platform may print it.
                analytics.SendEvent("before", AnalyticPlatform.GameAnalytics, AnalyticPlatform.Firebase, AnalyticPlatform.Facebook);
                Assert.DoesNotContain("before", player.Output);

                analytics.Initialize();
                analytics.EnableAnalytics();
                analytics.SendEvent("level_start", AnalyticPlatform.GameAnalytics, AnalyticPlatform.Facebook);
                // An event with only a value and no platform list shows up at GameAnalytics with
                // the value, and the assertions expect it not to reach Facebook.
                analytics.SendEvent("score", 3f);
                // The float price is printed as 2.5 and the event value 9 comes last for Firebase
                // but right after the name for Facebook; GameAnalytics is asserted not to get this
                // event.
                analytics.SendEvent("buy", new Dictionary<string, object> { { "item", "sword" }, { "price", 2.5f }, { "level", 3 } }, 9f);
                analytics.SendEvent("open", new Dictionary<string, object> { { "count", 2.0 } });
                // The pause and resume round trip is what the ActivateApp count below depends on.
                StandInHost.Pause(true);
                StandInHost.Pause(false);

                Assert.Contains("GameAnalytics: NewDesignEvent level_start", player.Output);
                Assert.Contains("Facebook: LogAppEvent level_start", player.Output);
                Assert.DoesNotContain("Firebase: LogEvent level_start", player.Output);
                Assert.Contains("GameAnalytics: NewDesignEvent score 3", player.Output);
                Assert.DoesNotContain("Facebook: LogAppEvent score", player.Output);
                Assert.Contains("Firebase: LogEvent buy item=sword price=2.5 Value=9", player.Output);
                // The line ends right after the name, so the double-valued count does not appear
                // in the Firebase output.
                Assert.Contains("Firebase: LogEvent open " + Environment.NewLine, player.Output);
                Assert.Contains("Facebook: LogAppEvent buy 9 item=sword price=2.5", player.Output);
                Assert.DoesNotContain("GameAnalytics: NewDesignEvent buy", player.Output);
                // Count removes every match and divides the lost length by the text length, so
                // this means exactly two ActivateApp lines.
                Assert.Equal(2, player.Count("Facebook: ActivateApp"));

                analytics.DisableAnalytics();
                analytics.SendEvent("after", AnalyticPlatform.GameAnalytics);
                analytics.SetUserProperty("after", "x");
                // The bare word is checked anywhere in the output, so neither the event nor the
                // user property may print after DisableAnalytics.
                Assert.DoesNotContain("after", player.Output);
            }
        }

        [Fact]
        public void ValuesAreBucketedToTheHighestBoundNotAboveThem()
        {
            using (Player player = new Player().Start(gdpr: false))
            {
                AnalyticManager analytics = TransportLayer.AnalyticManager;
                analytics.EnableAnalytics();
                Dictionary<string, int> dimension = new Dictionary<string, int> { { "low", 0 }, { "mid", 10 }, { "high", 50 } };
                List<int> bounds = new List<int> { 0, 10, 50 };

                // With bounds 0, 10 and 50, a value of -3 lies below every bound, yet the
                // assertion expects the lowest bucket, "low".
                analytics.SetCustomDimension01(-3, dimension);
                analytics.SetCustomDimension02(0, dimension);
                // 12 is at least 10 but below 50, so it maps to "mid".
                analytics.SetCustomDimension03(12, dimension);
                // The generic dimension goes to Firebase as a user property, not to GameAnalytics.
                analytics.SetCustomDimension("tier", 50, dimension);
                // The list form prints the bound itself: -3 gives 0 and 10 gives 10.
                analytics.SetUserProperty("level", -3, bounds);
                analytics.SetUserProperty("stage", 10, bounds);

                Assert.Contains("GameAnalytics: SetCustomDimension01 low", player.Output);
                Assert.Contains("GameAnalytics: SetCustomDimension02 low", player.Output);
                Assert.Contains("GameAnalytics: SetCustomDimension03 mid", player.Output);
                Assert.Contains("Firebase: SetUserProperty tier high", player.Output);
                Assert.Contains("Firebase: SetUserProperty level 0", player.Output);
                Assert.Contains("Firebase: SetUserProperty stage 10", player.Output);
            }
        }

        [Fact]
        public void AppTrackingCallsReachAppsFlyerAndInitializeOnce()
        {
            using (Player player = new Player().Start(gdpr: false))
            {
                AppTrackingManager tracking = TransportLayer.AppTrackingManager;
                tracking.Initialize(player.Layer.AppTrackingManagerConfig);
                // The second call must only log "SDK initialized already." and not call init
                // again, so the count below is 1.
                tracking.Initialize(player.Layer.AppTrackingManagerConfig);
                tracking.SetIsDebug(true);
                tracking.GetConversionData();
                tracking.TrackEvent("purchase", "4.99");
                tracking.TrackRichEvent("level", new Dictionary<string, string> { { "number", "3" } });
                tracking.SetDeviceTrackingDisabled(true);
                tracking.StopTracking(true);

                // The init line carries the key from the layer's config and the callback object's
                // name.
                Assert.Equal(1, player.Count("AppsFlyer: init example-appsflyer-key AppsFlyerTrackerCallbacks"));
                Assert.Contains("SDK initialized already.", player.Output);
                Assert.Contains("AppsFlyer: setIsDebug True", player.Output);
                Assert.Contains("AppsFlyer: getConversionData", player.Output);
                Assert.Contains("AppsFlyer: trackEvent purchase 4.99", player.Output);
                Assert.Contains("AppsFlyer: trackRichEvent level number=3", player.Output);
                Assert.Contains("AppsFlyer: setDeviceTrackingDisabled True", player.Output);
                Assert.Contains("AppsFlyer: stopTracking True", player.Output);
            }
        }
    }
}
