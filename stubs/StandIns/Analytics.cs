// Stand-ins for the Firebase Analytics, Facebook and GameAnalytics Unity SDKs: each prints one
// line per call it receives.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string text;

        public Parameter(string name, string value)
        {
            text = name + "=" + value;
        }

        public Parameter(string name, double value)
        {
            text = name + "=" + value;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Console.WriteLine("Firebase: LogEvent " + name + " " + string.Join(" ", parameters.Select(p => p == null ? "(none)" : p.text)));
        }

        public static void SetUserProperty(string name, string property)
        {
            Console.WriteLine("Firebase: SetUserProperty " + name + " " + property);
        }
    }
}

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Sets IsInitialized and calls onInitComplete before returning, and never calls
        /// onHideUnity. The Facebook SDK instead finishes initializing asynchronously and calls
        /// onHideUnity when its own screens hide or show the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Console.WriteLine("Facebook: Init");
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp()
        {
            Console.WriteLine("Facebook: ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Console.WriteLine("Facebook: LogAppEvent " + logEvent + " " + valueToSum + " "
                + (parameters == null ? string.Empty : string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value))));
        }
    }
}

namespace GameAnalyticsSDK
{
    public class GameAnalytics : MonoBehaviour
    {
        public static void Initialize()
        {
            Console.WriteLine("GameAnalytics: Initialize");
        }

        public static void NewDesignEvent(string eventName)
        {
            Console.WriteLine("GameAnalytics: NewDesignEvent " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Console.WriteLine("GameAnalytics: NewDesignEvent " + eventName + " " + eventValue);
        }

        public static void SetCustomDimension01(string customDimension)
        {
            Console.WriteLine("GameAnalytics: SetCustomDimension01 " + customDimension);
        }

        public static void SetCustomDimension02(string customDimension)
        {
            Console.WriteLine("GameAnalytics: SetCustomDimension02 " + customDimension);
        }

        public static void SetCustomDimension03(string customDimension)
        {
            Console.WriteLine("GameAnalytics: SetCustomDimension03 " + customDimension);
        }
    }
}
