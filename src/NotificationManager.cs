using System;
using System.Collections.Generic;

using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Get notification permission state
    /// </summary>
    public class CGOSPermissionState
    {
        /// <summary>
        /// Gets a value indicating whether the user has been prompted to accept notifications.
        /// <value>True if the user has been prompted, otherwise false.</value>
        /// </summary>
        public bool hasPrompted;

        /// <summary>
        /// Gets the notification permission status.
        /// <value><see cref="CGOSNotificationPermission" /> is the notification
        /// permission status enumeration.</value>
        /// </summary>
        public CGOSNotificationPermission status;
    }

    /// <summary>
    /// Get notification subscription status
    /// </summary>
    public class CGOSSubscriptionState
    {
        /// <summary>
        ///  Gets a value indicating whether the user has agreed to receive notifications.
        /// <value>True if the user has agreed to receive notifications, otherwise false.</value>
        /// </summary>
        public bool userSubscriptionSetting;
        /// <summary>
        ///  Gets the OneSignal user ID.
        /// <value>The user ID, or null if one has not been provisioned yet.</value>
        /// </summary>
        public string userId;
        /// <summary>
        ///  Gets the push token value.
        /// <value>The push token value, or null if one has not been provisioned yet.</value>
        /// </summary>
        public string pushToken;
        /// <summary>
        ///  Gets a value indicating whether the device is ready to receive OneSignal notifications.
        /// <value>True if the app is registered for notifications, otherwise false.</value>
        /// </summary>
        public bool subscribed;
    }

    /// <summary>
    /// Get Email subscription status
    /// </summary>
    public class CGOSEmailSubscriptionState
    {
        /// <summary>
        ///  Email user ID.
        /// <value>The user ID, or null if one has not been provisioned yet.</value>
        /// </summary>
        public string emailUserId;
        /// <summary>
        ///  Gets the email address.
        /// <value>The email address associated with the user.</value>
        /// </summary>
        public string emailAddress;
        /// <summary>
        ///  Gets a value indicating whether the user is ready to receive OneSignal email.
        /// <value>True if the app is registered to receive email, otherwise false.</value>
        /// </summary>
        public bool subscribed;
    }

    /// <summary>
    /// Class containing fields that hold all the notification data.
    /// </summary>
    public class CGOSNotification
    {
        /// <summary>
        /// <para>Indicates how the notification was displayed to the user.</para>
        /// <list type="bullet">
        /// <item>Notification (0) - User tapped notification in Android Notification Center or the iOS Lock Screen.</item>
        /// <item>InAppAlert (1) - In-App Alert notification shown to the user.</item>
        /// <item>None (2) - No notification shown to the user.</item>
        /// </list>
        /// </summary>
        public enum DisplayType { Notification = 0, InAppAlert = 1, None = 2 }

        /// <summary>
        /// The ID for the notification. Is null if the notification was displayed in another app on Android.
        /// </summary>
        public int androidNotificationId;
        /// <summary>
        /// Indicates if the app was in focus when the notification was received.
        /// </summary>
        public bool isAppInFocus;
        /// <summary>
        /// Indicates if the app has shown the notification.
        /// </summary>
        public bool shown;
        /// <summary>
        /// Indicates if this is a data-only notification and did not display anything or play a sound/vibrate.
        /// </summary>
        public bool silentNotification;
        /// <summary>
        /// Indicates how the notification was displayed to the user.
        /// </summary>
        public DisplayType displayType;
        /// <summary>
        /// A class holding all the data for the notification.
        /// </summary>
        public CGOSNotificationPayload payload;
    }

    /// <summary>
    /// Class containing fields that hold all the remote notification data from OneSignal Dashboard and REST API.
    /// </summary>
    public class CGOSNotificationPayload
    {
        /// <summary>
        /// A unique identifier for the notification.
        /// </summary>
        public string notificationID;
        /// <summary>
        /// Specifies the “sound” to play when the device receives the notification.
        /// </summary>
        /// <example>Example -> sound: "beep.wav"</example>
        public string sound;
        /// <summary>
        /// The title of the notification.
        /// </summary>
        public string title;
        /// <summary>
        /// The body of the notification.
        /// </summary>
        public string body;
        /// <summary>
        /// The subtitle of the notification.
        /// </summary>
        public string subtitle;
        /// <summary>
        /// The URL to launch when the user taps on the notification.
        /// </summary>
        public string launchURL;
        /// <summary>
        /// Specifies additional properties of the payload.
        /// </summary>
        public Dictionary<string, object> additionalData;
        /// <summary>
        /// Member has not used in Unity.
        /// </summary>
        public Dictionary<string, object> actionButtons;
        /// <summary>
        /// Indicates if the notification was sent as content available.
        /// </summary>
        public bool contentAvailable;
        /// <summary>
        /// Used to specify the actual number shown in the badge of your app's icon on the home screen
        /// </summary>
        public int badge;
        /// <summary>
        /// Specifies the exact filename for images in an Android notification.
        /// </summary>
        public string smallIcon;
        /// <summary>
        /// Specifies the exact filename for images shown on the right-hand side of the Android notification.
        /// If not provided, defaults to the app icon. If that icon is not found in the local app.
        /// It will be downloaded from the given URL.
        /// This field is useful for user avatars and for personalized content.
        /// </summary>
        public string largeIcon;
        /// <summary>
        /// Specifies an image to appear when the Android notification is expanded to the BigPictureStyle notification style view.
        /// </summary>
        public string bigPicture;
        /// <summary>
        /// This specifies the accent color displayed behind the letters and icon image of an Android notification.
        /// Example RED: “smallIconAccentColor”: “FFFF0000”
        /// </summary>
        public string smallIconAccentColor;
        /// <summary>
        /// Specifies the LED color of the Android notification.
        /// Example RED: “ledColor”: “FFFF0000”
        /// </summary>
        public string ledColor;
        /// <summary>
        /// A custom value that allows Android apps to display only the most recent notification from a group and 
        /// clear the others when the user dismisses that notification.
        /// </summary>
        public string groupKey;
        /// <summary>
        /// Override the text value shown in the Android notification summary.
        /// </summary>
        public string groupMessage;
        /// <summary>
        /// Only used with Android but is mandatory
        /// Your projectNumber also known as sender_id here https://developers.google.com/cloud-messaging/gcm
        /// </summary>
        public string fromProjectNumber;
        /// <summary>
        /// Android lock screen visibility state. (-1 : private, 0 : secret, 1 : public)
        /// </summary>
        //ANDROID ONLY
        public int lockScreenVisibility = 1;
    }

    /// <summary>
    /// Class detailing the user's interactions with the notification.
    /// </summary>
    public class CGOSNotificationOpenedResult
    {
        /// <summary>
        /// Instance of a <see cref="CGOSNotificationAction" /> class
        /// that details the action the user took on the notification.
        /// </summary>
        public CGOSNotificationAction action;
        /// <summary>
        /// Instance of a <see cref="CGOSNotification" /> class
        /// that details the notification body.
        /// </summary>
        public CGOSNotification notification;
    }

    /// <summary>
    /// More detailed info about what <see cref="CGOSNotification">the notification</see> action a user made.
    /// </summary>
    public class CGOSNotificationAction
    {
        /// <summary>
        /// <para>The type of action taken on the notification.</para>
        /// <list type="bullet">
        /// <item>Opened (0) - User tapped notification body.</item>
        /// <item>ActionTaken (1) - User tapped an action button.</item>
        /// </list>
        /// </summary>
        public enum ActionType { Opened = 0, ActionTaken = 1 }
        /// <summary>
        /// The <see cref="ActionType" /> of notification action.
        /// </summary>
        public ActionType type;
        /// <summary>
        /// The id which was specified with the action buttons when crafting the notification.
        /// only available if the user taps on one of the action buttons, otherwise its null.
        /// </summary>
        public string actionID;
    }
    /// <summary>
    /// Notification permission status of the device.
    /// </summary>
    public enum CGOSNotificationPermission
    {
        NotDetermined,
        Denied,
        Authorized
    }

    /// <summary>
    /// Push notifications through OneSignal.
    /// </summary>
    public class NotificationManager
    {
        #region Variables
        private bool isInitialized = false;
        #endregion

        #region Initialization
        public event Action OnInitialized;
        /// <summary>
        /// Repeat calls only log, and OnInitialized fires only on the first call.
        /// </summary>
        public void Initialize(NotificationManagerConfig notificationManagerConfig)
        {
            if (!isInitialized)
            {
                OneSignal.StartInit(notificationManagerConfig.appId, notificationManagerConfig.projectNumber).EndInit();
                isInitialized = true;

                if (OnInitialized != null)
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

        #region Privacy Consent
        /// <summary>
        /// Holds notifications back until UserDidProvideConsent(true) when required.
        /// </summary>
        public void SetRequiresUserPrivacyConsent(bool required)
        {
            OneSignal.SetRequiresUserPrivacyConsent(required);
        }

        public void UserDidProvideConsent(bool consent)
        {
            OneSignal.UserDidProvideConsent(consent);
        }
        #endregion
    }
}
