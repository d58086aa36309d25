using Object = UnityEngine.Object;
using UnityEngine;

public class DLUtils
{
    /// <summary>
    /// Camera.main does the world-to-screen step and the canvas camera does the screen-to-canvas
    /// step. The result is a world-space point on the canvas plane, not an anchored position.
    /// </summary>
    public static Vector3 WorldToUIPoint(Canvas canvas, Transform worldGo)
    {
        Vector3 UIPOS = Camera.main.WorldToScreenPoint(worldGo.position);
        return ScreenToUGUIPoint(canvas, UIPOS);
    }


    public static Vector3 WorldToUIPoint(Canvas canvas, Vector3 pos)
    {
        Vector3 UIPOS = Camera.main.WorldToScreenPoint(pos);
        return ScreenToUGUIPoint(canvas, UIPOS);
    }


    /// <summary>
    /// UI坐标转世界坐标，若使用UI坐标控制世界单位，请使用此方法
    /// </summary>
    /// <param name="canvas">UI所属Canvas</param>
    /// <param name="uiPosition"></param>
    /// <param name="camera">相机</param>
    /// <returns></returns>
    public static Vector3 UIScreenToWorldPoint(Canvas canvas, Vector3 uiPosition, Camera camera)
    {
        // The input is a world point on the canvas, projected through the canvas camera. The
        // screen point is then projected back through camera, which may be a different camera.
        uiPosition = canvas.worldCamera.WorldToScreenPoint(uiPosition); //UGUi坐标转屏幕坐标

        uiPosition.z = 1f; //设定屏幕坐标的平面 (Canvas 在相机的前方1f处)

        uiPosition = camera.ScreenToWorldPoint(uiPosition); //屏幕坐标转世界坐标
        return uiPosition;
    }


    /// <summary>
    /// UGUI界面坐标系转屏幕坐标
    /// </summary>
    /// <param name="canvas"></param>
    /// <param name="UIPos"></param>
    /// <returns></returns>
    public static Vector3 UGUIToScreenPoint(Canvas canvas, Vector3 UIPos)
    {
        return RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, UIPos);
    }


    /// <summary>
    /// 屏幕坐标系到ugui界面坐标系
    /// </summary>
    /// <param name="canvas"></param>
    /// <param name="ScreenPos"></param>
    /// <returns></returns>
    public static Vector3 ScreenToUGUIPoint(Canvas canvas, Vector3 ScreenPos)
    {
        RectTransform rect = canvas.transform as RectTransform;
        Vector3 worldPoint;

        // A null worldCamera makes RectTransformUtility treat the canvas as Screen Space Overlay.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, ScreenPos, canvas.worldCamera, out worldPoint))
        {
            return worldPoint;
        }


        // Vector3.zero is returned when the screen point misses the canvas plane, so callers
        // cannot tell a miss from a real hit at the origin.
        return Vector3.zero;
    }


    /// <summary>
    /// 获得鼠标在世界中的坐标信息
    /// </summary>
    /// <param name="mousePos"></param>
    /// <returns></returns>
    public static Vector3 MousePositionInWorld(Transform transform, Vector3 mousePos)
    {
        // Using the transform's depth from the camera puts the result on the plane through that
        // transform, parallel to the camera.
        mousePos.z = Camera.main.WorldToScreenPoint(transform.position).z;

        return Camera.main.ScreenToWorldPoint(mousePos);
    }


    /// <summary>
    /// 计算抛物线查找速度
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="finalPos"></param>
    /// <param name="rangeOffset"></param>
    /// <param name="maxHeightOffset"></param>
    /// <returns></returns>
    public static Vector3 FindInitialVelocity(Vector3 startPosition, Vector3 finalPosition, float maxHeightOffset = 0.0f, float rangeOffset = 0.11f)
    {
        // With gravity -9.81, start (0,0,0), final (5,2,0) and no height offset: vy = sqrt(39.24)
        // = 6.26, t1 = 0.639, t2 = 0. The range is 5.11, so horizontal speed is 8.0.
        Vector3 InitialVelocity;
        InitialVelocity = new Vector3();

        // Only the horizontal distance counts toward range. Height is handled by the vertical
        // terms.
        Vector3 dirVec = new Vector3(finalPosition.x, 0.0f, finalPosition.z) - new Vector3(startPosition.x, 0.0f, startPosition.z);
        // rangeOffset lengthens the range, so with no drag the arc lands that far past the target
        // along dirVec.
        float range = dirVec.magnitude + rangeOffset;

        Vector3 horizontalDir = dirVec.normalized;

        float maxHeight = finalPosition.y + maxHeightOffset;

        // The apex is never below the start, so the vertical speed is never negative.
        if (maxHeight < startPosition.y) maxHeight = startPosition.y;

        // find initial Y velocity using:
        //      v = sqrt (-2gh)
        float calc = -2f * Physics.gravity.y * (maxHeight - startPosition.y);
        // Clamping keeps Mathf.Sqrt from returning NaN when gravity or the heights make this term
        // negative.
        if (calc < 0.0f) calc = 0.0f;
        InitialVelocity.y = Mathf.Sqrt(calc);


        // find time it takes to reach max height using
        //      t = v/g
        calc = -2.0f * (maxHeight - startPosition.y) / Physics.gravity.y;
        if (calc < 0.0f) calc = 0.0f;
        float t1 = Mathf.Sqrt(calc);


        // find time it takes to fall from heighest point to final position using:
        //      d = 1/2 g 2t^2   ->   t^2 = 2d/g   ->   t = sqrt(2d/g)
        calc = -2.0f * (maxHeight - finalPosition.y) / Physics.gravity.y;
        if (calc < 0.0f) calc = 0.0f;
        float t2 = Mathf.Sqrt(calc);


        // Total time in the air(HorizVelocity = HorizDist/TotalTime
        float totalTime = t1 + t2;
        // Horizontal speed is spread over the whole flight, rise plus fall; with no flight time
        // (apex at both ends' height) there is none.
        float horizontalSpeed = totalTime > 0.0f ? range / totalTime : 0.0f;


        InitialVelocity.x = horizontalSpeed * horizontalDir.x;
        InitialVelocity.z = horizontalSpeed * horizontalDir.z;


        return InitialVelocity;
    }


    /// <summary>
    /// 将整数秒数转换为字符串输出
    /// </summary>
    /// <returns>两位分钟：两位秒</returns>
    public static string FormatTime_MM_SS(int totalSeconds)
    {
        // Minutes are not wrapped at 60, so 3725 seconds gives "62:05".
        int M1 = totalSeconds / 60;
        string M2;

        if (M1 < 10f)
            M2 = "0" + M1;
        else
            M2 = M1.ToString();


        int S1 = totalSeconds - M1 * 60;
        string S2;

        if (S1 < 10f)
            S2 = "0" + S1;
        else
            S2 = S1.ToString();

        return string.Format("{0}:{1}", M2, S2);
    }


    /// <summary>
    /// 将整数秒数转换为字符串输出
    /// </summary>
    /// <returns>两位小时：两位分钟：两位秒</returns>
    public static string FormatTime_HH_MM_SS(int totalSeconds)
    {
        // Hours are not wrapped at 24, so 90061 seconds gives "25:01:01".
        int H1 = totalSeconds / 3600;
        string H2;

        if (H1 < 10)
            H2 = "0" + H1;
        else
            H2 = H1.ToString();


        int M1 = (totalSeconds - H1 * 3600) / 60;
        string M2;

        if (M1 < 10f)
            M2 = "0" + M1;
        else
            M2 = M1.ToString();


        int S1 = totalSeconds - H1 * 3600 - M1 * 60;
        string S2;

        if (S1 < 10)
            S2 = "0" + S1;
        else
            S2 = S1.ToString();

        return string.Format("{0}:{1}:{2}", H2, M2, S2);
    }


    /// <summary>
    /// 刷新组件状态
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="enable"></param>
    /// <typeparam name="T"></typeparam>
    public static void EnableComponent<T>(GameObject obj, bool enable) where T : MonoBehaviour
    {
        var check = obj.GetComponent<T>();
        // enabled is written only when it changes. A missing component is ignored.
        if (null != check) if (enable != check.enabled) check.enabled = enable;
    }

    /// <summary>
    /// 计算宽高比
    /// </summary>
    /// <returns></returns>
    public static bool IsDonkeyFace => (float)Screen.height / Screen.width >= 2.1f;

    /// <summary>
    /// 屏幕大小
    /// </summary>
    /// <returns></returns>
    public static Vector2 ScreenSize => new Vector2(Vector2.one.x * Screen.width, Vector2.one.y * Screen.height);

    /// <summary>
    /// 检测是否是ipad屏幕
    /// </summary>
    /// <returns></returns>
    public static bool IsIpad => ScreenSize.y / ScreenSize.x < 1.5f;

    /// <summary>
    /// 随机整数数列
    /// </summary>
    /// <returns></returns>
    public static int[] GetRandomArray( int count,int minValue, int maxValue ) ///从minValue~maxValue随机取count个不重复的数
    {
        // A duplicate draw retries the same slot, so count must not exceed maxValue - minValue +
        // 1.
        var arrayList = new int[count];
        System.Random rm = new System.Random();
        for ( int i = 0; i < count; i++ )
        {
            // Next excludes its upper bound, so the +1 makes maxValue reachable.
            int num = rm.Next( minValue, maxValue + 1 );

            int flag = 0;

            for ( int j = 0; j < i; j++ )
            {
                if ( arrayList[j] == num )
                {
                    flag++;
                }
            }

            if ( flag == 0 )
            {
                arrayList[i] = num;
            }
            else
            {
                i--;
            }
        }

        return arrayList;
    }

    /// <summary>
    /// 返回一个颜色值。Get Unity Color by RGB value.
    /// </summary>
    /// <param name="r">0 - 255</param>
    /// <param name="g">0 - 255</param>
    /// <param name="b">0 - 255</param>
    /// <param name="a">0 - 255</param>
    /// <returns></returns>
    public static Color RGBTOUnityColor(float r, float g, float b, float a = 255)
    {
        // For example, (255, 128, 0) gives (1, 0.502, 0). The default alpha of 255 gives an opaque
        // colour.
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }


    /// <summary>
    /// 自动将整数值加上“k/m/b/t/q/s”后缀
    /// </summary>
    /// <param name="value">整数</param>
    /// <param name="digits">小数点位数</param>
    /// <returns></returns>
    public static string ConvertIntToString(double value, int digits = 2)
    {
        // Negative values pass this first test and always print without a suffix.
        if (value < System.Math.Pow(10, 3)) // < thousand
            return value.ToString("F0");

        // The rounded double is turned into text with the current culture, so the decimal mark may
        // be a comma.
        if (value < System.Math.Pow(10, 6)) // < million
            return System.Math.Round(value / System.Math.Pow(10, 3), digits) + "k";

        // For example, 1234567 rounds 1.234567 to 1.23 and prints "1.23m". Trailing zeros drop, so
        // 2000000 prints "2m".
        if (value < System.Math.Pow(10, 9)) // < billion
            return System.Math.Round(value / System.Math.Pow(10, 6), digits) + "m";

        if (value < System.Math.Pow(10, 12)) // < trillion
            return System.Math.Round(value / System.Math.Pow(10, 9), digits) + "b";

        if (value < System.Math.Pow(10, 15)) // < quadrillion
            return System.Math.Round(value / System.Math.Pow(10, 12), digits) + "t";

        if (value < System.Math.Pow(10, 18)) // < quintillion
            return System.Math.Round(value / System.Math.Pow(10, 15), digits) + "q";

        return System.Math.Round(value / System.Math.Pow(10, 18), digits) + "s";
    }
}
