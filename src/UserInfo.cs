using UnityEngine;

/// <summary>
/// What the game keeps about the player between scenes and runs.
/// </summary>
public static class UserInfo
{
    const string continuesKey = "PlayerContinues";

    /// <summary>
    /// Continues left, kept in PlayerPrefs; a new player starts with 3.
    /// </summary>
    public static int playerContinues
    {
        get { return PlayerPrefs.GetInt(continuesKey, 3); }
        set { PlayerPrefs.SetInt(continuesKey, value); }
    }

    /// <summary>
    /// Set when the menu starts a level; GM then takes the level's settings from GetLevel.
    /// </summary>
    public static bool StarsFromUI;

    /// <summary>
    /// The levels the menu hands over in its Awake.
    /// </summary>
    public static UIMain.Level[] levels;

    /// <summary>
    /// The menu's entry for the scene, or null when the menu has none for it.
    /// </summary>
    public static UIMain.Level GetLevel(string sceneName)
    {
        if (levels == null)
            return null;

        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i].SceneName == sceneName)
                return levels[i];
        }
        return null;
    }
}
