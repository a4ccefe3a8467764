namespace DalraVo.TransportLayer
{
    public class CGOSPermissionSubscriptionState
    {
        // Gets the OneSignal notification permission state.
        public CGOSPermissionState permissionStatus;
        // Gets the OneSignal subscription state.
        public CGOSSubscriptionState subscriptionStatus;
        // Gets the OneSignal email subscription state.
        public CGOSEmailSubscriptionState emailSubscriptionStatus;
    }
}
