/*
 * Counts frames and, four times a second, writes frames divided by elapsed time to fpsText; for
 * example, 15 frames over 0.26 s shows "58 fps".
 */
using UnityEngine;
using TMPro;

public class FPSController : MonoBehaviour
{
    [SerializeField]
    private bool isShowFPS;
    [SerializeField]
    private TextMeshPro fpsText;

    private int frameCount = 0;
    private float dt = 0.0f;
    private float fps = 0.0f;
    private float updateRate = 4.0f;  // 4 updates per sec

    private void Update()
    {
        frameCount++;
        dt += Time.deltaTime;
        if (dt > 1.0 / updateRate)
        {
            fps = frameCount / dt;
            frameCount = 0;
            // Carries the time past 0.25 s into the next window.
            dt -= 1.0f / updateRate;
            fpsText.text = string.Format("{0:0.} fps", fps);
        }
    }
}
