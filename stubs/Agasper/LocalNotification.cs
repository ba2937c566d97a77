// Stand-in for the device's local-notification plug-in: it keeps what is scheduled and
// cancelled in lists the host can read; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Agasper.Notification
{
    public static class LocalNotification
    {
        public class Action
        {
        }

        public class Scheduled
        {
            public int id;
            public TimeSpan delay;
            public string title;
            public string message;
        }

        public static readonly List<Scheduled> Pending = new List<Scheduled>();
        public static readonly List<int> Cancelled = new List<int>();

        /// <summary>
        /// Only id, delay, title and message are kept; colour, sound, vibration, lights, icons,
        /// channel and actions are ignored, unlike the device plug-in.
        /// </summary>
        public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel, params Action[] actions)
        {
            Pending.Add(new Scheduled { id = id, delay = delay, title = title, message = message });
        }

        public static void CancelNotification(int id)
        {
            Cancelled.Add(id);
            Pending.RemoveAll(n => n.id == id);
        }

        public static void ClearNotifications()
        {
            Pending.Clear();
        }
    }
}
