/*
 * Wraps the GameAnalytics SDK. Initialize creates the scene object that holds the SDK component,
 * then starts the SDK. Design events are sent with or without a numeric value. Three
 * custom-dimension slots are set by mapping an integer onto named thresholds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameAnalyticsSDK;

namespace DalraVo.TransportLayer.Production
{
    public class GameAnalyticsHandler
    {
        #region Constructors
        public GameAnalyticsHandler()
        {

        }
        #endregion

        #region Initialization
        public void Initialize()
        {
            // The component is added before GameAnalytics.Initialize runs. Each call creates
            // another GameAnalytics GameObject, so call Initialize once.
            CreateGameAnalyticsObject();
            GameAnalytics.Initialize();
        }

        private void CreateGameAnalyticsObject()
        {
                GameObject obj = new GameObject("GameAnalytics");
                obj.AddComponent<GameAnalytics>();
        }
        #endregion

        #region SendEvent
        public void SendEvent(string eventName)
        {
            GameAnalytics.NewDesignEvent(eventName);
        }
        
        public void SendEvent(string eventName, float value)
        {
            GameAnalytics.NewDesignEvent(eventName, value);
        }
        #endregion

        #region CustomDimension        
        /// <summary>
        /// The dictionary's values are ascending thresholds and its keys are dimension names. This
        /// sets the key of the largest threshold not above value, or the first key when value is
        /// below all thresholds. With {low:0, mid:10, high:50}: 5 sets "low", 25 sets "mid", and 50
        /// or more sets "high".
        /// </summary>
        public void SetCustomDimension01(int value, Dictionary<string, int> dimension)
        {
            // The dictionary's enumeration order defines the threshold order. An empty dictionary
            // throws here on ElementAt(-1).
            if(value >= dimension.Values.ElementAt(dimension.Count - 1))
            {
                GameAnalytics.SetCustomDimension01(dimension.Keys.ElementAt(dimension.Count - 1));
            }
            else
            {
                // In this branch value is below the last threshold, so the loop sets the dimension
                // exactly once before breaking.
                for(int i = 0; i < dimension.Count; i++)
                {
                    if(value < dimension.Values.ElementAt(i))
                    {
                        if(i - 1 >= 0)
                        {
                            GameAnalytics.SetCustomDimension01(dimension.Keys.ElementAt(i - 1));
                        }
                        else
                        {
                            GameAnalytics.SetCustomDimension01(dimension.Keys.ElementAt(0));
                        }
                        break;
                    }
                } 
            }
        }

        /// <summary>
        /// Same bucketing as SetCustomDimension01, written to custom dimension slot 02.
        /// </summary>
        public void SetCustomDimension02(int value, Dictionary<string, int> dimension)
        {
            if(value >= dimension.Values.ElementAt(dimension.Count - 1))
            {
                GameAnalytics.SetCustomDimension02(dimension.Keys.ElementAt(dimension.Count - 1));
            }
            else
            {
                for(int i = 0; i < dimension.Count; i++)
                {
                    if(value < dimension.Values.ElementAt(i))
                    {
                        if(i - 1 >= 0)
                        {
                            GameAnalytics.SetCustomDimension02(dimension.Keys.ElementAt(i - 1));
                        }
                        else
                        {
                            GameAnalytics.SetCustomDimension02(dimension.Keys.ElementAt(0));
                        }
                        break;
                    }
                } 
            }
        }

        /// <summary>
        /// Same bucketing again, written to custom dimension slot 03.
        /// </summary>
        public void SetCustomDimension03(int value, Dictionary<string, int> dimension)
        {
            if(value >= dimension.Values.ElementAt(dimension.Count - 1))
            {
                GameAnalytics.SetCustomDimension03(dimension.Keys.ElementAt(dimension.Count - 1));
            }
            else
            {
                for(int i = 0; i < dimension.Count; i++)
                {
                    if(value < dimension.Values.ElementAt(i))
                    {
                        if(i - 1 >= 0)
                        {
                            GameAnalytics.SetCustomDimension03(dimension.Keys.ElementAt(i - 1));
                        }
                        else
                        {
                            GameAnalytics.SetCustomDimension03(dimension.Keys.ElementAt(0));
                        }
                        break;
                    }
                } 
            }
        }
        #endregion
    }
}
