/*
 * Tests that drive the app through Example's typed commands and then read the screen text, the
 * scene's "Model" objects, the canvas buttons' labels, the error log and, by reflection, the
 * interface's target data. Each test starts from the scene that BuildScene makes when the test's
 * instance is created. Some tests run those pieces directly instead: LoadJson, ResetInterface and
 * the complete checks on hand-built data. Time only passes through Run, at one frame per command
 * and 60 frames for each second of a wait.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in's scene is shared: one test at a time, each on a scene of its own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    readonly StringWriter log = new();
    /// <summary>
    /// xUnit creates a new instance for each test, so this initializer calls Engine.Reset and
    /// builds a fresh scene before every test.
    /// </summary>
    readonly DefaultTrackableEventHandler handler = Example.BuildScene();

    /// <summary>
    /// Debug output and the exceptions that Engine logs go to the error stream, so the tests can
    /// search this writer for "File does not exist" or "TargetData fail".
    /// </summary>
    public JobTests() => Console.SetError(log);

    /// <summary>
    /// Reads the interface's private targetData field, so tests can check the task flags that the
    /// screen does not show.
    /// </summary>
    TargetData Data => (TargetData)typeof(UserInterfaceButtons).GetField("targetData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handler.interfaceClass);
    static string[] Models() => GameObject.FindGameObjectsWithTag("Model").Select(m => m.name).ToArray();
    static string[] Labels() => Example.Buttons().Select(b => b.gameObject.GetComponentInChildren<Text>().text).ToArray();
    /// <summary>
    /// Takes the screen's "red: " line and strips that 5-character prefix, which leaves the
    /// comma-joined names of the red renderers, or "" when none are red.
    /// </summary>
    static string Red(string screen) => screen.Split('\n').Single(l => l.StartsWith("red: "))[5..];

    [Fact]
    public void StonesTargetShowsTheFirstSceneOnce()
    {
        Assert.StartsWith("scene: druzice", Example.Run("see vuforiaStones"));
        Assert.Equal(["satellite"], Models());
        Assert.Equal(["Animate", "Search", "Next", "Info"], Labels());
        var model = GameObject.Find("satellite");
        // The 60 frames of a one-second wait must not rebuild the model or the buttons while the
        // same target stays in view.
        Example.Run("wait 1");
        Assert.Same(model, GameObject.Find("satellite"));
        Assert.Equal(["Animate", "Search", "Next", "Info"], Labels());
    }

    [Fact]
    public void TowerVuMarkReplacesTheStones()
    {
        Example.Run("see vuforiaStones");
        Example.Run("lose");
        Example.Run("vumark tower");
        Assert.Equal(["tower"], Models());
        Assert.Equal(["Info"], Labels());
    }

    [Fact]
    public void NextSceneReplacesModelsAndButtonsAndWraps()
    {
        Example.Run("see vuforiaStones");
        Example.Run("click Next");
        Assert.Equal(["rocket"], Models());
        Assert.Equal(["Next", "Info"], Labels());
        Example.Run("click Next");
        Assert.Equal(["satellite"], Models());
        // After the wrap back to the first scene, the test expects Next and Info ahead of Animate
        // and Search, unlike the first visit.
        Assert.Equal(["Next", "Info", "Animate", "Search"], Labels());
    }

    [Fact]
    public void AnimationPlaysAClipThenTheDefaultState()
    {
        Example.Run("see vuforiaStones");
        Assert.Matches("(?m)^animator: (orbit|unfold)$", Example.Run("click Animate"));
        Assert.True(Data.scenes[0].animationBool);
        Assert.Contains("animator: default_state", Example.Run("click Animate"));
    }

    [Fact]
    public void PartSearchFindsThreePartsHeldNear()
    {
        Example.Run("see vuforiaStones");
        var part = Red(Example.Run("click Search"));
        var info = Data.scenes[0].models[0].parts.Single(p => p.name == part).info;
        // The camera waits at distance 80 for half a second and leaves for a single frame. The
        // next two asserts show that this break restarts the hold, so a find comes only after
        // about one second of unbroken holding.
        Example.Run("camera 0 0 80");
        Example.Run("wait 0.5");
        Example.Run("camera 0 0 0");
        Example.Run("camera 0 0 80");
        Assert.DoesNotContain("Congratulation", Example.Run("wait 0.5"));
        Assert.Contains($"window \"Congratulation! {part} found\": {info}", Example.Run("wait 0.5"));
        // Five seconds after the first find the red highlight is gone, and searchBool stays false
        // because one part is not enough.
        Assert.Equal("", Red(Example.Run("wait 5")));
        Assert.False(Data.scenes[0].searchBool);
        var screen = "";
        // Each round holds the camera near for 1.1 s to find a part, then waits 5 s. The third
        // find brings the "enough parts" window and sets searchBool.
        for (var found = 2; found <= 3; found++)
        {
            Assert.Contains(" found\": ", Example.Run("wait 1.1"));
            screen = Example.Run("wait 5");
        }
        Assert.Contains("window \"Congratulation!\": You found enough parts. Lets do something else", screen);
        Assert.True(Data.scenes[0].searchBool);
        Assert.DoesNotContain("window", Example.Run("wait 3"));
        Assert.Equal("", Red(Example.Run("wait 1")));
    }

    [Fact]
    public void SceneChangeEndsTheSearchAndItsCount()
    {
        Example.Run("see vuforiaStones");
        Example.Run("click Search");
        Example.Run("camera 0 0 80");
        Example.Run("wait 1.1");
        Example.Run("wait 5");
        Assert.Contains(" found\": ", Example.Run("wait 1.1"));
        // Two Next clicks wrap back to the first scene, where a new search is started with the
        // camera moved away and then back near.
        foreach (var command in new[] { "camera 0 0 0", "click Next", "click Next", "click Search", "wait 5", "camera 0 0 80" })
            Example.Run(command);
        // Two more finds give no "enough" message, so the earlier find was not counted toward the
        // new search.
        for (var found = 1; found <= 2; found++)
        {
            Assert.Contains(" found\": ", Example.Run("wait 1.1"));
            Assert.DoesNotContain("enough", Example.Run("wait 5"));
        }
        Assert.False(Data.scenes[0].searchBool);
    }

    [Fact]
    public void SecondSearchClickTakesTheRedAway()
    {
        Example.Run("see vuforiaStones");
        Assert.NotEqual("", Red(Example.Run("click Search")));
        Assert.Equal("", Red(Example.Run("click Search")));
    }

    [Fact]
    public void InformationWindowToggles()
    {
        Example.Run("see vuforiaStones");
        Assert.Contains("window \"Information about Satellite\": A satellite circles", Example.Run("click Info"));
        Assert.True(Data.scenes[0].infoBool);
        Assert.DoesNotContain("window", Example.Run("click Info"));
    }

    [Fact]
    public void ScenarioCompleteShowsFiveSecondsOnce()
    {
        Example.Run("vumark tower");
        Assert.Contains("You completed scenario! Go find another Marker!", Example.Run("click Info"));
        // The message is still shown at 4.9 s and gone by 5.1 s. The commands below show the same
        // target again, and the message is expected only once.
        Assert.Contains("You completed scenario!", Example.Run("wait 4.9"));
        Assert.DoesNotContain("You completed scenario!", Example.Run("wait 0.2"));
        foreach (var command in new[] { "lose", "see vuforiaStones", "lose", "vumark tower", "wait 5" })
            Example.Run(command);
        Assert.DoesNotContain("You completed scenario!", Example.Run("click Info"));
    }

    [Fact]
    public void LoadJsonReadsTargetDataAndLogsAMissingFile()
    {
        Assert.Equal("vuforiaStones", handler.LoadJson("druzice/druziceJson").targetName);
        Assert.Null(handler.LoadJson("druzice/nothing"));
        Assert.Contains("File does not exist", log.ToString());
    }

    [Fact]
    public void TargetWhoseDataFailsIsLoggedAndTriedAgain()
    {
        var file = Path.Combine(AppContext.BaseDirectory, "Resources/secondScene/secondSceneJson.json");
        // Hiding the JSON file makes loading the target's data fail. The finally block puts the
        // file back even if an assert throws, and the next Engine.Frame retries while the target
        // is still in view.
        File.Move(file, file + ".away");
        try
        {
            Example.Run("vumark tower");
            Assert.Contains("TargetData fail", log.ToString());
            Assert.Empty(Models());
        }
        finally
        {
            File.Move(file + ".away", file);
        }
        Engine.Frame();
        Assert.Equal(["tower"], Models());
    }

    [Fact]
    public void MissingPrefabsAreSkipped()
    {
        Example.Run("lose");
        // Calls ResetInterface directly with one model and one button whose prefab names cannot be
        // found. Those entries are skipped and the rest are still built.
        var data = new TargetData { modelPath = "druzice/models/", buttonPrefPath = "buttons/" };
        data.scenes.Add(new Scene
        {
            models = { new Model { name = "nothing" }, new Model { name = "rocket" } },
            sceneButtons = { new MyButton { name = "Lost", buttonPref = "nothing" }, new MyButton { name = "Next", buttonPref = "button" } },
        });
        handler.interfaceClass.ResetInterface(data);
        Assert.Equal(["rocket"], Models());
        Assert.Equal(["Next"], Labels());
    }

    [Fact]
    public void UnfinishedTaskKeepsSceneAndTargetIncomplete()
    {
        // A new Scene counts as complete under its defaults, while infoBool false leaves a scene
        // incomplete and with it the whole target.
        var done = new Scene();
        var open = new Scene { infoBool = false };
        var target = new TargetData { scenes = { done, open } };
        done.SceneCompleteCheck();
        open.SceneCompleteCheck();
        target.ScenarioCompleteCheck();
        Assert.True(done.sceneComplete);
        Assert.False(open.sceneComplete);
        Assert.False(target.scenarioComplete);
        open.infoBool = true;
        // Clearing animationBool on a scene that is already complete does not undo its completion
        // on the next check.
        done.animationBool = false;
        open.SceneCompleteCheck();
        done.SceneCompleteCheck();
        target.ScenarioCompleteCheck();
        Assert.True(done.sceneComplete);
        Assert.True(target.scenarioComplete);
    }
}
