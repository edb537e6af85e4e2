/*
 * Drives VR interaction scripts through the Engine facade: each test builds its objects inside
 * Engine.Build so inspector fields are set before any script wakes, then runs frames with Frames
 * and checks component state. Controller input is faked by adding hands to Engine.TrackedHands and
 * Engine.HeldTriggers between frames. The two curved-canvas tests share the Canvas helper and
 * compare positions in canvas-local space to within 1e-3.
 */
using CurvedUI;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR.InteractionSystem;
using Xunit;

public class VrTests : EngineTest
{
    [Fact]
    public void HandTouchingASignTogglesItOncePerPressAndTheHandlerCounts()
    {
        Hand hand = null; Text stat = null;
        var signs = new ExitSignCollider[2];
        Texture on = new Texture2D(1, 1), off = new Texture2D(1, 1);
        Engine.Build(() =>
        {
            for (int i = 0; i < 2; i++)
            {
                GameObject s = Make("Sign", new Vector3(i * 5, 0, 0));
                s.AddComponent<BoxCollider>(); s.AddComponent<ExitSign>();
                ExitSignCollider c = signs[i] = s.AddComponent<ExitSignCollider>();
                (c.exitSignRenderer = s.AddComponent<MeshRenderer>()).materials = new[] { new Material(Shader.Find("A")), new Material(Shader.Find("B")) };
                // Only the textures are assigned here. The face slot gets a texture only when a
                // sign is toggled, which is why the untouched second sign ends with a null face.
                c.enabledTexture = on; c.disabledTexture = off;
                (c.helperArrow = Make("Arrow", default, s.transform)).SetActive(false);
            }
            GameObject h = Make("Hand", new Vector3(0, 10, 0));
            h.tag = "PlayerHand"; h.AddComponent<BoxCollider>();
            hand = h.AddComponent<Hand>();
            GameModeHandler gm = Make("GameMode").AddComponent<GameModeHandler>();
            gm.statText = stat = Make("Stat").AddComponent<Text>();
            // One object fills all four UI object fields; this test checks only statText.
            gm.baseText = gm.finishText = gm.checkBtn = gm.backToMenuBtn = Make("Buttons");
            gm.gameModeAudio = gm.gameObject.AddComponent<AudioSource>();
        });
        Texture Face(int i) => signs[i].exitSignRenderer.materials[1].mainTexture;
        // Releasing for one frame and then holding for two makes each call a fresh press. The test
        // expects exactly one toggle per call, even though the trigger stays down for two frames.
        void Press() { Engine.HeldTriggers.Remove(hand); Frames(1); Engine.HeldTriggers.Add(hand); Frames(2); }
        Engine.TrackedHands.Add(hand);
        // One frame after the build lets the scripts wake before the hand is moved onto a sign.
        Frames(1);
        // x = 0.3 lies inside the first sign's box at the origin, since a default BoxCollider
        // spans ±0.5; the second sign sits at x = 5.
        hand.transform.position = new Vector3(0.3f, 0, 0);
        Press(); // held for two frames: toggles once
        Assert.Same(off, Face(0));
        Assert.True(signs[0].isMatch);
        GameModeHandler.Instance.UpdateTextOnUI();
        // The counter shows matched signs over all signs as two-digit numbers: one of two after
        // the first toggle.
        Assert.Equal("Match signs: 01 / 02", stat.text);

        Press();
        Assert.Same(on, Face(0));
        Assert.False(signs[0].isMatch);
        GameModeHandler.Instance.UpdateTextOnUI();
        Assert.Equal("Match signs: 00 / 02", stat.text);

        // With the hand back at y = 10, presses must change nothing. The second sign was never
        // touched, so its face slot still has no texture.
        hand.transform.position = new Vector3(0, 10, 0); // left the sign
        Press();
        Assert.Same(on, Face(0));
        Assert.Null(Face(1));
    }

    /// <summary>
    /// Three cases: loud and tracked, silent and tracked, and loud but untracked. Only the first is
    /// expected to pulse.
    /// </summary>
    [Theory]
    [InlineData(0.9f, true)]
    [InlineData(0f, true)]
    [InlineData(0.9f, false)]
    public void LoudLowSoundPulsesTrackedControllers(float amplitude, bool tracked)
    {
        Hand hand = null; ViveHapticBySound haptic = null;
        Engine.Build(() => (haptic = Make("Speaker").AddComponent<ViveHapticBySound>()).viveHands = new[] { hand = Make("Hand").AddComponent<Hand>() });
        if (tracked) Engine.TrackedHands.Add(hand);
        // One second of mono audio at 44100 samples per second.
        var clip = AudioClip.Create("rumble", 44100, 1, 44100, false);
        var d = new float[44100];
        // Integer division flips the sign every 735 samples, so one cycle is 1470 samples and
        // 44100 / 1470 = 30 cycles per second. Amplitude 0 yields silence.
        for (int i = 0; i < d.Length; i++) d[i] = i / 735 % 2 == 0 ? amplitude : -amplitude; // 30 Hz square wave
        clip.SetData(d, 0);
        // The test adds no AudioSource, so it relies on the speaker's object already carrying one.
        var source = haptic.GetComponent<AudioSource>();
        source.clip = clip; source.Play();
        // Ten frames of 0.02 s give 0.2 s of playback.
        Frames(10);
        bool pulses = amplitude > 0 && tracked;
        if (pulses) Assert.Equal(Valve.VR.EVRButtonId.k_EButton_Axis0, Engine.LastHapticButton);
        // When no pulse is expected the range collapses to 0..0, so any recorded pulse fails the
        // case.
        Assert.InRange(Engine.LastHapticPulse, pulses ? 800 : 0, pulses ? 2000 : 0);
    }

    /// <summary>
    /// Builds a 4 by 2 canvas turned by yaw about up. It gets a 4 x 2 x 2 box collider for ray
    /// hits, a raycaster and curve settings; the orientation test below reads Angle as the arc, in
    /// degrees, spanned by the 4-unit width.
    /// </summary>
    static CurvedUISettings Canvas(Vector3 position, float yaw, int angle)
    {
        GameObject go = new GameObject("Canvas", typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = new Vector2(4, 2);
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(0, yaw, 0);
        go.AddComponent<BoxCollider>().size = new Vector3(4, 2, 2);
        go.AddComponent<CurvedUIRaycaster>();
        var s = go.AddComponent<CurvedUISettings>();
        s.Angle = angle;
        return s;
    }

    [Fact]
    public void DragMovesAnElementOntoTheCanvasUnderTheRay()
    {
        CurvedUISettings a = null, b = null; CUI_DragBetweenCanvases drag = null; Camera cam = null;
        Engine.Build(() =>
        {
            (cam = Make("Camera").AddComponent<Camera>()).tag = "MainCamera";
            // The camera stays at the origin facing +z, so both canvases lie 6 units ahead, turned
            // -10 and 10 degrees and curved 90 and 60 degrees.
            a = Canvas(new Vector3(-2.5f, 0, 6), -10, 90);
            b = Canvas(new Vector3(2.5f, 0, 6), 10, 60);
            GameObject item = new GameObject("Item", typeof(RectTransform));
            item.transform.SetParent(a.transform, false);
            ((RectTransform)item.transform).sizeDelta = new Vector2(0.5f, 0.5f);
            item.transform.localPosition = new Vector3(1, 0.5f, 0);
            item.AddComponent<Image>(); item.AddComponent<CurvedUIVertexEffect>();
            drag = item.AddComponent<CUI_DragBetweenCanvases>();
        });
        CurvedUIInputModule.ControlMethod = CurvedUIInputModule.CUIControlMethod.MOUSE;
        Frames(1);
        Engine.MousePosition = cam.WorldToScreenPoint(a.CanvasToCurvedCanvas(new Vector3(0.8f, 0.4f, 0)));
        // Grabbing at flat point (0.8, 0.4) while the item sits at (1, 0.5) leaves a grab offset
        // of (0.2, 0.1).
        drag.OnBeginDrag(null);
        // The pointer now lies over flat point (-1, -0.3) on the second canvas.
        Engine.MousePosition = cam.WorldToScreenPoint(b.CanvasToCurvedCanvas(new Vector3(-1, -0.3f, 0)));
        drag.OnDrag(null);
        Assert.Same(b.transform, drag.transform.parent);
        // Reparenting must also make the vertex effect find the second canvas's settings.
        Assert.Same(b, drag.GetComponent<CurvedUIVertexEffect>().FindParentSettings());
        // The grab offset is kept on the new canvas: (-1, -0.3) + (0.2, 0.1) = (-0.8, -0.2).
        Assert.True(Vector3.Distance(new Vector3(-0.8f, -0.2f, 0), drag.transform.localPosition) < 1e-3f);
        // Pointing the custom ray through the same screen point lets each raycaster be queried
        // directly. Only the second canvas may report the item.
        CurvedUIInputModule.CustomControllerRay = cam.ScreenPointToRay(Engine.MousePosition);
        Assert.Contains(drag.gameObject, b.GetComponent<CurvedUIRaycaster>().GetObjectsUnderPointer());
        Assert.Empty(a.GetComponent<CurvedUIRaycaster>().GetObjectsUnderPointer());
    }

    [Fact]
    public void OrientOnCurvedSpaceSitsOnTheCylinderFacingOut()
    {
        CurvedUISettings canvas = null; Transform anchor = null, item = null;
        Engine.Build(() =>
        {
            canvas = Canvas(new Vector3(1, 1, 4), 30, 120);
            (anchor = new GameObject("Anchor", typeof(RectTransform)).transform).SetParent(canvas.transform, false);
            item = Make("Item", default, anchor).AddComponent<CUI_OrientOnCurvedSpace>().transform;
        });
        // A 4-unit width bent through 120 degrees (2.094 rad) gives radius r = 4 / 2.094 ≈ 1.910.
        float r = 4 / (120 * Mathf.Deg2Rad);
        foreach (Vector2 p in new[] { new Vector2(1, 0.3f), new Vector2(-1.5f, -0.6f) })
        {
            anchor.localPosition = p;
            Frames(1);
            // on the cylinder about local up (axis at z = -r), arc length = flat x, facing away from the axis
            Vector3 expect = new Vector3(r * Mathf.Sin(p.x / r), p.y, r * Mathf.Cos(p.x / r) - r);
            // For p.x = 1 the arc angle is 1 / 1.910 ≈ 0.524 rad (30 degrees), so the expected
            // point is (0.955, 0.3, -0.256) in canvas space.
            Assert.True(Vector3.Distance(expect, canvas.transform.InverseTransformPoint(item.position)) < 1e-3f);
            Vector3 f = canvas.transform.InverseTransformDirection(item.forward);
            // Forward is the unit radial direction from the axis at z = -r; for p.x = 1 it is
            // (0.5, 0, 0.866).
            Assert.True(Vector3.Distance(new Vector3(expect.x, 0, expect.z + r) / r, f) < 1e-3f);
        }
    }
}
