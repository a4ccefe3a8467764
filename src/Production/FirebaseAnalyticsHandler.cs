/*
 * Converts analytics calls into Firebase Analytics events and user properties. The event overloads
 * turn a dictionary into Firebase Parameter objects. The user-property and custom-dimension
 * methods map an integer onto ascending thresholds and report the bucket it falls in.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Firebase.Analytics;

namespace DalraVo.TransportLayer.Production
{
    public class FirebaseAnalyticsHandler
    {
        #region Constructors
        public FirebaseAnalyticsHandler()
        {

        }
        #endregion

        #region SendEvent
        public void SendEvent(string eventName)
        {
            FirebaseAnalytics.LogEvent(eventName);
        }

        public void SendEvent(string label, Dictionary<string, object> parameters, float value)
        {
            // Only string and float values are accepted, and the type must match exactly. Any
            // other type, such as int or double, is left out of the event after the warning. A
            // null value throws on GetType.
            Parameter[] parameterSet = new Parameter[parameters.Count + 1];
            // There is one slot per entry plus one for "Value", and a skipped entry leaves its
            // slot null. Keys and values are read at the same index i, and both follow the
            // dictionary's entry order, so they stay paired.
            for(int i = 0; i < parameters.Count; i++)
            {
                if(parameters.Values.ElementAt(i).GetType() == typeof(string))
                {
                    parameterSet[i] = new Parameter(parameters.Keys.ElementAt(i), parameters.Values.ElementAt(i).ToString());
                }
                else if(parameters.Values.ElementAt(i).GetType() == typeof(float))
                {
                    parameterSet[i] = new Parameter(parameters.Keys.ElementAt(i), (float)parameters.Values.ElementAt(i));
                }
                else
                {
                    Debug.LogWarning("Parameter type must be string or float.");
                }
            }
            parameterSet[parameters.Count] = new Parameter("Value", value);
            // Null slots are dropped before logging. For {"a":"x","b":3} with 3 an int, the slots
            // are [a, null, Value] and the event carries a and Value.
            FirebaseAnalytics.LogEvent(label, parameterSet.Where(p => p != null).ToArray()); 
        }

        public void SendEvent(string label, Dictionary<string, object> parameters)
        {
            Parameter[] parameterSet = new Parameter[parameters.Count];
            for(int i = 0; i < parameters.Count; i++)
            {
                if(parameters.Values.ElementAt(i).GetType() == typeof(string))
                {
                    parameterSet[i] = new Parameter(parameters.Keys.ElementAt(i), parameters.Values.ElementAt(i).ToString());
                }
                else if(parameters.Values.ElementAt(i).GetType() == typeof(float))
                {
                    parameterSet[i] = new Parameter(parameters.Keys.ElementAt(i), (float)parameters.Values.ElementAt(i));
                }
                else
                {
                    Debug.LogWarning("Parameter type must be string or float.");
                }
            }
            // Same conversion without the extra "Value" parameter. An empty dictionary logs the
            // event with no parameters.
            FirebaseAnalytics.LogEvent(label, parameterSet.Where(p => p != null).ToArray()); 
        }
        #endregion

        #region UserProperties
        /// <summary>
        /// valueList holds ascending thresholds. The property becomes the largest threshold not
        /// above value, or the first threshold when value is below them all. With [0, 10, 50]: 25
        /// gives "10", 60 gives "50" and -3 gives "0". An empty list throws on index Count - 1.
        /// </summary>
        public void SetUserProperty(string propertyLabel, int value, List<int> valueList)
        {
            if(value >= valueList[valueList.Count - 1])
            {
                FirebaseAnalytics.SetUserProperty(propertyLabel, valueList[valueList.Count - 1].ToString());
            }
            else
            {
                // Here value is below the last threshold, so the loop always finds some i and sets
                // the property exactly once.
                for(int i = 0; i < valueList.Count; i++)
                {
                    if(value < valueList[i])
                    {
                        if(i - 1 >= 0)
                        {
                            FirebaseAnalytics.SetUserProperty(propertyLabel, valueList[i - 1].ToString());
                        }
                        else
                        {
                            FirebaseAnalytics.SetUserProperty(propertyLabel, valueList[0].ToString());
                        }
                        break;
                    }
                } 
            }
        }

        public void SetUserProperty(string propertyLabel, string value)
        {
            FirebaseAnalytics.SetUserProperty(propertyLabel, value);
        }
        #endregion
    
        #region Custom Dimension
        /// <summary>
        /// Uses the same bucketing as the list overload, but the dictionary values are the
        /// thresholds and the matching key is reported, in the dictionary's enumeration order. With
        /// {low:0, mid:10, high:50}, a value of 25 sets "mid". An empty dictionary throws at
        /// ElementAt(-1).
        /// </summary>
        public void SetCustomDimension(string label, int value, Dictionary<string, int> dimension)
        {
            if(value >= dimension.Values.ElementAt(dimension.Count - 1))
            {
                FirebaseAnalytics.SetUserProperty(label, dimension.Keys.ElementAt(dimension.Count - 1));
            }
            else
            {
                for(int i = 0; i < dimension.Count; i++)
                {
                    if(value < dimension.Values.ElementAt(i))
                    {
                        if(i - 1 >= 0)
                        {
                            FirebaseAnalytics.SetUserProperty(label, dimension.Keys.ElementAt(i - 1));
                        }
                        else
                        {
                            FirebaseAnalytics.SetUserProperty(label, dimension.Keys.ElementAt(0));
                        }
                        break;
                    }
                } 
            }
        }    
        #endregion
    }
}
