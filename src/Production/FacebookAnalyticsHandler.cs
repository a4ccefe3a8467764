using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;
using Facebook.Unity;

namespace DalraVo.TransportLayer.Production
{
    public class FacebookAnalyticsHandler
    {
        #region Initialization
        public FacebookAnalyticsHandler()
        {

        }

		/// <summary>
		/// Either path ends in ActivateApp, either here or in InitCallback after an asynchronous
		/// init succeeds.
		/// </summary>
		public void Initialize()
		{
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(InitCallback, null);
            }
            else
            {
                // Already initialized, signal an app activation App Event
                FB.ActivateApp();
            }
		}

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
            }
            else
            {
                UnityEngine.Debug.LogWarning("Failed to Initialize the Facebook SDK");
            }
        }
        #endregion

        #region SendEvent
        public void SendEvent(string eventName)
        {
            FB.LogAppEvent(eventName);
        }

        /// <summary>
        /// A null value logs the event without a value to sum.
        /// </summary>
        public void SendEvent(string label, Dictionary<string, object> parameters, float? value = null)
        {
            FB.LogAppEvent(label, value, parameters);
        }
        #endregion

        #region PauseApp
        /// <summary>
        /// Only resume is acted on. If the SDK is still not initialized, init is retried, and the
        /// callback activates the app once it succeeds.
        /// </summary>
        public void OnApplicationPause(bool paused)
        {
            // Check the pauseStatus to see if we are in the foreground
            // or background
            if (!paused)
            {
                //app resume
                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                }
                else
                {
                    //Handle FB.Init
                    FB.Init(InitCallback, null);
                }
            }
        }

        #endregion
    }
}
