/*
 * Static helpers shared across the app: first-launch flags kept in PlayerPrefs, an Android toast
 * shown through the current Unity activity, and a set of global callback hooks. The Android player
 * class and activity handles are fetched once, when the class is first used. Each hook starts as
 * an empty lambda, so callers can invoke it without a null check while other code attaches
 * handlers.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Utils
{
    public delegate void voidMethod();

    // android native methods
    public static AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    public static AndroidJavaObject UnityActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

    public const float criteriaDistance = 30;  // distance to gps target to activate ar cam

    // check if first or second time to open app - do not remove
    public const string notFirstOpenPrefsKey = "IsNotFirstOpen";
    public const string wasDistanceClosedPrefsKey = "WasClosed";

    public static bool GetAppIsFirstOpen()
    {
        // A missing key reads as 0, so a fresh install counts as first open until
        // SetAppIsNotFirstOpen stores 1.
        return GetPlayerPrefsInt(notFirstOpenPrefsKey) == 0 ? true : false;
    }
    public static void SetAppIsNotFirstOpen()
    {
        SetPlayerPrefs(notFirstOpenPrefsKey, 1);
    }
    public static void SetAppIsFirstOpen()
    {
        SetPlayerPrefs(notFirstOpenPrefsKey, 0);
    }
    public static void ShowAndroidToastMessage(string msg)
    {
        if (UnityActivity != null)
        {
            Debug.Log($"UnityActivity is NOT null");
            AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");

            // The toast is built and shown inside runOnUiThread because Android requires toasts on
            // the UI thread. The final makeText argument 0 is the short display length.
            UnityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                AndroidJavaObject toastObject = toastClass.CallStatic<AndroidJavaObject>("makeText", UnityActivity, msg, 0);
                toastObject.Call("show");
                Debug.Log($"toastObject is called");
            }));
        }
        else
        {
            Debug.Log($"ShowAndroidToastMessage Failed: UnityActivity is null");
            Debug.LogError($"ShowAndroidToastMessage Failed: UnityActivity is null");
        }
    }

    // extra prefs immediately save
    public static void SetPlayerPrefs(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        // Save writes to disk at once rather than waiting for Unity's save on quit, so the flag
        // survives a crash or forced stop.
        PlayerPrefs.Save();
    }

    // get integer prefs
    public static int GetPlayerPrefsInt(string key)
    {
        // Every missing key yields 0, which GetAppIsFirstOpen reads as first open.
        return PlayerPrefs.GetInt(key, 0);
    }


    // gps close | task appear
    public static voidMethod OnGPSAllCloseEvent = () => { };

    // ar light
    public static voidMethod OnSessionLostTracking = () => { };
    public static voidMethod OnSessionIsTracking = () => { };

    // tutorial related
    public static voidMethod OnTutorialActive = () => { };
    public static voidMethod OnTutorialDeactive = () => { };
    public static voidMethod OnTutorialStepEnd = () => { };

    // pen animation start - ar+ | - ar-
    public static voidMethod OnPenAnimationEnd = () => { };

    public static voidMethod OnPenAnimationStart = () => { };

    public static voidMethod OnPenAnimationExit = () => { };


    public static voidMethod OnGPSSceneStart = () => { };
    public static voidMethod OnARSceneStart = () => { };

    public static voidMethod OnStartRecord = () => { };
    public static voidMethod OnStopRecord = () => { };

    public static voidMethod OnStartScreenCapture = () => { };
    public static voidMethod OnEndScreenCapture = () => { };

    public static voidMethod OnGPSTargetCloseEvent = () => { };
    public static bool isGPSTargetCloseEventCalled = false;

    public static voidMethod OnARSceneLoadEvent = () => { };
}
