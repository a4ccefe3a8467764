using System;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Outcome of a shown ad, reported through the show events.
    /// </summary>
    public enum AdResult
    {
        NONE,
        CLOSE,
        REWARD,
        ERROR
    }

    /// <summary>
    /// Load state of one ad unit.
    /// </summary>
    public enum AdRequestStatus
    {
        NONE,
        REQUESTING,
        FILLED,
        NO_FILL,
        ERROR
    }

    /// <summary>
    /// Load state of one ad unit and the routine that requests it.
    /// </summary>
    public class AdRequestData
    {
        public AdRequestStatus requestStatus;
        public UnityEngine.Coroutine requestRoutine;

        public AdRequestData(AdRequestStatus requestStatus)
        {
            this.requestStatus = requestStatus;
        }
    }

    /// <summary>
    /// Ad event names sent to analytics.
    /// </summary>
    public enum AdAnalyticEvents
    {
        AD_INT_REQ,
        AD_INT_SHOW,
        AD_REW_REQ,
        AD_REW_SHOW,
        AD_BANNER_REQ
    }

    /// <summary>
    /// Banner position, in the order of MoPub's own positions.
    /// </summary>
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

    public enum BannerType
    {
        Size320x50
    }

    public class Reward
    {
        public int Amount;
        public string Label;
    }

    public enum AnalyticPlatform
    {
        GameAnalytics,
        Firebase,
        Facebook
    }
}
