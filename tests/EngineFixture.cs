using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a clean engine stand-in.</summary>
public abstract class GameTest : System.IDisposable
{
    protected GameTest()
    {
        Engine.Reset();
        Engine.echo = false;
    }

    public void Dispose() { Engine.Reset(); }

    /// <summary>A finger pressed and moved up (positive) or down, then lifted: in a third frame, or
    /// in the next frame the caller plays.</summary>
    protected static void Swipe(float dy, bool playLift = true)
    {
        var start = new Vector3(200f, 300f, 0f);
        Engine.SetMouse(start, true);
        Engine.Step();
        Engine.SetMouse(start + new Vector3(0f, dy, 0f), true);
        Engine.Step();
        Engine.SetMouse(start, false);
        if (playLift) Engine.Step();
    }
}
