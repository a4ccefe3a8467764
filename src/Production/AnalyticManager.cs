/*
 * Routes analytics calls to GameAnalytics, Firebase and Facebook handlers held in static fields,
 * so every AnalyticManager instance drives the same three handlers. Initialize sets up the
 * GameAnalytics and Facebook handlers. The enabled flag starts false and only EnableAnalytics and
 * DisableAnalytics change it. It gates every send, dimension, user-property and pause call, so
 * nothing is forwarded until EnableAnalytics runs. Each public method sends to a fixed set of
 * handlers, except the platform-list SendEvent, where the caller chooses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
	public class AnalyticManager: IAnalyticManager
	{
		#region Variables
		public static GameAnalyticsHandler gameAnalyticsHandler = new GameAnalyticsHandler();
		public static FirebaseAnalyticsHandler firebaseAnalyticsHandler = new FirebaseAnalyticsHandler();
		public static FacebookAnalyticsHandler facebookAnalyticsHandler = new FacebookAnalyticsHandler();
		
		private bool isEnabled = false;
		private bool isInitialized = false;
		#endregion
		
		#region Initialization
		public AnalyticManager()
		{

		}
		
		public void Initialize()
		{
			gameAnalyticsHandler.Initialize();
			facebookAnalyticsHandler.Initialize();
			// Initialize leaves isEnabled unchanged, so events stay dropped until EnableAnalytics
			// is also called, and no send method checks isInitialized.
			isInitialized = true;
		}

		public bool IsInitialized()
		{
			return isInitialized;
		}
		#endregion

		#region Enable/Disable Analytics
		public void EnableAnalytics()
		{
			isEnabled = true;
		}

		public void DisableAnalytics()
		{
			isEnabled = false;
		}

		public bool IsEnabled()
		{
			return isEnabled;
		}
		#endregion
		
		#region SendEvent
		public void SendEvent(string eventName, params AnalyticPlatform[] platforms)
		{
			if(isEnabled)
			{
				// Each listed platform gets one call, so a repeated platform sends the event twice
				// and an empty list sends nothing. Any value other than the three handled here is
				// skipped.
				foreach(AnalyticPlatform platform in platforms)
				{
					if(platform == AnalyticPlatform.GameAnalytics)
					{
						gameAnalyticsHandler.SendEvent(eventName);
					}
					else if(platform == AnalyticPlatform.Facebook)
					{
						facebookAnalyticsHandler.SendEvent(eventName);
					}
					else if(platform == AnalyticPlatform.Firebase)
					{
						firebaseAnalyticsHandler.SendEvent(eventName);
					}
				}
			}
		}
		
		public void SendEvent(string eventName, float value)
		{
			if(isEnabled)
			{
				// An event with a plain numeric value goes to GameAnalytics only.
				gameAnalyticsHandler.SendEvent(eventName, value);
			}
		}
		#endregion
		
		#region SendEvent with Parameters
		public void SendEvent(string label, Dictionary<string, object> parameters, float value)
		{
			if(isEnabled)
			{
				// Parameter events go to Firebase and Facebook but not GameAnalytics. Facebook's
				// value parameter is a nullable float, so the float converts implicitly.
				firebaseAnalyticsHandler.SendEvent(label, parameters, value);
				facebookAnalyticsHandler.SendEvent(label, parameters, value);
			}
		}
		
		public void SendEvent(string label, Dictionary<string, object> parameters)
		{
			if(isEnabled)
			{
				firebaseAnalyticsHandler.SendEvent(label, parameters);
				facebookAnalyticsHandler.SendEvent(label, parameters);
			}
		}
		#endregion
		
		#region CustomDimension
		public void SetCustomDimension(string label, int value, Dictionary<string, int> dimension)
		{
			if(isEnabled)
			{
				firebaseAnalyticsHandler.SetCustomDimension(label, value, dimension);
			}
		}

        public void SetCustomDimension01(int value, Dictionary<string, int> dimension)
        {
			if(isEnabled)
			{
				gameAnalyticsHandler.SetCustomDimension01(value, dimension);
			}
        }
        
        public void SetCustomDimension02(int value, Dictionary<string, int> dimension)
        {
			if(isEnabled)
			{
				gameAnalyticsHandler.SetCustomDimension02(value, dimension);
			}
        }

        public void SetCustomDimension03(int value, Dictionary<string, int> dimension)
        {
			if(isEnabled)
			{
				gameAnalyticsHandler.SetCustomDimension03(value, dimension);
			}
        }

        public void SetUserProperty(string propertyLabel, int value, List<int> valueList)
		{
			if(isEnabled)
			{
				firebaseAnalyticsHandler.SetUserProperty(propertyLabel, value, valueList);
			}
		}
		
		public void SetUserProperty(string propertyLabel, string value)
		{
			if(isEnabled)
			{
				firebaseAnalyticsHandler.SetUserProperty(propertyLabel, value);
			}
		}
		#endregion
		
		#region Facebook Application Pause
		public void OnApplicationPause(bool paused)
		{
			if(isEnabled)
			{
				// Only Facebook reacts to pause and resume. While analytics is disabled, a resume
				// neither reactivates nor re-initializes the Facebook SDK.
				facebookAnalyticsHandler.OnApplicationPause(paused);
			}
		}
		#endregion
	}
}
