using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Tests share the one static stand-in engine: each test starts from a reset.
public abstract class EngineTest
{
    protected EngineTest()
    {
        Engine.Reset();
        Random.InitState(1);
    }

    protected static void Frames(int count, float deltaTime = 0.02f)
    {
        for (int i = 0; i < count; i++) Engine.Step(deltaTime);
    }

    protected static void Seconds(float seconds, float deltaTime = 0.02f)
    {
        Frames(Mathf.CeilToInt(seconds / deltaTime - 0.001f), deltaTime);
    }

    // Inside Engine.Build(...) no script wakes until the build is over, so the inspector's fields can be set first.
    protected static GameObject Make(string name, Vector3 position = default, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }
}
