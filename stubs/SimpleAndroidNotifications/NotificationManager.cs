// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications): a notification is
// logged and given an id; nothing is shown.
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell, Message }

    public static class NotificationManager
    {
        static int s_lastId;

        static NotificationManager() { Host.Resetting += () => s_lastId = 0; }

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            int id = ++s_lastId;
            Debug.Log("NotificationManager: #" + id + " in " + delay + " \"" + title + "\": " + message);
            return id;
        }

        public static void CancelAll() { Debug.Log("NotificationManager: cancel all"); }
    }
}
