/*
 * Hooks Unity's log stream at startup and forwards each logged exception's message and stack trace
 * to Track.Event, skipping those whose trace contains MapController.Update.
 */
using UnityEngine;

public class GlobalErrorHandler : MonoBehaviour
{
    /// <summary>
    /// Unity calls Init once after the first scene loads, with no component instance needed.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]

    public static void Init()
    {
        Debug.Log("Init Global Error Handler");

        Application.logMessageReceived += handleUnityLog;
    }

    private static void handleUnityLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            if (!stackTrace.Contains("MapController.Update ()"))
            Track.Event("exception", new System.Collections.Generic.Dictionary<string, object>() { { "logString", condition }, { "stackTrace", stackTrace } });
        }
    }
}
