// Stand-in for the Etcetera plugin's Android web view: logs and keeps the last URL.
using UnityEngine;

public static class EtceteraAndroid
{
    /// <summary>The URL of the last web view shown, or null.</summary>
    public static string lastUrl;

    static EtceteraAndroid()
    {
        Engine.Resetting += () => lastUrl = null;
    }

    public static void showWebView(string url)
    {
        Debug.Log("EtceteraAndroid: showWebView(" + url + ")");
        lastUrl = url;
    }
}
