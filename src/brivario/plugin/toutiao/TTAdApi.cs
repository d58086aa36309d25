/*
 * Wraps static calls into Android Java bridge classes for ad operations and analytics init.
 * Argument classes are serialized to JSON with JsonUtility and passed as strings. Each TTAdApi
 * call parses the Java side's string reply with BridgeResult.FromJson, and TTAdEvent parses JSON
 * event messages. The AndroidJavaClass handles are static fields, created when their class is
 * first used.
 */
using System;
using UnityEngine;

namespace brivario.plugin.toutiao
{
    /// <summary>
    /// JsonUtility.ToJson uses these public field names as the JSON keys sent to the bridge.
    /// </summary>
    [Serializable]
    public class TTArgInit
    {
        public string appId;
        public string appName;
        public bool useTextureView;
        public bool debug;
        public bool allowShowNotify;
        public bool allowShowPageWhenScreenLock;
        public bool supportMultiProcess;

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }
    }

    [Serializable]
    public class TTArgAdSlot
    {
        public string codeId;
        public string orientation;
        public int imageAcceptedWidth;
        public int imageAcceptedHeight;
        public bool supportDeepLink;
        public int adCount;
        public string rewardName;
        public int rewardAmount;
        public string userID;
        public string mediaExtra;

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }
    }

    [Serializable]
    public class TTAdEvent
    {
        public string listener;
        public string funcName;
        public string adCodeId;
        public int errCode;
        public string errMsg;
        public string adTag;
        public string usrData;

        /// <summary>
        /// Returns null for null or empty input instead of parsing it; fields absent from the JSON
        /// keep their default values.
        /// </summary>
        public static TTAdEvent FromJson(String jsonStr)
        {
            if (jsonStr == null || "" == jsonStr)
            {
                return null;
            }
            return JsonUtility.FromJson<TTAdEvent>(jsonStr);
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }
    }

    public class TTAdApi
    {

        private static bool isInited = false;

        protected static AndroidJavaClass TTAdBridge = new AndroidJavaClass("com.brivario.sdk.TTAdBridge");

        public static BridgeResult InitSdk(TTArgInit config)
        {
            // Has no once-only guard, so every call reaches the Java initSdk again, unlike
            // OpenApiBridge.InitSdk.
            return BridgeResult.FromJson(TTAdBridge.CallStatic<string>("initSdk", config.ToJson()));
        }

        public static BridgeResult HasAd(string adType)
        {
            return BridgeResult.FromJson(TTAdBridge.CallStatic<string>("hasAd", adType));
        }

        public static BridgeResult LoadAd(string adType, TTArgAdSlot slot, string tag)
        {
            return BridgeResult.FromJson(TTAdBridge.CallStatic<string>("loadAd", adType, slot.ToJson(), tag));
        }

        public static BridgeResult ShowAd(string adType, string usrData)
        {
            return BridgeResult.FromJson(TTAdBridge.CallStatic<string>("showAd", adType, usrData));
        }

        public static BridgeResult RequestPermission()
        {
            return BridgeResult.FromJson(TTAdBridge.CallStatic<string>("requestPermission"));
        }

    }

    public class OpenApiBridge
    {
        protected static AndroidJavaClass AppLogBridge = new AndroidJavaClass("com.brivario.sdk.AppLogBridge");

        /// <summary>
        /// After the first InitSdk call sets this, later calls do nothing, even with a different
        /// config.
        /// </summary>
        static bool isInited = false;
        public static void InitSdk(AppLogArg config)
        {
            if (!isInited)
            {
                AppLogBridge.CallStatic("initSdk", config.ToJson());
                Debug.LogFormat("OpenApiBridge:InitSdk {0}", config.ToJson());
                isInited = true;
            }
        }

    }

    /// <summary>
    /// Serialized by JsonUtility with appName, channel and aid as the JSON keys.
    /// </summary>
    [Serializable]
    public class AppLogArg
    {
        /// <summary>
        /// application name
        /// </summary>
        public string appName;
        /// <summary>
        /// channel name
        /// </summary>
        public string channel;
        /// <summary>
        /// app id
        /// </summary>
        public int aid;

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
