/*
 * Tests run AppManager and LightHandler on the simulated engine: each scene is a build callback
 * registered with Engine.AddScene, and Seconds and Frames advance simulated time and frames. The
 * first test loads two scenes whose AppManagers have a loading-screen Image and a fadeTime of 0.5
 * s, then checks scene switching, reload, going back, that a single AppManager survives and that
 * the loading screen ends hidden. The second checks the order of reflection probes after one
 * frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AppManagerTests : EngineTest
{
    static void AppScene(string marker)
    {
        AppManager app = Make("AppManager").AddComponent<AppManager>();
        app.loadingScreen = Make("LoadingScreen", default, app.transform).AddComponent<Image>();
        app.fadeTime = 0.5f;
        Make(marker);
    }

    [Fact]
    public void SceneHistoryMovesThroughTheBuildListBehindTheLoadingScreen()
    {
        Engine.AddScene("First", () => AppScene("InFirst"));
        Engine.AddScene("Second", () => AppScene("InSecond"));
        SceneManager.LoadScene(0);
        Seconds(1);
        Assert.False(AppManager.Instance.loadingScreen.gameObject.activeSelf);

        AppManager.Instance.LoadScene(1);
        // At 0.2 s, still under fadeTime, the first scene must still be standing; after a further
        // second it must be replaced.
        Seconds(0.2f);
        Assert.NotNull(GameObject.Find("InFirst"));
        Seconds(1);
        Assert.NotNull(GameObject.Find("InSecond"));
        Assert.Null(GameObject.Find("InFirst"));
        Assert.Equal(1, AppManager.Instance.GetCurrentSceneIndex());
        Assert.Single(Object.FindObjectsOfType<AppManager>());
        Assert.False(AppManager.Instance.loadingScreen.gameObject.activeSelf);

        AppManager.Instance.ReloadCurrentScene();
        Seconds(1.5f);
        Assert.NotNull(GameObject.Find("InSecond"));
        AppManager.Instance.LoadLastScene();
        Seconds(1.5f);
        Assert.NotNull(GameObject.Find("InFirst"));
        Assert.Equal(0, AppManager.Instance.GetCurrentSceneIndex());

        // Going back again from scene 0 is expected to leave the index at 0.
        AppManager.Instance.LoadLastScene();
        Seconds(1.5f);
        Assert.Equal(0, AppManager.Instance.GetCurrentSceneIndex());
        Assert.False(AppManager.Instance.loadingScreen.gameObject.activeSelf);
    }

    [Fact]
    public void LightHandlerRendersTheProbesNearestTheCameraFirst()
    {
        LightHandler lights = null;
        Engine.Build(() =>
        {
            Make("Camera", new Vector3(0, 0, 0)).AddComponent<Camera>().tag = "MainCamera";
            lights = Make("Lights").AddComponent<LightHandler>();
            // Probes sit at z 9, 1, 5 and 3 from a camera at the origin, so nearest first gives 1,
            // 3, 5, 9.
            lights.reflections = new[] { 9f, 1f, 5f, 3f }
                .Select(z => Make("Probe" + z, new Vector3(0, 0, z)).AddComponent<ReflectionProbe>()).ToArray();
        });
        Frames(1);
        Assert.Equal(new[] { "Probe1", "Probe3", "Probe5", "Probe9" }, lights.reflections.Select(p => p.name));
    }
}
