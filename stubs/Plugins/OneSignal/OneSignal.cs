// Stand-in for the OneSignal push SDK (global OneSignal types, OneSignalPush.MiniJSON): initialising hands
// out this install's player id (kept in PlayerPrefs); no push service reaches this machine, so no
// notification arrives unless a test's own call to OneSignal.OpenNotification opens one.
using System;
using System.Collections.Generic;
using UnityEngine;

public class OneSignal : MonoBehaviour
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    private const string PlayerIdKey = "OneSignalPlayerId";

    private static NotificationOpened opened;

    private static IdsAvailableCallback idsAvailable;

    public static OSInFocusDisplayOption inFocusDisplayType { get; set; } = OSInFocusDisplayOption.InAppAlert;

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        return new UnityBuilder();
    }

    /// <summary>
    /// Hands the player id over once this install has one: at once if init has given it, else when init does.
    /// </summary>
    public static void IdsAvailable(IdsAvailableCallback inIdsAvailableDelegate)
    {
        idsAvailable = inIdsAvailableDelegate;
        if (PlayerPrefs.HasKey(PlayerIdKey))
        {
            GiveIds();
        }
    }

    private static void GiveIds()
    {
        IdsAvailableCallback callback = idsAvailable;
        idsAvailable = null;
        callback?.Invoke(PlayerPrefs.GetString(PlayerIdKey), null);
    }

    /// <summary>
    /// For tests only: opens a notification as if the user tapped it, handing it to the app's handler.
    /// </summary>
    public static void OpenNotification(string body, Dictionary<string, object> additionalData)
    {
        var payload = new OSNotificationPayload { body = body, additionalData = additionalData };
        opened?.Invoke(new OSNotificationOpenedResult { notification = new OSNotification { payload = payload } });
    }

    public class UnityBuilder
    {
        private NotificationOpened notificationOpened;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            this.notificationOpened = inNotificationOpenedDelegate;
            return this;
        }

        public UnityBuilder Settings(Dictionary<string, bool> settings)
        {
            return this;
        }

        public void EndInit()
        {
            opened = this.notificationOpened;
            if (!PlayerPrefs.HasKey(PlayerIdKey))
            {
                PlayerPrefs.SetString(PlayerIdKey, Guid.NewGuid().ToString());
                PlayerPrefs.Save();
                GiveIds();
            }
        }
    }
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public class OSNotification
{
    public enum DisplayType
    {
        Notification,
        InAppAlert,
        None
    }

    public DisplayType displayType;

    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public string body;

    public Dictionary<string, object> additionalData;
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }
    }
}
