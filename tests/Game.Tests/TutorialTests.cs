using System.Collections.Generic;
using System.Linq;
using ChaseGame.Tutorial;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class TutorialTests
{
    public TutorialTests()
    {
        Engine.Reset();
    }

    readonly List<TutorialPhase> phases = new List<TutorialPhase>();
    bool ended;
    int comicPages;

    static void Press(BooleanInputType b)
    {
        IOBehaviour.Main.SetInput(b, true);
        Engine.Step();
        IOBehaviour.Main.SetInput(b, false);
    }

    // One frame of the player's hands, and of the comic's animation clip: each page reaches its waiting loop, the last ends the comic.
    void Step()
    {
        var comic = Object.FindObjectOfType<TutorialComic>();
        if (comic != null && Time.frameCount % 30 == 0)
        {
            if (++comicPages > 3) comic.OnEndComic();
            else { comic.OnLoopWait(); Press(BooleanInputType.Decision); return; }
        }
        Engine.Step();
    }

    void StartTutorial()
    {
        var root = new GameObject("UJKGameRoot").AddComponent<SceneStackBase>();
        root.StartCoroutine(root.co_scene_stack("TutorialRoot", null, ud => { }, () => ended = true));
        for (int f = 0; f < 600 && TutoData.EventHub?.TutorialCommonEventHub == null; f++) Engine.Step();
        TutoData.EventHub.TutorialCommonEventHub.OnChangePhase += p => { phases.Add(p); System.Console.Error.WriteLine($"t={Time.time:F1} PHASE {p}"); };
    }

    // J17: the tutorial root, loaded under a scene-stack root, plays every phase of its data in order, the goals it is not
    // shown ending on their time-outs, reaches Tutorial_Finish and exits, unloading its sub-scenes.
    [Fact]
    public void TutorialRunsFromRootToFinishAndExits()
    {
        StartTutorial();
        for (int f = 0; f < 60 * 400 && !ended; f++) Step();
        Assert.True(ended);
        Assert.Equal(TutorialPhase.Tutorial_Finish, phases.Last());
        Assert.Equal(Enumerable.Range(0, (int)TutorialPhase.Tutorial_Finish + 1).Select(i => (TutorialPhase)i), phases);
        Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("TutorialRun").IsValid());
    }
}
