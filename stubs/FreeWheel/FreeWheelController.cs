// Stand-in for the Java side of the FreeWheel ad service (and the Unity player class it is reached through): answers through the engine's message path.
using System.Collections.Generic;
using UnityEngine;

namespace com.unity3d.player
{
    /// <summary>Answers Java's com.unity3d.player.UnityPlayer.</summary>
    public static class UnityPlayer
    {
        public static readonly object currentActivity = new object();
    }
}

namespace com.tallavex.services
{
    /// <summary>
    /// Answers Java's com.tallavex.services.FreeWheelController. A request loads a slot and
    /// answers SLOT_LOADED; a show answers SHOW_STARTED then SHOW_ENDED. Each answer reaches the
    /// object and method named at init, one per frame, in a frame after the call.
    /// </summary>
    public static class FreeWheelController
    {
        public static object activity;
        public static string objectName;
        public static string callbackName;
        /// <summary>The last server info, "url, network, profile, section, asset".</summary>
        public static string serverInfo;

        static bool slotLoaded;
        static readonly Queue<string> messages = new Queue<string>();
        /// <summary>How many queued messages were queued before the last frame ended.</summary>
        static int ready;
        static FreeWheelMessagePump pump;

        static FreeWheelController()
        {
            Engine.Resetting += () =>
            {
                activity = null;
                objectName = callbackName = serverInfo = null;
                slotLoaded = false;
                messages.Clear();
                ready = 0;
            };
        }

        public static void init(object activity, string objectName, string callbackName)
        {
            FreeWheelController.activity = activity;
            FreeWheelController.objectName = objectName;
            FreeWheelController.callbackName = callbackName;
        }

        public static void setServerInfo(string serverURL, int networkID, string profile, string siteSection, string videoAssetID)
        {
            serverInfo = string.Join(", ", serverURL, networkID, profile, siteSection, videoAssetID);
        }

        public static void requestAds()
        {
            Send("SLOT_LOADED");
        }

        public static void showAds()
        {
            slotLoaded = false;
            Send("SHOW_STARTED");
            Send("SHOW_ENDED");
        }

        public static bool isReadyToPlayAds()
        {
            return slotLoaded;
        }

        static void Send(string message)
        {
            if (pump == null)
            {
                GameObject host = new GameObject("~FreeWheel");
                Object.DontDestroyOnLoad(host);
                pump = host.AddComponent<FreeWheelMessagePump>();
            }
            messages.Enqueue(message);
        }

        internal static void Deliver(FreeWheelMessagePump caller)
        {
            if (caller != pump || ready == 0)
                return;
            ready--;
            string message = messages.Dequeue();
            if (message == "SLOT_LOADED")
                slotLoaded = true;
            GameObject receiver = GameObject.Find(objectName);
            if (receiver != null)
                receiver.SendMessage(callbackName, message, SendMessageOptions.DontRequireReceiver);
        }

        internal static void EndFrame(FreeWheelMessagePump caller)
        {
            if (caller == pump)
                ready = messages.Count;
        }
    }

    /// <summary>The hidden object that delivers the queued answers.</summary>
    class FreeWheelMessagePump : MonoBehaviour
    {
        void Update()
        {
            FreeWheelController.Deliver(this);
        }

        void LateUpdate()
        {
            FreeWheelController.EndFrame(this);
        }
    }
}
