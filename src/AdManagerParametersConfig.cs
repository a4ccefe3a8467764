using UnityEngine;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGAdManagerParametersConfig", menuName = "DalraVo/TransportLayer/Create AdManagerParametersConfig", order = 2)]
    public class AdManagerParametersConfig : ScriptableObject
    {
        // Seconds to wait before each request try; the last value repeats.
        public int[] interstitialRequestWaitIntervals;
        public int[] rewardedRequestWaitIntervals;
    }
}
