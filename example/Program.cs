using UnityEngine;

/// <summary>
/// The start: does the engine's part for the game's scripts. It registers the scenes it can
/// build, loads the first one and plays scripted input, printing what happens.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Engine.echo = false;
        Scenes.RegisterAll();
        Application.LoadLevel(0);
        Engine.Run(1f);
        System.Console.WriteLine("scene: " + Application.loadedLevelName);
    }
}
