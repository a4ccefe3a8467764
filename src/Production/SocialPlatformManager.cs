using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    public class SocialPlatformManager
    {
        #region Variables
        private const string LOGGED_IN = "SocialPlatformLoggedIn";
        #endregion

        #region Initialization
        public void Initialize(bool authenticate)
        {
            if (authenticate)
            {
                Authenticate();
            }
        }
        #endregion

        #region Authentication
        /// <summary>
        /// True once a sign-in has succeeded on this device.
        /// </summary>
        public bool IsLoggedin
        {
            get { return PlayerPrefs.GetInt(LOGGED_IN, 0) == 1; }
        }

        public void Authenticate()
        {
            Social.localUser.Authenticate(success =>
            {
                if (success)
                {
                    PlayerPrefs.SetInt(LOGGED_IN, 1);
                }
            });
        }

        /// <summary>
        /// Signs a signed-in user in again when the session was lost while in background.
        /// </summary>
        public void OnApplicationPause(bool paused)
        {
            if (!paused && IsLoggedin && !Social.localUser.authenticated)
            {
                Authenticate();
            }
        }
        #endregion
    }
}
