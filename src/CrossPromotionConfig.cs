using UnityEngine;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGCrossPromotionConfig", menuName = "DalraVo/TransportLayer/Create CrossPromotionConfig", order = 8)]
    public class CrossPromotionConfig : ScriptableObject
    {
        // The app's ID on the cross promotion network.
        public string appId;
    }
}
