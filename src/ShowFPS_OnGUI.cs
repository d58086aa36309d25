/*
 * Counts frames over windows a little longer than two seconds and draws the average rate as white
 * text in the top-left corner. Start sets the target frame rate to 60 and turns the display on.
 */
using UnityEngine;

public class ShowFPS_OnGUI : MonoBehaviour {

    private float fpsMeasuringDelta = 2.0f;
    private float timePassed;
    private int m_FrameCount;
    private float m_FPS;

    private bool showFPS;

    private void Start()
    {
        Application.targetFrameRate = 60;
        ShowFPS();
    }

    void ShowFPS()
    {
        showFPS = true;
    }

    void Update()
    {
        if ( !showFPS )
            return;

        m_FrameCount = m_FrameCount + 1;
        timePassed = timePassed + Time.deltaTime;

        if ( timePassed > fpsMeasuringDelta )
        {
            // e.g. 121 frames in 2.016 seconds gives about 60.02.
            m_FPS = m_FrameCount / timePassed;

            timePassed = 0.0f;
            m_FrameCount = 0;
        }
    }

    void OnGUI()
    {
        if ( !showFPS )
            return;

        GUIStyle style = new GUIStyle();
        style.normal.background = null;    //这是设置背景填充的 
        style.normal.textColor = Color.white;   //设置字体颜色的
        // e.g. a 1080-pixel-high screen gives 32.4, truncated to 32.
        style.fontSize = (int)(0.03f * Screen.height);       //当然，这是字体大小 


        // Rounds to two decimals; e.g. 59.876 is shown as 59.88.
        GUI.Label(new Rect(10, 10, 200, 200), "FPS: " + (Mathf.Round(m_FPS * 100) / 100), style);
    }
}
