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
}
