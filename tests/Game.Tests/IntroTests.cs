/*
 * Builds scene 0 on its own and waits until a root object of the Loading scene appears; at that
 * point the intro's CanvasGroup must be fully shown and Intro still the active scene, and the test
 * then waits for IntroUI to be removed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class IntroTests : EngineTest
{
    [Fact]
    public void IntroFadesInThenLoadsTheNextSceneAdditively()
    {
        Engine.BuildScene(0, LoadSceneMode.Single);
        CanvasGroup intro = GameObject.Find("IntroUI/m_Intro").GetComponent<CanvasGroup>();
        RunUntil(() => Engine.Roots.Any(r => r.scene.name == "Loading"));
        Assert.Equal(1f, intro.alpha);
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        RunUntil(() => GameObject.Find("IntroUI") == null);
    }
}
