// Stand-in for the Unity Ads SDK: prints each call; every initialized placement is ready and
// every show ends with Advertisement.result, Finished unless a test sets another.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static ShowResult result = ShowResult.Finished;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            Console.WriteLine("UnityAds: Initialize " + gameId);
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && !string.IsNullOrEmpty(placementId);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("UnityAds: Show " + placementId);
            showOptions.resultCallback(result);
        }
    }
}
