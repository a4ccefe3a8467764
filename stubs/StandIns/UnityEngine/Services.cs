// Stand-ins for Unity's purchasing types and its Social API. The sign-in service is not rebuilt:
// every sign-in succeeds, and the signed-in state lasts until the process ends.
using System;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public class LocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                Console.WriteLine("Social: user signed in");
                authenticated = true;
                callback(true);
            }
        }

        public static LocalUser localUser = new LocalUser();
    }
}
