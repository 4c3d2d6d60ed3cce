// Stand-in for the Upsight marketing SDK: logs each call and keeps it for a check.
using System.Collections.Generic;
using UnityEngine;

public static class Upsight
{
    /// <summary>Every call in order, e.g. "init(token, secret)", "requestAppOpen()".</summary>
    public static List<string> calls = new List<string>();

    static Upsight()
    {
        Engine.Resetting += () => calls.Clear();
    }

    public static void init(string appToken, string appSecret, string pushProjectNumber)
    {
        Record("init(" + appToken + ", " + appSecret + ")");
    }

    public static void requestAppOpen()
    {
        Record("requestAppOpen()");
    }

    public static void sendContentRequest(string placement, bool showsOverlayImmediately, bool shouldAnimate, Dictionary<string, object> dimensions)
    {
        Record("sendContentRequest(" + placement + ", " + showsOverlayImmediately + ", " + shouldAnimate + ")");
    }

    static void Record(string call)
    {
        Debug.Log("Upsight: " + call);
        calls.Add(call);
    }
}
