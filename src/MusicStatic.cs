using UnityEngine;

/// <summary>
/// The player's music volume, from 0 to 1, kept in PlayerPrefs.
/// </summary>
public static class MusicStatic
{
    const string volumeKey = "MusicVolume";

    /// <summary>
    /// 1 until the player changes it; values outside 0..1 are clamped.
    /// </summary>
    public static float Volume
    {
        get { return PlayerPrefs.GetFloat(volumeKey, 1f); }
        set { PlayerPrefs.SetFloat(volumeKey, Mathf.Clamp01(value)); }
    }
}
