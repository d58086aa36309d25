// Stand-in for the BUAD ad SDK manager (global BUAD_Manager): init and preload calls, logged.
using UnityEngine;

public class BUAD_Manager
{
    public static readonly BUAD_Manager Instance = new BUAD_Manager();

    public void TrackSDKInit()
    {
        Debug.Log("BUAD_Manager.TrackSDKInit()");
    }

    public void ADSDKInit()
    {
        Debug.Log("BUAD_Manager.ADSDKInit()");
    }

    public void PreloadInsertVideo()
    {
        Debug.Log("BUAD_Manager.PreloadInsertVideo()");
    }

    public void PreloadRewardVideo()
    {
        Debug.Log("BUAD_Manager.PreloadRewardVideo()");
    }
}
