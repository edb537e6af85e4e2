/*
 * Checks lighting, fire, smoke and heartbeat effects. Each test builds its object set, calls the
 * public simulate, start or terminate methods, and reads material colours, light intensity, video,
 * audio and particle settings as simulated time passes. Emissive creates a fresh Standard material
 * with only its emission colour set, so a test can compare that colour before and after. The power
 * test reads the lamp's emission both through the renderer's shared material and from the lamp
 * material object it created.
 */
using UnityEngine;
using UnityEngine.Video;
using Xunit;

public class RenderingAudioTests : EngineTest
{
    static Material Emissive(Color c) { Material m = new Material(Shader.Find("Standard")); m.SetColor("_EmissionColor", c); return m; }

    [Fact]
    public void PowerCutAndReturn()
    {
        // The authored colour the lamp must return to after power comes back and after the handler
        // is destroyed.
        Color authored = new Color(1f, 0.9f, 0.7f);
        Material lamp = Emissive(authored), panic = Emissive(Color.black);
        LightHandler lights = null;
        MeshRenderer lampRenderer = null;
        Light beam = null;
        VideoPlayer tv = null;
        Engine.Build(() =>
        {
            lampRenderer = Make("Lamp").AddComponent<MeshRenderer>();
            lampRenderer.sharedMaterial = lamp;
            beam = Make("Beam").AddComponent<Light>();
            // The beam starts dark so the warning check can see it rise to 1.
            beam.intensity = 0;
            tv = Make("TV").AddComponent<VideoPlayer>();
            // A 64 x 64 target gives the player something to draw into. Only isPlaying is checked.
            tv.targetTexture = new RenderTexture(64, 64, 0, RenderTextureFormat.ARGB32);
            // The video is started before the handler exists, so power off has a playing video to
            // stop and power on has one to resume.
            tv.Play();
            lights = Make("Lights").AddComponent<LightHandler>();
            lights.lightEmissions = new[] { lamp };
            lights.lightEmissiveObjects = new Renderer[] { lampRenderer };
            lights.panicLigthEmission = new[] { panic };
            lights.reflections = new[] { Make("Probe", new Vector3(1, 0, 0)).AddComponent<ReflectionProbe>() };
            lights.beamLights = new[] { beam };
            lights.videoTVs = tv;
        });
        // Two frames let LightHandler start before the simulate calls.
        Frames(2);

        lights.SimulatePowerOff();
        Seconds(2);
        Assert.Equal(Color.black, lampRenderer.sharedMaterial.GetColor("_EmissionColor"));
        Assert.False(tv.isPlaying);

        lights.SimulatePowerOn();
        Seconds(2);
        Assert.Equal(authored, lamp.GetColor("_EmissionColor"));
        Assert.True(tv.isPlaying);

        lights.SimulateWarningOn();
        // Warning on sets the panic material to white at double strength and the beam to full.
        // Warning off returns them to black and 0, with no frames stepped between.
        Assert.Equal(Color.white * 2, panic.GetColor("_EmissionColor"));
        Assert.Equal(1f, beam.intensity);
        lights.SimulateWarningOff();
        Assert.Equal(Color.black, panic.GetColor("_EmissionColor"));
        Assert.Equal(0f, beam.intensity);

        // Power off again, then leaving the scene puts the shared material back as authored.
        lights.SimulatePowerOff();
        // The power stays off while the handler object is destroyed. One frame later the shared
        // lamp material is expected to carry its authored colour again.
        Object.Destroy(lights.gameObject);
        Frames(1);
        Assert.Equal(authored, lamp.GetColor("_EmissionColor"));
    }

    [Fact]
    public void FireSoundFadesInAndOut()
    {
        Risk_Fire fire = null;
        AudioSource sound = null;
        ParticleSystem flames = null;
        Engine.Build(() =>
        {
            GameObject go = Make("Fire");
            sound = go.AddComponent<AudioSource>();
            // A 20 s mono clip at 8000 Hz, long enough to keep playing through every fade check.
            sound.clip = AudioClip.Create("fire", 8000 * 20, 1, 8000, false);
            flames = Make("Flames", default, go.transform).AddComponent<ParticleSystem>();
            fire = go.AddComponent<Risk_Fire>();
            fire.particlesFire = new[] { flames };
            fire.soundSource = sound;
            // A fade speed of 0.5 gives roughly half volume after 1 s, and full volume by 2.5 s
            // with the value held at 1.
            fire.soundFadeSpeed = 0.5f;
            fire.fireCollider = go.AddComponent<BoxCollider>();
        });
        Frames(1);
        Assert.Equal(0f, sound.volume);

        fire.StartRisk();
        Assert.True(flames.isPlaying);
        Assert.True(fire.fireCollider.enabled);
        Seconds(1);
        Assert.True(sound.isPlaying);
        Assert.InRange(sound.volume, 0.45f, 0.55f);
        Seconds(1.5f);
        Assert.Equal(1f, sound.volume);

        // Terminating stops emission and disables the collider at once. The sound fades at the
        // same rate, is about half after 1 s, and only stops once it reaches 0.
        fire.TerminateRisk();
        Assert.False(flames.isEmitting);
        Assert.False(fire.fireCollider.enabled);
        Seconds(1);
        Assert.InRange(sound.volume, 0.45f, 0.55f);
        Assert.True(sound.isPlaying);
        Seconds(1.5f);
        Assert.Equal(0f, sound.volume);
        Assert.False(sound.isPlaying);
    }

    [Fact]
    public void SmokeThickens()
    {
        Risk_Smoke smoke = null;
        ParticleSystem room = null, corridor = null;
        Transform corridorParent = null;
        // The room smoke's authored rate of 40 and this colour are the values StartRisk ramps up
        // to from zero.
        Color full = new Color(0.5f, 0.5f, 0.5f, 0.8f);
        Engine.Build(() =>
        {
            room = Make("RoomSmoke").AddComponent<ParticleSystem>();
            var e = room.emission; e.rateOverTime = 40;
            var m = room.main; m.startColor = full;
            corridorParent = Make("CorridorSmoke").transform;
            corridor = Make("Smoke", default, corridorParent).AddComponent<ParticleSystem>();
            var ce = corridor.emission; ce.rateOverTime = 30;
            smoke = Make("Smoke").AddComponent<Risk_Smoke>();
            smoke.particleSmoke = room;
            smoke.particleCorridorSmoke = corridor;
            smoke.parentCorridorSmoke = corridorParent;
            // At 0.5 per second, half a second in is a quarter of the way: a rate of about 10 of
            // 40 and alpha about 0.2 of 0.8.
            smoke.increaseSpeedSmoke = 0.5f;
            smoke.increaseSpeedCorridorSmoke = 1f;
        });
        Frames(1);

        smoke.StartRisk();
        Assert.True(room.isPlaying);
        Seconds(0.5f);
        float rate = room.emission.rateOverTime.constant, alpha = room.main.startColor.color.a;
        Assert.InRange(rate, 8f, 12f);
        Assert.InRange(alpha, 0.16f, 0.24f);
        Seconds(0.5f);
        Assert.True(room.emission.rateOverTime.constant > rate && room.main.startColor.color.a > alpha);
        // The corridor smoke has not started one second in. It begins only after the room smoke is
        // full.
        Assert.False(corridor.isPlaying);
        Seconds(1.1f);
        // By 2.1 s the room smoke has reached exactly its authored rate and colour.
        Assert.Equal(40f, room.emission.rateOverTime.constant);
        Assert.Equal(full, room.main.startColor.color);

        Assert.True(corridor.isPlaying);
        // At 1 per second the corridor reaches its authored 30 within 1.1 s, and its parent's y
        // scale reaches 1.
        Seconds(1.1f);
        Assert.Equal(30f, corridor.emission.rateOverTime.constant);
        Assert.Equal(1f, corridorParent.localScale.y);

        smoke.TerminateRisk();
        Assert.False(room.isEmitting || corridor.isEmitting);
    }

    [Fact]
    public void HeartbeatRisesNearTheMainRisk()
    {
        RiskHandler risks = null;
        Transform player = null;
        AudioSource beat = null;
        Engine.Build(() =>
        {
            Risk_Evacuation evacuation = Make("Evacuation").AddComponent<Risk_Evacuation>();
            // The risk spot is at (5, 0, 0), and the player starts 30 m from it along z.
            evacuation.riskPositionForUser = Make("RiskSpot", new Vector3(5, 0, 0)).transform;
            evacuation.riskPriority = 1;
            risks = Make("Risks").AddComponent<RiskHandler>();
            risks.riskGroups = new[] { new RiskHandler.RiskGroup { name = "Evacuation", risk = evacuation } };
            player = Make("Player", new Vector3(5, 0, 30)).transform;
            HeartBeatSensor sensor = Make("Heart").AddComponent<HeartBeatSensor>();
            sensor.playerPosition = player;
            sensor.heartBeatSource = beat = sensor.gameObject.AddComponent<AudioSource>();
        });
        Frames(1);
        // With no risk running, the heartbeat is silent and at normal pitch.
        Assert.Equal(0f, beat.volume);
        Assert.Equal(1f, beat.pitch);

        // Once the risk starts, each single frame reflects the player's current distance to the
        // risk spot: 30 m, then 10 m, then 0 m.
        risks.StartSelectedRisk("Evacuation");
        Frames(1);
        Assert.Equal(0.25f, beat.volume, 3);
        Assert.Equal(1f, beat.pitch, 3);

        player.position = new Vector3(5, 0, 10);
        Frames(1);
        Assert.Equal(0.75f, beat.volume, 3);
        Assert.Equal(1.35f, beat.pitch, 3);

        player.position = new Vector3(5, 0, 0);
        Frames(1);
        Assert.Equal(1f, beat.volume, 3);
        Assert.Equal(1.7f, beat.pitch, 3);

        risks.TerminateSelectedRisk("Evacuation");
        Frames(1);
        Assert.Equal(0f, beat.volume);
        Assert.Equal(1f, beat.pitch);
    }
}
