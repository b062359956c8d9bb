/*
 * Static helpers for screen sleep, screen orientation and tablet detection. ForcePortrait sets
 * portrait at once and again after 0.75 seconds, through a coroutine hosted on the GuiManager
 * instance, because a static class has no MonoBehaviour of its own to run one.
 */
using System.Collections;
using briraTix.Dalnodex.Ui;
using UnityEngine;

public static class ScreenHelper
{

    public static void ChangeSleep(bool canSleep)
    {
        // SystemSetting hands sleep back to the device's own timeout, while NeverSleep keeps the
        // screen on.
        Screen.sleepTimeout = canSleep ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
    }

    public static void ForceLandscape()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    public static void ForcePortrait()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        GuiManager.Instance.StartCoroutine(WaitAndReEnableAutoRotate());

    }

    public static void ForceAutoRotation()
    {
    }

    public static bool IsTablet()
    {
        Debug.Log(" Device IsTablet " + DeviceDiagonalSizeInInches());
        // For example, 1080x1920 pixels at 400 dpi gives 2.7 by 4.8 inches, a diagonal of about
        // 5.5 inches, so the device is not a tablet.
        return Application.isMobilePlatform && DeviceDiagonalSizeInInches() > 6.5f;
    }

    private static float DeviceDiagonalSizeInInches()
    {
        var screenWidth = Screen.width;
        var screenHeight = Screen.height;

        var dpi = Screen.dpi;
        // Some devices report a dpi of 0. Returning 0 avoids dividing by it and makes IsTablet
        // false.
        if (Mathf.Approximately(dpi, 0))
        {
            return 0;
        }

        var horzInches = screenWidth / dpi;
        var vertInches = screenHeight / dpi;

        return Mathf.Sqrt(Mathf.Pow(horzInches, 2) + Mathf.Pow(vertInches, 2));
    }

    private static IEnumerator WaitAndReEnableAutoRotate()
    {
        yield return new WaitForSeconds(0.75f);
        Screen.orientation = ScreenOrientation.Portrait;
    }
}
