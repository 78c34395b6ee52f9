using UnityEngine;

/// <summary>
/// Base of every test: the engine's world is global, so each test starts from an empty one.
/// </summary>
public abstract class World
{
    protected World()
    {
        EngineHost.Reset();
    }
}
