// Stand-in for the MoPub Unity SDK (Android): prints each call and answers through
// MoPubManager's events. Requests fill unless MoPubAndroid.RequestError holds a failure text;
// rewarded shows grant the selected reward unless GrantReward is off, and raise a play failure
// first when PlayError holds one.
using System;
using System.Collections.Generic;

public static class MoPub
{
    public const string SdkName = "MoPub Stand-in";
}

public class MoPubBase
{
    public enum AdPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        Centered,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public class Reward
    {
        public int Amount;
        public string Label;
    }
}

public static class MoPubManager
{
    public static event Action<string> OnSdkInitalizedEvent;
    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent;
    public static event Action<string> OnAdExpandedEvent;
    public static event Action<string> OnAdCollapsedEvent;
    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;
    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string> OnRewardedVideoClickedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoLeavingApplicationEvent;

    internal static void SdkInitialized(string adUnitId)
    {
        OnSdkInitalizedEvent?.Invoke(adUnitId);
    }

    /// <summary>
    /// The loaded event always reports a height of 50, whatever the banner, where the MoPub SDK
    /// reports the height of the banner it loaded.
    /// </summary>
    internal static void BannerAnswered(string adUnitId, string error)
    {
        if (error == null) OnAdLoadedEvent?.Invoke(adUnitId, 50f);
        else OnAdFailedEvent?.Invoke(adUnitId, error);
    }

    internal static void InterstitialAnswered(string adUnitId, string error)
    {
        if (error == null) OnInterstitialLoadedEvent?.Invoke(adUnitId);
        else OnInterstitialFailedEvent?.Invoke(adUnitId, error);
    }

    /// <summary>
    /// The dismissed event follows the shown event at once, where the MoPub SDK raises it only when
    /// the player closes the ad.
    /// </summary>
    internal static void InterstitialShown(string adUnitId)
    {
        OnInterstitialShownEvent?.Invoke(adUnitId);
        OnInterstitialDismissedEvent?.Invoke(adUnitId);
    }

    internal static void RewardedAnswered(string adUnitId, string error)
    {
        if (error == null) OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
        else OnRewardedVideoFailedEvent?.Invoke(adUnitId, error);
    }

    internal static void RewardedShown(string adUnitId, string playError, MoPubBase.Reward reward)
    {
        OnRewardedVideoShownEvent?.Invoke(adUnitId);
        if (playError != null) OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, playError);
        if (reward != null) OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, reward.Label, reward.Amount);
        OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    }
}

public static class MoPubAndroid
{
    /// <summary>Failure text for every request, e.g. "No ads found"; null fills.</summary>
    public static string RequestError;
    /// <summary>Failure text raised while a rewarded video plays; null plays it through.</summary>
    public static string PlayError;
    public static bool GrantReward = true;

    private static HashSet<string> loadedRewarded = new HashSet<string>();
    private static Dictionary<string, MoPubBase.Reward> selectedRewards = new Dictionary<string, MoPubBase.Reward>();

    public static bool IsSdkInitialized { get; private set; }

    private static void Log(string call, params object[] args)
    {
        Console.WriteLine("MoPub: " + call + " " + string.Join(" ", args));
    }

    /// <summary>
    /// Raises the SDK initialized event before returning, where the MoPub SDK raises it later, once
    /// its native initialization ends. In the same way every request and show below raises its
    /// events within the call, not after a network answer or the player's action.
    /// </summary>
    public static void InitializeSdk(string anyAdUnitId)
    {
        Log("InitializeSdk", anyAdUnitId);
        IsSdkInitialized = true;
        MoPubManager.SdkInitialized(anyAdUnitId);
    }

    public static void EnableLocationSupport(bool shouldUseLocation)
    {
        Log("EnableLocationSupport", shouldUseLocation);
    }

    public static void ReportApplicationOpen(string iTunesAppId)
    {
        Log("ReportApplicationOpen", iTunesAppId);
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds)
    {
        Log("LoadBannerPluginsForAdUnits", string.Join(",", adUnitIds));
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
        Log("LoadInterstitialPluginsForAdUnits", string.Join(",", adUnitIds));
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
        Log("LoadRewardedVideoPluginsForAdUnits", string.Join(",", adUnitIds));
    }

    public static void CreateBanner(string adUnitId, MoPubBase.AdPosition position)
    {
        Log("CreateBanner", adUnitId, position);
        MoPubManager.BannerAnswered(adUnitId, RequestError);
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        Log("ShowBanner", adUnitId, shouldShow);
    }

    public static void RefreshBanner(string adUnitId, string keywords, string userDataKeywords)
    {
        Log("RefreshBanner", adUnitId, keywords);
    }

    public static void DestroyBanner(string adUnitId)
    {
        Log("DestroyBanner", adUnitId);
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords, string userDataKeywords)
    {
        Log("RequestInterstitialAd", adUnitId);
        MoPubManager.InterstitialAnswered(adUnitId, RequestError);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        Log("ShowInterstitialAd", adUnitId);
        MoPubManager.InterstitialShown(adUnitId);
    }

    /// <summary>
    /// Only the ad unit ID is used; the mediation settings, keywords, location and customer ID are
    /// ignored.
    /// </summary>
    public static void RequestRewardedVideo(string adUnitId, object mediationSettings, string keywords, string userDataKeywords,
        double latitude, double longitude, string customerId)
    {
        Log("RequestRewardedVideo", adUnitId);
        if (RequestError == null)
        {
            loadedRewarded.Add(adUnitId);
        }
        MoPubManager.RewardedAnswered(adUnitId, RequestError);
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return loadedRewarded.Contains(adUnitId);
    }

    /// <summary>
    /// Gives the same two rewards for every ad unit, where the MoPub SDK gives the rewards set up
    /// for that ad unit.
    /// </summary>
    public static MoPubBase.Reward[] GetAvailableRewards(string adUnitId)
    {
        return new[] { new MoPubBase.Reward { Amount = 1, Label = "coins" }, new MoPubBase.Reward { Amount = 5, Label = "gems" } };
    }

    public static void SelectReward(string adUnitId, MoPubBase.Reward selectedReward)
    {
        Log("SelectReward", adUnitId, selectedReward.Label, selectedReward.Amount);
        selectedRewards[adUnitId] = selectedReward;
    }

    public static void ShowRewardedVideo(string adUnitId, string customData)
    {
        Log("ShowRewardedVideo", adUnitId);
        loadedRewarded.Remove(adUnitId);
        MoPubBase.Reward reward;
        if (!selectedRewards.TryGetValue(adUnitId, out reward))
        {
            reward = GetAvailableRewards(adUnitId)[0];
        }
        MoPubManager.RewardedShown(adUnitId, PlayError, GrantReward ? reward : null);
    }
}
