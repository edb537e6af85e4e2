/*
 * Runs ScenarioHandler and the parts it drives (exit signs, trigger zones, start points, saved app
 * data, toggles, control and language choice) through small built scenes. Results are read from
 * exit walkability, sign children and materials, the log list and UI values. Scene builds the
 * exits, optional zones and the body, runs any extra builder, and adds the ScenarioHandler last so
 * that everything it looks up already exists. E, Asset and Pick assemble scenario data inline. The
 * exits and body fields are filled during a build and then read by Locked and Walk, so those
 * helpers work only after Scene or MakeBody has run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Call = TriggerZone.CallType;
using Dir = ExitSign.ExitSignDirection;
using Ev = Scenario.ScenarioEventType;
using Mode = ScenarioHandler.ScenarioType;

public class ScenarioJobTests : EngineTest
{
    /// <summary>
    /// Callbacks append readable names here. xUnit creates a fresh test class instance per test, so
    /// the list starts empty each time.
    /// </summary>
    readonly List<string> log = new List<string>();
    /// <summary>
    /// Three separate textures, so Assert.Same can tell which one a sign shows.
    /// </summary>
    readonly Texture2D way = new Texture2D(4, 4), stop = new Texture2D(4, 4), arrow = new Texture2D(4, 4);
    ExitSignHandler exits;
    BoxCollider body;

    /// <summary>
    /// Builds one event with a fixed delay (min equals max) and an empty gate by default. A missing
    /// arg gives an empty parameter array, and missing ifs gives an empty condition list.
    /// </summary>
    static Scenario.ScenarioEvent E(Ev type, string arg = null, float delay = 0, string gate = "", Scenario.ConditionEvent[] ifs = null) =>
        new Scenario.ScenarioEvent { eventType = type, eventMessageParameters = arg == null ? new string[0] : new[] { arg }, eventDelayMin = delay, eventDelayMax = delay, eventTriggerCondition = gate, condition = ifs ?? new Scenario.ConditionEvent[0] };

    static Scenario Asset(params Scenario.ScenarioEvent[] events) { Scenario s = ScriptableObject.CreateInstance<Scenario>(); s.scenarioEvents = events; return s; }

    /// <summary>
    /// Every selection starts active. The filter test checks which ones filtering then switches
    /// off.
    /// </summary>
    static ScenarioHandler.ScenarioSelection Pick(Scenario s, Mode type = Mode.Standard, string name = "") =>
        new ScenarioHandler.ScenarioSelection { name = name, scenario = s, type = type, isActive = true };

    // Exit points double as markers: an Exit_Lock event has played when its exit is no longer walkable.
    ScenarioHandler Scene(ScenarioHandler.ScenarioSelection[] scenarios, string[] exitNames, string[] zoneNames = null, System.Action more = null)
    {
        ScenarioHandler handler = null;
        Engine.Build(() =>
        {
            exits = Make("Exits").AddComponent<ExitSignHandler>();
            // Every exit starts walkable with no obstacles and its point at the origin. Tests move
            // points where needed.
            exits.exitPoints = exitNames.Select(n => new ExitSignHandler.ExitPoint { name = n, point = Make(n).transform, isWalkable = true, Obstacles = new GameObject[0] }).ToArray();
            // Zone i is placed at x = 20 * i on z = 50, the layout that Walk relies on.
            if (zoneNames != null)
                Make("Zones").AddComponent<TriggerZoneHandler>().zoneGroups = zoneNames.Select((n, i) => new TriggerZoneHandler.TriggerZoneGroup { name = n, zone = Zone(20 * i) }).ToArray();
            MakeBody();
            more?.Invoke();
            (handler = Make("Scenario").AddComponent<ScenarioHandler>()).possibleScenarios = scenarios;
        });
        return handler;
    }

    /// <summary>
    /// First throws if no exit has that name.
    /// </summary>
    bool Locked(string exit) => !exits.exitPoints.First(p => p.name == exit).isWalkable;

    /// <summary>
    /// The body starts at x = -30, outside every zone.
    /// </summary>
    void MakeBody() => (body = Make("Body", new Vector3(-30, 0, 50)).AddComponent<BoxCollider>()).tag = "PlayerBody";

    // Zones stand at x = 0, 20, ... on the line z = 50; a wide body can stand in two at once.
    void Walk(float x, float width = 1)
    {
        // With width 30 at x = 10, the box spans x from -5 to 25 and covers both the zone at 0 and
        // the zone at 20. Width 1 covers only one zone.
        body.size = new Vector3(width, 1, 1);
        body.transform.position = new Vector3(x, 0, 50);
        // Two frames let the trigger callbacks run after the move.
        Frames(2);
    }

    static TriggerZone Zone(float x)
    {
        // The zone keeps the default unit box and counts only colliders tagged PlayerBody.
        TriggerZone zone = Make("Zone", new Vector3(x, 0, 50)).AddComponent<BoxCollider>().gameObject.AddComponent<TriggerZone>();
        zone.conditionTag = "PlayerBody";
        return zone;
    }

    TriggerZone.EventGroup Group(Call type, float delay = 0)
    {
        // Each call logs its CallType name, so a test can read which groups fired and in what
        // order.
        UnityEvent call = new UnityEvent();
        call.AddListener(() => log.Add(type.ToString()));
        return new TriggerZone.EventGroup { type = type, delay = delay, onCall = call };
    }

    static void App() => Make("App").AddComponent<AppManager>();
    /// <summary>
    /// Needs AppManager.Instance, so an App must already have been built.
    /// </summary>
    static void Save(string key, params string[] values) => AppManager.Instance.SaveData(key, new List<string>(values));

    /// <summary>
    /// The camera is the main camera, 1.7 m above the rig's origin. The start point test checks
    /// that it moves with the rig.
    /// </summary>
    static Transform Rig()
    {
        Transform rig = Make("Rig").transform;
        Make("Camera", new Vector3(0, 1.7f, 0), rig).AddComponent<Camera>().tag = "MainCamera";
        return rig;
    }

    /// <summary>
    /// The sign itself is raised 5 m above at, while both mode positions are at. Its arrow renderer
    /// has two materials, and it has three SignAnim children named Arrow, Cross and CrossStandard.
    /// </summary>
    ExitSign Sign(int id, Dir dir, Vector3 at)
    {
        SignAnimationSettings settings = ScriptableObject.CreateInstance<SignAnimationSettings>();
        // Sprite index 1 uses the shared arrow texture, which a later check finds on the Arrow
        // child.
        settings.Arrows = new[] { Sprite.Create(new Texture2D(4, 4), default, default), Sprite.Create(arrow, default, default) };
        GameObject go = Make("Sign" + id, at + Vector3.up * 5);
        ExitSign sign = go.AddComponent<ExitSign>();
        (sign.rendererSignArrow = go.AddComponent<MeshRenderer>()).materials = new[] { Mat(), Mat() };
        sign.navAgent = go.AddComponent<NavMeshAgent>();
        (sign.ID, sign.signedDirection, sign.emissionTextureWay, sign.emissionTextureStop, sign.NonEmissive) = (id, dir, way, stop, Mat());
        sign.PropArray = new[] { Mode.Standard, Mode.Matrix }.Select(m => new ExitSign.ModeProperties { type = m, isActive = true, Position = at }).ToArray();
        SignAnim Anim(string name)
        {
            GameObject child = Make(name, at, go.transform);
            child.AddComponent<MeshRenderer>().material = Mat();
            SignAnim anim = child.AddComponent<SignAnim>();
            // Settings is non-public, so it is set by reflection.
            typeof(SignAnim).GetField("Settings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(anim, settings);
            return anim;
        }
        (sign.Arrow, sign.Cross, sign.CrossStandard) = (Anim("Arrow"), Anim("Cross"), Anim("CrossStandard"));
        return sign;
    }

    static Material Mat() => new Material(Shader.Find("Standard"));
    /// <summary>
    /// The second material is the sign face whose textures and emission the tests inspect.
    /// </summary>
    static Material Face(ExitSign s) => s.rendererSignArrow.materials[1];
    /// <summary>
    /// Single throws unless exactly one of the three children is active.
    /// </summary>
    static string Shown(ExitSign s) => new[] { s.Arrow, s.Cross, s.CrossStandard }.Single(a => a.gameObject.activeSelf).name;

    [Fact]
    public void DangerWayPointStartsFromItsEntryAndMovesOnClick()
    {
        DangerWayPoint a = null, b = null, c = null;
        Engine.Build(() =>
        {
            Rig();
            App();
            GameObject prefab = Make("WayLine", new Vector3(0, -20, 0));
            prefab.AddComponent<LineRenderer>().sharedMaterial = Mat();
            DangerWayPoint Point(float x, float z)
            {
                // Lines hover 0.5 m up, stop 1 m short of each end, and are shown after a 1 s
                // delay.
                DangerWayPoint p = Make("Point", new Vector3(x, 0, z)).AddComponent<DangerWayPoint>();
                (p.prefabWayLine, p.offsetHeight, p.offsetWayLineEnds, p.delayShow) = (prefab, 0.5f, 1, 1);
                return p;
            }
            (a, b, c) = (Point(0, 0), Point(0, 10), Point(10, 10));
            (a.connectedPoints, b.connectedPoints, c.connectedPoints) = (new[] { b, null }, new[] { a, c }, new[] { b });
            (Make("Control").AddComponent<ControlHandler>().onSelectedControlActive = new[] { new UnityEvent() })[0].AddListener(a.StartPlayerEnter);
        });
        // The control event at index 0 calls a.StartPlayerEnter. At 0.3 s, a's single line already
        // runs from 1 m short of b at z = 9 back to 1 m from a at z = 1.
        Seconds(0.3f);
        LineRenderer line = Assert.Single(a.GetComponentsInChildren<LineRenderer>());
        Assert.True(line.GetPosition(0) == new Vector3(0, 0.5f, 9) && line.GetPosition(1) == new Vector3(0, 0.5f, 1));

        // Clicking the line's pointer target removes a's line. b's two lines, toward a and toward
        // c, appear only after b's 1 s delay.
        line.GetComponentInChildren<VivePointerTarget>().OnPointerClick();
        Frames(1);
        Assert.Empty(a.GetComponentsInChildren<LineRenderer>());
        Seconds(0.9f);
        Assert.Empty(b.GetComponentsInChildren<LineRenderer>());
        Seconds(0.2f);
        Assert.Equal(2, b.GetComponentsInChildren<LineRenderer>().Length);
    }

    [Fact]
    public void GroupSpawnerRestartsEachAnimatorWithinThreeSeconds()
    {
        PS_GroupSpawner spawner = null;
        Engine.Build(() =>
        {
            GameObject group = Make("Group", new Vector3(0, -20, 0));
            Make("Walker", default, group.transform).AddComponent<Animator>();
            Make("Talker", default, group.transform).AddComponent<Animator>();
            // The test expects six animators under the spawner. Each is seen disabled at some
            // point, and they are not all first seen enabled on the same frame.
            spawner = Make("Spawner").AddComponent<PS_GroupSpawner>();
            (spawner.prefabsGroup, spawner.length, spawner.rowDistance, spawner.rowWidth) = (new[] { group }, 4, 2, 1);
        });
        HashSet<Animator> seenOff = new HashSet<Animator>();
        Dictionary<Animator, float> backOn = new Dictionary<Animator, float>();
        // backOn keeps the time of the first frame on which each animator is seen enabled.
        for (int f = 0; f < 160; f++)
        {
            Frames(1);
            foreach (Animator animator in spawner.GetComponentsInChildren<Animator>())
                if (!animator.enabled) seenOff.Add(animator);
                else if (!backOn.ContainsKey(animator)) backOn[animator] = Time.time;
        }
        Assert.Equal(6, seenOff.Count);
        Assert.Equal(6, backOn.Count);
        Assert.True(backOn.Values.Distinct().Count() > 1);
    }

    [Fact]
    public void RiskTimerResetByTheFirstRiskCountsFromTheReset()
    {
        RiskTimer timer = null;
        Text clock = null;
        // The scenario's only event starts the Fire risk after 10 s, and its first-risk event
        // resets the timer.
        ScenarioHandler scenario = Scene(new[] { Pick(Asset(E(Ev.Risk, "Fire", 10))) }, new string[0], null, () =>
        {
            App();
            Make("Risks").AddComponent<RiskHandler>();
            (timer = Make("Timer").AddComponent<RiskTimer>()).clockText = clock = Make("Clock").AddComponent<Text>();
        });
        scenario.onFirstRiskStarted.AddListener(timer.SetTimer);
        Seconds(9);
        // At 9 s the clock counts from load. By 11 s the reset at 10 s has happened, so it reads
        // 00:01.
        Assert.Equal("00:09", clock.text);
        Seconds(2);
        Assert.Equal("00:01", clock.text);
        // 58.6 s more makes 59.6 s since the reset. This is shown rounded as 01:00, while the
        // saved value stays near 59.6.
        Seconds(58.6f);
        Assert.Equal("01:00", clock.text);
        timer.SaveTimer();
        Assert.InRange(AppManager.Instance.LoadTimer(), 59.5f, 59.7f);
    }

    [Fact]
    public void DiplomaShowsSavedTimeRoundedBeforeSplitting()
    {
        Engine.Build(App);
        // 59.6 s rounds to 60 before being split into minutes and seconds, which gives 01:00.
        AppManager.Instance.SaveData("LevelFinishTime", 59.6f);
        Text text = null;
        Engine.Build(() => text = Make("Diploma").AddComponent<DiplomaText>().GetComponent<Text>());
        Frames(1);
        Assert.Equal("01:00", text.text);
    }

    [Fact]
    public void SessionDataAndSelections()
    {
        SelectionSave selection = null;
        Engine.Build(() => { App(); (selection = Make("Selection").AddComponent<SelectionSave>()).saveContainerName = "SELECTED_SCENARIOS"; });
        AppManager app = AppManager.Instance;
        List<string> Saved() => (List<string>)app.LoadData("SELECTED_SCENARIOS");
        // Before any save the timer loads as 0. A second save replaces the first, and after
        // DeleteData the key loads null.
        Assert.Equal(0f, app.LoadTimer());
        app.SaveData("LevelFinishTime", 12f);
        app.SaveData("LevelFinishTime", 42.5f);
        Assert.Equal(42.5f, app.LoadTimer());
        app.DeleteData("LevelFinishTime");
        Assert.Null(app.LoadData("LevelFinishTime"));

        // The second Fire is not kept twice. After Smoke is removed, the saved list holds Fire
        // then Power in the order first added.
        foreach (string s in new[] { "Fire", "Smoke", "Fire", "Power" }) selection.AddDataToSelection(s);
        selection.RemoveDataFromSelection("Smoke");
        selection.SaveSelection();
        Assert.Equal(new[] { "Fire", "Power" }, Saved());
        selection.ClearSelection();
        selection.SaveSelection();
        Assert.Empty(Saved());
        // SaveOnlyOneData replaces the whole saved list with a single entry.
        selection.SaveOnlyOneData("Smoke");
        Assert.Equal(new[] { "Smoke" }, Saved());
    }

    [Fact]
    public void ToggleRestoresTheSavedChoiceAndRaisesItsEvents()
    {
        Toggle fire = null, smoke = null;
        Toggle Helper(string condition)
        {
            // callChangeAtStart makes each helper raise the event matching its restored state when
            // it starts.
            ToggleHelper helper = Make(condition).AddComponent<ToggleHelper>();
            (helper.saveContainerName, helper.condition, helper.callChangeAtStart) = ("SELECTED_SCENARIOS", condition, true);
            helper.onValueChangeToOn.AddListener(() => log.Add(condition + " on"));
            helper.onValueChangeToOff.AddListener(() => log.Add(condition + " off"));
            return helper.GetComponent<Toggle>();
        }
        Engine.Build(() => { App(); (fire, smoke) = (Helper("Fire"), Helper("Smoke")); });
        // The save happens before the first frame, so the helpers find it when they start.
        Save("SELECTED_SCENARIOS", "Fire");
        Frames(1);
        Assert.True(fire.isOn && !smoke.isOn);
        // Distinct allows an event to be logged more than once at start, but Fire on must still
        // come before Smoke off.
        Assert.Equal(new[] { "Fire on", "Smoke off" }, log.Distinct());
        log.Clear();
        // Switching a toggle off by code raises only its off event, and only once.
        fire.isOn = false;
        Assert.Equal(new[] { "Fire off" }, log);
    }

    /// <summary>
    /// With nothing saved, control 0 is raised; a saved "1" raises control 1. In both cases the
    /// event fires after 0.2 s but by 0.3 s, and only once.
    /// </summary>
    [Theory]
    [InlineData(null, 0)]
    [InlineData("1", 1)]
    public void ControlChoiceRaisesTheSavedControlsEvent(string saved, int raised)
    {
        ControlHandler control = null;
        Engine.Build(() => { App(); control = Make("Control").AddComponent<ControlHandler>(); });
        control.onSelectedControlActive = new[] { "control 0", "control 1" }.Select(n => { UnityEvent e = new UnityEvent(); e.AddListener(() => log.Add(n)); return e; }).ToArray();
        if (saved != null) Save("SELECTED_CONTROL", saved);
        Seconds(0.2f);
        Assert.Empty(log);
        Seconds(0.1f);
        Assert.Equal(new[] { "control " + raised }, log);
    }

    [Fact]
    public void LanguageShowsTheTaggedTexts()
    {
        LanguageSO language = ScriptableObject.CreateInstance<LanguageSO>();
        GameObject eng = null, fra = null;
        LanguageManager manager = null;
        Engine.Build(() =>
        {
            App();
            (eng = Make("Exit")).tag = "ENG";
            (fra = Make("Sortie")).tag = "FRA";
            Make("Texts").AddComponent<LanguageText>().LanguageAsset = language;
            manager = Make("Language").AddComponent<LanguageManager>();
        });
        Frames(1);
        Assert.True(eng.activeSelf && !fra.activeSelf);
        // Both the asset and the manager are switched. The manager shows only the objects tagged
        // for the chosen language and stores its index: 1 for FRA, 0 for ENG.
        language.SetLanguageFRA();
        manager.SetLanguageFRA();
        Assert.True(!eng.activeSelf && fra.activeSelf);
        Assert.Equal(1, AppManager.Instance.selectedLanguage);
        language.SetLanguageENG();
        manager.SetLanguageENG();
        Assert.True(eng.activeSelf && !fra.activeSelf);
        Assert.Equal(0, AppManager.Instance.selectedLanguage);
    }

    [Fact]
    public void ScenarioPlaysItsEventsInOrderThroughTheirHandlers()
    {
        Light beam = null;
        Transform rig = null, start = null;
        // A warning at 1 s, then a lock of Main at 1 s that waits on the Hall zone.
        Scenario s = Asset(E(Ev.Warning_On, delay: 1), E(Ev.Exit_Lock, "Main", 1, "Hall"));
        s.startPointGroupName = "Lobby";
        Scene(new[] { Pick(s) }, new[] { "Main" }, new[] { "Hall" }, () =>
        {
            rig = Rig();
            start = Make("Start", new Vector3(5, 0, 5)).transform;
            Make("Starts").AddComponent<StartPointHandler>().startPointGroups = new[] { new StartPointHandler.StartPointGroup { name = "Lobby", points = new[] { start } } };
            (beam = Make("Beam").AddComponent<Light>()).intensity = 0;
            Make("Lights").AddComponent<LightHandler>().beamLights = new[] { beam };
        });
        // After one frame the rig stands on the Lobby group's only start point.
        Frames(1);
        Assert.Equal(start.position, rig.position);
        Seconds(0.9f);
        Assert.Equal(0f, beam.intensity);
        Seconds(0.2f);
        Assert.Equal(1f, beam.intensity);
        // Main stays open for three more seconds while nobody enters Hall. Walking into the zone
        // at x = 0 then plays the lock.
        Seconds(3);
        Assert.False(Locked("Main"));
        Walk(0);
        Assert.True(Locked("Main"));
    }

    [Fact]
    public void ExitSignsPointToAFreeExitAndLightUp()
    {
        ExitSign sign = null, wrong = null;
        Scenario s = Asset(E(Ev.ExitSign_Recalculation, delay: 1));
        // Sign 2 is marked as a wrong turn from the start. It shows CrossStandard with the stop
        // texture before any recalculation.
        s.WrongTurnInitID = new[] { 2 };
        Scene(new[] { Pick(s) }, new[] { "Main" }, null, () =>
        {
            sign = Sign(1, Dir.Front, Vector3.zero);
            wrong = Sign(2, Dir.Back, new Vector3(3, 0, 0));
            // The Main exit is placed 10 m behind the origin along -z.
            exits.exitPoints[0].point.position = new Vector3(0, 0, -10);
        });
        Frames(2);
        Assert.Equal(Vector3.zero, sign.transform.position);
        Assert.Equal("CrossStandard", Shown(wrong));
        Assert.Same(stop, Face(wrong).GetTexture("_MainTex"));
        Seconds(1.1f);
        Assert.Equal("Arrow", Shown(sign));
        Assert.Same(arrow, sign.Arrow.GetComponent<MeshRenderer>().material.GetTexture("_MainTex"));
        Material face = Face(sign);
        Assert.Same(way, face.GetTexture("_EmissionMap"));

        exits.LockExitPoint("Main");
        // Recalculation runs twice, with frames between. With Main locked, the sign is expected to
        // switch to CrossStandard with the stop emission map.
        for (int i = 0; i < 2; i++)
        {
            exits.RecalculateExitSigns();
            Frames(5);
        }
        Assert.Equal("CrossStandard", Shown(sign));
        Assert.Same(stop, Face(sign).GetTexture("_EmissionMap"));

        exits.UnlockExitPoint("Main");
        exits.RecalculateExitSigns();
        Frames(5);
        Assert.Equal("Arrow", Shown(sign));
        // Unlocking brings back the same face material object, lit at (0.5, 1, 0.5) times 2.
        // Turning the signs off sets its emission to black, and turning them on restores it.
        Assert.Same(face, Face(sign));
        Color lit = new Color(0.5f, 1, 0.5f) * 2;
        Assert.Equal(lit, Face(sign).GetColor("_EmissionColor"));
        exits.TurnOffExitSigns();
        Assert.Equal(Color.black, Face(sign).GetColor("_EmissionColor"));
        exits.TurnOnExitSigns();
        Assert.Equal(lit, Face(sign).GetColor("_EmissionColor"));
    }

    [Fact]
    public void StartPointPicksAPointOfTheNamedGroup()
    {
        StartPointHandler starts = null;
        Transform rig = null;
        Vector3[] hall = { new Vector3(5, 0, 0), new Vector3(0, 0, 5) };
        Engine.Build(() =>
        {
            rig = Rig();
            StartPointHandler.StartPointGroup G(string name, params Vector3[] at) =>
                new StartPointHandler.StartPointGroup { name = name, points = at.Select(p => Make(name, p).transform).ToArray() };
            (starts = Make("Starts").AddComponent<StartPointHandler>()).startPointGroups = new[] { G("Lobby", new Vector3(-5, 0, 0)), G("Hall", hall) };
        });
        HashSet<Vector3> reached = new HashSet<Vector3>();
        // The rig's position is recorded after each of the 20 picks. Every pick must land on a
        // Hall point, and both points must be reached.
        for (int i = 0; i < 20; i++, reached.Add(rig.position)) starts.SelectStartPoint("Hall");
        Assert.True(reached.SetEquals(hall));
        // The camera keeps its 1.7 m offset above the rig.
        Assert.Equal(rig.position + new Vector3(0, 1.7f, 0), Camera.main.transform.position);
    }

    [Theory]
    [InlineData("STANDARD", true, false)]
    [InlineData("MATRIX", false, true)]
    [InlineData("ANY", true, true)]
    public void ScenarioFilterBySavedNamesAndMode(string mode, bool standard, bool matrix)
    {
        // Each scenario locks its own exit, so the locked exit shows which scenario ran.
        ScenarioHandler scenario = Scene(new[]
        {
            Pick(Asset(E(Ev.Exit_Lock, "S1")), Mode.Standard, "S1"),
            Pick(Asset(E(Ev.Exit_Lock, "M1")), Mode.Matrix, "M1"),
            Pick(Asset(E(Ev.Exit_Lock, "S2")), Mode.Standard, "S2"),
        }, new[] { "S1", "M1", "S2" }, null, App);
        scenario.scenarioFiltering = true;
        // Only S1 and M1 are selected, so S2 is deactivated. The mode decides between the other
        // two. ANY keeps both active, and exactly one of them plays.
        Save("SELECTED_SCENARIOS", "S1", "M1");
        Save("SELECTED_SCENARIO_MODE", mode);
        Frames(3);
        Assert.Equal(new[] { standard, matrix, false }, scenario.possibleScenarios.Select(p => p.isActive));
        // The scenario that played is the one whose mode is reported as CurrentlySelectedMode.
        Assert.True(Locked("S1") != Locked("M1") && !Locked("S2"));
        Assert.True(Locked("S1") ? standard : matrix);
        Assert.Equal(Locked("S1") ? Mode.Standard : Mode.Matrix, scenario.CurrentlySelectedMode);
    }

    [Theory]
    [InlineData(20, 1, "R", "L")]
    [InlineData(10, 30, "L", "R")]
    public void FirstConditionToFireWinsItsSubscenario(float x, float width, string winner, string loser)
    {
        // Each condition names a zone and carries a subscenario that locks its own exit.
        Scenario.ConditionEvent If(string zone, string exit) => new Scenario.ConditionEvent { conditionName = zone, SubScenario = Asset(E(Ev.Exit_Lock, exit)) };
        // The Left zone is at x = 0 and the Right zone at x = 20.
        Scene(new[] { Pick(Asset(E(Ev.Exit_Lock, "Main", ifs: new[] { If("Left", "L"), If("Right", "R") }))) }, new[] { "Main", "L", "R" }, new[] { "Left", "Right" });
        Frames(3);
        Assert.False(Locked(winner));
        // At x = 20 with width 1, only Right is entered. At x = 10 with width 30, both zones are
        // entered in the same step and Left, listed first, wins.
        Walk(x, width);
        Frames(2);
        Assert.True(Locked(winner));
        // Entering both zones again afterwards must not play the losing subscenario, and Main is
        // never locked.
        Walk(10, 30);
        Frames(3);
        Assert.False(Locked(loser) || Locked("Main"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EmptyOrMissingConditionListPlaysTheEvent(bool missing)
    {
        Scenario.ScenarioEvent e = E(Ev.Exit_Lock, "Main");
        // A null list and an empty list both mean no conditions, so the lock plays straight away.
        e.condition = missing ? null : new Scenario.ConditionEvent[0];
        Scene(new[] { Pick(Asset(e)) }, new[] { "Main" }, new[] { "Hall" });
        Frames(3);
        Assert.True(Locked("Main"));
    }

    [Theory]
    [InlineData(Ev.Exit_Lock)]
    [InlineData(Ev.Risk)]
    [InlineData(Ev.Extinguisher)]
    public void EventWithoutItsParameterOnlyWarns(Ev type)
    {
        // The first event has no parameter. It is expected to cause no lock or first-risk call,
        // while the next event still locks Next.
        ScenarioHandler scenario = Scene(new[] { Pick(Asset(E(type), E(Ev.Exit_Lock, "Next"))) }, new[] { "Main", "Next" });
        scenario.onFirstRiskStarted.AddListener(() => log.Add("first risk"));
        Frames(5);
        Assert.True(Locked("Next") && !Locked("Main"));
        Assert.Empty(log);
    }

    [Fact]
    public void TriggerZoneCallsByTypeAfterTheirDelayForTheTaggedBodyOnly()
    {
        TriggerZone zone = null;
        BoxCollider visitor = null;
        Engine.Build(() =>
        {
            (zone = Zone(0)).startDelay = 1;
            // The groups are Always after 0.5 s, Never, OnlyFirst and ExceptForFirst. The 1 s
            // startDelay ignores entries made before it ends.
            zone.onEnter = new[] { Group(Call.Always, 0.5f), Group(Call.Never), Group(Call.OnlyFirst), Group(Call.ExceptForFirst) };
            visitor = Make("Visitor", new Vector3(-60, 0, 50)).AddComponent<BoxCollider>();
            MakeBody();
        });
        // This entry comes before the start delay ends, so nothing is logged and the zone is not
        // marked.
        Walk(0);
        Walk(-30);
        Seconds(1);
        // The untagged visitor passes through the zone and must not trigger it.
        foreach (float x in new[] { 0f, -60f })
        {
            visitor.transform.position = new Vector3(x, 0, 50);
            Frames(1);
        }
        Assert.False(zone.triggerForScenarioEvent);
        // First counted entry: OnlyFirst fires at once, and Always fires 0.5 s later.
        Walk(0);
        Assert.True(zone.triggerForScenarioEvent);
        Assert.Equal(new[] { "OnlyFirst" }, log);
        Seconds(0.5f);
        // Each of the two further entries logs ExceptForFirst at once and schedules Always 0.5 s
        // later. That gives the final order: two ExceptForFirst entries, then two Always entries.
        for (int i = 0; i < 2; i++)
        {
            Walk(-30);
            Walk(0);
        }
        Seconds(0.5f);
        Assert.Equal(new[] { "OnlyFirst", "Always", "ExceptForFirst", "ExceptForFirst", "Always", "Always" }, log);
    }

    /// <summary>
    /// Each case sets the sign's direction, the exit position, the mode and whether the obstacle is
    /// enabled. The last value names the child expected to be active after recalculation.
    /// </summary>
    [Theory]
    [InlineData(Dir.Front, 0, -10, false, Mode.Standard, "Arrow")]
    [InlineData(Dir.Back, 0, -10, false, Mode.Standard, "CrossStandard")]
    [InlineData(Dir.Left, 10, 0, false, Mode.Standard, "Arrow")]
    [InlineData(Dir.Right, 10, 0, false, Mode.Matrix, "Cross")]
    [InlineData(Dir.Front, 0, -10, true, Mode.Standard, "CrossStandard")]
    public void SignShowsAnArrowOnlyAlongThePathToAFreeExit(Dir dir, float x, float z, bool obstacle, Mode mode, string shown)
    {
        ExitSign sign = null;
        Scene(new[] { Pick(Asset(E(Ev.ExitSign_Recalculation)), mode) }, new[] { "Main" }, null, () =>
        {
            sign = Sign(1, dir, Vector3.zero);
            exits.exitPoints[0].point.position = new Vector3(x, 0, z);
            (exits.exitPoints[0].Obstacles = new[] { Make("Block") })[0].AddComponent<NavMeshObstacle>().enabled = obstacle;
        });
        // Six frames let the scenario's recalculation event run and the sign update.
        Frames(6);
        Assert.Equal(shown, Shown(sign));
    }

    [Fact]
    public void ToggleHandlerNeverLeavesAllTogglesOff()
    {
        Toggle[] toggles = null;
        Engine.Build(() =>
        {
            toggles = new[] { "A", "B", "C" }.Select(n => Make(n).AddComponent<Toggle>()).ToArray();
            foreach (Toggle t in toggles) t.isOn = true;
            Make("Toggles").AddComponent<ToggleHandler>().toggles = toggles;
        });
        Frames(1);
        // Turning two of the three off is allowed.
        toggles[0].isOn = false;
        toggles[1].isOn = false;
        Assert.Equal(new[] { false, false, true }, toggles.Select(t => t.isOn));
        // Turning off the last one that is on makes the handler switch all three back on.
        toggles[2].isOn = false;
        Assert.All(toggles, t => Assert.True(t.isOn));
    }
}
