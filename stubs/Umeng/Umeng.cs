// Stand-in for the Umeng analytics SDK (Umeng): each call is logged with its arguments.
using UnityEngine;

namespace Umeng
{
    public class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Debug.Log("Umeng.Analytics.StartWithAppKeyAndChannelId(" + appKey + ", " + channelId + ")");
        }

        public static void SetLogEnabled(bool value)
        {
            Debug.Log("Umeng.Analytics.SetLogEnabled(" + value + ")");
        }

        /// <summary>
        /// Only logs here; on a device the real SDK passes the event to its native analytics
        /// library.
        /// </summary>
        public static void Event(string eventId, string label)
        {
            Debug.Log("Umeng.Analytics.Event(" + eventId + ", " + label + ")");
        }
    }

    public class GA : Analytics
    {
        public static void StartLevel(string level)
        {
            Debug.Log("Umeng.GA.StartLevel(" + level + ")");
        }

        public static void FailLevel(string level)
        {
            Debug.Log("Umeng.GA.FailLevel(" + level + ")");
        }

        public static void FinishLevel(string level)
        {
            Debug.Log("Umeng.GA.FinishLevel(" + level + ")");
        }

        public static void SetUserLevel(int level)
        {
            Debug.Log("Umeng.GA.SetUserLevel(" + level + ")");
        }
    }
}
