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
    // The phases that ended on their time-out rather than on their goal.
    readonly List<TutorialPhase> timedOut = new List<TutorialPhase>();
    bool ended;

    static void Press(BooleanInputType b)
    {
        IOBehaviour.Main.SetInput(b, true);
        Engine.Step();
        IOBehaviour.Main.SetInput(b, false);
    }

    TutorialPhase Current => phases.Count == 0 ? TutorialPhase.Error : phases[phases.Count - 1];

    // What the tutorial clock on the game screen showed during the skill step, and the steps in which a skill was played.
    readonly HashSet<string> clock = new HashSet<string>();
    readonly List<TutorialPhase> skillPlayed = new List<TutorialPhase>();

    // One frame of the player's hands: decide turns the comic's pages; the stick follows the arrow over the player (the dash
    // heads for the charge point); each step's button is pressed, the sub-monitor's second skill touched.
    void Step()
    {
        if (Object.FindObjectOfType<TutorialComic>() != null && Time.frameCount % 30 == 0) { Press(BooleanInputType.Decision); return; }
        if (Current == TutorialPhase.ExplainRule_Skill1)
            clock.Add(((TMPro.TMP_Text)typeof(TutorialGameUITime).GetField("m_time", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(Object.FindObjectOfType<TutorialGameUITime>())).text);
        Input.SetAxis("CameraHorizontal", Current == TutorialPhase.BasicAction_Camera || Current == TutorialPhase.BasicAction_CameraForward ? 1f : 0f);
        var arrow = Current > TutorialPhase.BasicAction_Fingering && Current < TutorialPhase.Tutorial_Finish ? TutoData.EventHub.GameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(0).Player.ArrowTarget : null;
        if (Current == TutorialPhase.BasicAction_Dash) Steer(TutoData.TutorialStageMng.ChargePointInTutorial.position);
        else if (arrow != null) Steer(arrow.position);
        else IOBehaviour.Main.SetInput(Vector2InputType.Move, Vector2.zero);
        var button = new Dictionary<TutorialPhase, BooleanInputType>
        {
            [TutorialPhase.BasicAction_Dash] = BooleanInputType.BoostButton, [TutorialPhase.BasicAction_Jump] = BooleanInputType.JumpButton,
            [TutorialPhase.BasicAction_Sliding] = BooleanInputType.SlidingButton,
            [TutorialPhase.ExplainRule_Skill2] = BooleanInputType.SkillButton, [TutorialPhase.ExplainRule_HitoUseItem] = BooleanInputType.AttackButton,
        };
        // The skill step's slash charges while the button is held.
        IOBehaviour.Main.SetInput(BooleanInputType.SkillButton, Current == TutorialPhase.ExplainRule_Skill1 && TutoData.TutorialUI.InfoDialog.IsFinish);
        if (button.TryGetValue(Current, out var b) && Time.frameCount % 20 == 10) { Press(b); return; }
        if (Current == TutorialPhase.ExplainRule_Skill2 && TutoData.TutorialUI.InfoDialog.IsFinish && Time.frameCount % 20 == 5)
        {
            DebugQcTests.Click(GameObject.Find("TutoUIManager"), "uiSkill2Button");
            return;
        }
        if (Time.frameCount % 20 == 0)
        {
            if (!TutoData.TutorialUI.InfoDialog.IsFinish) { Press(BooleanInputType.R); return; }
            if (Current == TutorialPhase.BasicAction_Fingering) { Press(BooleanInputType.Decision); return; }
        }
        Engine.Step();
    }

    // The stick pushed toward a point, as seen from the camera; let go near it.
    static void Steer(Vector3 target)
    {
        var to = target - TutoData.EventHub.GameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(0).Rigidbody.position;
        to.y = 0f;
        var forward = Camera.main.transform.forward;
        forward.y = 0f;
        forward.Normalize();
        var right = Vector3.Cross(Vector3.up, forward);
        to = to.magnitude < 0.3f ? Vector3.zero : to.normalized;
        var stick = new Vector2(Vector3.Dot(to, right), Vector3.Dot(to, forward));
        IOBehaviour.Main.SetInput(Vector2InputType.Move, stick);
    }

    // The root as mode select's choice loads it; a scene argument is the phase to start at.
    void StartTutorial(object startPhase = null)
    {
        var root = new GameObject("UJKGameRoot").AddComponent<SceneStackBase>();
        root.StartCoroutine(root.co_scene_stack("TutorialRoot", startPhase, ud => { }, () => ended = true));
        for (int f = 0; f < 600 && TutoData.EventHub?.GameMainDataStores == null; f++) Engine.Step();
        TutoData.EventHub.GameMainDataStores.SkillDataStore.OnPlaySkill += (e, id) => { if (e == 0) skillPlayed.Add(Current); };
        TutoData.EventHub.TutorialCommonEventHub.OnChangePhase += p =>
        {
            if (phases.Count > 0 && TutoData.Timer.IsFinish && TutoData.DataSet.section.First(x => x.phase == Current).limitTime > 0) timedOut.Add(Current);
            phases.Add(p);
        };
    }

    // The tutorial root, loaded under a scene-stack root, plays every phase of its data in order, each timed step ending on
    // its goal as the player meets it, reaches Tutorial_Finish and exits, unloading its sub-scenes.
    [Fact]
    public void TutorialRunsFromRootToFinishAndExits()
    {
        StartTutorial();
        // The runners the chaser downs are named by the tutorial itself.
        var downed = new List<string>();
        TutoData.EventHub.TutorialUIEventHub.OnGekihaOwn += (e, name, _) => downed.Add(name);
        for (int f = 0; f < 60 * 400 && !ended; f++) Step();
        Assert.True(ended);
        Assert.Contains("テキ1", downed);
        Assert.Equal(TutorialPhase.Tutorial_Finish, phases.Last());
        Assert.Equal(Enumerable.Range(0, (int)TutorialPhase.Tutorial_Finish + 1).Select(i => (TutorialPhase)i), phases);
        Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("TutorialRun").IsValid());
        // Camera turn and back, decide at the trackpad, walk, jump and slide to the check points, dash the gauge down to half;
        // the chaser runs down the runner; the second skill touched and played; the runner picks item 4 from the box and the
        // action button uses it, touches the last two check points, fills the key to 1000 on the charge point and reaches
        // the escape button; the tutorial character's own skill (character 2's, Jouka's slash), charged on the held skill
        // button, downs the runner ahead.
        Assert.Empty(timedOut);
        Assert.Contains(TutorialPhase.ExplainRule_Skill1, skillPlayed);
        // The clock counts the step's time down in wide digits.
        Assert.Contains("００５", clock);
    }

    // A goal step left alone ends on its time-out, counted only while no dialog holds the clock, and hands on to the data's next
    // phase; with no input at all every later timed step ends on its time-out too, and the tutorial exits.
    [Fact]
    public void StepAdvancesOnTimeOutCountedAfterItsDialog()
    {
        StartTutorial(TutorialPhase.BasicAction_Walk);
        float dialogEnd = -1;
        for (int f = 0; f < 60 * 30 && phases.Count < 2; f++)
        {
            Engine.Step();
            if (dialogEnd < 0 && TutoData.TutorialUI != null && TutoData.TutorialUI.InfoDialog.IsFinish && Time.time > 1f)
            {
                dialogEnd = Time.time;
                Assert.False(TutoData.Timer.IsFinish);
            }
        }
        Assert.Equal(new[] { TutorialPhase.BasicAction_Walk, TutorialPhase.BasicAction_Jump }, phases);
        Assert.True(TutoData.Timer.IsFinish);
        var sections = TutoData.DataSet.section;
        var limit = sections.First(x => x.phase == TutorialPhase.BasicAction_Walk).limitTime;
        // The clock resumes as the dialog closes, half a second before the dialog reports its end.
        Assert.InRange(Time.time - dialogEnd, limit - 0.6f, limit);
        for (int f = 0; f < 60 * 300 && !ended; f++) Engine.Step();
        Assert.True(ended);
        Assert.Equal(sections.Where(x => x.limitTime > 0 && x.phase >= TutorialPhase.BasicAction_Walk).Select(x => x.phase), timedOut);
    }

    // The tutorial's check point rule: only a runner takes a point, and only one not yet taken.
    [Fact]
    public void CheckPointAcceptsOnlyARunnerOnAnUncheckedPoint()
    {
        StartTutorial(TutorialPhase.BasicAction_Walk);
        Engine.Run(60);
        var stores = TutoData.EventHub.GameMainDataStores;
        var cp = TutoData.TutorialStageMng.CheckPointList[0];
        int taken = 0;
        void check(ChaseGame.GameConstants.Role role) => stores.RuleJudgements.CheckPoint.Check(cp.CheckPointID, 0, role, stores.BattleTeamStore.Member(0).Team,
            () => { taken++; stores.CheckPointStore.ServerCheck(cp.CheckPointID, 0); });
        Assert.Equal(ChaseGame.GameConstants.Role.Hito, stores.BattleTeamStore.Member(0).Role);
        check(ChaseGame.GameConstants.Role.Oni);
        Assert.Equal(0, taken);
        Assert.False(cp.Checked);
        check(stores.BattleTeamStore.Member(0).Role);
        Assert.Equal(1, taken);
        Assert.True(cp.Checked);
        check(ChaseGame.GameConstants.Role.Hito);
        Assert.Equal(1, taken);
    }

    // The tutorial dash gauge: full at 150 (shown as 100), drains 33.3 a second while dashing, an emptied gauge waits 2 s,
    // then recovers 26 a second only while recovery is on.
    [Fact]
    public void DashGaugeDrainsWhileDashingAndRecoversOnlyWhenAllowed()
    {
        var stores = new GameMainDataStores();
        var gauge = new TutorialDashGaugeJudgement(stores);
        var dash = new PlayerDash(0, gauge);
        void seconds(float s) { for (int i = 0; i < Mathf.RoundToInt(s / Time.fixedDeltaTime); i++) gauge.OnServerFixedUpdate(); }
        Assert.Equal(100, gauge.GaugeRate(0));
        Assert.True(dash.TryActivate());
        seconds(1f);
        Assert.Equal(78, gauge.GaugeRate(0));
        Assert.Equal(150f - 33.3f, dash.Energy, 1);
        Assert.False(dash.TryActivate());
        seconds(4f);
        Assert.Equal(0, gauge.GaugeRate(0));
        Assert.False(gauge.IsActivating(0));
        gauge.SetIsRecovery(true);
        seconds(1.4f);
        Assert.Equal(0, gauge.GaugeRate(0));
        seconds(1.1f);
        Assert.InRange(dash.Energy, 24f, 27f);
        gauge.SetIsRecovery(false);
        float held = dash.Energy;
        seconds(1f);
        Assert.Equal(held, dash.Energy);
        gauge.ClientApply(0, false, 40);
        Assert.Equal(60f, dash.Energy, 1);
        Assert.Equal(40, gauge.GaugeRate(0));
    }

    // The talk dialog types its sentence a character at a time; R shows the rest at once, a second R moves on before the
    // sentence's wait is over, and the dialog closes after its last sentence.
    [Fact]
    public void TalkDialogTypesAndRSkipsAndAdvances()
    {
        StartTutorial(TutorialPhase.ExplainRule_HitoRoleChange);
        for (int f = 0; f < 600 && phases.Count == 0; f++) Engine.Step();
        var dialog = TutoData.TutorialUI.InfoDialog;
        var text = (TMPro.TMP_Text)typeof(TutorialTalkDialog).GetField("m_siroDialog", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dialog);
        const string sentence = "ExplainRule HitoRoleChange。";
        // The shown text ends in an invisible padding tag.
        string typed() => text.text.Split('<')[0];
        for (int f = 0; f < 600 && typed().Length < 3; f++) Engine.Step();
        Assert.False(dialog.IsFinish);
        Assert.StartsWith(typed(), sentence);
        Assert.NotEqual(sentence, typed());
        Press(BooleanInputType.R);
        Engine.Step();
        Assert.Equal(sentence, typed());
        float shown = Time.time;
        Engine.Run(5);
        Press(BooleanInputType.R);
        for (int f = 0; f < 120 && !dialog.IsFinish; f++) Engine.Step();
        Assert.True(dialog.IsFinish);
        // The sentence would have waited a second; the press cut it short (the dialog still takes half a second to close).
        Assert.InRange(Time.time - shown, 0.5f, 1f);
    }

    // The player-parameter debug menu over a run (the tutorial's): its button adds 100 to the player's run distance.
    [Fact]
    public void DebugMenuAddsHundredToTheRunDistance()
    {
        StartTutorial(TutorialPhase.BasicAction_Walk);
        Engine.Run(60);
        var distance = TutoData.EventHub.GameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit().RunDistance;
        int before = distance.Distance;
        DebugQcTests.Click(DebugQcTests.Load("DebugMenuPlayerParams"), "BtnRunDistance100");
        Assert.Equal(before + 100, distance.Distance);
    }
}
