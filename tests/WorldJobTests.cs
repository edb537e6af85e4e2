/*
 * Exercises scene scripts for risks, effects, navigation, cameras, UI and app flow. Each test
 * builds its objects inside Engine.Build, steps frames of 0.02 s with Frames and Seconds, and
 * asserts on the resulting component, material, audio and Engine state. Static helpers assemble
 * the pieces: Add names an object and attaches a component, Sound and Clip make 8000 Hz sources,
 * and AddRisk and Handler wire risks into a RiskHandler by object name. RiskScene fills the risks,
 * speakers, steps, drill and ladder fields, which the two risk tests then read. Many tests run one
 * frame after the build before calling into a script, so its start-up work has happened first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valve.VR.InteractionSystem;
using Xunit;

public class WorldJobTests : EngineTest
{
    static T Add<T>(string name, Vector3 at = default, Transform parent = null) where T : Component => Make(name, at, parent).AddComponent<T>();
    /// <summary>
    /// 8000 mono samples per second, truncated to an integer: a 0.5 s clip has 4000 samples.
    /// </summary>
    static AudioClip Clip(float seconds) => AudioClip.Create("clip", (int)(8000 * seconds), 1, 8000, false);

    /// <summary>
    /// Without a positive length the source gets no clip; the alarm speakers rely on this.
    /// </summary>
    static AudioSource Sound(string name, float seconds = 0)
    {
        AudioSource s = Add<AudioSource>(name);
        if (seconds > 0) s.clip = Clip(seconds);
        return s;
    }

    /// <summary>
    /// A placed risk gets a child named name + "Spot" as its user position. The priority test
    /// identifies the main position by those names.
    /// </summary>
    static T AddRisk<T>(string name, bool needsPower = false, int priority = 0, bool placed = false) where T : Risk
    {
        T risk = Add<T>(name);
        (risk.dependsOnThePower, risk.riskPriority) = (needsPower, priority);
        if (placed) risk.riskPositionForUser = Make(name + "Spot", default, risk.transform).transform;
        return risk;
    }

    /// <summary>
    /// Each group takes its risk's object name, so starting and stopping by name use the names
    /// passed to AddRisk.
    /// </summary>
    static RiskHandler Handler(params Risk[] risks)
    {
        RiskHandler handler = Add<RiskHandler>("Risks");
        handler.riskGroups = risks.Select(r => new RiskHandler.RiskGroup { name = r.name, risk = r }).ToArray();
        return handler;
    }

    /// <summary>
    /// Set by RiskScene. xUnit makes a new test class instance per test, so nothing carries over
    /// between tests.
    /// </summary>
    RiskHandler risks;
    AudioSource[] speakers, steps, drill;
    GameObject ladder;

    /// <summary>
    /// Starts all three risks plus "Flood", which has no group. The scene therefore also expects an
    /// unknown name to be ignored without an exception.
    /// </summary>
    void RiskScene(bool alarmNeedsPower = false, bool worksNeedPower = false)
    {
        Engine.Build(() =>
        {
            Risk_Evacuation alarm = AddRisk<Risk_Evacuation>("Evacuation", alarmNeedsPower);
            (alarm.speakers, alarm.clipEvacuation) = (speakers = new[] { Sound("Speaker1"), Sound("Speaker2") }, Clip(30));
            Risk_Intruder intruder = AddRisk<Risk_Intruder>("Intruder");
            intruder.soundSource = steps = new[] { Sound("Steps", 0.5f), Sound("Knock", 0.5f) };
            // Equal minimum and maximum fix the gap between intruder sounds at 1 s.
            intruder.soundDelayMin = intruder.soundDelayMax = 1;
            Risk_Maintenance works = AddRisk<Risk_Maintenance>("Maintenance", worksNeedPower);
            works.activeObjects = new[] { ladder = Make("Ladder") };
            // The ladder stays hidden until maintenance starts.
            ladder.SetActive(false);
            works.soundSource = drill = new[] { Sound("Drill", 5) };
            works.soundDelayMin = works.soundDelayMax = 1;
            risks = Handler(alarm, intruder, works);
        });
        // One frame lets every script wake before StartSelectedRisk is called; the three further
        // frames let the risks begin playing.
        Frames(1);
        foreach (string name in new[] { "Evacuation", "Intruder", "Maintenance", "Flood" }) risks.StartSelectedRisk(name);
        Frames(3);
    }

    [Fact]
    public void RisksStartAndStopByName()
    {
        RiskScene();
        // Every speaker must play the 30 s alarm clip, since Sound gave them none.
        Assert.All(speakers, s => Assert.True(s.isPlaying && s.clip.length == 30));
        Assert.Contains(steps, s => s.isPlaying);
        Assert.True(ladder.activeSelf && drill[0].isPlaying);
        // The 0.5 s intruder clips end within 0.6 s, and the 1 s delay must bring another sound
        // within the next 0.6 s.
        Seconds(0.6f);
        Assert.DoesNotContain(steps, s => s.isPlaying);
        Seconds(0.6f);
        Assert.Contains(steps, s => s.isPlaying);

        foreach (string name in new[] { "Evacuation", "Intruder", "Maintenance" }) risks.TerminateSelectedRisk(name);
        // Two seconds are allowed for every source to fall silent after termination.
        Seconds(2);
        Assert.DoesNotContain(speakers.Concat(steps).Concat(drill), s => s.isPlaying);
    }

    [Fact]
    public void PowerCutStopsOnlyPowerDependentRisks()
    {
        // Alarm and maintenance depend on power; the intruder does not.
        RiskScene(alarmNeedsPower: true, worksNeedPower: true);
        // After the power check only the intruder keeps sounding.
        risks.CheckPowerDependentRisks();
        Frames(1);
        Assert.DoesNotContain(speakers.Concat(drill), s => s.isPlaying);
        Assert.Contains(steps, s => s.isPlaying);
        // Seven seconds exceeds the 5 s drill clip plus its 1 s delay. A silent drill here shows
        // that a cut risk stays stopped until it is started again by name.
        Seconds(7);
        Assert.False(drill[0].isPlaying);
        risks.StartSelectedRisk("Maintenance");
        Frames(2);
        Assert.True(drill[0].isPlaying);
    }

    [Fact]
    public void MainRiskPositionFollowsPriorityAndTermination()
    {
        // Priorities: Low 1, High 2, Rival 2, Unplaced 9 with no spot, and Cut 3, which needs
        // power and has a spot.
        Engine.Build(() => risks = Handler(AddRisk<Risk_Evacuation>("Low", priority: 1, placed: true), AddRisk<Risk_Evacuation>("High", priority: 2, placed: true),
            AddRisk<Risk_Evacuation>("Rival", priority: 2, placed: true), AddRisk<Risk_Evacuation>("Unplaced", priority: 9), AddRisk<Risk_Evacuation>("Cut", true, 3, true)));
        Frames(1);
        // Applies an optional start and stop, then returns the main position's name, or null when
        // there is none.
        string Main(string start = null, string stop = null)
        {
            if (start != null) risks.StartSelectedRisk(start);
            if (stop != null) risks.TerminateSelectedRisk(stop);
            return risks.GetMainRiskPosition()?.name;
        }
        Assert.Equal("LowSpot", Main("Low"));
        Assert.Equal("HighSpot", Main("High"));
        // Restarting a lower-priority risk keeps the higher one as main.
        Assert.Equal("HighSpot", Main("Low"));
        // Unplaced has the top priority but no spot, so it never becomes main.
        Assert.Equal("HighSpot", Main("Unplaced"));
        // Between equal priorities, the risk started later wins.
        Assert.Equal("RivalSpot", Main("Rival"));
        Assert.Equal("RivalSpot", Main(stop: "High"));
        // With High and Rival stopped, Low is the only placed risk left.
        Assert.Equal("LowSpot", Main(stop: "Rival"));
        Assert.Equal("CutSpot", Main("Cut"));
        // The power cut stops Cut, which returns the main position to Low.
        risks.CheckPowerDependentRisks();
        Assert.Equal("LowSpot", Main());
        // Only Unplaced is still running and it has no spot, so the result is null.
        Assert.Null(Main(stop: "Low"));
    }

    [Fact]
    public void ExtinguisherSpreadsTheWetFloor()
    {
        Material floor = new Material(Shader.Find("Floor"));
        ExtinguisherHandler handler = null;
        Engine.Build(() =>
        {
            handler = Add<ExtinguisherHandler>("Extinguishers");
            // One group centred at (3, 0, 4), with target wetness scale 2 and range 5 on a shared
            // floor material.
            handler.extinguisherGroups = new[] { new ExtinguisherHandler.ExtinguisherGroup { name = "Kitchen", center = Make("Spot", new Vector3(3, 0, 4)).transform,
                wetMaterials = new[] { floor }, wetnessScale = 2, wetnessRange = 5, wetnessScaleAnimSpeed = 1, wetnessRangeAnimSpeed = 0.5f } };
        });
        Frames(1);
        handler.SimulateExtinguisher("Kitchen");
        // The splat centre is written at once as the centre's position, with w = 0.
        Assert.Equal(new Vector4(3, 0, 4, 0), floor.GetVector("_SplatCenter"));
        Seconds(3);
        // Within three seconds both properties reach their targets.
        Assert.Equal((2f, 5f), (floor.GetFloat("_WetnessScale"), floor.GetFloat("_SplatRange")));
        // Destroying the handler must zero both properties on the shared material.
        Object.Destroy(handler.gameObject);
        Frames(1);
        Assert.Equal(0, floor.GetFloat("_WetnessScale") + floor.GetFloat("_SplatRange"));
    }

    [Fact]
    public void WalkCarriesTheRigWithBlurAndShowsTheNextPoints()
    {
        ViveWalk rig = null;
        ViveWalkPoint[] points = null;
        PostProcessEffectSettings[] effects = null;
        Engine.Build(() =>
        {
            // Three points: the start at the origin, point 1 ten units ahead and point 2 ten units
            // to its right. The start links only to point 1; point 1 links back to the start and
            // on to point 2.
            points = new[] { Vector3.zero, new Vector3(0, 0, 10), new Vector3(10, 0, 10) }.Select(p => Add<ViveWalkPoint>("Point", p)).ToArray();
            points[0].connectedPoints = new[] { points[1] };
            points[1].connectedPoints = new[] { points[0], points[2] };
            // The rig begins away from every point, at (5, 0, 5).
            rig = Add<ViveWalk>("ViveSpace", new Vector3(5, 0, 5));
            PostProcessProfile profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            (rig.effects = rig.gameObject.AddComponent<PostProcessVolume>()).profile = profile;
            effects = new PostProcessEffectSettings[] { profile.AddSettings<MotionBlur>(), profile.AddSettings<DepthOfField>() };
            (rig.startPoint, rig.speedMultiply, rig.speedCurve) = (points[0], 1, new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1)));
        });
        Frames(1);
        bool[] Shown() => points.Select(p => p.gameObject.activeSelf).ToArray();
        // Moving to the start places the rig on point 0 and shows only its connection, point 1.
        rig.MoveToStartPoint();
        Assert.Equal(Vector3.zero, rig.transform.position);
        Assert.Equal(new[] { false, true, false }, Shown());

        // During the 10-unit walk both post effects are on and every point is hidden.
        points[1].WalkPlayerToThis();
        Seconds(0.5f);
        Assert.All(effects, e => Assert.True(e.enabled.value));
        Assert.Equal(new[] { false, false, false }, Shown());
        // By 1.5 s the rig is within 0.01 of point 1 and the effects are off. Point 1's links,
        // points 0 and 2, are shown.
        Seconds(1);
        Assert.True(Vector3.Distance(rig.transform.position, points[1].transform.position) <= 0.01f);
        Assert.All(effects, e => Assert.False(e.enabled.value));
        Assert.Equal(new[] { true, false, true }, Shown());
    }

    [Fact]
    public void ScreenAndSoundFadeInAtStartAndOutOnRequest()
    {
        // Volume starts at zero so the sound fader's fade-in can be measured.
        AudioListener.volume = 0;
        ViveScreenFader fader = null;
        SoundFader sound = null;
        Engine.Build(() =>
        {
            GameObject head = Make("Head");
            head.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Fade"));
            (fader = head.AddComponent<ViveScreenFader>()).autoFadeAtStart = true;
            (sound = head.AddComponent<SoundFader>()).fadeSpeed = 1;
        });
        Material screen = fader.GetComponent<Renderer>().material;
        // Halfway through a one-second fade, both screen alpha and listener volume sit near 0.5.
        Seconds(0.5f);
        Assert.InRange(screen.color.a, 0.4f, 0.6f);
        Assert.InRange(AudioListener.volume, 0.4f, 0.6f);
        Seconds(1);
        // The start fade ends clear black and at full volume.
        Assert.Equal(new Color(0, 0, 0, 0), screen.color);
        Assert.Equal(1, AudioListener.volume);

        // After the white colour and the requested fades, the screen must end opaque white and the
        // listener silent within 1.1 s.
        fader.SetColor(Color.white);
        fader.StartFade(0, 1, 0.5f);
        sound.FadeSounds();
        Seconds(1.1f);
        Assert.Equal(Color.white, screen.color);
        Assert.Equal(0, AudioListener.volume);
    }

    [Fact]
    public void CameraInADangerZoneFadesTheSphereAndTheExitRemovesBlockers()
    {
        Material sphere = new Material(Shader.Find("Sphere"));
        GameObject head = null, blocker = null, inverse = null;
        EnterCameraBehavior danger = null;
        Engine.Build(() =>
        {
            (head = Add<BoxCollider>("Camera", new Vector3(0, 0, -10), Make("ViveSpace").transform).gameObject).tag = "MainCamera";
            inverse = Make("InverseSphere", default, head.transform);
            foreach (bool isExit in new[] { false, true })
            {
                // The danger zone is at the origin and the exit zone at x = 20, each a 4-unit box.
                EnterCameraBehavior zone = Add<EnterCameraBehavior>("Zone", new Vector3(isExit ? 20 : 0, 0, 0));
                zone.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 4;
                (zone.isExit, zone.inverseSphereMaterial, zone.fadeTime) = (isExit, sphere, 1);
                // The ?? operator keeps the first zone built, which is the non-exit one.
                danger = danger ?? zone;
            }
            (blocker = Add<BoxCollider>("Blocker", new Vector3(20, 0, -10)).gameObject).tag = "TS_BlockingObject";
        });
        Frames(1);
        // Moving the head to the origin enters the danger zone. With fadeTime 1, the volume is
        // about half after 0.5 s.
        head.transform.position = Vector3.zero;
        Seconds(0.5f);
        Assert.InRange(AudioListener.volume, 0.4f, 0.6f);
        Seconds(1);
        // After 1.5 s the sphere is opaque and the listener is silent.
        Assert.True(sphere.color.a >= 1 && AudioListener.volume == 0);
        // Hiding reverses both fades and deactivates the inverse sphere.
        danger.HideInverseSphere();
        Seconds(1.1f);
        Assert.True(sphere.color.a <= 0 && AudioListener.volume == 1 && !inverse.activeSelf);

        // A blocker moved into the exit zone's box (x = 20 ± 2) must be destroyed within two
        // frames. Unity's == reports destroyed objects as null.
        blocker.transform.position = new Vector3(20, 0, 0);
        Frames(2);
        Assert.True(blocker == null);
    }

    [Fact]
    public void TeleportAreaIsBuiltFromTheNavMesh()
    {
        NavMeshToTeleportArea area = null;
        Engine.Build(() =>
        {
            // A 4 by 2 quad in the ground plane, split into two triangles.
            Engine.NavMeshVertices = new[] { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 0, 2), new Vector3(0, 0, 2) };
            Engine.NavMeshIndices = new[] { 0, 2, 1, 0, 3, 2 };
            (area = Add<NavMeshToTeleportArea>("TeleportArea")).uvScale = new Vector2(0.5f, 1);
        });
        Frames(1);
        Mesh mesh = area.GetComponent<MeshFilter>().mesh;
        Assert.Equal(Engine.NavMeshVertices, mesh.vertices);
        Assert.Equal(Engine.NavMeshIndices, mesh.triangles);
        // The UVs are x and z scaled by uvScale: (4, 0, 2) becomes (4 × 0.5, 2 × 1) = (2, 2).
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(0, 2) }, mesh.uv);
        // The collider shares the very mesh shown by the filter.
        Assert.Same(mesh, area.GetComponent<MeshCollider>().sharedMesh);
        // Destroying the area must also destroy its generated mesh.
        Object.Destroy(area.gameObject);
        Frames(2);
        Assert.True(mesh == null);
    }

    [Fact]
    public void QuadOutlineIsItsFourBorderEdgesChained()
    {
        // Triangles (0,1,3) and (1,2,3) share the diagonal 3-1.
        List<EdgeHelpers.Edge> outline = EdgeHelpers.GetEdges(new[] { 0, 1, 3, 1, 2, 3 }).FindBoundary();
        // The shared diagonal appears once in each direction, (1,3) and (3,1), and both drop out.
        // The remaining edges keep their order, each tagged with the offset of its triangle's
        // first index (0 or 3), not the triangle number.
        Assert.Equal(new[] { (0, 1, 0), (3, 0, 0), (1, 2, 3), (2, 3, 3) }, outline.Select(e => (e.v1, e.v2, e.triangleIndex)));
        // Sorting chains the edges so each one ends where the next begins: 0-1-2-3-0.
        Assert.Equal(new[] { (0, 1), (1, 2), (2, 3), (3, 0) }, outline.SortEdges().Select(e => (e.v1, e.v2)));
    }

    [Fact]
    public void CctvShowsTheNearestCameraThatSeesThePlayer()
    {
        CCTVHandler cctv = null;
        Camera[] cams = null;
        GameObject wall = null;
        Engine.Build(() =>
        {
            Add<Camera>("Player").tag = "MainCamera";
            // Camera 0, about 21 units away, looks at the player; camera 1, about 6 units away,
            // also looks at the player; camera 2, about 3 units away, faces away.
            cams = new[] { new Vector3(-15, 1, -15), new Vector3(0, 1, -6), new Vector3(0, 1, 3) }.Select(p => Add<Camera>("Cam", p)).ToArray();
            cams[2].transform.forward = Vector3.forward;
            foreach (Camera cam in cams.Take(2)) cam.transform.LookAt(Vector3.zero);
            BoxCollider box = Add<BoxCollider>("Wall", new Vector3(0, 1, -3));
            (box.size, (wall = box.gameObject).layer) = (new Vector3(2, 3, 0.2f), 8);
            wall.SetActive(false);
            cctv = Add<CCTVHandler>("CCTV");
            cctv.cameras = cams.ToList();
            cctv.raycastMask = 1 << 8;
            (cctv.display = Add<RawImage>("Display")).gameObject.SetActive(false);
            (cctv.displayTextCamera, cctv.displayTextDate, cctv.displayTextTime) = (Add<Text>("Label"), Add<Text>("Date"), Add<Text>("Time"));
            cctv.displayResolution = CCTVHandler.RenderTextureSize.Quarter;
        });
        bool[] Live() => cams.Select(c => c.gameObject.activeSelf).ToArray();
        // Holds F5 for one frame and releases it for one, giving a single press.
        void PressF5()
        {
            Engine.SetKey(KeyCode.F5, true);
            Frames(1);
            Engine.SetKey(KeyCode.F5, false);
            Frames(1);
        }
        PressF5();
        // The first press shows the display at a quarter of the screen width. It selects camera 1,
        // the nearest camera that looks at the player, since camera 2 faces away.
        Assert.True(cctv.display.gameObject.activeSelf && cctv.display.texture.width == Screen.width / 4);
        Assert.Equal("CAMERA 1", cctv.displayTextCamera.text);
        // Only the selected camera's object is active.
        Assert.Equal(new[] { false, true, false }, Live());
        // The date and time texts must join into yyyy/MM/dd HH:mm:ss digits.
        Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d$", cctv.displayTextDate.text + " " + cctv.displayTextTime.text);

        // With the wall up, camera 1 is blocked, and within 2.5 s the far camera 0 takes over.
        wall.SetActive(true);
        Seconds(2.5f);
        Assert.Equal("CAMERA 0", cctv.displayTextCamera.text);
        Assert.Equal(new[] { true, false, false }, Live());
        // A second press hides the display and deactivates every camera.
        PressF5();
        Assert.False(cctv.display.gameObject.activeSelf);
        Assert.Equal(new[] { false, false, false }, Live());
    }

    [Fact]
    public void EveryRoomSlotGetsAPrefabOfItsSize()
    {
        InstantiateRoom rooms = null;
        // Slots stand at z = 5 along x; the big slot at x = 40 is turned 90 degrees.
        Transform[] Slots(params float[] xs) => xs.Select(x => Make("Slot", new Vector3(x, 0, 5)).transform).ToArray();
        Engine.Build(() =>
        {
            rooms = Add<InstantiateRoom>("Rooms");
            rooms.smallRoomPrefabs = new[] { Make("Office"), Make("Storage") };
            rooms.bigRoomPrefabs = new[] { Make("Hall") };
            rooms.smallRoomPositions = Slots(10, 20, 30);
            (rooms.bigRoomPositions = Slots(40))[0].rotation = Quaternion.Euler(0, 90, 0);
        });
        Frames(1);
        // Instantiated copies end in "(Clone)", which tells them apart from the prefab objects in
        // the scene.
        Transform[] clones = Object.FindObjectsOfType<Transform>().Where(t => t.name.EndsWith("(Clone)")).ToArray();
        // Three small slots plus one big slot give four rooms.
        Assert.Equal(4, clones.Length);
        foreach (Transform slot in rooms.smallRoomPositions.Concat(rooms.bigRoomPositions))
        {
            // Exactly one clone matches each slot's position and rotation. The big slot must hold
            // the hall, and each small slot an office or a storage room.
            Transform room = Assert.Single(clones, c => c.position == slot.position && c.rotation == slot.rotation);
            Assert.Contains(room.name, slot.position.x == 40 ? new[] { "Hall(Clone)" } : new[] { "Office(Clone)", "Storage(Clone)" });
        }
    }

    [Fact]
    public void BillboardFacesTheCameraAndSecurityCameraPans()
    {
        Camera head = null;
        Transform sign = null;
        CameraAnimator pan = null;
        Engine.Build(() =>
        {
            (head = Add<Camera>("Head", new Vector3(0, 5, -10))).tag = "MainCamera";
            // The sign at the origin turns its forward to the horizontal direction from the camera
            // to itself: from (0, 5, -10) that is +z, and from (10, 3, 0) it is -x.
            sign = Add<BillboardCylindrical>("Sign").transform;
            pan = Add<CameraAnimator>("Mount");
            pan.tfCamera = Make("Cam", default, pan.transform).transform;
            (pan.minAngle, pan.maxAngle, pan.maxSpeed, pan.smooth) = (20, 100, 200, 0.3f);
        });
        Frames(1);
        Assert.True(sign.forward == Vector3.forward);
        // Deactivating the first camera lets the other camera tagged MainCamera become
        // Camera.main.
        head.gameObject.SetActive(false);
        Add<Camera>("OtherHead", new Vector3(10, 3, 0)).tag = "MainCamera";
        Frames(1);
        Assert.True(sign.forward == -Vector3.right);

        // 600 frames, or 12 s, of pan angles.
        List<float> angles = Enumerable.Range(0, 600).Select(i => { Frames(1); return pan.tfCamera.localEulerAngles.y; }).ToList();
        // The pan stays between the 20 and 100 degree limits, within a 0.1 tolerance.
        Assert.All(angles, a => Assert.InRange(a, 19.9f, 100.1f));
        // The pan must reach the top after the first frame and later return to the bottom.
        int top = angles.FindIndex(a => a > 99.9f);
        Assert.True(top > 0);
        Assert.Contains(angles.Skip(top), a => a < 20.1f);
    }

    [Fact]
    public void UiColliderFollowsItsRectAndTheFirstAssetHolderIsKept()
    {
        VRUIItem item = null;
        // The item adds its own BoxCollider, sized to its 160 by 40 rect.
        Engine.Build(() => ((RectTransform)(item = Add<VRUIItem>("Button")).transform).sizeDelta = new Vector2(160, 40));
        BoxCollider box = item.GetComponent<BoxCollider>();
        Assert.Equal(new Vector2(160, 40), (Vector2)box.size);
        ((RectTransform)item.transform).sizeDelta = new Vector2(200, 60);
        // Re-enabling must resize the existing collider to the new rect rather than add a second
        // one.
        item.gameObject.SetActive(false);
        item.gameObject.SetActive(true);
        Assert.Equal(new Vector2(200, 60), (Vector2)box.size);
        Assert.Single(item.GetComponents<BoxCollider>());

        // Each asset gets its own scene, named after its instance ID, whose holder references that
        // asset.
        ScriptableObject[] assets = { ScriptableObject.CreateInstance<LanguageSO>(), ScriptableObject.CreateInstance<LanguageSO>() };
        foreach (ScriptableObject asset in assets)
            Engine.AddScene(asset.GetInstanceID().ToString(), () => Add<ScriptableObjectReferenceHolder>("Holder").References = new[] { asset });
        // Loading both scenes in turn must leave only the first holder, still pointing at the
        // first asset.
        SceneManager.LoadScene(0);
        Frames(1);
        SceneManager.LoadScene(1);
        Frames(2);
        Assert.Single(Object.FindObjectsOfType<ScriptableObjectReferenceHolder>());
        Assert.Same(assets[0], ScriptableObjectReferenceHolder.Instance.References[0]);
    }

    class TestEffect : BrateLor.Shaders.ImageEffects.IEBase
    {
        /// <summary>
        /// Setting the protected shader and then reading material is how the test reaches the
        /// effect's material creation.
        /// </summary>
        public Material Made() { shader = Shader.Find("Hidden/Test"); return material; }
        }

    [Fact]
    public void ImageEffectMakesItsMaterialOnceAndDropsItWhenDisabled()
    {
        TestEffect effect = null;
        Engine.Build(() => effect = Add<TestEffect>("Eye"));
        Frames(1);
        Material made = effect.Made();
        Assert.Equal("Hidden/Test", made.shader.name);
        // The material must be hidden and not saved, returned again on the next read, and
        // destroyed when the effect is disabled.
        Assert.Equal(HideFlags.HideAndDontSave, made.hideFlags);
        Assert.Same(made, effect.Made());
        effect.enabled = false;
        Assert.True(made == null);
    }

    static AppManager App(System.Action<AppManager> setup)
    {
        AppManager app = null;
        // setup runs inside the build, so the manager's fields are set before it wakes.
        Engine.Build(() => setup(app = Add<AppManager>("AppManager")));
        return app;
    }

    [Theory]
    [InlineData(AppManager.returnType.None, "InDiploma", false, 0)]
    [InlineData(AppManager.returnType.MenuScene, "InMenu", false, 0)]
    [InlineData(AppManager.returnType.LastScene, "InTraining", false, 0)]
    [InlineData(AppManager.returnType.Event, "InDiploma", false, 1)]
    [InlineData(AppManager.returnType.Quit, "InDiploma", true, 0)]
    public void CancelButtonActsByReturnType(AppManager.returnType type, string sceneAfter, bool quits, int events)
    {
        // Scene indices follow the order added: Menu 0, Training 1, Diploma 2. Each scene holds
        // one object named "In" plus the scene's name.
        foreach (string name in new[] { "Menu", "Training", "Diploma" }) Engine.AddScene(name, () => Make("In" + name));
        int invoked = 0;
        AppManager app = App(a =>
        {
            a.backCommandMethod = type;
            a.backCommandOnInvoke.AddListener(() => invoked++);
        });
        // Loading Training and then Diploma gives LastScene a previous scene to return to.
        app.LoadScene(1);
        Frames(1);
        app.LoadScene(2);
        Frames(1);
        // Cancel stays held for three frames, and Event expects one invocation, so a held button
        // must act once. None and Event stay in Diploma, MenuScene and LastScene load Menu and
        // Training, and Quit requests quit without leaving.
        Engine.SetButton("Cancel", true);
        Frames(3);
        Assert.NotNull(GameObject.Find(sceneAfter));
        Assert.Equal(quits, Engine.QuitRequested);
        Assert.Equal(events, invoked);
    }

    [Fact]
    public void NetworkIsPolledUrlsOpenAndQuitFadesTheLoadingScreenIn()
    {
        Image screen = null;
        AppManager app = App(a =>
        {
            // The loading screen is a child of the manager and is expected to stay hidden until
            // QuitApp.
            a.loadingScreen = screen = Add<Image>("Loading", default, a.transform);
            (a.networkReachabilityType, a.networkReachabilityUpdateInterval) = (NetworkReachability.ReachableViaLocalAreaNetwork + 1, 10);
        });
        // At build time the configured reachability does not match, so the flag is false.
        Assert.False(app.networkIsReachable);
        // The new setting takes effect only at the next poll: still false at 9 s, and true after
        // 10.1 s with the 10 s interval.
        app.networkReachabilityType = NetworkReachability.ReachableViaCarrierDataNetwork - 1;
        Seconds(9);
        Assert.False(app.networkIsReachable);
        Seconds(1.1f);
        Assert.True(app.networkIsReachable);

        (System.IO.TextWriter console, System.IO.StringWriter log) = (System.Console.Out, new System.IO.StringWriter());
        // Console output is captured around GoToURL, and the test expects the opened URL to appear
        // in it.
        System.Console.SetOut(log);
        app.GoToURL("https://example.org/help");
        System.Console.SetOut(console);
        Assert.Contains("https://example.org/help", log.ToString());

        Assert.False(screen.gameObject.activeSelf);
        // QuitApp fades the loading screen in and requests quit only when the fade ends: half
        // alpha and no quit at 0.5 s, quit by 1.1 s.
        app.QuitApp();
        Seconds(0.5f);
        Assert.True(screen.gameObject.activeSelf);
        Assert.InRange(screen.color.a, 0.4f, 0.6f);
        Assert.False(Engine.QuitRequested);
        Seconds(0.6f);
        Assert.True(Engine.QuitRequested);
    }

    /// <summary>
    /// Each row casts index to DoorUseCondition and gives the expected leaf angle and obstacle
    /// state after two seconds. 0 stays closed with no obstacle; 1 stays closed with an obstacle; 3
    /// closes a door forced open and blocks; 4 opens to 90 degrees with no obstacle; 5 opens with
    /// an obstacle.
    /// </summary>
    [Theory]
    [InlineData(0, false, 0, false)]
    [InlineData(1, false, 0, true)]
    [InlineData(3, true, 0, true)]
    [InlineData(4, false, 90, false)]
    [InlineData(5, false, 90, true)]
    public void DoorConditionByIndex(int index, bool startOpen, float angle, bool obstacle)
    {
        DoorHandler doors = null;
        DoorAutoUse door = null;
        NavMeshObstacle block = null;
        Engine.Build(() =>
        {
            Add<Camera>("Head", new Vector3(0, 1, -10)).tag = "MainCamera";
            door = Add<DoorAutoUse>("Door");
            door.doorPivotL = Make("Leaf", default, door.transform).transform;
            (door.maxOpenAngle, door.smooth) = (90, 0.1f);
            block = door.gameObject.AddComponent<NavMeshObstacle>();
            doors = Add<DoorHandler>("Doors");
            doors.doors = new[] { new DoorHandler.Door { name = "Office", playerAutoUse = door, navigationObstacle = block } };
        });
        Frames(1);
        // Turns the camera from facing the door to facing -z.
        Camera.main.transform.forward = -Vector3.forward;
        // A plain lock comes first; the indexed lock follows after two seconds, and its result is
        // what the assertions measure.
        doors.LockDoor("Office");
        if (startOpen) door.ForceOpenDoor();
        Seconds(2);
        doors.LockDoor("Office", index);
        Seconds(2);
        // Angle between the leaf and +z, to within one degree.
        Assert.Equal(angle, Vector3.Angle(door.doorPivotL.forward, Vector3.forward), 1);
        Assert.Equal(obstacle, block.enabled);
        Assert.Equal((DoorAutoUse.DoorUseCondition)index, door.useCondition);
    }

    [Fact]
    public void HelperArrowsShowOnWrongSignsFromTheThirdCheck()
    {
        GameModeHandler game = null;
        ExitSignCollider[] signs = null;
        Hand hand = null;
        // Each sign gets a frame and a face material, a box collider and a hidden helper arrow.
        ExitSignCollider Sign(float x)
        {
            ExitSignCollider sign = Add<BoxCollider>("Sign", new Vector3(x, 0, 0)).gameObject.AddComponent<ExitSignCollider>();
            sign.gameObject.AddComponent<ExitSign>();
            sign.exitSignRenderer = sign.gameObject.AddComponent<MeshRenderer>();
            sign.exitSignRenderer.sharedMaterials = new[] { new Material(Shader.Find("Frame")), new Material(Shader.Find("Face")) };
            (sign.helperArrow = Make("Arrow", default, sign.transform)).SetActive(false);
            return sign;
        }
        Engine.Build(() =>
        {
            signs = new[] { Sign(0), Sign(5), Sign(10) };
            game = Add<GameModeHandler>("Game");
            (game.statText, game.gameModeAudio) = (Add<Text>("Stats"), Add<AudioSource>("Audio"));
            // The hand starts 3 units in front of the first sign, out of reach.
            hand = Add<BoxCollider>("Hand", new Vector3(0, 0, 3)).gameObject.AddComponent<Hand>();
            hand.tag = "PlayerHand";
        });
        Frames(1);
        bool[] Arrows() => signs.Select(s => s.helperArrow.activeSelf).ToArray();
        // The first two checks show no arrows; from the third on, every unmatched sign shows its
        // arrow.
        game.UpdateTextOnUI();
        game.UpdateTextOnUI();
        Assert.Equal(new[] { false, false, false }, Arrows());
        game.UpdateTextOnUI();
        Assert.Equal(new[] { true, true, true }, Arrows());

        // Switching off the first sign, which shows no path, makes it match.
        Engine.TrackedHands.Add(hand);
        // At z = 0.8 the hand's unit box (0.3 to 1.3) overlaps the sign's box (up to 0.5). Holding
        // the trigger for one frame then toggles the sign, and its arrow hides.
        hand.transform.position = new Vector3(0, 0, 0.8f);
        Frames(1);
        Engine.HeldTriggers.Add(hand);
        Frames(1);
        Assert.Equal(new[] { false, true, true }, Arrows());
    }
}
