using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void TheFirstSceneLoads()
    {
        Scenes.RegisterAll();
        Application.LoadLevel(0);
        Assert.Equal("IntroScene", Application.loadedLevelName);
    }
}
