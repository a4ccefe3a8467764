/*
 * An editor-creatable asset with the Unity Ads game ID and the placement names for interstitial
 * and rewarded ads.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGUnityAdsManagerConfig", menuName = "DalraVo/TransportLayer/Create UnityAdsManagerConfig", order = 1)]
    public class UnityAdsManagerConfig : ScriptableObject
    {
        public string gameId;
        public string interstitialPlacement;
        public string rewardedPlacement;
    }
}
