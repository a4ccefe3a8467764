/*
 * Lists MoPub ad unit IDs per ad format in an editor-creatable asset. Each list starts empty, so
 * an asset made in code, as the example scene does, has no units until some are added. MoPubAdUnit
 * is serializable so the lists save with the asset.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace DalraVo.TransportLayer
{
    [Serializable]
    public class MoPubAdUnit
    {
        public string id;
    }

    [CreateAssetMenu(fileName = "CGMoPubAdManagerConfig", menuName = "DalraVo/TransportLayer/Create MoPubAdManagerConfig", order = 0)]
    public class MoPubAdManagerConfig : ScriptableObject
    {
        public List<MoPubAdUnit> InterstitialAdUnits = new List<MoPubAdUnit>();
        public List<MoPubAdUnit> RewardedAdUnits = new List<MoPubAdUnit>();
        public List<MoPubAdUnit> BannerAdUnits = new List<MoPubAdUnit>();
        public List<MoPubAdUnit> RichMediaAdUnits = new List<MoPubAdUnit>();
    }
}
