using UnityEngine;

namespace DalraVo.GDPRService
{
    [CreateAssetMenu(fileName = "GDPRConfig", menuName = "DalraVo/GDPRService/Create GDPRConfig", order = 0)]
    public class GDPRConfig : ScriptableObject
    {
        // Key of the game on the GDPR server.
        public string apiKey;

        // Request timeouts in seconds: the first compliancy check, a check the player waits for,
        // and a check in background.
        public int compliancyTimeout;
        public int minimumTimeout;
        public int updateTimeout;
    }
}
