/*
 * Covers further gameplay parts, one test each: finishing the level into the diploma scene, the
 * controller beam, timed spawning and removal of people, head and eye turning, the curved-canvas
 * laser and gun beams, and the ring fill animation. Each test builds its own objects, moves
 * simulated time forward, and then checks component state, event counts or scene lookups. The
 * curved-UI tests share the static Canvas helper. Field writes a non-public instance field by
 * reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using CurvedUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valve.VR.InteractionSystem;
using Xunit;

public class RemainingJobTests : EngineTest
{
    [Fact]
    public void BodyReachingTheFinishLoadsTheDiplomaWithItsTime()
    {
        Transform body = null; Text diploma = null;
        // Two named scenes are registered. Loading index 0 is expected to start Training, and the
        // Diploma builder runs only after Finish loads that level, so diploma stays null until
        // then.
        Engine.AddScene("Training", () =>
        {
            Make("App").AddComponent<AppManager>();
            Make("Timer").AddComponent<RiskTimer>().clockText = Make("Clock").AddComponent<Text>();
            GameObject finish = Make("Finish", new Vector3(0, 0, 10));
            finish.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            (finish.AddComponent<Finish>().loadManager = finish.AddComponent<SteamVR_LoadLevel>()).levelName = "Diploma";
            Make("Chair", new Vector3(0, 0, 10)).AddComponent<BoxCollider>();
            GameObject b = Make("Body");
            b.tag = "PlayerBody"; b.AddComponent<BoxCollider>();
            body = b.transform;
        });
        Engine.AddScene("Diploma", () => diploma = Make("Diploma").AddComponent<DiplomaText>().GetComponent<Text>());
        SceneManager.LoadScene(0);
        // 75 s on the clock before finishing, which the diploma later shows as 01:15.
        Seconds(75);
        Assert.Null(diploma);
        body.position = new Vector3(0, 0, 10);
        // Two frames are expected to cover both the finish trigger and the level load. After that
        // the Finish object is gone and the diploma text exists.
        Frames(2);
        Assert.Null(GameObject.Find("Finish"));
        Assert.Equal("01:15", diploma.text);
    }

    [Fact]
    public void PointerBeamHoversAndClicksTargets()
    {
        VivePointer pointer = null; LineRenderer line = null; VivePointerTarget target = null;
        Engine.Build(() =>
        {
            // The pointer gets two separate gradient instances, so Assert.Same can tell which one
            // the line is showing.
            pointer = Make("RightHand").AddComponent<VivePointer>();
            (pointer.line, pointer.isRight, pointer.colorDefault, pointer.colorTarget) = (line = pointer.gameObject.AddComponent<LineRenderer>(), true, new Gradient(), new Gradient());
            GameObject t = Make("Button", new Vector3(0, 0, 5));
            t.AddComponent<BoxCollider>();
            t.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            target = t.AddComponent<VivePointerTarget>();
            // Turned 90 degrees toward +x the beam meets this wall. Turned 180 degrees toward -z
            // it meets nothing, and the line is expected to hide.
            Make("Wall", new Vector3(5, 0, 0)).AddComponent<BoxCollider>();
        });
        int enters = 0, exits = 0, clicks = 0;
        target.onPointerHoverEnter.AddListener(() => enters++);
        target.onPointerHoverExit.AddListener(() => exits++);
        target.onPointerClick.AddListener(() => clicks++);
        Frames(1);
        Assert.True(line.enabled);
        Assert.Same(pointer.colorTarget, line.colorGradient);
        // The button's unit box is centred at z = 5, so the beam ends on its near face at 4.5.
        Assert.True(line.GetPosition(1) == new Vector3(0, 0, 4.5f));
        // Button 14 on its own does not click. The click comes only after button 15 is also
        // pressed.
        Engine.SetKey(KeyCode.JoystickButton14, true);
        Frames(1);
        Assert.Equal(0, clicks);
        Engine.SetKey(KeyCode.JoystickButton15, true);
        // Three frames with both buttons held give one enter and a single click, not one click per
        // frame.
        Frames(3);
        Assert.Equal((1, 0, 1), (enters, exits, clicks));
        pointer.transform.rotation = Quaternion.Euler(0, 90, 0);
        Frames(1);
        Assert.Equal((1, 1, 1), (enters, exits, clicks));
        Assert.True(line.enabled);
        Assert.Same(pointer.colorDefault, line.colorGradient);
        pointer.transform.rotation = Quaternion.Euler(0, 180, 0);
        Frames(1);
        Assert.False(line.enabled);
    }

    [Fact]
    public void PeopleSpawnAtSpawnPlacesInTurnUpToTheMaxAndTheOldestLeaveFirst()
    {
        PS_SpawnManager manager = null;
        Engine.Build(() =>
        {
            RandomizePlaces rooms = Make("Rooms").AddComponent<RandomizePlaces>();
            rooms.places = new[] { Make("Exit", new Vector3(0, 0, 30)).transform, Make("Room", new Vector3(0, 0, -30)).transform };
            rooms.prefabs = new[] { Make("ExitProp"), Make("RoomProp") };
            // The person template stands 20 m below the scene and is handed to each place as what
            // it may spawn.
            GameObject person = Make("Person", new Vector3(0, -20, 0));
            person.AddComponent<PS_AI>();
            // At most three people, spawned at one-second intervals.
            manager = Make("Spawner").AddComponent<PS_SpawnManager>();
            (manager.spawnMaxCount, manager.spawnInterval) = (3, 1);
            foreach (float x in new[] { -20f, 0f, 20f })
            {
                // The places at x = -20 and 20 are spawn places and the one at 0 is not. Each has
                // a 1 m radius.
                PS_Place p = Make("Place", new Vector3(x, 0, 0), manager.transform).AddComponent<PS_Place>();
                (p.radius, p.isSpawnPlace, p.spawnablePeople) = (1, x != 0, new[] { person });
            }
        });
        PS_AI[] People() => manager.GetComponentsInChildren<PS_AI>();
        var seen = new List<PS_AI>();
        var at = new List<Vector3>();
        // Over 250 frames, each new person is recorded once, in order of first sighting, with the
        // position where it first appeared.
        for (int f = 0; f < 250; f++)
        {
            Frames(1);
            foreach (PS_AI p in People()) if (!seen.Contains(p)) { seen.Add(p); at.Add(p.transform.position); }
        }
        Assert.Equal(3, People().Length);
        // Rounding x to the nearest multiple of 20 maps each spawn to its place; for example, 19.4
        // / 20 rounds to 1, giving 20. The order -20, 20, -20 means spawn places are used in turn
        // and the place at 0 is never used.
        Assert.Equal(new[] { -20f, 20f, -20f }, at.ConvertAll(p => Mathf.Round(p.x / 20) * 20));
        Assert.All(at, p => Assert.True(Mathf.Abs(Mathf.Abs(p.x) - 20) <= 1 && Mathf.Abs(p.z) <= 1));
        Assert.Equal(3.5f / 1.5f, seen[0].GetComponent<Animator>().GetFloat("WalkDirection"), 3);

        // With the cap lowered to one, the loop waits up to 100 frames for the first person to be
        // removed.
        manager.spawnMaxCount = 1;
        for (int f = 0; f < 100 && People().Length == 3; f++) Frames(1);
        // A destroyed component compares equal to null, so this shows the oldest person left first
        // and the second one is still there.
        Assert.True(seen[0] == null && seen[1] != null);
        // Removals are spaced out: half a second later two remain, and after another second only
        // the newest does.
        Seconds(0.5f);
        Assert.Equal(2, People().Length);
        Seconds(1);
        Assert.Equal(new[] { seen[2] }, People());
    }

    [Fact]
    public void HeadAndEyesTurnToTheTarget()
    {
        PS_Viseme face = null; SkinnedMeshRenderer eyes = null;
        Engine.Build(() =>
        {
            face = Make("Person").AddComponent<PS_Viseme>();
            face.gameObject.AddComponent<Animator>();
            (eyes = Make("Eyes", default, face.transform).AddComponent<SkinnedMeshRenderer>()).sharedMaterial = new Material(Shader.Find("Eye"));
            // Random looking is off and target looking is on, so the head follows only
            // targetLookingPos.
            eyes.bones = new[] { face.transform };
            (face.blendRenderers, face.eyeRenderer, face.randomLooking, face.targetLooking, face.lookingHeadSmooth) = (new SkinnedMeshRenderer[0], eyes, false, true, 0.1f);
            face.targetLookingPos = Make("Target", new Vector3(5, 0, 0)).transform;
        });
        Animator head = face.GetComponent<Animator>();
        Seconds(1);
        Assert.Equal(75 / 165f, head.GetFloat("LookHorizontal"), 2);
        // Reading material gives the renderer's own instance, and its offset is compared exactly.
        Assert.True(eyes.material.mainTextureOffset == new Vector2(0.01f, 0));
        // Moving the target behind and to the left turns the head to the other side, giving a
        // negative LookHorizontal and eye offset.
        face.targetLookingPos.position = new Vector3(-1, 0, -5);
        Seconds(1);
        Assert.Equal(-154 / 165f, head.GetFloat("LookHorizontal"), 2);
        Assert.True(eyes.material.mainTextureOffset == new Vector2(-0.02f / Mathf.Sqrt(26), 0));
    }

    // A 4 x 2 canvas bent by 90 degrees, 5 m ahead, with a 1 x 1 button in its middle.
    static CurvedUIRaycaster Canvas()
    {
        // The RectTransform is requested at creation so the casts that follow succeed.
        GameObject c = new GameObject("Canvas", typeof(RectTransform));
        ((RectTransform)c.transform).sizeDelta = new Vector2(4, 2);
        c.transform.position = new Vector3(0, 0, 5);
        // A box 2 m deep and the size of the canvas gives physics rays something to hit. Its front
        // face is at z = 4.
        c.AddComponent<BoxCollider>().size = new Vector3(4, 2, 2);
        c.AddComponent<CurvedUISettings>();
        Image button = new GameObject("Button").AddComponent<Image>();
        // Passing false keeps the button's local layout, so it stays centred on the canvas instead
        // of keeping its world position.
        button.transform.SetParent(c.transform, false);
        ((RectTransform)button.transform).sizeDelta = Vector2.one;
        return c.AddComponent<CurvedUIRaycaster>();
    }

    [Fact]
    public void HandLaserShowsWhileTrackedAndPointsAndClicksOnTheCanvas()
    {
        Hand hand = null; CurvedUILaserBeam laser = null; CurvedUIRaycaster canvas = null;
        Engine.Build(() =>
        {
            canvas = Canvas();
            hand = Make("Hand").AddComponent<Hand>();
            laser = Make("Pointer", default, hand.transform).AddComponent<CurvedUILaserBeam>();
            laser.gameObject.AddComponent<CurvedUI_Raycaster>();
        });
        Frames(1);
        Assert.False(laser.enabled);
        // The engine's TrackedHands and HeldTriggers sets decide which hands count as tracked and
        // which have their trigger held.
        Engine.TrackedHands.Add(hand); Engine.HeldTriggers.Add(hand);
        Frames(1);
        Assert.True(laser.enabled && CurvedUIInputModule.CustomControllerButtonDown);
        Assert.Equal("Button", Assert.Single(canvas.GetObjectsUnderPointer()).name);
        // At about 5 m, a 15 degree turn lands roughly 1.3 m to the side, clear of the button's
        // 0.5 m half-width. With the trigger also released, nothing is under the pointer and the
        // button-down flag clears.
        hand.transform.rotation = Quaternion.Euler(0, 15, 0);
        Engine.HeldTriggers.Remove(hand);
        Frames(1);
        Assert.False(CurvedUIInputModule.CustomControllerButtonDown);
        Assert.Empty(canvas.GetObjectsUnderPointer());
        Engine.TrackedHands.Remove(hand);
        Frames(1);
        Assert.False(laser.enabled);
    }

    /// <summary>
    /// The field must be a non-public instance field of the object's exact type. Otherwise GetField
    /// returns null and the SetValue call throws.
    /// </summary>
    static void Field(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

    [Fact]
    public void GunBeamStopsAtAButtonAndThickensWhileFiring()
    {
        CUI_GunController gun = null; Transform beam = null;
        Engine.Build(() =>
        {
            CurvedUIRaycaster canvas = Canvas();
            gun = Make("Gun").AddComponent<CUI_GunController>();
            Field(gun, "ControlledCanvas", canvas.GetComponent<CurvedUISettings>());
            Field(gun, "LaserBeamTransform", beam = Make("Beam", default, gun.transform).transform);
        });
        Frames(1);
        // Aimed at the button, the beam is 4 long, the distance to the front face of the canvas
        // box.
        Assert.True(beam.localScale == new Vector3(0.2f, 0.2f, 4));
        // Turned 15 degrees off the button with the mouse held, the beam is expected to thicken to
        // 0.75 and run to its full 10000 length.
        gun.transform.rotation = Quaternion.Euler(0, 15, 0);
        Engine.SetMouseButton(0, true);
        Frames(1);
        Assert.True(beam.localScale == new Vector3(0.75f, 0.75f, 10000));
    }

    [Fact]
    public void RingFlickersWhileAccessingThenFillsWhenActive()
    {
        CurvedUISettings ring = null; Text label = null;
        Engine.Build(() =>
        {
            ring = Canvas().GetComponent<CurvedUISettings>();
            ring.gameObject.AddComponent<CUI_AnimateCurvedFillOnStart>();
            label = Make("Label", default, ring.transform).AddComponent<Text>();
        });
        // During the first second the label shows the accessing text and the fill only flickers
        // below 0.15. After the second second the label reads active and the fill is complete.
        Seconds(1);
        Assert.Equal("Accesing Mainframe...", label.text);
        Assert.InRange(ring.RingFill, 0, 0.15f);
        Seconds(1);
        Assert.Equal("Mainframe Active", label.text);
        Assert.Equal(1, ring.RingFill);
    }
}
