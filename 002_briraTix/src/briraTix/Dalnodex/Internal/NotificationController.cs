/*
 * Registers the app with OneSignal push and turns opened notifications into events on the
 * EventBus. RequestNotificationLogin must run first: it sets up the handlers. IdsAvailable later
 * stores the OneSignal user ID behind CurrentUserID and posts RegisterForNotification so listeners
 * can read it. An opened notification with additional data posts OnRequestRecentlyAdded and, when
 * it carries a fulfillment value, OnSendFulfilled with that value.
 */
using OneSignalPush.MiniJSON;
using System.Collections.Generic;
using UnityEngine;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Utilities.Annotations;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Internal
{
    public class NotificationController : BaseController
    {
        private static readonly string OneSignalID = "YOUR_ONESIGNAL_APP_ID";

        [Inject]
        public OnSendFulfilled OnSendFulfilled { get; internal set; }

        [Inject]
        public OnRequestRecentlyAdded OnRequestRecentlyAdded { get; internal set; }
        public NotificationController()
        {
            // Gives OnSendFulfilled an instance from construction, since HandleNotification writes
            // into it.
            OnSendFulfilled = new OnSendFulfilled();
        }

        public string CurrentUserID
        {
            get
            {
                // Empty until OneSignal reports its IDs through IdsAvailable.
                return currentUserID;
            }
        }

        public void RequestNotificationLogin()
        {
            // The settings turn on the automatic permission prompt and turn off opening launch
            // URLs inside the app.
            OneSignal.StartInit(OneSignalID, null).
                HandleNotificationOpened(this.HandleNotificationOpened).
                Settings(new Dictionary<string, bool>() { { "kOSSettingsAutoPrompt", true }, { "kOSSettingsInAppLaunchURL", false } }).EndInit();
            // Notifications arriving while the app is in focus still show as system notifications.
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

            // The ids are handed over once the push subscription has them, which on a first
            // launch may be after init returns.
            OneSignal.IdsAvailable(this.IdsAvailable);
        }

        //==============================================
        private string currentUserID = string.Empty;

        private void IdsAvailable(string userID, string pushToken)
        {
            currentUserID = userID;

            RegisterForNotification tempNotificationData = new RegisterForNotification();
            // The event carries no data; CurrentUserID is already set when listeners receive it.
            EventBus.Instance.PostEvent(tempNotificationData);
        }

        private void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            OSNotificationPayload payload = result.notification.payload;
            string message = payload.body;
            Debug.Log("GameControllerExample:HandleNotificationReceived: " + message);
            Debug.Log("displayType: " + result.notification.displayType);
            Dictionary<string, object> additionalData = payload.additionalData;

            // Notifications with no additional data stop here, so they trigger neither
            // OnRequestRecentlyAdded nor a fulfillment.
            if (additionalData == null)
            {
                Debug.Log("[HandleNotificationReceived] Additional Data == null");
                return;
            }
            Debug.Log("[HandleNotificationReceived] message " + message + ", additionalData: " + Json.Serialize(additionalData));
            HandleNotification(message, additionalData, true);
        }

        private void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
        {
            EventBus.Instance.PostEvent(OnRequestRecentlyAdded);
            
            //The additionalData is a dictionary, we can use to send parameters.
            if ( (additionalData != null) && additionalData.ContainsKey("fulfillment"))
            {
                // The value goes through ToString, so whatever JSON type sits under fulfillment
                // arrives as a string GUID.
                OnSendFulfilled.FulfilledSongServerGUID = additionalData["fulfillment"].ToString();
                EventBus.Instance.PostEvent(OnSendFulfilled);
            }

        }

        public void SendLocalNotification(UserSong p_userSong )
        {
        }
    }
}
