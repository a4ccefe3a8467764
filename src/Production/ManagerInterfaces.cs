/*
 * Declares empty interfaces for the ad, analytics and app tracking managers.
 */
namespace DalraVo.TransportLayer.Production
{
    public interface IMoPubAdManager
    {
    }

    public interface IUnityAdsManager
    {
    }

    public interface IAnalyticManager
    {
    }

    public interface IAppTrackingManager
    {
    }
}
