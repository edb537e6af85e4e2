// Host-only members of the stand-in engine: the frame loop, the build list of scenes, the input and controller state, the scene's baked navmesh, a reset between tests.
using System.Collections.Generic;
using System.Linq;
using Valve.VR.InteractionSystem;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<KeyValuePair<string, System.Action>> scenes = new List<KeyValuePair<string, System.Action>>();
        internal static readonly HashSet<object> held = new HashSet<object>();
        static readonly HashSet<object> heldLastFrame = new HashSet<object>();

        public static Vector3 MousePosition;
        public static bool QuitRequested;
        public static Vector3[] NavMeshVertices;
        public static int[] NavMeshIndices;

        // Headset controllers: a hand's controller is tracked while it is in TrackedHands; its trigger is held while in HeldTriggers.
        public static readonly HashSet<Hand> TrackedHands = new HashSet<Hand>();
        public static readonly HashSet<Hand> HeldTriggers = new HashSet<Hand>();
        public static ushort LastHapticPulse;
        public static Valve.VR.EVRButtonId LastHapticButton;
        static readonly HashSet<Hand> triggersLastFrame = new HashSet<Hand>();
        internal static bool TriggerDown(Hand hand) { return HeldTriggers.Contains(hand) && !triggersLastFrame.Contains(hand); }

        // The build list: scene i is built by the i-th action, as its scene file would be loaded.
        public static void AddScene(string name, System.Action build) { scenes.Add(new KeyValuePair<string, System.Action>(name, build)); }

        // Builds objects as a scene load does: no script wakes until the whole action has run.
        public static void Build(System.Action build) { Runtime.Build(build); }

        public static void SetButton(string name, bool down) { Set(name, down); }
        public static void SetKey(KeyCode key, bool down) { Set(key, down); }
        public static void SetMouseButton(int button, bool down) { Set(button, down); }
        static void Set(object input, bool down) { if (down) held.Add(input); else held.Remove(input); }
        internal static bool Down(object input) { return held.Contains(input) && !heldLastFrame.Contains(input); }

        internal static void SendMessage(GameObject go, string method, object arg)
        {
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToList()) Runtime.SendMessage(script, method, arg);
        }

        internal static IEnumerable<T> AllLive<T>() where T : Component
        {
            return Runtime.objects.ToList().SelectMany(g => g.components.OfType<T>()).Where(c => !c.destroyed).ToList();
        }

        public static void Step(float deltaTime)
        {
            SceneManagement.SceneManager.RunPendingLoad();
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            Time.frameCount++;
            while (Runtime.toStart.Count > 0)
            {
                MonoBehaviour script = Runtime.toStart[0];
                Runtime.toStart.RemoveAt(0);
                if (script.started || !script.isActiveAndEnabled) continue;
                script.started = true;
                if (Runtime.SendMessage(script, "Start") is System.Collections.IEnumerator routine) script.StartCoroutine(routine);
            }
            // FixedUpdate runs exactly once per Step and sees Time.deltaTime as the step's
            // deltaTime. Unity runs FixedUpdate zero or more times per frame on its fixed
            // timestep.
            Broadcast("FixedUpdate");
            Physics.EngineStep(deltaTime);
            Broadcast("Update");
            AI.NavMeshAgent.EngineStep(deltaTime);
            AudioSource.EngineStep(deltaTime);
            Runtime.RunRoutines(0);
            Runtime.RunRoutines(1);
            Runtime.RunRoutines(2);
            Runtime.RunDestroys();
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
            triggersLastFrame.Clear();
            triggersLastFrame.UnionWith(HeldTriggers);
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour script in Runtime.Scripts())
                if (script.started && script.isActiveAndEnabled) Runtime.SendMessage(script, message);
        }

        public static void Reset()
        {
            foreach (GameObject g in Runtime.objects.ToList()) Runtime.DestroyNow(g, false);
            Runtime.objects.Clear();
            Runtime.routines.Clear();
            Runtime.toStart.Clear();
            Runtime.pendingWake.Clear();
            Runtime.toDestroy.Clear();
            SceneManagement.SceneManager.Reset();
            scenes.Clear();
            held.Clear();
            heldLastFrame.Clear();
            TrackedHands.Clear();
            HeldTriggers.Clear();
            triggersLastFrame.Clear();
            LastHapticPulse = 0;
            LastHapticButton = 0;
            CurvedUI.CurvedUIInputModule.ControlMethod = 0;
            CurvedUI.CurvedUIInputModule.CustomControllerRay = default;
            CurvedUI.CurvedUIInputModule.CustomControllerButtonDown = false;
            AudioListener.volume = 1;
            ReflectionProbe.lastId = 0;
            Random.InitState(0);
            MousePosition = Vector3.zero;
            QuitRequested = false;
            NavMeshVertices = null;
            NavMeshIndices = null;
            Time.time = Time.deltaTime = Time.timeSinceLevelLoad = 0;
            Time.frameCount = 0;
            Physics.EngineReset();
        }
    }
}
