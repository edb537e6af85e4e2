// Stand-in for Unity's player loop: script messages, coroutines, scenes, the serializer's defaults and copies, Time, Input, Debug, Application, Screen, Gizmos, UnityEvent.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using Type = System.Type;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        internal static readonly List<Component> pendingWake = new List<Component>();
        internal static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        internal static int building;
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.tf.children.ToList())
                foreach (GameObject d in Subtree(c.go)) yield return d;
        }

        internal static IEnumerable<MonoBehaviour> Scripts() { return objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList(); }

        static MethodInfo Method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type b = t; m == null && b != null && b != typeof(Object); b = b.BaseType)
                m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(t, name)] = m;
        }

        internal static object SendMessage(object target, string name, object arg = null)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        internal static void Wake(MonoBehaviour script)
        {
            if (building > 0) { pendingWake.Add(script); return; }
            if (!script.go.activeInHierarchy || script.destroyed) return;
            if (!script.awoken) { script.awoken = true; SendMessage(script, "Awake"); }
            UpdateEnabled(script);
        }

        internal static void Wake(List<GameObject> gos)
        {
            foreach (GameObject g in gos)
                foreach (MonoBehaviour s in g.components.OfType<MonoBehaviour>().ToList()) Wake(s);
        }

        internal static void Sleep(List<GameObject> gos)
        {
            foreach (GameObject g in gos)
                foreach (MonoBehaviour s in g.components.OfType<MonoBehaviour>().ToList())
                {
                    UpdateEnabled(s);
                    StopCoroutines(s, null);
                }
        }

        internal static void UpdateEnabled(MonoBehaviour s)
        {
            bool on = s.isActiveAndEnabled && s.awoken;
            if (on == s.enableNotified) return;
            s.enableNotified = on;
            if (on && !s.started) toStart.Add(s);
            SendMessage(s, on ? "OnEnable" : "OnDisable");
        }

        internal static void Build(System.Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building > 0) return;
            List<Component> wake = pendingWake.ToList();
            pendingWake.Clear();
            foreach (MonoBehaviour s in wake) Wake(s);
        }

        internal static void MakeRectTransform(GameObject g)
        {
            Transform old = g.tf;
            RectTransform rt = new RectTransform { go = g };
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            foreach (Transform c in old.children.ToList()) c.SetParent(rt, false);
            if (!(old.parent is null)) { int i = old.parent.children.IndexOf(old); rt.parentTf = old.parent; old.parent.children[i] = rt; }
            g.components[g.components.IndexOf(old)] = rt;
            g.tf = rt;
        }

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in routines.Where(c => c.owner == (object)owner && (routine == null || c.routine == routine))) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (c.done || !c.routine.MoveNext()) { End(c); return; }
            }
            catch (System.Exception e) { Debug.LogException(e); End(c); return; }
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        // A routine that ends resumes the routines that yielded it at once.
        static void End(Coroutine c)
        {
            c.done = true;
            foreach (Coroutine w in routines.Where(w => w.wait == c && !w.done).ToList()) Advance(w);
        }

        internal static void RunRoutines(int phase)
        {
            foreach (Coroutine c in routines.ToList())
            {
                if (c.done || (object)c.owner == null || c.owner.destroyed) { c.done = true; continue; }
                object w = c.wait;
                bool ready = phase == 2 ? w is WaitForEndOfFrame
                    : phase == 0 ? !(w is YieldInstruction) && c.frame < Time.frameCount
                    : w is WaitForSeconds ? c.frame < Time.frameCount && Time.time >= c.until - 1e-5f
                    : w is Coroutine sub ? sub.done
                    : w is AsyncOperation op && op.isDone;
                if (ready) Advance(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // Destruction
        internal static void ScheduleDestroy(Object obj, float time) { toDestroy.Add(new KeyValuePair<Object, float>(obj, time)); }

        internal static void RunDestroys()
        {
            foreach (var d in toDestroy.Where(d => d.Value <= Time.time).ToList())
            {
                toDestroy.Remove(d);
                if (d.Key) DestroyNow(d.Key, true);
            }
        }

        internal static void DestroyNow(Object obj, bool messages)
        {
            if (obj is GameObject g)
            {
                List<GameObject> gos = Subtree(g).ToList();
                if (messages) Sleep(gos.Where(x => x.activeInHierarchy).ToList());
                foreach (GameObject x in gos)
                {
                    foreach (Component c in x.components.ToList()) DestroyNow(c, messages);
                    x.destroyed = true;
                    objects.Remove(x);
                }
                g.tf.parentTf?.children.Remove(g.tf);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour s && messages)
                {
                    s.destroyed = true;
                    if (s.enableNotified) { s.enableNotified = false; SendMessage(s, "OnDisable"); }
                    StopCoroutines(s, null);
                    if (s.awoken) SendMessage(s, "OnDestroy");
                }
                c.destroyed = true;
                if (!(c is Transform)) c.go.components.Remove(c);
            }
            else
            {
                if (messages && obj is ScriptableObject) SendMessage(obj, "OnDestroy");
                obj.destroyed = true;
            }
        }

        // Instantiate: copies a GameObject with its children and components; references inside the copy point at the copies.
        // Unless given a pose, the copy takes the original's world pose, as its local pose under a parent unless in world space.
        internal static Object Clone(Object original, Transform parent, bool worldStays, bool place, Vector3 pos, Quaternion rot)
        {
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src is null)
            {
                Object o = original.CloneMembers();
                Serializer.CopyFields(original, o, new Dictionary<object, object>(), o is ScriptableObject);
                o.name = original.name + "(Clone)";
                return o;
            }
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = null;
            Build(() =>
            {
                copy = CopyTree(src, map);
                copy.name = src.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform))
                        Serializer.CopyFields(c, pair.Value, map, c is MonoBehaviour && !c.GetType().Assembly.Equals(typeof(Runtime).Assembly));
                if (!place) { pos = src.tf.position; rot = src.tf.rotation; }
                copy.tf.position = pos;
                copy.tf.rotation = rot;
                if (!(parent is null)) copy.tf.SetParent(parent, worldStays || place);
                foreach (var pair in map) if (pair.Value is MonoBehaviour s) pendingWake.Add(s);
            });
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeFlag = src.activeFlag };
            if (src.tf is RectTransform srt) { MakeRectTransform(g); ((RectTransform)g.tf).sizeDelta = srt.sizeDelta; }
            g.tf.localPosition = src.tf.localPosition;
            g.tf.localRotation = src.tf.localRotation;
            g.tf.localScale = src.tf.localScale;
            map[src] = g;
            map[src.tf] = g.tf;
            foreach (Component c in src.components.Where(c => !(c is Transform)))
            {
                Component n = (Component)System.Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                if (n is Behaviour b) b.enabled = ((Behaviour)c).enabled;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.tf.children) CopyTree(child.go, map).tf.SetParent(g.tf, false);
            return g;
        }
    }

    internal static class Serializer
    {
        static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(System.NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                && !typeof(System.Delegate).IsAssignableFrom(f.FieldType);
        }

        static IEnumerable<FieldInfo> Fields(Type t, bool serializedOnly)
        {
            for (Type b = t; b != null && b != typeof(object) && b != typeof(Object) && b != typeof(Component) && b != typeof(Behaviour) && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!serializedOnly || Serialized(f)) yield return f;
        }

        static bool Plain(Type t) { return t.IsDefined(typeof(System.SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t); }

        // A null string becomes "", a null array or List an empty one, a null [Serializable] class a new one.
        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(target.GetType(), true))
            {
                Type t = f.FieldType;
                object v = f.GetValue(target);
                if (t == typeof(string) && v == null) f.SetValue(target, "");
                else if (t.IsArray && v == null) f.SetValue(target, System.Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && v == null) f.SetValue(target, System.Activator.CreateInstance(t));
                else if (Plain(t) && !t.IsAbstract && (v == null || t.IsValueType))
                {
                    object n = v ?? System.Activator.CreateInstance(t, true);
                    FillDefaults(n, depth + 1);
                    f.SetValue(target, n);
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map, bool serializedOnly)
        {
            foreach (FieldInfo f in Fields(from.GetType(), serializedOnly)) f.SetValue(to, Copy(f.GetValue(from), map, 0));
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || depth > 10) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (v is System.Array a)
            {
                System.Array n = System.Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)System.Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(Copy(e, map, depth + 1));
                return n;
            }
            if (Plain(t) || v is Events.UnityEventBase)
            {
                object n = System.Activator.CreateInstance(t, true);
                foreach (FieldInfo f in Fields(t, false)) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only isDone exists here; Unity's AsyncOperation also has progress, priority,
        /// allowSceneActivation and a completed event.
        /// </summary>
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Only three keys are defined here, unlike Unity's full KeyCode enum.
    /// </summary>
    public enum KeyCode { F5 = 286, JoystickButton14 = 364, JoystickButton15 = 365 }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Engine.MousePosition; } }
        /// <summary>
        /// No name is rejected here; an unknown button reads as not held. Unity throws an
        /// ArgumentException for a button not set up in its Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) { return Engine.held.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return Engine.Down(buttonName); }
        public static bool GetKeyDown(KeyCode key) { return Engine.Down(key); }
        public static bool GetMouseButton(int button) { return Engine.held.Contains(button); }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages are written to standard output, with a prefix for warnings, errors and
        /// exceptions, rather than to Unity's console and log.
        /// </summary>
        public static void Log(object message) { System.Console.WriteLine(message); }
        public static void LogWarning(object message) { System.Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { System.Console.WriteLine("Error: " + message); }
        public static void LogException(System.Exception exception) { System.Console.WriteLine("Exception: " + exception); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static void Quit() { Engine.QuitRequested = true; }
        /// <summary>
        /// Only logs the address; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static NetworkReachability internetReachability
        {
            // Reports a local-network connection whenever any non-loopback interface is up, and
            // never ReachableViaCarrierDataNetwork, which Unity can report on mobile devices.
            get
            {
                return System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up
                    && n.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                    ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 unless the host changes them; Unity reports the real window or
        /// display size.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public static class Gizmos
    {
        /// <summary>
        /// Both bodies are empty, so nothing is drawn; Unity draws these in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Carries no data here, unlike Unity's Scene with its name and build index, so sceneLoaded
    /// listeners cannot tell which scene loaded.
    /// </summary>
    public struct Scene { }
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static AsyncOperation pending;
        internal static int pendingIndex;

        public static void LoadScene(int sceneBuildIndex) { pendingIndex = sceneBuildIndex; pending = new AsyncOperation(); }
        public static void LoadScene(string sceneName) { LoadScene(Engine.scenes.FindIndex(s => s.Key == sceneName)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { LoadScene(sceneBuildIndex); return pending; }

        internal static void RunPendingLoad()
        {
            if (pending == null) return;
            int index = pendingIndex;
            AsyncOperation op = pending;
            pending = null;
            if (index < 0 || index >= Engine.scenes.Count) { Debug.LogError("Scene couldn't be loaded: it is not in the build list"); return; }
            foreach (GameObject g in Runtime.objects.Where(g => g.tf.parent is null && !g.keep).ToList()) Runtime.DestroyNow(g, true);
            Time.timeSinceLevelLoad = 0;
            Engine.NavMeshVertices = null;
            Engine.NavMeshIndices = null;
            Debug.Log("Loaded scene " + index + ": " + Engine.scenes[index].Key);
            Runtime.Build(Engine.scenes[index].Value);
            op.isDone = true;
            sceneLoaded?.Invoke(new Scene(), LoadSceneMode.Single);
        }

        internal static void Reset() { sceneLoaded = null; pending = null; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [System.Serializable]
    public abstract class UnityEventBase
    {
        internal List<System.Delegate> listeners = new List<System.Delegate>();
        public void RemoveAllListeners() { listeners.Clear(); }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        /// <summary>
        /// Only listeners added in code are called; this stub has no persistent listeners, which
        /// Unity also invokes.
        /// </summary>
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg0); }
    }
}
