using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Main menu. Its screens are not part of these sources; what the levels and the other scenes use
/// lives here: the description of each level, the handover of that list to UserInfo and the
/// connection check.
/// </summary>
public class UIMain : MonoBehaviour
{
    /// <summary>
    /// The alien a level may start as; GM loads the prefab "Aliens/" + the value's name.
    /// </summary>
    public enum AlienTypeLevel
    {
        SinAlien,
        Cannonbolt,
        ShockSquatch
    }

    /// <summary>
    /// What the menu knows about one level; GM reads it when the level was started from the menu.
    /// </summary>
    [System.Serializable]
    public class Level
    {
        /// <summary>
        /// The scene this entry describes; UserInfo.GetLevel matches on it.
        /// </summary>
        public string SceneName;
        /// <summary>
        /// Replaces the clip of GM's level loop when set.
        /// </summary>
        public AudioClip LevelMusic;
        public AlienTypeLevel LevelAlien;
        public bool StartWithAlien;
        /// <summary>
        /// Plays the transformation comic before the level comic instead of after it.
        /// </summary>
        public bool TransformationFirst;
        /// <summary>
        /// Prefab name under Resources/Comics; empty for no intro comic.
        /// </summary>
        public string ComicName;
    }

    /// <summary>
    /// The publisher page that Logos opens; it answering means the device is online.
    /// </summary>
    const string publisherUrl = "http://www.publisher.example/legal/priv_tou.html";

    public Level[] levels;

    void Awake()
    {
        // Handed over here so the level scenes can look their entry up after the menu is gone.
        UserInfo.levels = levels;
        // A level quit from its pause menu leaves time stopped.
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Asks the publisher page and calls online when it answers, offline when the request fails.
    /// Run it with StartCoroutine.
    /// </summary>
    public static IEnumerator CheckInternet(Action online, Action offline)
    {
        WWW www = new WWW(publisherUrl);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            online();
        }
        else
        {
            offline();
        }
    }
}
