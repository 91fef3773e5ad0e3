using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh scene built by the host's code, a save folder of its own and seeded chance.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected const float Frame = 1 / 30f;
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(1);
        AppStore.Store.AnswerPaidForTests(false);
        AppodealAds.Unity.Api.Appodeal.failLoading = false;
        GameAnalyticsSDK.GameAnalytics.RecordedEvents.Clear();
        Application.persistentDataPath = saveFolder;
        Start();
    }

    /// <summary>
    /// Builds the scene, lets the test set inspector values, and runs its first frame, as the
    /// engine does when it loads it.
    /// </summary>
    protected static void Start(Action inspector = null)
    {
        Scene.Build();
        inspector?.Invoke();
        Engine.StartScene();
        Engine.Step(Frame);
    }

    /// <summary>
    /// Saves as the app leaves and starts the game again on the save, as a new process would.
    /// </summary>
    protected static void StartAgain()
    {
        Engine.SendApplicationPause(true);
        Assert.Empty(Engine.Exceptions);
        Engine.Reset();
        Start();
    }

    protected static void Run(float seconds) { Engine.Run(seconds, 30); }

    /// <summary>
    /// Asks for a reset (or the new year) and confirms it in the message box, then lets it run.
    /// </summary>
    protected static void ConfirmReset(bool resetYear = false)
    {
        GameController.Instance.ConfirmReset(resetYear);
        Run(0.3f);
        ModalPanelController.Instance.ClickOK();
        Run(3);
    }

    /// <summary>
    /// A finger down and up on the screen point over the object (or over a point in space).
    /// </summary>
    protected static void Tap(Vector3 worldPoint)
    {
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(worldPoint));
        Input.SetMouseButton(0, true);
        Engine.Step(Frame);
        Input.SetMouseButton(0, false);
        Engine.Step(Frame);
    }

    protected static void Tap(GameObject g) { Tap(g.transform.position + new Vector3(0, 1, 0)); }

    public virtual void Dispose()
    {
        Assert.Empty(Engine.Exceptions);
        Engine.Reset();
        if (Directory.Exists(saveFolder))
            Directory.Delete(saveFolder, true);
    }
}
