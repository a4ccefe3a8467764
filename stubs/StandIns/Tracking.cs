// Stand-ins for the AppsFlyer, OneSignal and cross-promotion network Unity SDKs: each prints one
// line per call it receives.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    private static void Log(string call, params object[] args)
    {
        Console.WriteLine("AppsFlyer: " + call + " " + string.Join(" ", args));
    }

    public static void setAppsFlyerKey(string key)
    {
        Log("setAppsFlyerKey", key);
    }

    public static void setAppID(string appleAppId)
    {
        Log("setAppID", appleAppId);
    }

    public static void init(string key, string callbackObject)
    {
        Log("init", key, callbackObject);
    }

    public static void setIsDebug(bool shouldEnable)
    {
        Log("setIsDebug", shouldEnable);
    }

    /// <summary>
    /// Only prints: no conversion data is ever sent back, where the AppsFlyer SDK delivers it to
    /// the callback object named in init.
    /// </summary>
    public static void getConversionData()
    {
        Log("getConversionData");
    }

    public static void trackEvent(string eventName, string eventValue)
    {
        Log("trackEvent", eventName, eventValue);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Log("trackRichEvent", eventName, string.Join(",", eventValues.Select(v => v.Key + "=" + v.Value)));
    }

    public static void setDeviceTrackingDisabled(bool state)
    {
        Log("setDeviceTrackingDisabled", state);
    }

    public static void stopTracking(bool isTrackingStopped)
    {
        Log("stopTracking", isTrackingStopped);
    }
}

/// <summary>
/// Has no callback methods, unlike the AppsFlyer SDK's class, which receives the conversion data
/// and other results the SDK sends back.
/// </summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}

public static class OneSignal
{
    public class Builder
    {
        public void EndInit()
        {
            Console.WriteLine("OneSignal: EndInit");
        }
    }

    public static Builder StartInit(string appId, string googleProjectNumber)
    {
        Console.WriteLine("OneSignal: StartInit " + appId + " " + googleProjectNumber);
        return new Builder();
    }

    public static void SetRequiresUserPrivacyConsent(bool required)
    {
        Console.WriteLine("OneSignal: SetRequiresUserPrivacyConsent " + required);
    }

    public static void UserDidProvideConsent(bool consent)
    {
        Console.WriteLine("OneSignal: UserDidProvideConsent " + consent);
    }
}

namespace CrossPromotion
{
    public static class CrossPromotionNetwork
    {
        public static void Initialize(string appId)
        {
            Console.WriteLine("CrossPromotion: Initialize " + appId);
        }

        public static void RequestAd(int sessionCount)
        {
            Console.WriteLine("CrossPromotion: RequestAd for session " + sessionCount);
        }
    }
}
