// Stand-in for the Android ad SDK bridge (Java class com.brivario.sdk.TTAdBridge), called through
// AndroidJavaClass.CallStatic: a loaded ad stays available until shown; events go as TTAdEvent JSON to
// the object named "TTAdController" by SendMessage.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace com.brivario.sdk
{
    public static class TTAdBridge
    {
        // Loaded ads by ad type: the slot's codeId and the load tag.
        static readonly Dictionary<string, string[]> loaded = new Dictionary<string, string[]>();

        public static string initSdk(string configJson)
        {
            Debug.Log("TTAdBridge.initSdk(" + configJson + ")");
            return Result(0);
        }

        public static string requestPermission()
        {
            Debug.Log("TTAdBridge.requestPermission()");
            return Result(0);
        }

        public static string loadAd(string adType, string slotJson, string tag)
        {
            string codeId;
            using (JsonDocument slot = JsonDocument.Parse(slotJson))
                codeId = slot.RootElement.GetProperty("codeId").GetString();
            loaded[adType] = new[] { codeId, tag };
            SendEvent("OnAdLoadEvent", "RewardVideoAdListener", "onRewardVideoAdLoad", codeId, tag, null);
            return Result(0);
        }

        public static string hasAd(string adType)
        {
            return Result(loaded.ContainsKey(adType) ? 200 : 404);
        }

        // Plays the loaded ad for one second of real time, then reports onVideoComplete and onAdClose.
        public static string showAd(string adType, string usrData)
        {
            string[] ad;
            if (!loaded.TryGetValue(adType, out ad))
                return Result(-1, "no ad loaded: " + adType);
            loaded.Remove(adType);
            float played = 0f;
            System.Action play = null;
            play = () => {
                played += Time.unscaledDeltaTime;
                if (played < 1f)
                    return;
                EngineLoop.Updated -= play;
                SendEvent("OnAdPlayEvent", "RewardAdInteractionListener", "onVideoComplete", ad[0], ad[1], usrData);
                SendEvent("OnAdPlayEvent", "RewardAdInteractionListener", "onAdClose", ad[0], ad[1], usrData);
            };
            EngineLoop.Updated += play;
            return Result(0);
        }

        static string Result(int status, string errMsg = "")
        {
            return JsonSerializer.Serialize(new Dictionary<string, object> {
                { "status", status }, { "errCode", 0 }, { "errMsg", errMsg }, { "excMsg", "" },
            });
        }

        static void SendEvent(string method, string listener, string funcName, string adCodeId, string adTag, string usrData)
        {
            string json = JsonSerializer.Serialize(new Dictionary<string, object> {
                { "listener", listener }, { "funcName", funcName }, { "adCodeId", adCodeId }, { "errCode", 0 },
                { "errMsg", "" }, { "adTag", adTag }, { "usrData", usrData },
            });
            GameObject controller = GameObject.Find("TTAdController");
            if (controller == null)
                Debug.LogWarning("TTAdBridge: no object named TTAdController for " + method + " " + json);
            else
                controller.SendMessage(method, json);
        }
    }
}
