/*
 * Keeps the offset between the server clock and local UTC: SetTime stores server time minus local
 * time and UtcNow adds it back, so a server 5 minutes ahead makes UtcNow run 5 minutes ahead;
 * before SetTime the offset is zero.
 */
using System;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public static class ServerSettings
    {
        public static byte secretKey;

        public static float ExpPerFriendAddMultiplier = 0.5f; 

        static TimeSpan serverTimeDelta;
        public static TimeSpan ServerTimeDelta
        {
            get { return serverTimeDelta; }
        }
        public static DateTime UtcNow
        {
            get { return DateTime.UtcNow + serverTimeDelta; }
        }
        public static void SetTime(DateTime servertime)
        {
            serverTimeDelta = servertime - DateTime.UtcNow;
            Debug.Log("[ServerSettings.SetTime] ServerTimeDelta.TotalHours: " + serverTimeDelta.TotalHours);
        }
    }
}
