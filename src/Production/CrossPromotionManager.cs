/*
 * Wraps the static CrossPromotionNetwork API. Initialize hands the network the app ID from
 * CrossPromotionConfig, and RequestAd passes the session count on unchanged, so this class does no
 * pacing of requests of its own.
 */
using CrossPromotion;

namespace DalraVo.TransportLayer.Production
{
    public class CrossPromotionManager
    {
        #region Variables
        private CoroutineRunner coroutineRunner;
        private CrossPromotionConfig crossPromotionConfig;
        #endregion

        #region Initialization
        public void Initialize(CoroutineRunner coroutineRunner, CrossPromotionConfig crossPromotionConfig)
        {
            this.coroutineRunner = coroutineRunner;
            this.crossPromotionConfig = crossPromotionConfig;
            CrossPromotionNetwork.Initialize(crossPromotionConfig.appId);
        }
        #endregion

        #region Ads
        /// <summary>
        /// Asks the cross promotion network for an ad for the given session.
        /// </summary>
        public void RequestAd(int sessionCount)
        {
            CrossPromotionNetwork.RequestAd(sessionCount);
        }
        #endregion
    }
}
