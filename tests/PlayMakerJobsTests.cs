/*
 * Runs the game's custom PlayMaker actions and checks the FSM state and variables they leave,
 * covering expressions, timed booleans, profiled delays, switches, variable copying, hierarchy
 * variables, global and source events, activation, player settings, random placement and level
 * swapping. Each test adds states with AddState, with the first added state as the starting one,
 * links them with AddTransition, and drives them with Run or SendEvent. E fetches a named event,
 * On targets a given GameObject, and Active reports the current state's name. Tests end with
 * NoErrors rather than a Dispose check.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

// The game's PlayMaker actions run through FSMs built in code, as a scene would hold them.
public class PlayMakerJobsTests : World
{
    static FsmEvent E(string name) => FsmEvent.GetFsmEvent(name);
    /// <summary>
    /// Actions given this owner work on the given object instead of the FSM's own.
    /// </summary>
    static FsmOwnerDefault On(GameObject go) => new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = go };
    static GameObject Go(string name, GameObject parent = null, Vector3 pos = default)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.position = pos;
        return go;
    }
    static PlayMakerFSM Fsm(GameObject go, string name = "FSM")
    {
        var p = go.AddComponent<PlayMakerFSM>();
        p.FsmName = name;
        return p;
    }
    static string Active(PlayMakerFSM p) => p.Fsm.ActiveState.Name;
    static void Run(int n) => EngineHost.RunFrames(n);
    static void NoErrors() => Assert.Empty(EngineHost.Errors);

    [Fact]
    public void EvaluateExpressionStoresEachFrameAndSendsOnTrue()
    {
        var p = Fsm(Go("logic"));
        var v = p.FsmVariables;
        FsmBool a = v.GetFsmBool("a"), b = v.GetFsmBool("b"), c = v.GetFsmBool("c");
        v.GetFsmInt("hp").Value = 3;
        v.GetFsmInt("x").Value = 2;
        v.GetFsmFloat("y").Value = 2f;
        v.GetFsmString("s").Value = v.GetFsmString("t").Value = "k";
        // "=" compares an int with a float, "^" is exclusive or, and "@" stands for the action's
        // own previous result.
        string[] exps = { "a&b", "!a", "hp>3", "x=y", "s!=t", "a|@", "(a|b)^c" };
        var acts = exps.Select((x, i) => new EvaluateExpression { expression = x, storeResult = v.GetFsmBool("r" + i) }).ToArray();
        acts[6].onTrue = E("YES");
        p.Fsm.AddState("Eval", acts).AddTransition("YES", "Yes");
        p.Fsm.AddState("Yes").AddTransition("BACK", "Eval");
        bool[] R() => acts.Select(x => x.storeResult.Value).ToArray();

        // On the first frame all flags are false, hp is 3, x is 2, y is 2.0, and s and t are both
        // "k". Only "!a" and "x=y" hold, since 3 > 3 is false.
        Run(1);
        Assert.Equal(new[] { false, true, false, true, false, false, false }, R());
        a.Value = c.Value = true;
        v.GetFsmInt("hp").Value = 4;
        v.GetFsmFloat("y").Value = 2.5f;
        v.GetFsmString("t").Value = "m";
        // Now a and c are true, hp is 4, y is 2.5 and t is "m". a&b is false because b is unset,
        // and (a|b)^c is true^true, which is false, so Eval stays active.
        Run(1);
        Assert.Equal(new[] { false, false, true, false, true, true, false }, R());
        Assert.Equal("Eval", Active(p));
        a.Value = c.Value = false;
        b.Value = true;
        // a|@ is false|true, using last frame's result, and (a|b)^c is true^false, so onTrue sends
        // YES.
        Run(1);
        Assert.True(acts[5].storeResult.Value); // "@" keeps the previous result
        Assert.True(acts[6].storeResult.Value);
        Assert.Equal("Yes", Active(p));
        p.SendEvent("BACK"); // onTrue is sent on entry too
        // BACK re-enters Eval, which evaluates at once and sends YES again, so Yes is active by
        // the time SendEvent returns.
        Assert.Equal("Yes", Active(p));

        // ErrorCheck returns null for a valid expression and a message for unbalanced parentheses
        // or an unknown variable name.
        var check = acts[0];
        Assert.Null(check.ErrorCheck());
        check.expression.Value = "(a|b";
        Assert.Equal("Opening/closing parenthesis mismatch", check.ErrorCheck());
        check.expression.Value = "a&zz";
        Assert.Equal("Variable does not exist or isn't supported type.", check.ErrorCheck());
        NoErrors();
    }

    [Fact]
    public void SmoothBoolFlipsOnlyAfterTheInputHeldForItsDelay()
    {
        // With 0.25 s steps, a 1 s delay needs four held steps and a 0.5 s delay needs two.
        Time.fixedDeltaTime = 0.25f;
        var p = Fsm(Go("smooth"));
        FsmBool input = p.FsmVariables.GetFsmBool("in"), output = p.FsmVariables.GetFsmBool("out");
        // Off's OFF transition leads to Wrong, so Off must not send OnFalse while the output is
        // already false.
        p.Fsm.AddState("Off", new SmoothBool { InputBool = input, OutputBool = output, DelayBeforeOn = 1f, DelayBeforeOff = 1f, OnTrue = E("ON"), OnFalse = E("OFF") })
            .AddTransition("ON", "On").AddTransition("OFF", "Wrong");
        p.Fsm.AddState("Wrong");
        p.Fsm.AddState("On", new SmoothBool { InputBool = input, OutputBool = output, DelayBeforeOn = 1f, DelayBeforeOff = 0.5f, OnFalse = E("OFF") })
            .AddTransition("OFF", "Off");

        Run(1);
        input.Value = true;
        Run(2);
        input.Value = false; // a blip shorter than the delay stops the timer (no OFF)
        Run(2);
        // After the blip the count starts over: three held steps (0.75 s) are not enough, and the
        // fourth flips the output and sends ON.
        input.Value = true;
        Run(3);
        Assert.False(output.Value);
        Run(1);
        Assert.True(output.Value);
        Assert.Equal("On", Active(p));
        // In On the off delay is 0.5 s, so the output drops on the second step of false input and
        // OFF returns to Off.
        input.Value = false;
        Run(1);
        Assert.Equal("On", Active(p));
        Run(1);
        Assert.False(output.Value);
        Assert.Equal("Off", Active(p));

        // A delay shorter than one step flips in the step of the change, with the new output's event.
        ((SmoothBool)p.Fsm.GetState("Off").Actions[0]).DelayBeforeOn = 0.1f;
        input.Value = true;
        Run(1);
        Assert.True(output.Value);
        Assert.Equal("On", Active(p));
        NoErrors();
    }

    [Fact]
    public void ProfiledDelayWaitsForTheCurrentProfilesDelay()
    {
        // GlobalData.Data supplies the chime that plays when a manual delay starts.
        var global = Go("global").AddComponent<GlobalData>();
        global.ChimeSound = AudioClip.Create("chime", 4410, 1, 44100, false);
        GlobalData.Data = global;
        var p = Fsm(Go("delays"));
        var profile = p.FsmVariables.GetFsmString("profile");
        var flag = p.FsmVariables.GetFsmBool("noFire");
        p.Fsm.AddState("Idle").AddTransition("GO", "Pick");
        // Pick hands the profile string to ProfiledDelay, which chooses its delay by matching that
        // string.
        p.Fsm.AddState("Pick", new SetProfiledDelayProfile { Profile = profile }).AddTransition("FINISHED", "Wait");
        p.Fsm.AddState("Wait", new ProfiledDelay
        {
            profiles = new FsmString[] { "Fast", "Slow", "Fast", "Manual" },
            delays = new FsmFloat[] { 0.5f, 2f, 0.2f, -1f },
            finishEvent = E("DONE"),
            DoNotFireIfNoProfileMatch = flag,
        }).AddTransition("DONE", "Done").AddTransition("FINISHED", "Finished");
        p.Fsm.AddState("Done").AddTransition("GO", "Pick");
        p.Fsm.AddState("Finished").AddTransition("GO", "Pick");
        Run(1);

        profile.Value = "Fast"; // the last match wins: 0.2 s
        p.SendEvent("GO");
        // The 0.2 s delay has not elapsed after 8 frames but has after 13.
        Run(8);
        Assert.Equal("Wait", Active(p));
        Run(5);
        Assert.Equal("Done", Active(p));

        profile.Value = "Other"; // no match: the event is sent next frame, unless told not to fire
        p.SendEvent("GO");
        Assert.Equal("Wait", Active(p));
        Run(1);
        Assert.Equal("Done", Active(p));
        flag.Value = true;
        p.SendEvent("GO");
        // With DoNotFireIfNoProfileMatch set, the action finishes at once instead, so FINISHED
        // moves the FSM to Finished during SendEvent.
        Assert.Equal("Finished", Active(p));

        // A negative delay, here the Manual profile's, waits for input. Entering plays the chime
        // through an AudioSource, 20 frames pass with no change, and then Space or the Submit
        // button sends DONE.
        profile.Value = "Manual";
        foreach (var press in new System.Action[] { () => Input.PressKey(KeyCode.Space), () => Input.PressButton("Submit") })
        {
            p.SendEvent("GO");
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == global.ChimeSound);
            Run(20);
            Assert.Equal("Wait", Active(p));
            press();
            Run(1);
            Assert.Equal("Done", Active(p));
        }
        NoErrors();
    }

    [Fact]
    public void StateDeviceAndCopySwitchesSendTheirEvents()
    {
        // DisplayDeviceSwitch matches against the display device set here.
        InputController.SetDisplayDevice(InputController.DisplayDeviceType.Vive);
        var target = Go("target");
        var decoy = Fsm(target, "Decoy");
        var other = Fsm(target, "Target");
        decoy.FsmVariables.GetFsmBool("door").Value = false;
        other.FsmVariables.GetFsmBool("door").Value = false;
        other.FsmVariables.GetFsmBool("lamp").Value = true;
        var solo = Fsm(Go("solo"), "Solo");
        solo.FsmVariables.GetFsmBool("lamp").Value = true;
        var p = Fsm(Go("switches"));
        p.FsmVariables.GetFsmBool("door").Value = true;
        p.FsmVariables.GetFsmBool("lamp").Value = false;
        p.FsmVariables.GetFsmBool("extra").Value = true;
        p.Fsm.AddState("A").AddTransition("GO", "Switch");
        p.Fsm.AddState("B").AddTransition("GO", "Switch");
        // Coming from A, the previous state's name matches the second entry and sends FROM_A;
        // FROM_B would lead to Wrong.
        p.Fsm.AddState("Switch", new FsmPreviousStateSwitch { compareTo = new FsmString[] { "B", "A" }, sendEvent = new[] { E("FROM_B"), E("FROM_A") } })
            .AddTransition("FROM_B", "Wrong").AddTransition("FROM_A", "Device");
        p.Fsm.AddState("Device", new DisplayDeviceSwitch
        {
            devices = new[] { InputController.DisplayDeviceType.Screen, InputController.DisplayDeviceType.Vive },
            events = new[] { E("SCREEN"), E("VIVE") },
        }, new SetDeathData { DeathMessage = "early" }).AddTransition("SCREEN", "Wrong").AddTransition("VIVE", "Copy");
        // The first copy targets the FSM named Target on an object that also carries Decoy; the
        // second copy names no FSM.
        p.Fsm.AddState("Copy", new CopyFsmVariables { targetFsmOwner = On(target), fsmName = "Target" }, new CopyFsmVariables { targetFsmOwner = On(solo.gameObject) }).AddTransition("FINISHED", "End");
        p.Fsm.AddState("Wrong");
        p.Fsm.AddState("End");

        Run(1);
        p.SendEvent("GO");
        Assert.Equal("End", Active(p));
        // Only variables that already exist in the target are set: door and lamp take the source
        // values, extra is not created, and Decoy keeps door false.
        Assert.True(other.FsmVariables.FindFsmBool("door").Value);
        Assert.False(other.FsmVariables.FindFsmBool("lamp").Value);
        Assert.Null(other.FsmVariables.FindFsmBool("extra"));
        Assert.False(decoy.FsmVariables.FindFsmBool("door").Value);
        Assert.False(solo.FsmVariables.FindFsmBool("lamp").Value); // no name: the first FSM
        // a transition made in OnEnter skips the state's later actions
        Assert.Null(PlayMakerGlobals.Instance.Variables.FindFsmString("DeathMessage"));
        NoErrors();
    }

    [Fact]
    public void HierarchyVariablesAreSetAndReadThroughTheNearestHolder()
    {
        var top = Go("top").AddComponent<HierarchyVariables>();
        var mid = Go("mid", top.gameObject).AddComponent<HierarchyVariables>();
        var p = Fsm(Go("leaf", mid.gameObject));
        var v = p.FsmVariables;
        // Each Set action writes into the nearest HierarchyVariables above the leaf, here mid.
        p.Fsm.AddState("Set",
            new SetHierarchyBool { Name = "open", Value = true },
            new SetHierarchyFloat { Name = "speed", Value = 2.5f },
            new SetHierarchyInt { Name = "count", Value = 3 },
            new SetHierarchyString { Name = "label", Value = "hi" }).AddTransition("FINISHED", "Get");
        p.Fsm.AddState("Get",
            new GetHierarchyBool { Name = "open", Store = v.GetFsmBool("open") },
            new GetHierarchyFloat { Name = "speed", Store = v.GetFsmFloat("speed") },
            new GetHierarchyInt { Name = "count", Store = v.GetFsmInt("count") },
            new GetHierarchyString { Name = "label", Store = v.GetFsmString("label") },
            new GetHierarchyInt { Name = "unset", Default = 7, Store = v.GetFsmInt("unset") });
        // lone has no holder above it, and its n keeps 42 rather than taking Default 1.
        var lone = Fsm(Go("lone"));
        lone.FsmVariables.GetFsmInt("n").Value = 42;
        lone.Fsm.AddState("Get", new GetHierarchyInt { Name = "count", Default = 1, Store = lone.FsmVariables.GetFsmInt("n") });

        Run(1);
        Assert.True(v.FindFsmBool("open").Value);
        Assert.Equal(2.5f, v.FindFsmFloat("speed").Value);
        Assert.Equal(3, v.FindFsmInt("count").Value);
        Assert.Equal("hi", v.FindFsmString("label").Value);
        // A name that no holder has yields Default 7.
        Assert.Equal(7, v.FindFsmInt("unset").Value);
        // The values land on mid only; top still lacks count, so GetVal returns the given −1.
        Assert.Equal(3, mid.GetVal<int>("count"));
        Assert.Equal(-1, top.GetVal("count", -1));
        Assert.Equal(42, lone.FsmVariables.FindFsmInt("n").Value);
        NoErrors();
    }

    [Fact]
    public void HierarchyFetchIsCachedFromAwakeOrStartUnlessNotCached()
    {
        GameObject Holder(string name, int x)
        {
            var go = Go(name);
            go.AddComponent<HierarchyVariables>().SetVal("x", x);
            return go;
        }
        GameObject a = Holder("A", 1), b = Holder("B", 2), c = Holder("C", 3);
        var leaf = Go("leaf", a);
        var p = Fsm(leaf);
        var v = p.FsmVariables;
        p.Fsm.AddState("Idle").AddTransition("GO", "Read");
        // Each read binds to its holder at a different time. The awake read binds when the action
        // is added, while the leaf is under A. The start read binds after the leaf has moved to B.
        // The uncached read looks up at read time, after the move to C, giving 1, 2 and 3.
        p.Fsm.AddState("Read",
            new GetHierarchyInt { Name = "x", FetchHierarchyOnAwake = true, Store = v.GetFsmInt("awake") },
            new GetHierarchyInt { Name = "x", FetchHierarchyOnStart = true, Store = v.GetFsmInt("start") },
            new GetHierarchyInt { Name = "x", FetchHierarchyOnAwake = true, DontCacheHierarchy = true, Store = v.GetFsmInt("fresh") });
        // A start fetch adds a HierarchyFixedUpdateFetchDelay to the leaf, and it is gone after
        // the first frame.
        Assert.NotNull(leaf.GetComponent<HierarchyFixedUpdateFetchDelay>());
        leaf.transform.parent = b.transform;
        Run(1);
        Assert.Null(leaf.GetComponent<HierarchyFixedUpdateFetchDelay>());
        leaf.transform.parent = c.transform;
        p.SendEvent("GO");
        Assert.Equal(new[] { 1, 2, 3 }, new[] { "awake", "start", "fresh" }.Select(n => v.FindFsmInt(n).Value));
        NoErrors();
    }

    [Fact]
    public void GlobalEventsReachRegisteredHandlersAndActiveStates()
    {
        int hits = 0;
        GlobalEvent.GlobalEventEvent once = null;
        // once unregisters itself while a trigger is running, and the other handler still runs in
        // that same trigger. The first trigger adds 1 + 10, the second only 10, and the unknown
        // name nothing, for 21.
        once = () => { hits++; GlobalEvent.Unregister(once, "P3Bell"); };
        GlobalEvent.Register(once, "P3Bell");
        GlobalEvent.Register(() => hits += 10, "P3Bell");
        GlobalEvent.Trigger("P3Bell");
        GlobalEvent.Trigger("P3Bell");
        GlobalEvent.Trigger("P3Unknown");
        Assert.Equal(21, hits);

        var p = Fsm(Go("listener"));
        var seen = new GlobalEvent { EventEnum = GlobalEventList.Event.PlayerVisionInterrupted, OnTriggered = E("SEEN") };
        p.Fsm.AddState("Wait", seen, new GlobalEvent { EventEnum = GlobalEventList.Event.CUSTOM_NAMED, EventName = "P3Gong", OnTriggered = E("GONG") })
            .AddTransition("SEEN", "Seen").AddTransition("GONG", "Wrong");
        p.Fsm.AddState("Seen").AddTransition("SEEN", "Wrong").AddTransition("GONG", "Wrong");
        p.Fsm.AddState("Wrong");
        // A trigger sent before the state is entered is lost, so Wait is still active after the
        // first frame.
        GlobalEvent.Trigger(GlobalEventList.Event.PlayerVisionInterrupted); // before the state is entered
        Run(1);
        Assert.Equal("Wait", Active(p));
        // An enum event is named EnumEvent followed by the enum member's name.
        Assert.Equal("EnumEventPlayerVisionInterrupted", seen.EventName.Value);
        GlobalEvent.Trigger(GlobalEventList.Event.PlayerVisionInterrupted);
        Assert.Equal("Seen", Active(p));
        // Seen holds no GlobalEvent actions, so neither the enum event's string name nor P3Gong
        // moves it; listeners act only while their state is active.
        GlobalEvent.Trigger("EnumEventPlayerVisionInterrupted");
        GlobalEvent.Trigger("P3Gong");
        Assert.Equal("Seen", Active(p));
        NoErrors();
    }

    /// <summary>
    /// The base TriggerEvent notifies Targets before OnTrigger is raised, so direct hears the pulse
    /// before the FSM does.
    /// </summary>
    class Pulse : EventSource, IEventSource
    {
        public event EventSourceEvent OnTrigger;
        public void Fire()
        {
            TriggerEvent();
            OnTrigger?.Invoke(this);
        }
    }

    [Fact]
    public void EventTargetsAndSourcesPassTriggersThroughStates()
    {
        var calls = new List<string>();
        CallbackEventSource Target(string name, GameObject parent)
        {
            var t = Go(name, parent).AddComponent<CallbackEventSource>();
            t.Callback += s => calls.Add(((Component)s).name);
            return t;
        }
        var direct = Target("direct", null);
        var root = Go("root");
        Target("r1", root);
        Target("r2", Go("mid", root));
        var pulse = Go("pulse").AddComponent<Pulse>();
        pulse.Targets = new List<IEventTarget> { direct };
        var p = Fsm(Go("relay"));
        p.Fsm.AddState("Listen", new ReceiveFromEventSource { Source = pulse, OnTrigger = E("GO") }).AddTransition("GO", "Fire");
        p.Fsm.AddState("Fire", new TriggerEventTarget { Target = direct }, new BroadcastTriggerIEventTarget { Root = On(root) })
            .AddTransition("FINISHED", "Done");
        p.Fsm.AddState("Done").AddTransition("GO", "Fire");

        // One Fire gives "direct" from Pulse's own Targets, "direct" again from
        // TriggerEventTarget, then r1 and r2 reached by broadcasting below root, through mid.
        Run(1);
        pulse.Fire();
        Assert.Equal("Done", Active(p));
        Assert.Equal(new[] { "direct", "direct", "r1", "r2" }, calls);
        pulse.Fire(); // no longer listening
        Assert.Equal("Done", Active(p));
        // Only the Targets call adds to the list, making 5 calls in all.
        Assert.Equal(5, calls.Count);
        NoErrors();
    }
    [Fact]
    public void ActivationIsRecordedInAResetListAndRestored()
    {
        var group = Go("group");
        var kids = new[] { Go("k0", group), Go("k1", group), Go("k2", group) };
        kids[1].SetActive(false);
        var lamp = Go("lamp");
        lamp.SetActive(false);
        var ghost = Go("ghost");
        var p = Fsm(Go("stage"));
        var list = p.FsmVariables.GetFsmObject("resetList");
        var on = p.FsmVariables.GetFsmBool("on");
        // Hide sets group's children, not group itself, from on every frame and records their
        // prior state in the reset list. lamp is switched on and goes off again when Hide exits.
        p.Fsm.AddState("Hide",
            new ActivateGameObjectEX { gameObject = On(group), onlyChildren = true, activate = on, everyFrame = true, RegisterToResetList = list },
            new ActivateGameObjectEX { gameObject = On(lamp), activate = true, resetOnExit = true }).AddTransition("NEXT", "Show");
        p.Fsm.AddState("Show",
            new ResetActivationStatus { RegisterToResetList = list },
            new ActivateGameObjectEX { gameObject = On(ghost), activate = true, deactivateOnAwake = true });
        // deactivateOnAwake turns ghost off as soon as its action is added, before any frame runs.
        Assert.False(ghost.activeSelf);

        Run(1);
        Assert.All(kids, k => Assert.False(k.activeSelf));
        Assert.True(lamp.activeSelf);
        on.Value = true;
        Run(1);
        Assert.All(kids, k => Assert.True(k.activeSelf));
        // Leaving Hide restores each child's recorded state: k1 was off before the first change,
        // so it goes back off, and the list ends empty.
        p.SendEvent("NEXT");
        Assert.Equal(new[] { true, false, true }, kids.Select(k => k.activeSelf));
        Assert.False(lamp.activeSelf);
        Assert.True(ghost.activeSelf);
        Assert.Empty((Dictionary<GameObject, bool>)((UnityObjectWrapper)list.Value).obj);
        NoErrors();
    }

    [Fact]
    public void ObjectAndPlayerActionsApplyTheirSettings()
    {
        var group = Go("group");
        Go("a", group, new Vector3(0, 0, 0));
        var b = Go("b", group, new Vector3(2, 0, 0));
        var c = Go("c", group, new Vector3(4, 3, 0));
        var box = Go("box");
        var body = box.AddComponent<Rigidbody>();
        var seat = Go("seat");
        GlobalData.Player = Go("player");
        PlayerControl.CanWalk = PlayerControl.CanTurn = true;
        PlayerControl.CanJump = PlayerControl.CanAim = false;
        var p = Fsm(Go("stage"));
        var v = p.FsmVariables;
        p.Fsm.AddState("Sit",
            new GetChildCountEX { gameObject = On(group), storeResult = v.GetFsmInt("count") },
            new AveragePosition { Parent = group, Result = v.GetFsmVector3("all") },
            new AveragePosition { FetchChildren = false, objects = new[] { b.transform, null, c.transform }, Result = v.GetFsmVector3("some") },
            new SetCenterOfMass { gameObject = On(box), center = new Vector3(0, 1, 0) },
            new ParentPlayer { Parent = seat },
            new SetPlayerBlocks { Walk = SetPlayerBlocks.BlockType.Block, Jump = SetPlayerBlocks.BlockType.Unblock },
            new SetDeathData { DeathMessage = "Fell", LoadLevel = "Hub", LevelParam = "North" }).AddTransition("NEXT", "Stand");
        p.Fsm.AddState("Stand", new UnparentPlayer());

        Run(1);
        // The average of a (0,0,0), b (2,0,0) and c (4,3,0) is (2,1,0). The explicit list skips
        // the null and averages b and c to (3,1.5,0).
        Assert.Equal(3, v.FindFsmInt("count").Value);
        Assert.Equal(new Vector3(2, 1, 0), v.FindFsmVector3("all").Value);
        Assert.Equal(new Vector3(3, 1.5f, 0), v.FindFsmVector3("some").Value);
        Assert.Equal(new Vector3(0, 1, 0), body.centerOfMass);
        Assert.Same(seat.transform, GlobalData.Player.transform.parent);
        // Walk is blocked and Jump unblocked, while Turn and Aim, not named, keep true and false.
        Assert.Equal(new[] { false, true, true, false }, new[] { PlayerControl.CanWalk, PlayerControl.CanTurn, PlayerControl.CanJump, PlayerControl.CanAim });
        var g = PlayMakerGlobals.Instance.Variables;
        // SetDeathData writes the global strings DeathMessage, DeathLoadLevel and DeathLevelParam.
        Assert.Equal(new[] { "Fell", "Hub", "North" }, new[] { "DeathMessage", "DeathLoadLevel", "DeathLevelParam" }.Select(n => g.FindFsmString(n).Value));
        p.SendEvent("NEXT");
        Assert.Null(GlobalData.Player.transform.parent);
        NoErrors();
    }

    [Fact]
    public void SetRandomPositionScalesEachModeAndSpace()
    {
        // Go sets world positions, so cube and shell start at local (0,0,0) under frame at
        // (10,0,0).
        var frame = Go("frame", null, new Vector3(10, 0, 0));
        var cube = Go("cube", frame, new Vector3(10, 0, 0));
        var shell = Go("shell", frame, new Vector3(10, 0, 0));
        var tube = Go("tube");
        var rings = new[] { Go("t0", tube), Go("t1", tube) };
        var late = Go("late", null, new Vector3(5, 5, 5));
        var p = Fsm(Go("scatter"));
        p.Fsm.AddState("Idle").AddTransition("GO", "Scatter");
        p.Fsm.AddState("Scatter",
            new SetRandomPosition { gameObject = On(cube), mode = SetRandomPosition.Mode.InCube, Magnitude = new Vector3(2, 0, 4), space = Space.Self },
            new SetRandomPosition { gameObject = On(shell), mode = SetRandomPosition.Mode.OnSphere, Magnitude = Vector3.one * 3, space = Space.World },
            new SetRandomPosition { gameObject = On(tube), PerformForChildren = true, mode = SetRandomPosition.Mode.InCylinder, Magnitude = new Vector3(2, 5, 2) },
            new SetRandomPosition { gameObject = On(late), mode = SetRandomPosition.Mode.InSphere, Magnitude = Vector3.one, everyFrame = true, lateUpdate = true });
        Run(1);
        p.SendEvent("GO");

        // InCube in Self space replaces the local position with up to ±2 on x, 0 on y and ±4 on z.
        var l = cube.transform.localPosition;
        Assert.True(Mathf.Abs(l.x) <= 2 && l.y == 0 && Mathf.Abs(l.z) <= 4 && l != Vector3.zero);
        // OnSphere in World space puts shell 3 from the world origin, not from frame.
        Assert.Equal(3f, shell.transform.position.magnitude, 4);
        // With PerformForChildren, tube stays put and each ring gets its own point in a cylinder
        // of radius 2 and half-height 5.
        Assert.Equal(Vector3.zero, tube.transform.position);
        Assert.NotEqual(rings[0].transform.localPosition, rings[1].transform.localPosition);
        foreach (var r in rings.Select(r => r.transform.localPosition))
            Assert.True(r.x * r.x + r.z * r.z <= 4.0001f && Mathf.Abs(r.y) <= 5);
        // The lateUpdate, everyFrame action has not moved late during SendEvent; each later frame
        // picks a new point within radius 1.
        Assert.Equal(new Vector3(5, 5, 5), late.transform.position);
        Run(1);
        var first = late.transform.position;
        Run(1);
        Assert.True(first.magnitude <= 1 && first != late.transform.position);
        NoErrors();
    }

    [Fact]
    public void LevelSwapLoadsTheLevelAndFinishesOnceThePlayerIsPlaced()
    {
        PlayMakerFSM pointFsm = null;
        // Hub's builder sets up a LevelInit whose default starting point is gate at (7,0,2), with
        // an FSM that LevelSwap is expected to drive into Running.
        EngineHost.RegisterLevel("Hub", () =>
        {
            var init = Go("init").AddComponent<LevelInit>();
            init.ParentPlayer = Go("deck").transform;
            var point = Go("gate", null, new Vector3(7, 0, 2)).AddComponent<LevelStartingPoint>();
            pointFsm = point.FSM = Fsm(point.gameObject);
            pointFsm.Fsm.AddState("Idle").AddTransition("Run", "Running");
            pointFsm.Fsm.AddState("Running");
            init.DefaultLevelInit = point;
        });
        var cart = Go("cart");
        var player = Go("player", cart);
        player.tag = "Player";
        GlobalData.Player = player;
        // The player survives the load through DontDestroyOnLoad, while its parent cart does not.
        Object.DontDestroyOnLoad(player);
        player.AddComponent<CameraEffects>();
        var p = Fsm(player);
        p.Fsm.AddState("Swap", new LevelSwap { LevelName = "Hub", LevelParam = "" })
            .AddTransition("FINISHED", "Arrived");
        p.Fsm.AddState("Arrived");

        // Within one frame the old scene is gone, the player is at gate and parented under deck
        // with its tag kept, and CurrentLevel reads Hub.
        Run(1);
        Assert.True(cart == null);
        Assert.Equal("Running", Active(pointFsm));
        Assert.Equal(new Vector3(7, 0, 2), player.transform.position);
        Assert.Equal("deck", player.transform.parent.name);
        Assert.Equal("Player", player.tag);
        Assert.Equal("Hub", PlayMakerGlobals.Instance.Variables.FindFsmString("CurrentLevel").Value);
        // The swap's FINISHED comes one frame after placement, by which time LevelLoading is
        // clear.
        Assert.Equal("Swap", Active(p));
        Run(1);
        Assert.Equal("Arrived", Active(p));
        Assert.False(LevelSwapper.LevelLoading);
        NoErrors();
    }
}
