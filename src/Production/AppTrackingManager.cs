/*
 * Sets up the AppsFlyer SDK once, then passes debug, conversion-data, event and tracking calls
 * straight to its static API.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    public class AppTrackingManager : IAppTrackingManager
    {
        #region Variables
        /// <summary>
        /// Only Initialize sets this flag and nothing resets it, so the SDK setup runs at most once
        /// per instance.
        /// </summary>
        private bool isInitialized = false;
        #endregion

        #region Initialization
        public event Action OnInitialized;
        public void Initialize(AppTrackingManagerConfig appTrackingManagerConfig)
        {
                if(!isInitialized)
                {
                // The GameObject name and the string passed to AppsFlyer.init are the same
                // literal, so change both together.
                GameObject obj = new GameObject("AppsFlyerTrackerCallbacks");
                obj.AddComponent<AppsFlyerTrackerCallbacks>();
                AppsFlyer.setAppsFlyerKey (appTrackingManagerConfig.sdkKey);
                AppsFlyer.setAppID(Application.identifier);
                AppsFlyer.init (appTrackingManagerConfig.sdkKey, "AppsFlyerTrackerCallbacks");
                isInitialized = true;

                // OnInitialized fires synchronously and only on the first Initialize call, so
                // handlers must be attached before that call. Later calls only log.
                if(OnInitialized != null)
                    {
                        OnInitialized();
                    }
                }
                else
                {
                    Debug.Log("SDK initialized already.");
                }
            }
            
        public bool IsInitialized()
        {
            return isInitialized;
        }
        #endregion

        #region Debug
        public void SetIsDebug(bool isDebug)
        {
            AppsFlyer.setIsDebug(isDebug);
        }
        #endregion

        #region Events
        /// <summary>
        /// None of the calls below check isInitialized; they reach AppsFlyer whether or not
        /// Initialize has run.
        /// </summary>
        public void GetConversionData()
        {
            AppsFlyer.getConversionData();
        }

        public void TrackEvent(string eventName, string eventValue)
        {
            Log($"{eventName}-{eventValue}");
            AppsFlyer.trackEvent(eventName, eventValue);
        }

        public void TrackRichEvent(string eventName, Dictionary<string, string> eventValues)
        {
            // Only the event name is passed to Log here; the values go to AppsFlyer alone.
            Log($"{eventName}");
            AppsFlyer.trackRichEvent(eventName, eventValues);
        }
        #endregion

        #region Tracking
        public void SetDeviceTrackingDisabled(bool isDisabled)
        {
            AppsFlyer.setDeviceTrackingDisabled(isDisabled);
        }

        public void StopTracking(bool isStopTracking)
        {
            AppsFlyer.stopTracking(isStopTracking);
        }
        #endregion

        #region Log
        private void Log(string log)
        {
        }
        #endregion
    }
}
