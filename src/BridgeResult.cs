/*
 * JsonUtility fills the public fields from a bridge reply, and callers compare status against
 * these constants, as HasAd does with RESULT_TRUE.
 */
using UnityEngine;

[System.Serializable]
public class BridgeResult{

    public int status;
    public int errCode;
    public string errMsg;
    public string excMsg;

    public const int RESULT_SUCCESS = 0;
    public const int RESULT_ERROR = -1;

    public const int RESULT_TRUE = 200;
    public const int RESULT_FALSE = 404;

    public static BridgeResult FromJson(string jsonStr){

        // Null or empty input returns null, so callers must null-check the result.
        if(jsonStr == null || "".Equals(jsonStr)){
            return null;
        }

        return JsonUtility.FromJson<BridgeResult>(jsonStr);
    }

}
