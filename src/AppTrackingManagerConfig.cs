/*
 * An editor-creatable asset whose one string the TransportLayer receives as its
 * AppTrackingManagerConfig.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGAppTrackingManagerConfig", menuName = "DalraVo/TransportLayer/Create AppTrackingManagerConfig", order = 3)]
    public class AppTrackingManagerConfig : ScriptableObject
    {
        // Dev key from AppsFlyer.
        public string sdkKey;
    }
}
