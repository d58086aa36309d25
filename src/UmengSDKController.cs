/*
 * Singleton that starts Umeng analytics and forwards level start, fail and finish, the user's top
 * level and ad events to it.
 */
using UnityEngine;

public class UmengSDKController : DLSingleton<UmengSDKController> {
    private const string TAG = "UmengSDKController";
    public static readonly string ADS_CLICK    = "ads_click";
    public static readonly string ADS_FINISHED = "ads_finished";

    [SerializeField]
    private string appKey = "test";
    [SerializeField]
    private string channel = "App Store";

    void Start()
    {
        Debug.Log("Start umeng sdk ...");

        // Both serialized values are overwritten before the SDK starts, so the values the SDK
        // receives come from here, not the inspector.
        appKey = "YOUR_UMENG_APP_KEY";
        channel = "tap";

        Umeng.Analytics.StartWithAppKeyAndChannelId(appKey, channel);

        Umeng.Analytics.SetLogEnabled(false);
    }

    public void StartLevel( int missionLevel )
    {
        // Level events use a Level_ prefix, for example 7 is reported as Level_7.
        Umeng.GA.StartLevel("Level_"+missionLevel.ToString());
    }

    public void FailLevel( int missionLevel )
    {
        Umeng.GA.FailLevel("Level_"+missionLevel.ToString());
    }

    public void FinishLevel( int missionLevel )
    {
        Umeng.GA.FinishLevel("Level_"+missionLevel.ToString());
    }

    public void SetUserMaxLevel( int maxLevel )
    {
        Debug.Log("DLAC +++++ SetUserMaxLevel: "+maxLevel);
        Umeng.GA.SetUserLevel(maxLevel);
    }

    public static void AdsEvent(string eventID, string adsType)
    {
        // Static, so it can be called without a live instance.
        Umeng.Analytics.Event(eventID, adsType);
    }
}
