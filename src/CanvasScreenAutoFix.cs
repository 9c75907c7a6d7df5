/*
 * Picks the CanvasScaler match mode at startup: screens narrower than the 1080x1920 reference
 * match width, and all others match height.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScreenAutoFix : MonoBehaviour
{
    void Awake()
    {
        float ratio = 1f * Screen.width / Screen.height;

        // この数字はCanvasScalerに設定している解像度（1080/1920）の比率です。
        if (ratio < (1080f / 1920f))
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        }
        else
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
        }
    }
}
