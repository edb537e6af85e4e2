// The engine's part: the app's three scenes built from src/ as their scene files would hold them (blank art), played on
// simulated time as a trainee would, by gaze and buttons alone.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Valve.VR.InteractionSystem;
using Ev = Scenario.ScenarioEventType;
using Mode = ScenarioHandler.ScenarioType;

/// <summary>
/// Each scene builder fills these static fields with the objects it creates. Report reads only the
/// fields of the scene named in scene, since the others belong to a scene built earlier.
/// </summary>
static class Program
{
    /// <summary>
    /// Layer 5 is Unity's built-in UI layer: Target moves every clickable object onto it, and Rig
    /// builds the gaze pointer's mask from it.
    /// </summary>
    const int UILayer = 5;
    /// <summary>
    /// Each scene builder sets this first thing; Trainee's Until conditions wait on it, and Report
    /// chooses its line by it.
    /// </summary>
    static string scene;
    static Transform rig, head;
    static LanguageSO language;
    static Scenario officeFire, smokeDrill;
    static SignAnimationSettings arrowAnim, crossAnim;
    static Texture2D wayTex, stopTex;
    static Material ceiling, panic, floor;
    static Light beam;
    static VideoPlayer tv;
    static ExitSign[] signs;
    static DoorAutoUse door;
    static RiskHandler risks;
    static Text clock, diploma;

    /// <summary>
    /// Registers the three builders, loads scene 0, then advances simulated time in fixed 0.02 s
    /// frames until a quit is requested or 120 s pass. Along the way it resumes the Trainee
    /// coroutine whenever its wait is over and prints one Report per whole second.
    /// </summary>
    static void Main()
    {
        // A fixed seed makes every value drawn from UnityEngine.Random repeat from run to run.
        Random.InitState(7);
        Assets();
        // The registration order lines up with the scene comments below: Menu is the 0 loaded
        // next, and Training is the 1 that START loads.
        Engine.AddScene("Menu", Menu);
        Engine.AddScene("Training", Training);
        Engine.AddScene("Diploma", Diploma);
        SceneManager.LoadScene(0);
        IEnumerator trainee = Trainee();
        // wait starts null and resume at 0, so the trainee is first advanced on the first frame;
        // second starts at -1, so the 0 s report is printed on that frame too.
        object wait = null;
        float resume = 0;
        int second = -1;
        while (!Engine.QuitRequested && Time.time < 120)
        {
            Engine.Step(0.02f);
            // A Func<bool> wait is polled each frame until it is true. Any other wait resumes once
            // Time.time reaches resume, and the 1e-4 slack absorbs rounding in summed 0.02 s
            // steps, e.g. fifty steps adding up to 0.99999 still count as 1.0.
            if (wait is System.Func<bool> until ? until() : Time.time >= resume - 1e-4f)
            {
                // Yielded values pass straight through as the next wait; once the trainee
                // finishes, a condition that is never true parks it for the rest of the run.
                wait = trainee.MoveNext() ? trainee.Current : (System.Func<bool>)(() => false);
                // A float is a delay from now: yield 1.2f at t 3.0 resumes on the first frame at t
                // 4.2 or later, and yield 0f resumes on the next frame.
                if (wait is float s) resume = Time.time + s;
            }
            // Reports when the whole-second part grows, e.g. the frame at t 1.0 prints [1s]; a
            // frame that skips past a second still prints only once.
            if ((int)Time.time > second) { second = (int)Time.time; Report(); }
        }
    }

    // The trainee looks at toggles, buttons and walk points until the gaze pointer clicks them; goes back to the menu once with
    // Cancel and starts again; on the diploma, presses Cancel.
    static IEnumerator Trainee()
    {
        yield return 2f;
        // Looking at SMOKE twice turns it off and on again, so both its remove and add listeners
        // run. STANDARD, WALK and FRANÇAIS start off, so one look turns each on; for STANDARD and
        // WALK it also switches their partner off.
        foreach (string n in new[] { "SMOKE", "SMOKE", "STANDARD", "WALK", "FRANÇAIS", "START" })
            foreach (object w in Look(n)) yield return w;
        // START loads scene 1; this waits until that builder has run, not for a fixed time.
        yield return Until(() => scene == "Training");
        yield return 2f;
        // In Training the AppManager's back command is MenuScene, so this Cancel returns to the
        // menu; Menu and Diploma are built with Quit instead.
        foreach (object w in Cancel()) yield return w;
        yield return Until(() => scene == "Menu");
        yield return 3f;
        foreach (object w in Look("START")) yield return w;
        yield return Until(() => scene == "Training");
        // W0 is where the walker starts, so only W1 to W3 are clicked; each pause is taken before
        // looking for the point.
        foreach (var (point, pause) in new[] { ("W1", 10f), ("W2", 4f), ("W3", 2f) })
        {
            yield return pause;
            // GameObject.Find returns only active objects, so this waits until the point exists
            // and is active before the gaze is aimed at it.
            yield return Until(() => GameObject.Find(point));
            foreach (object w in Look(point)) yield return w;
        }
        // W3, at z 15, lies inside the Finish box, whose SteamVR_LoadLevel names Diploma.
        yield return Until(() => scene == "Diploma");
        yield return 3f;
        foreach (object w in Cancel()) yield return w;
    }

    /// <summary>
    /// Holds Cancel for exactly one simulated frame: yield 0f resumes on the next Step, which
    /// releases it.
    /// </summary>
    static IEnumerable Cancel()
    {
        Engine.SetButton("Cancel", true);
        yield return 0f;
        Engine.SetButton("Cancel", false);
    }

    /// <summary>
    /// Aims the head at the named object for 1.2 s, longer than the pointer's 1 s activationTime
    /// set in Rig. It then faces straight ahead for 0.5 s, so the next Look begins after a
    /// look-away.
    /// </summary>
    static IEnumerable Look(string name)
    {
        // The name must match an active object; otherwise Find gives null and .transform throws.
        head.LookAt(GameObject.Find(name).transform.position);
        yield return 1.2f;
        head.localRotation = Quaternion.identity;
        yield return 0.5f;
    }

    /// <summary>
    /// Only tags a lambda as a condition wait for Main's loop; the lambda is returned unchanged.
    /// </summary>
    static System.Func<bool> Until(System.Func<bool> condition) { return condition; }

    /// <summary>
    /// Builds one line from the current scene's live objects, so values changed after building show
    /// up: emission colours, beam intensity, the left leaf's angle, playing sounds, the floor's
    /// wetness and the rig's z.
    /// </summary>
    static void Report()
    {
        string line;
        // In the menu, FindGameObjectsWithTag sees only active objects, so the quoted titles show
        // which language labels are on. In Training the door angle goes through DeltaAngle, so a
        // Euler y of 270 prints as -90°.
        if (scene == "Menu")
            line = "menu: on " + List(Object.FindObjectsOfType<Toggle>().Where(t => t.isOn).Select(t => t.name))
                + " | reads \"" + string.Join(" / ", GameObject.FindGameObjectsWithTag("ENG").Concat(GameObject.FindGameObjectsWithTag("FRA")).Select(g => g.GetComponent<Text>().text)) + "\"";
        else if (scene == "Training")
            line = $"clock {clock.text} | lights {Lit(ceiling)}, warning {Lit(panic)} beam {beam.intensity:0}, tv {(tv.isPlaying ? "on" : "off")}"
                + " | signs " + string.Join(" ", signs.Select(Sign)) + $" | door {Mathf.DeltaAngle(0, door.doorPivotL.localEulerAngles.y):0}°"
                + " | risks " + List(risks.riskGroups.Where(g => Playing(g.risk)).Select(g => g.name))
                + " | hears " + List(Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.volume > 0).Select(a => $"{a.name} {a.volume:0.00}"))
                + $" | wet {floor.GetFloat("_WetnessScale"):0.00} | at z {rig.position.z:0.0}";
        else
            line = "diploma: \"" + diploma.text + "\"";
        System.Console.WriteLine($"[{Time.time:0}s] {line}");
    }

    /// <summary>
    /// A dash stands in for an empty list, so every field keeps a value; items is enumerated twice,
    /// so the query behind it runs twice.
    /// </summary>
    static string List(IEnumerable<string> items) { return items.Any() ? string.Join(", ", items) : "-"; }
    /// <summary>
    /// A material counts as lit when its emission colour has any positive channel; black, as the
    /// panic lamp and each sign face start out, reads off.
    /// </summary>
    static string Lit(Material m) { Color c = m.GetColor("_EmissionColor"); return c.r + c.g + c.b > 0 ? "on" : "off"; }
    static string Sign(ExitSign s)
    {
        // activeInHierarchy is false when either the sign or any parent is inactive.
        if (!s.gameObject.activeInHierarchy) return s.ID + ":hidden";
        // The arrow takes precedence; either cross variant prints as cross, and with none active
        // the sign prints blank.
        string shows = s.Arrow.gameObject.activeSelf ? "arrow" : s.Cross.gameObject.activeSelf || s.CrossStandard.gameObject.activeSelf ? "cross" : "blank";
        // sharedMaterials[1] is the face material that NewSign passes second to Show; the frame is
        // at index 0.
        return s.ID + ":" + shows + (Lit(s.rendererSignArrow.sharedMaterials[1]) == "on" ? "(lit)" : "");
    }
    /// <summary>
    /// A risk counts while any particle system on it or its children plays, or, for the evacuation
    /// risk, while any of its speakers plays.
    /// </summary>
    static bool Playing(Risk r)
    {
        return r.GetComponentsInChildren<ParticleSystem>().Any(p => p.isPlaying) || r is Risk_Evacuation e && e.speakers.Any(a => a.isPlaying);
    }

    // Assets shared by the scenes: scenarios, language, sign animations and textures.
    static void Assets()
    {
        language = Asset<LanguageSO>("Language");
        wayTex = Tex("exit_way");
        stopTex = Tex("exit_stop");
        arrowAnim = AnimSettings(false, "arrow_0", "arrow_1", "arrow_2");
        crossAnim = AnimSettings(true, "cross");
        // Each E gives a delay range in seconds and may name something Training registers: the
        // risk groups Fire, Smoke and Evacuation, the door Office, the exit North and the
        // extinguisher group Kitchen. Only the Kitchen event gets a trigger condition: Corridor,
        // the trigger zone group's name.
        officeFire = NewScenario("OfficeFire", new[] { 2 },
            E(Ev.Risk, 1, 2, "Fire"), E(Ev.Warning_On, 0.5f, 1), E(Ev.Risk, 0.5f, 1, "Evacuation"), E(Ev.ExitSign_On, 0.5f, 0.5f),
            E(Ev.ExitSign_Recalculation, 0.2f, 0.5f), E(Ev.Door_Lock, 0.5f, 1, "Office"), E(Ev.Risk, 1, 2, "Smoke"), E(Ev.Power_Off, 1, 2),
            E(Ev.Exit_Lock, 0.5f, 1, "North"), E(Ev.ExitSign_Recalculation, 0.2f, 0.5f),
            E(Ev.Extinguisher, 0, 0, "Kitchen") with { eventTriggerCondition = "Corridor" },
            E(Ev.Door_Lock, 1, 1.5f, "Office", "1"), E(Ev.Power_On, 1, 2), E(Ev.Exit_Unlock, 0.5f, 1, "North"),
            E(Ev.ExitSign_Recalculation, 0.2f, 0.5f), E(Ev.RiskTerminate, 2, 3, "Fire"), E(Ev.Warning_Off, 1, 2), E(Ev.ExitSign_Off, 0.5f, 1));
        smokeDrill = NewScenario("SmokeDrill", new[] { 1 }, E(Ev.Risk, 1, 2, "Smoke"), E(Ev.Power_Off, 1, 2), E(Ev.ExitSign_Recalculation, 0.2f, 0.5f));
    }

    /// <summary>
    /// The event's name is its type's name, and the trigger condition is set to empty, never left
    /// null.
    /// </summary>
    static Scenario.ScenarioEvent E(Ev type, float min, float max, params string[] parameters)
    {
        return new Scenario.ScenarioEvent { name = type.ToString(), eventDelayMin = min, eventDelayMax = max, eventType = type, eventMessageParameters = parameters, eventTriggerCondition = "" };
    }

    /// <summary>
    /// Both scenarios start from the Lobby group that Training registers with StartPointHandler;
    /// the int array goes to WrongTurnInitID as given.
    /// </summary>
    static Scenario NewScenario(string name, int[] wrongTurns, params Scenario.ScenarioEvent[] events)
    {
        Scenario s = Asset<Scenario>(name);
        s.startPointGroupName = "Lobby";
        s.WrongTurnInitID = wrongTurns;
        s.scenarioEvents = events;
        return s;
    }

    /// <summary>
    /// The asset is created in memory and only named; nothing is loaded, so every field keeps its
    /// default until set here.
    /// </summary>
    static T Asset<T>(string name) where T : ScriptableObject { T a = ScriptableObject.CreateInstance<T>(); a.name = name; return a; }
    /// <summary>
    /// A blank 4×4 texture, told apart from the others only by its name.
    /// </summary>
    static Texture2D Tex(string name) { return new Texture2D(4, 4) { name = name }; }

    /// <summary>
    /// The first frame's name becomes the asset's name; each frame becomes a sprite covering its
    /// whole 4×4 texture, with a centred pivot.
    /// </summary>
    static SignAnimationSettings AnimSettings(bool justFade, params string[] frames)
    {
        SignAnimationSettings s = Asset<SignAnimationSettings>(frames[0]);
        s.JustFade = justFade;
        s.speedTime = 0.3f;
        s.endDelay = 0.5f;
        s.Arrows = frames.Select(f => Sprite.Create(Tex(f), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f))).ToArray();
        return s;
    }

    // Scene 0: toggles for scenarios, mode, control and language, saved into SelectionSave containers (the scenarios on start); a start button.
    static void Menu()
    {
        scene = "Menu";
        AppManager app = App(AppManager.returnType.Quit);
        Rig(Vector3.zero);
        SelectionSave scenarios = Selection("SELECTED_SCENARIOS"), mode = Selection("SELECTED_SCENARIO_MODE"), control = Selection("SELECTED_CONTROL");
        // These are declared before any toggle is made, so the mode and control lambdas can
        // capture partners built after them. The lambdas only run on a value change, by which time
        // all four are assigned.
        Toggle standard = null, matrix = null, teleport = null, walk = null;
        // SMOKE starts on and FIRE off; these two only edit the selection, which START saves.
        Toggle smoke = MenuToggle("SMOKE", "SMOKE", scenarios, new Vector3(0, 2.2f, 3), true, () => scenarios.AddDataToSelection("SMOKE"), () => scenarios.RemoveDataFromSelection("SMOKE"));
        Toggle fire = MenuToggle("FIRE", "FIRE", scenarios, new Vector3(-1, 2.2f, 3), false, () => scenarios.AddDataToSelection("FIRE"), () => scenarios.RemoveDataFromSelection("FIRE"));
        Put<ToggleHandler>("ScenarioToggles").toggles = new[] { fire, smoke };
        // MATRIX and TELEPORT start on. Turning either member of a pair on saves only its value
        // and turns its partner off; turning one off saves nothing, as no off listener is given.
        matrix = MenuToggle("MATRIX", "MATRIX", mode, new Vector3(-0.5f, 1.2f, 3), true, () => { mode.SaveOnlyOneData("MATRIX"); standard.isOn = false; }, null);
        standard = MenuToggle("STANDARD", "STANDARD", mode, new Vector3(-1.5f, 1.2f, 3), false, () => { mode.SaveOnlyOneData("STANDARD"); matrix.isOn = false; }, null);
        // TELEPORT saves "0" and WALK saves "1"; Training's ControlHandler lists the teleport-area
        // event first and the walk event second.
        teleport = MenuToggle("TELEPORT", "0", control, new Vector3(0.5f, 1.2f, 3), true, () => { control.SaveOnlyOneData("0"); walk.isOn = false; }, null);
        walk = MenuToggle("WALK", "1", control, new Vector3(1.5f, 1.2f, 3), false, () => { control.SaveOnlyOneData("1"); teleport.isOn = false; }, null);
        LanguageManager manager = Put<LanguageManager>("LanguageManager");
        // FRANÇAIS has no container, so its choice is not saved; on and off switch both the shared
        // LanguageSO and this scene's LanguageManager.
        MenuToggle("FRANÇAIS", "", null, new Vector3(1, 2.2f, 3), false, () => { language.SetLanguageFRA(); manager.SetLanguageFRA(); }, () => { language.SetLanguageENG(); manager.SetLanguageENG(); });
        Put<LanguageText>("LanguageText").LanguageAsset = language;
        // Both titles sit at the same spot; their ENG and FRA tags are what Report searches for.
        Label("Title_ENG", "ENG", "Choose your training");
        Label("Title_FRA", "FRA", "Choisissez votre formation");
        // The selection is saved before the load, so scene 1 sees the final scenario choice.
        Target(Make("START", new Vector3(0, 0.6f, 3)), new Vector3(0.8f, 0.3f, 0.1f), () => { scenarios.SaveSelection(); app.LoadScene(1); });
    }

    /// <summary>
    /// The component is named after its container and also given that name as its
    /// saveContainerName.
    /// </summary>
    static SelectionSave Selection(string container) { SelectionSave s = Put<SelectionSave>(container); s.saveContainerName = container; return s; }
    static void Label(string name, string tag, string text) { Text t = Put<Text>(name, new Vector3(0, 2.8f, 3)); t.tag = tag; t.text = text; }

    /// <summary>
    /// save may be null, as for FRANÇAIS; Unity's null check on it then leaves the helper with an
    /// empty container name.
    /// </summary>
    static Toggle MenuToggle(string name, string condition, SelectionSave save, Vector3 pos, bool on, UnityAction onOn, UnityAction onOff)
    {
        GameObject g = Make(name, pos);
        ToggleHelper helper = g.AddComponent<ToggleHelper>();
        Toggle toggle = g.GetComponent<Toggle>();
        toggle.isOn = on;
        helper.callChangeAtStart = true;
        helper.saveContainerName = save ? save.saveContainerName : "";
        helper.condition = condition;
        helper.onValueChangeToOn.AddListener(onOn);
        // onOff is optional; the mode and control pairs pass null.
        if (onOff != null) helper.onValueChangeToOff.AddListener(onOff);
        // A click on a toggle flips it, as the UI does.
        Target(g, new Vector3(0.6f, 0.3f, 0.1f), () => toggle.isOn = !toggle.isOn);
        return toggle;
    }

    // Scene 1: the scenario, its handlers, the building's lights, signs, door, risks, zones, and the player rig.
    static void Training()
    {
        scene = "Training";
        App(AppManager.returnType.MenuScene);
        // The rig starts at z -4, behind LobbyStart at -1 and W0 at 0.
        Rig(new Vector3(0, 0, -4));
        ViveWalk walk = rig.gameObject.AddComponent<ViveWalk>();
        walk.effects = Put<PostProcessVolume>("PostProcessVolume");
        walk.effects.profile = Asset<PostProcessProfile>("WalkEffects");
        walk.effects.profile.AddSettings<MotionBlur>();
        walk.effects.profile.AddSettings<DepthOfField>();
        walk.speedMultiply = 0.4f;
        // Evaluated linearly between keys, the multiplier climbs from 0.5 at 0 to 1 at 0.5, then
        // falls back to 0.5 at 1; an input of 0.25 gives 0.75.
        walk.speedCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(0.5f, 1), new Keyframe(1, 0.5f));
        // The body collider's PlayerBody tag is the one the corridor zone's conditionTag asks for.
        Box(Make("BodyCollider", new Vector3(0, 0.9f, 0), rig, "PlayerBody"), new Vector3(0.4f, 1.8f, 0.4f));
        HeartBeatSensor heart = head.gameObject.AddComponent<HeartBeatSensor>();
        heart.playerPosition = head;
        // The heartbeat is a 1 s, 60 Hz loop that starts at once.
        heart.heartBeatSource = Sound(Make("Heartbeat", Vector3.zero, head), Clip("heartbeat", 1, 60), true, true);

        float[] z = { 0, 6, 12, 15 };
        ViveWalkPoint[] points = new ViveWalkPoint[z.Length];
        // Points are built last to first, so each can link to the one after it, which already
        // exists: W0 to W1 to W2 to W3 along z 0, 6, 12 and 15, with W3 linking nowhere.
        for (int i = z.Length - 1; i >= 0; i--)
        {
            ViveWalkPoint p = points[i] = Put<ViveWalkPoint>("W" + i, new Vector3(0, 0, z[i]));
            p.connectedPoints = i + 1 < z.Length ? new[] { points[i + 1] } : new ViveWalkPoint[0];
            Target(p.gameObject, new Vector3(0.6f, 0.1f, 0.6f), p.WalkPlayerToThis);
        }
        walk.startPoint = points[0];
        GameObject teleportArea = Put<TeleportArea>("TeleportArea").gameObject;
        // The teleport area starts inactive; ControlHandler's first event turns it on, and its
        // second moves the walker to its start point.
        teleportArea.SetActive(false);
        Put<ControlHandler>("ControlHandler").onSelectedControlActive = new[] { Event(() => teleportArea.SetActive(true)), Event(walk.MoveToStartPoint) };
        // The Lobby group named by both scenarios holds a single point, at z -1.
        Put<StartPointHandler>("StartPointHandler").startPointGroups = new[] { new StartPointHandler.StartPointGroup { name = "Lobby", points = new[] { Make("LobbyStart", new Vector3(0, 0, -1)).transform } } };

        LightHandler lights = Put<LightHandler>("LightHandler");
        // The ceiling lamps start lit with a warm white emission, while the panic lamp and the
        // beam start dark, so Report first shows lights on, warning off, beam 0.
        ceiling = Mat("CeilingLight", "_EmissionColor", new Color(1, 0.95f, 0.8f));
        panic = Mat("PanicLight", "_EmissionColor", Color.black);
        lights.lightEmissions = new[] { ceiling };
        lights.lightEmissiveObjects = new Renderer[] { Show(Make("CeilingLamps", new Vector3(0, 3, 6)), ceiling) };
        lights.panicLigthEmission = new[] { panic };
        lights.panicLightEmissiveObjects = new Renderer[] { Show(Make("PanicLamp", new Vector3(0, 2.8f, 9)), panic) };
        lights.beamLights = new[] { beam = Put<Light>("WarningBeam", new Vector3(0, 2.8f, 9)) };
        beam.intensity = 0;
        lights.reflections = new[] { Put<ReflectionProbe>("ProbeHall", new Vector3(0, 1.5f, 12)), Put<ReflectionProbe>("ProbeLobby", new Vector3(0, 1.5f, 0)) };
        // The TV renders into a 256×144 texture and plays from the start.
        lights.videoTVs = tv = Put<VideoPlayer>("LobbyTV", new Vector3(2, 1.5f, 0));
        tv.targetTexture = new RenderTexture(256, 144, 0, RenderTextureFormat.ARGB32);
        tv.Play();

        ExitSignHandler exits = Put<ExitSignHandler>("ExitSignHandler");
        // North lies straight ahead at z 20 and West off to the side at x -20; both are walkable
        // and have no obstacles.
        exits.exitPoints = new[] { Exit("North", new Vector3(0, 0, 20)), Exit("West", new Vector3(-20, 0, 5)) };
        // Three signs stand along the path at z 5, 8 and 12, with IDs 1 to 3.
        signs = new[] { NewSign(1, new Vector3(0, 2.5f, 5), ExitSign.ExitSignDirection.Back), NewSign(2, new Vector3(0, 2.5f, 8), ExitSign.ExitSignDirection.Left), NewSign(3, new Vector3(0, 2.5f, 12), ExitSign.ExitSignDirection.Right) };

        GameObject doorway = Make("OfficeDoor", new Vector3(0, 1, 9));
        // The doorway is turned 180° about y, so its leaves' local x offsets are mirrored in world
        // space.
        doorway.transform.rotation = Quaternion.Euler(0, 180, 0);
        Box(doorway, new Vector3(2, 2, 2));
        door = doorway.AddComponent<DoorAutoUse>();
        door.doorPivotL = Make("LeafL", new Vector3(-0.5f, 0, 0), doorway.transform).transform;
        door.doorPivotR = Make("LeafR", new Vector3(0.5f, 0, 0), doorway.transform).transform;
        door.soundSource = Sound(doorway, null);
        door.soundOpen = Clip("door_open", 0.5f, 300);
        door.soundClose = Clip("door_close", 0.5f, 200);
        door.maxOpenAngle = 90;
        door.smooth = 0.3f;
        NavMeshObstacle obstacle = Put<NavMeshObstacle>("OfficeDoorObstacle", Vector3.zero, doorway.transform);
        // The obstacle starts disabled; DoorHandler gets it together with the door under the name
        // Office, which the Door_Lock events use.
        obstacle.enabled = false;
        Put<DoorHandler>("DoorHandler").doors = new[] { new DoorHandler.Door { name = "Office", playerAutoUse = door, navigationObstacle = obstacle } };

        Risk_Fire fire = Put<Risk_Fire>("Fire", new Vector3(3, 0, 10));
        // Fire's particles sit on its own object; its looping sound is not started, and its
        // collider starts disabled.
        fire.particlesFire = new[] { fire.gameObject.AddComponent<ParticleSystem>() };
        fire.soundSource = Sound(fire.gameObject, Clip("fire", 1, 90), true, false);
        fire.soundFadeSpeed = 0.5f;
        fire.fireCollider = Box(fire.gameObject, Vector3.one);
        fire.fireCollider.enabled = false;
        fire.riskPositionForUser = fire.transform;
        fire.riskPriority = 2;
        Risk_Smoke smoke = Put<Risk_Smoke>("Smoke", new Vector3(2, 2, 8));
        smoke.particleSmoke = Particles(smoke.gameObject, 40, new Color(0.3f, 0.3f, 0.3f, 0.8f));
        smoke.parentCorridorSmoke = Make("CorridorSmoke", new Vector3(0, 2, 9)).transform;
        // The corridor smoke parent starts with a height scale of zero.
        smoke.parentCorridorSmoke.localScale = new Vector3(1, 0, 1);
        smoke.particleCorridorSmoke = Particles(Make("CorridorSmokeParticles", Vector3.zero, smoke.parentCorridorSmoke), 20, new Color(0.5f, 0.5f, 0.5f));
        smoke.increaseSpeedSmoke = 0.25f;
        smoke.increaseSpeedCorridorSmoke = 0.2f;
        Risk_Evacuation evacuation = Put<Risk_Evacuation>("Evacuation");
        // The speaker has no clip of its own; the 4 s, 440 Hz evacuation call is held separately
        // in clipEvacuation.
        evacuation.speakers = new[] { Sound(Make("Speaker", new Vector3(0, 2.8f, 3)), null) };
        evacuation.clipEvacuation = Clip("evacuation_call", 4, 440);
        evacuation.dependsOnThePower = true;
        risks = Put<RiskHandler>("RiskHandler");
        risks.riskGroups = new[] { new RiskHandler.RiskGroup { name = "Fire", risk = fire }, new RiskHandler.RiskGroup { name = "Smoke", risk = smoke }, new RiskHandler.RiskGroup { name = "Evacuation", risk = evacuation } };

        // The zone's box spans z 2.5 to 3.5, across the path from W0 to W1, so walking to W1
        // carries the PlayerBody collider through it.
        GameObject corridor = Make("CorridorZone", new Vector3(0, 1, 3));
        Box(corridor, new Vector3(2, 2, 1));
        TriggerZone zone = corridor.AddComponent<TriggerZone>();
        zone.conditionTag = "PlayerBody";
        AudioSource bell = Sound(Make("AlarmBell", new Vector3(0, 2.8f, 4)), Clip("alarm_bell", 2, 880));
        // The bell's event has type OnlyFirst and a 0.5 s delay.
        zone.onEnter = new[] { new TriggerZone.EventGroup { delay = 0.5f, type = TriggerZone.CallType.OnlyFirst, onCall = Event(bell.Play) } };
        // Corridor is the name that the Kitchen extinguisher event's trigger condition refers to.
        Put<TriggerZoneHandler>("TriggerZoneHandler").zoneGroups = new[] { new TriggerZoneHandler.TriggerZoneGroup { name = "Corridor", zone = zone } };

        // The floor starts dry, with wetness scale and splat range at 0, which Report prints as
        // wet 0.00.
        floor = Mat("WetFloor", "_SplatCenter", Color.black);
        floor.SetFloat("_WetnessScale", 0);
        floor.SetFloat("_SplatRange", 0);
        Show(Make("Floor"), floor);
        // The Kitchen group holds the floor material, so its wetness is what Report's wet field
        // shows.
        Put<ExtinguisherHandler>("ExtinguisherHandler").extinguisherGroups = new[] { new ExtinguisherHandler.ExtinguisherGroup {
            name = "Kitchen", center = Make("ExtinguisherSpot", new Vector3(1, 0, 6)).transform, wetMaterials = new[] { floor },
            wetnessScale = 1, wetnessRange = 3, wetnessScaleAnimSpeed = 0.5f, wetnessRangeAnimSpeed = 0.25f } };

        RiskTimer timer = Put<RiskTimer>("RiskTimer");
        // The clock hangs off the head, so it moves with the gaze.
        timer.clockText = clock = Put<Text>("WristClock", new Vector3(0.3f, -0.5f, 0.3f), head);
        ScenarioHandler scenarios = Put<ScenarioHandler>("ScenarioHandler");
        // The entries are named FIRE and SMOKE like the menu's scenario toggles, and typed
        // Standard and Matrix like the mode toggles.
        scenarios.scenarioFiltering = true;
        scenarios.possibleScenarios = new[] {
            new ScenarioHandler.ScenarioSelection { name = "FIRE", scenario = officeFire, type = Mode.Standard, isActive = true },
            new ScenarioHandler.ScenarioSelection { name = "SMOKE", scenario = smokeDrill, type = Mode.Matrix, isActive = true } };
        // The risk timer starts when the scenario's first risk starts, not at scene load.
        scenarios.onFirstRiskStarted.AddListener(timer.SetTimer);

        GameObject finish = Make("Finish", new Vector3(0, 1, 15));
        Box(finish, new Vector3(2, 2, 1));
        // Finish sits at z 15 around W3.
        SteamVR_LoadLevel loader = finish.AddComponent<SteamVR_LoadLevel>();
        loader.levelName = "Diploma";
        finish.AddComponent<Finish>().loadManager = loader;
    }

    static ExitSignHandler.ExitPoint Exit(string name, Vector3 pos)
    {
        return new ExitSignHandler.ExitPoint { name = name, point = Make("Exit" + name, pos).transform, isWalkable = true, Obstacles = new GameObject[0] };
    }

    /// <summary>
    /// Each sign carries one entry per mode, at its own position: all three signs are active in
    /// Standard, and sign 2 is inactive in Matrix.
    /// </summary>
    static ExitSign NewSign(int id, Vector3 pos, ExitSign.ExitSignDirection direction)
    {
        GameObject g = Make("ExitSign" + id, pos);
        ExitSign s = g.AddComponent<ExitSign>();
        s.ID = id;
        s.signedDirection = direction;
        s.navAgent = g.AddComponent<NavMeshAgent>();
        Material face = Mat("ExitSignFace", "_EmissionColor", Color.black);
        face.SetTexture("_MainTex", wayTex);
        face.SetTexture("_EmissionMap", wayTex);
        // The frame material comes first and the face second, the order Report reads by index.
        s.rendererSignArrow = Show(g, Mat("ExitSignFrame", "_Color", Color.white), face);
        s.emissionTextureWay = wayTex;
        s.emissionTextureStop = stopTex;
        s.NonEmissive = Mat("ExitSignNonEmissive", "_Color", Color.white);
        s.PropArray = new[] { new ExitSign.ModeProperties { type = Mode.Standard, isActive = true, Position = pos }, new ExitSign.ModeProperties { type = Mode.Matrix, isActive = id != 2, Position = pos } };
        // Only the arrow part starts active.
        s.Arrow = SignPart("Arrow", g, arrowAnim, true);
        s.Cross = SignPart("Cross", g, crossAnim, false);
        s.CrossStandard = SignPart("CrossStandard", g, crossAnim, false);
        return s;
    }

    static SignAnim SignPart(string name, GameObject sign, SignAnimationSettings settings, bool active)
    {
        GameObject g = Make(name, new Vector3(0, 0, -0.01f), sign.transform);
        Show(g, Mat(name, "_Color", Color.white));
        SignAnim a = g.AddComponent<SignAnim>();
        // Settings is a non-public instance field, so it is set by reflection; a wrong name makes
        // GetField return null and SetValue throw.
        typeof(SignAnim).GetField("Settings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(a, settings);
        g.SetActive(active);
        return a;
    }

    // Scene 2: the diploma with the finish time; Cancel quits.
    static void Diploma()
    {
        scene = "Diploma";
        App(AppManager.returnType.Quit);
        // Report reads the Text on the DiplomaText object.
        diploma = Put<DiplomaText>("DiplomaTime", new Vector3(0, 1.7f, 2)).GetComponent<Text>();
    }

    // Shared pieces: the persistent AppManager with its loading screen, the player rig with a gaze pointer.
    static AppManager App(AppManager.returnType back)
    {
        // Each scene's builder adds its own AppManager, with a black loading screen and an icon
        // under it.
        AppManager app = Put<AppManager>("AppManager");
        app.backCommandMethod = back;
        app.loadingScreen = Put<Image>("LoadingScreen", Vector3.zero, app.transform);
        app.loadingScreen.color = Color.black;
        app.loadingIcon = (RectTransform)Put<Image>("LoadingIcon", Vector3.zero, app.loadingScreen.transform).transform;
        return app;
    }

    static void Rig(Vector3 pos)
    {
        rig = Make("ViveSpace", pos).transform;
        // The camera sits 1.7 m above the rig and is tagged MainCamera; its transform is the head
        // that Look turns.
        GameObject camera = Make("Camera", new Vector3(0, 1.7f, 0), rig, "MainCamera");
        camera.AddComponent<Camera>();
        ViveHeadPointer pointer = camera.AddComponent<ViveHeadPointer>();
        pointer.activationTime = 1;
        // 1 << 5 is 32, a mask holding the UI layer alone.
        pointer.pointerMask = 1 << UILayer;
        pointer.pointerMaxDistance = 30;
        head = camera.transform;
    }

    /// <summary>
    /// Puts g on the UI layer with a box the pointer can hit, a highlight material, and a
    /// VivePointerTarget whose click runs the given action.
    /// </summary>
    static VivePointerTarget Target(GameObject g, Vector3 size, UnityAction click)
    {
        g.layer = UILayer;
        Box(g, size);
        Material highlight = Mat("Highlight");
        highlight.SetFloat("_FresnelPower", 2);
        Show(g, highlight);
        VivePointerTarget t = g.AddComponent<VivePointerTarget>();
        t.onPointerClick.AddListener(click);
        return t;
    }

    static GameObject Make(string name, Vector3 pos = default, Transform parent = null, string tag = null)
    {
        GameObject g = new GameObject(name);
        // SetParent with worldPositionStays false, followed by localPosition, makes pos relative
        // to the parent, or to the world when parent is null.
        g.transform.SetParent(parent, false);
        g.transform.localPosition = pos;
        if (tag != null) g.tag = tag;
        return g;
    }

    static T Put<T>(string name, Vector3 pos = default, Transform parent = null) where T : Component { return Make(name, pos, parent).AddComponent<T>(); }
    static BoxCollider Box(GameObject g, Vector3 size) { BoxCollider b = g.AddComponent<BoxCollider>(); b.size = size; return b; }
    /// <summary>
    /// sharedMaterials keeps the given order, which the sign faces rely on.
    /// </summary>
    static MeshRenderer Show(GameObject g, params Material[] materials) { MeshRenderer r = g.AddComponent<MeshRenderer>(); r.sharedMaterials = materials; return r; }
    static UnityEvent Event(UnityAction call) { UnityEvent e = new UnityEvent(); e.AddListener(call); return e; }

    /// <summary>
    /// Every material uses the Standard shader; a colour is set only when a property name is given.
    /// </summary>
    static Material Mat(string name, string colorProperty = null, Color color = default)
    {
        Material m = new Material(Shader.Find("Standard")) { name = name };
        if (colorProperty != null) m.SetColor(colorProperty, color);
        return m;
    }

    static ParticleSystem Particles(GameObject g, float rate, Color color)
    {
        ParticleSystem p = g.AddComponent<ParticleSystem>();
        // The modules are structs that write through to the particle system, so setting them on
        // these locals takes effect.
        ParticleSystem.EmissionModule emission = p.emission;
        emission.rateOverTime = rate;
        ParticleSystem.MainModule main = p.main;
        main.startColor = color;
        return p;
    }

    // Loops and plays on awake as set in the inspector.
    static AudioSource Sound(GameObject g, AudioClip clip, bool loop = false, bool playOnAwake = false)
    {
        AudioSource a = g.AddComponent<AudioSource>();
        a.clip = clip;
        a.loop = loop;
        if (playOnAwake) a.Play();
        return a;
    }

    /// <summary>
    /// Makes a mono sine at 8000 samples per second with amplitude 0.5. The length truncates: 0.5 s
    /// gives 4000 samples, and 2 s at 880 Hz gives 16000 samples holding 1760 cycles.
    /// </summary>
    static AudioClip Clip(string name, float seconds, float hz)
    {
        const int rate = 8000;
        int n = (int)(seconds * rate);
        AudioClip c = AudioClip.Create(name, n, 1, rate, false);
        c.SetData(Enumerable.Range(0, n).Select(i => 0.5f * Mathf.Sin(2 * Mathf.PI * hz * i / rate)).ToArray(), 0);
        return c;
    }
}
