// Tests of the programmable timeline (issue 8): programs, director extensions, editor helpers, rect/reverse/replacer clips.
using System.Linq;
using Example;
using ProgrammableTimeline;
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Clip;
using ProgrammableTimeline.Core.Extensions;
using ProgrammableTimeline.Core.Parameter;
using ProgrammableTimeline.Operator.Animation;
using ProgrammableTimeline.Operator.Animator;
using ProgrammableTimeline.Operator.Control;
using ProgrammableTimeline.Operator.Function;
using ProgrammableTimeline.Operator.Process;
using ProgrammableTimeline.Operator.System;
using ProgrammableTimeline.Timeline;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;
using static ProgrammableTimeline.Core.Parameter.VariableType;
using static ProgrammableTimeline.Operator.Control.ConditionClip.OperatorType;
using static ProgrammableTimeline.Operator.Process.CalcClip.OperatorType;

namespace Tests;

/// <summary>
/// xUnit makes a new instance for each test, so each gets its own TimelineAsset and director from
/// the constructor.
/// </summary>
public class TimelineTests
{
    class ClipTrack : TrackAsset { } // as Unity's PlayableTrack

    readonly TimelineAsset tl = new TimelineAsset();
    readonly PlayableDirector director;

    public TimelineTests()
    {
        // Contexts and PreVariables are static and would carry from one test into the next unless
        // cleared here.
        Host.Reset();
        ProgrammableTrack.Contexts.Clear();
        ProgrammableTrack.PreVariables.Clear();
        director = new GameObject("Director").AddComponent<PlayableDirector>();
        director.playableAsset = tl;
    }

    /// <summary>
    /// An omitted value leaves the declaration's value as the empty string.
    /// </summary>
    static VariableDeclaration V(VariableType type, string name, string value = "") => new VariableDeclaration { Type = type, Name = name, Value = value };
    /// <summary>
    /// Only the name is set. The director resolves it through SetReferenceValue with the same name.
    /// </summary>
    static ExposedReference<T> Ref<T>(string name) where T : Object => new ExposedReference<T> { exposedName = name };
    static CalcClip Calc(string dst, CalcClip.OperatorType op, string src) => new CalcClip { Dst = dst, Op = op, Src = src };
    static RectTransform Ui(string name, float x, float y, float size) => Build.Ui(name, null, x, y, size, size);
    /// <summary>
    /// Clips default to 0.05 long, so most operators are short instants on their track.
    /// </summary>
    static void At(TrackAsset track, double start, PlayableAsset clip, double duration = 0.05) => track.CreateClip(clip, start, duration);
    /// <summary>
    /// Reads a program variable through the director extension; the tests cast the object or
    /// compare it boxed.
    /// </summary>
    object Get(string name) => director.Get(name);

    ProgrammableTrack Program(params VariableDeclaration[] locals) => Program("Program", null, locals);

    ProgrammableTrack Program(string name, TrackAsset parent, params VariableDeclaration[] locals)
    {
        // A null parent makes a top-level track. A group parent puts the track under that group's
        // path.
        var track = tl.CreateTrack<ProgrammableTrack>(parent, name);
        track.LocalVariables = locals.ToList();
        return track;
    }

    /// <summary>Runs the director to its end (it stops and rewinds), with no exception.</summary>
    bool Finish()
    {
        // A director counts as finished once it is paused at time 0, meaning it stopped and
        // rewound. The limit is 600 steps.
        var done = Host.RunUntil(() => director.state == PlayState.Paused && director.time == 0, 600);
        World.NoErrors();
        return done;
    }

    /// <summary>A director whose timeline moves a rect from A (100, 0) 100 wide to B (300, 200) 300 wide in 1 s.</summary>
    static (PlayableDirector, RectTransform) MovingRect()
    {
        var (rect, timeline) = (Ui("Moved", 0, 0, 10), new TimelineAsset());
        var track = timeline.CreateTrack<ChangeRectTransformTrack>(null, "Rect");
        At(track, 0, new ChangeRectTransformClip { startLocation = Ref<RectTransform>("a"), endLocation = Ref<RectTransform>("b") }, 1);
        var target = new GameObject("Target").AddComponent<PlayableDirector>();
        target.playableAsset = timeline;
        target.SetGenericBinding(track, rect);
        target.SetReferenceValue("a", Ui("A", 100, 0, 100));
        target.SetReferenceValue("b", Ui("B", 300, 200, 300));
        return (target, rect);
    }

    /// <summary>
    /// The three absolute differences are summed, so the tolerance of 0.01 covers all three values
    /// at once.
    /// </summary>
    static void Near((double, double, double) expected, (double, double, double) actual) =>
        Assert.True(System.Math.Abs(expected.Item1 - actual.Item1) + System.Math.Abs(expected.Item2 - actual.Item2)
            + System.Math.Abs(expected.Item3 - actual.Item3) < 0.01, $"expected {expected}, got {actual}");

    [Fact]
    public void AProgramLoopsBranchesJumpsAndComputes()
    {
        var (target, hit, hits) = (new GameObject("Target"), new UnityEvent(), 0);
        hit.AddListener(() => hits++);
        target.AddComponent<TimelineEventData>().TimelineEvents.Add(new TimelineEventData.TimelineEvent("hit", hit));
        var p = Program(V(Int, "i", "0"), V(Int, "n", "0"), V(String, "s", "42"), V(String, "copy"), V(Float, "eased"));
        // The loop repeats while i is below 3, so the add at 0.1 takes i from 0 to 3.
        At(p, 0, new WhileClip { Left = "i", Op = Greater, Right = "3" }, 0.5); // Greater reads "<"
        At(p, 0.1, Calc("i", Add, "1"));
        // The repeat runs its span twice, so n reaches 20.
        At(p, 0.5, new RepeatClip { Count = "2" }, 0.5);
        At(p, 0.6, Calc("n", Add, "10"));
        // n equals 20, so the jump at 1.1 skips the assignment at 1.2 and s stays "42".
        At(p, 1.0, new IfClip { Left = "n", Op = Equal, Right = "20" }, 0.5);
        At(p, 1.1, new JumpClip { JumpTo = "skip" });
        At(p, 1.2, Calc("s", Assign, "jumped over"));
        At(p, 1.5, new LabelClip { Label = "skip" });
        // i is 3, so this is false and the assignment at 1.55 is skipped.
        At(p, 1.5, new IfClip { Left = "i", Op = NotEqual, Right = "3" }, 0.1);
        At(p, 1.55, Calc("s", Assign, "if false"));
        // The "$" reads the variable s. n becomes the int 42, and copy becomes the string "42".
        At(p, 1.6, new CastClip { Dst = "n", Src = "$s" });
        At(p, 1.6, new AssignClip { Dst = "copy", Src = "$s" });
        // n times itself gives 42 × 42 = 1764, which the log line then shows.
        At(p, 1.7, Calc("n", Multiply, "$n"));
        At(p, 1.7, new LogClip { Log = "$n" });
        // The function's result is stored in eased, which the final assert expects to be 0.25.
        var ease = new FunctionOperator { Method = "Transition/Ease", Arguments = new[] { "1", "4", "LINEAR", "0" }, Return = "eased" };
        At(p, 1.7, new FunctionClip { Function = ease });
        // The event key finds the "hit" entry on the bound target's TimelineEventData and invokes
        // it once.
        At(p, 1.8, new EventClip { EventKey = "hit" });
        director.SetGenericBinding(p, target);
        director.Play();
        Assert.True(Finish());
        // With the trace above: i is 3, n is 1764, copy is "42", eased is 0.25 and there is one
        // hit.
        Assert.Equal((3, 1764, "42", 0.25f, 1), ((int)Get("i"), (int)Get("n"), (string)Get("copy"), (float)Get("eased"), hits));
        Assert.Contains("n = 1764", Host.Log);
    }

    [Fact]
    public void AnimatorClipsPauseTheDirectorUntilTheirState()
    {
        var controller = new AnimatorController().Trigger("Go");
        controller.State("Idle", 1, true);
        controller.State("Attack", 0.5f);
        // Attack returns to Idle at exit time 1, and the Go trigger sends Idle into Attack.
        controller.Transition("Attack", "Idle").ExitTime(1);
        controller.Transition("Idle", "Attack").If("Go");
        var animator = new GameObject("Actor").AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        var p = Program(V(Int, "n", "0"));
        At(p, 0.1, new AnimatorPlayClip { PlayState = "Attack", WaitState = "Idle" });
        At(p, 0.2, Calc("n", Add, "1"));
        At(p, 0.3, new AnimatorParameterClip { Type = AnimatorParameterClip.ParameterType.Trigger, Key = "Go", Value = "true", WaitState = "Idle" });
        At(p, 0.4, Calc("n", Add, "1"));
        At(p, 0.5, new AnimatorWaitClip { WaitState = "Idle" });
        director.SetGenericBinding(p, animator.gameObject);
        director.Play();
        Host.Step(20);
        // The play clip at 0.1 holds the director paused there until Idle comes back, so the add
        // at 0.2 has not run yet.
        Assert.Equal((PlayState.Paused, 0.1, 0), (director.state, director.time, (int)Get("n")));
        // After resuming, the add runs and the trigger clip at 0.3 pauses the director again until
        // Attack has returned to Idle.
        Assert.True(Host.RunUntil(() => (int)Get("n") == 1 && director.state == PlayState.Paused && director.time == 0.3, 60));
        Assert.True(Finish());
        // Get returns a boxed int, which Equal compares with 2 by value.
        Assert.Equal(2, Get("n"));
    }

    [Fact]
    public void MuteClipsMuteAndUnmuteTracksAndGroups()
    {
        var main = Program("Main", null, V(Int, "n", "0"));
        var group = tl.CreateTrack<GroupTrack>(null, "Group");
        var side = Program("Side", group);
        At(main, 0.1, new MuteClip { Left = "-", Target = "Group/*" });
        At(side, 0.2, Calc("n", Add, "1"));
        At(main, 0.3, new MuteClip { Left = "-", Target = "Group/Side", UnMute = true });
        // Side was unmuted at 0.3, so this add runs and n becomes 10.
        At(side, 0.4, Calc("n", Add, "10"));
        // n is 10, not 0, so the group is left unmuted.
        At(main, 0.5, new MuteClip { Left = "n", Op = Equal, Right = "0", Target = "Group" });
        At(side, 0.6, new MuteClip { Left = "-" }); // no target: mutes its own track
        // Side muted itself at 0.6, so this add never runs. The result is n = 10, side muted and
        // group not.
        At(side, 0.7, Calc("n", Add, "100"));
        director.Play();
        Assert.True(Finish());
        Assert.Equal((10, true, false), ((int)Get("n"), side.muted, group.muted));
    }

    [Fact]
    public void AnimationClipsTweenAMaterialAndARect()
    {
        var (material, rect, p) = (new Material(Shader.Find("Fade")), Ui("Moved", 0, 0, 100), Program());
        var fade = new MaterialAnimationClip.ShaderAnimationProperty { active = true, Name = "_Fade", end = 2 };
        // _Fade is tweened to 2 over one second.
        At(p, 0, new MaterialAnimationClip { Material = material, ShaderAnimationProperties = { fade } }, 1);
        // The bound rect moves from (0, 0) 100 wide to the "to" rect at (100, 50) 200 wide.
        At(p, 0, new ChangeRectTransform { Recttransform = Ref<RectTransform>("to") }, 1);
        director.SetGenericBinding(p, rect.gameObject);
        director.SetReferenceValue("to", Ui("To", 100, 50, 200));
        var (slid, track) = (Ui("Slid", 0, 0, 10), tl.CreateTrack<ChangeRectTransformTrack>(null, "Rect"));
        At(track, 0, new ChangeRectTransformClip { endLocation = Ref<RectTransform>("end") }, 1); // no start: from where it is
        director.SetGenericBinding(track, slid);
        director.SetReferenceValue("end", Ui("End", 300, 200, 300));
        director.Play();
        Host.Step(30);
        // After 30 steps the values are at their midpoints: fade 1 of 2, x 50 of 100, width 150
        // between 100 and 200.
        Near((1, 50, 150), (material.GetFloat("_Fade"), rect.position.x, rect.sizeDelta.x));
        Assert.True(Finish());
        Near((2, 100, 200), (material.GetFloat("_Fade"), rect.position.x, rect.sizeDelta.x));
        Near((300, 200, 300), (slid.anchoredPosition.x, slid.anchoredPosition.y, slid.sizeDelta.x));
    }

    [Fact]
    public void ScriptsGetSetJumpAndMuteThroughTheDirector()
    {
        var (p, side) = (Program(V(Int, "n", "1")), Program("Side", null));
        At(side, 0.2, Calc("n", Add, "1"));
        At(p, 0.5, new LabelClip { Label = "end" });
        At(p, 0.5, Calc("n", Multiply, "10"));
        // Set before play stores a pre-variable, which replaces the declared 1 when the program
        // starts.
        director.Set("n", 5);
        Assert.Equal(5, Get("n"));
        director.Play();
        Host.Step(1);
        // The pre-variable is used up at start, which leaves PreVariables empty.
        Assert.Equal((5, 0), ((int)Get("n"), ProgrammableTrack.PreVariables.Count)); // overrides the declared 1, once
        director.Set("n", 7);
        director.Set("undeclared", 1);
        director.SetMute("Side");
        Host.Step(15);
        // Set after start changes n directly, while a name no program declares stays null.
        Assert.Equal((true, 7, null), (side.muted, (int)Get("n"), Get("undeclared")));
        director.Jump("end");
        director.SetMute("Side", false);
        // The jump lands on the label at 0.5, and the multiply there has already run: 7 × 10 = 70.
        Assert.Equal((0.5, 70, false), (director.time, (int)Get("n"), side.muted));
    }

    [Fact]
    public void EditorHelpersListVariablesLabelsAndTracks()
    {
        var p = Program(V(Int, "i"), V(String, "s"), V(Float, "f"), V(VariableType.Object, "o"));
        p.ConstVariables = new() { V(Int, "max", "9") };
        var group = tl.CreateTrack<GroupTrack>(null, "Group");
        Program("Side", group);
        Program("Deep", tl.CreateTrack<GroupTrack>(group, "Inner"));
        At(p, 0.2, new LabelClip { Label = "loop" });
        director.Play();
        var context = ProgrammableTrack.GetContext(director);
        // With true, constants such as max are listed with the locals. "-" always comes first.
        Assert.Equal(new[] { "-", "i", "max" }, context.GetVariableNames(typeof(int), true));
        Assert.Equal(new[] { "-", "s", "f" }, context.GetVariableNames(new[] { typeof(string), typeof(float) }, false));
        // o is declared, but its type is unknown until a value is assigned.
        Assert.Null(context.GetType("o")); // declared, nothing assigned yet
        Assert.Equal(new[] { "-", "loop" }, new LabelAttribute().GetLabels(context));
        Assert.Equal(new[] { "-", "Program", "Group/*", "Group/Side", "Group/Inner/*", "Group/Inner/Deep" },
            new TrackAttribute().GetTrackGroupPaths(context));
    }

    [Fact]
    public void ReverseTimelinePlaysABlendingRectTrackBackwards()
    {
        var (target, rect) = MovingRect();
        // The two-second clip plays the one-second target backwards.
        At(tl.CreateTrack<ClipTrack>(null, "Reverse"), 0, new ReverseTimeline { PlayableDirector = Ref<PlayableDirector>("target") }, 2);
        director.SetReferenceValue("target", target);
        director.Play();
        Host.Step(30);
        // Half a second in, the target is at time 0.5, and the rect is midway between A and B: x
        // 200 of 100 to 300, y 100 of 0 to 200.
        Near((0.5, 200, 100), (target.time, rect.anchoredPosition.x, rect.anchoredPosition.y));
        // The target is left paused while its time is set from outside.
        Assert.Equal(PlayState.Paused, target.state);
        Host.Step(40);
        // By now the target has wound back to 0, with the rect at A.
        Near((0, 100, 0), (target.time, rect.anchoredPosition.x, rect.anchoredPosition.y));
    }

    [Fact]
    public void TimelineReplacerPlaysItsTimelineDuringItsClip()
    {
        var (target, rect) = MovingRect();
        var timeline = (TimelineAsset)target.playableAsset;
        target.playableAsset = null;
        // The clip starts at 0.5. With DefaultHide the target is hidden before then, and with
        // postPlayback Inactive it is hidden again after the clip.
        At(tl.CreateTrack<ClipTrack>(null, "Replace"), 0.5, new TimelineReplacerClip
        {
            TimelineAsset = timeline, Reverse = true, DefaultHide = true, sourceGameObject = Ref<GameObject>("target"),
            postPlayback = ActivationControlPlayable.PostPlaybackState.Inactive,
        }, 1);
        director.SetReferenceValue("target", target.gameObject);
        director.Play();
        Host.Step(1);
        Assert.False(target.gameObject.activeSelf);
        Host.Step(44);
        Assert.Equal((true, timeline), (target.gameObject.activeSelf, target.playableAsset));
        // 45 steps in, the target time is 0.75, played in reverse. Its rect is three quarters of
        // the way from A to B: 100 + 0.75 × 200 = 250, and 0 + 0.75 × 200 = 150.
        Near((0.75, 250, 150), (target.time, rect.anchoredPosition.x, rect.anchoredPosition.y));
        Assert.True(Finish());
        Assert.False(target.gameObject.activeSelf);
    }
}
