using UnityEngine;

/// <summary>
/// The player's sound effects volume, from 0 to 1, kept in PlayerPrefs.
/// </summary>
public static class SoundEffectsStatic
{
    const string volumeKey = "SoundEffectsVolume";

    /// <summary>
    /// 1 until the player changes it; values outside 0..1 are clamped.
    /// </summary>
    public static float Volume
    {
        get { return PlayerPrefs.GetFloat(volumeKey, 1f); }
        set { PlayerPrefs.SetFloat(volumeKey, Mathf.Clamp01(value)); }
    }
}
