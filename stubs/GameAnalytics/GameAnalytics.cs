// Stand-in for the GameAnalytics SDK: keeps and logs the design events it is sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public class DesignEvent
        {
            public string eventName;
            /// <summary>Null when the event was sent without a value.</summary>
            public float? eventValue;
        }

        /// <summary>Every design event in the order sent.</summary>
        public static List<DesignEvent> designEvents = new List<DesignEvent>();

        static GameAnalytics()
        {
            Engine.Resetting += () => designEvents.Clear();
        }

        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("GameAnalytics: design event " + eventName);
            designEvents.Add(new DesignEvent { eventName = eventName });
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("GameAnalytics: design event " + eventName + " = " + eventValue);
            designEvents.Add(new DesignEvent { eventName = eventName, eventValue = eventValue });
        }
    }
}
