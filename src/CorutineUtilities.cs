using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutine helpers.
/// </summary>
public static class CorutineUtilities
{
    /// <summary>
    /// Waits the given seconds of real time, so it also ends while time is slowed or stopped.
    /// Yield it through StartCoroutine.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float time)
    {
        float end = Time.realtimeSinceStartup + time;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }
}
