using System;

using UnityEngine;

namespace DalraVo.TransportLayer
{
    public class SessionCounter
    {
        private static SessionCounter instance;

        public static Action OnSessionCountChanged;


        /// <summary>
        /// Gets the singleton instance of SessionCounter.
        /// </summary>
        public static SessionCounter Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SessionCounter();
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets and sets the count of app sessions.
        /// </summary>
        public static int SessionCount
        {
            get { return PlayerPrefs.GetInt("AppSessionCount", 0); }
            set
            {
                PlayerPrefs.SetInt("AppSessionCount", value);

                if (OnSessionCountChanged != null)
                {
                    OnSessionCountChanged();
                }
            }
        }

        public static string LastSessionDate
        {
            get { return PlayerPrefs.GetString("LastSessionDate", "None"); }
            set { PlayerPrefs.SetString("LastSessionDate", value); }
        }
        public static int ConsecutiveDayCount
        {
            get { return PlayerPrefs.GetInt("ConsecutiveDayCount", 0); }
            set { PlayerPrefs.SetInt("ConsecutiveDayCount", value); }
        }

        private DateTime pauseTime;

        private bool started;

        public static void DayCountCalculation()
        {
            // Check if this is the first time the application is opened.
            if (LastSessionDate == "None")
            {
                LastSessionDate = DateTime.UtcNow.ToString();
            }

            // Increase the day count value on the next day; after a skipped day it starts again.
            if (DateTime.UtcNow.Date > Convert.ToDateTime(LastSessionDate).Date)
            {
                ConsecutiveDayCount = DateTime.UtcNow.Date == Convert.ToDateTime(LastSessionDate).Date.AddDays(1) ? ConsecutiveDayCount + 1 : 0;

                // Save the last session date.
                LastSessionDate = DateTime.UtcNow.ToString();
            }
        }

        /// <summary>
        /// Increases the session count when the application returns after at least 1 minute in background.
        /// </summary>
        /// <param name="paused">True when the app is in background.</param>
        public void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                pauseTime = System.DateTime.Now;
                started = true;
            }
            else if (started)
            {
                if ((System.DateTime.Now - pauseTime).TotalSeconds >= 60)
                {
                    SessionCount++;
                }
            }
        }
    }
}
