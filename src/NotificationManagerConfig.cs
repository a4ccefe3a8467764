using UnityEngine;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGNotificationManagerConfig", menuName = "DalraVo/TransportLayer/Create NotificationManagerConfig", order = 4)]
    public class NotificationManagerConfig : ScriptableObject
    {
        // App ID from OneSignal. 
        public string appId;

        // Project Number also known as 'sender id'. Obtained from here -> https://developers.google.com/cloud-messaging/gcm
        public string projectNumber;
    }
}
