// Stand-in for Unity's animation: Animator keeps its parameters, AnimationCurve evaluates its keys linearly; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [System.Serializable]
    public class AnimationCurve
    {
        Keyframe[] k;
        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { k = (Keyframe[])keys.Clone(); System.Array.Sort(k, (a, b) => a.time.CompareTo(b.time)); }

        public float Evaluate(float time)
        {
            if (k.Length == 0) return 0;
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
                if (time <= k[i].time) return Mathf.Lerp(k[i - 1].value, k[i].value, (time - k[i - 1].time) / (k[i].time - k[i - 1].time));
            return k[k.Length - 1].value;
        }
    }

    public class Animator : Behaviour
    {
        // Lists, not a dictionary, so an instantiated copy gets its own parameters; triggers read as bools.
        List<string> names = new List<string>();
        List<float> values = new List<float>();

        /// <summary>
        /// Setting an undeclared name adds it here, whereas Unity's Animator warns that the
        /// parameter does not exist and stores nothing.
        /// </summary>
        void Set(string n, float v)
        {
            int i = names.IndexOf(n);
            if (i < 0) { names.Add(n); values.Add(v); }
            else values[i] = v;
        }
        float Get(string n) { int i = names.IndexOf(n); return i < 0 ? 0 : values[i]; }
        public void SetBool(string name, bool value) { Set(name, value ? 1 : 0); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public float GetFloat(string name) { return Get(name); }
        public void SetTrigger(string name) { Set(name, 1); }
    }
}
