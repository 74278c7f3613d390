// Stand-in for the Android local-notifications plugin (global namespace): scheduling and
// cancelling are written to the log, and the scheduled ones are kept in a list. Nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum NotificationIcon { Bell, Clock, Event, Heart, Message, Star }

public static class AndroidNotifications
{
    /// <summary>Notifications scheduled since the last CancelAll: delay, title and message.</summary>
    public static readonly List<(TimeSpan delay, string title, string message)> scheduled = new List<(TimeSpan, string, string)>();

    public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
    {
        scheduled.Add((delay, title, message));
        Debug.Log("Notification scheduled in " + delay + ": " + title + " " + message);
        return scheduled.Count;
    }

    public static void CancelAll()
    {
        scheduled.Clear();
        Debug.Log("Notifications cancelled");
    }
}
