// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener): clips hold samples, sources keep play positions that Engine.Step advances; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FFTWindow { Rectangular }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public class AudioClip : Object
    {
        internal float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }
        public bool SetData(float[] d, int offsetSamples)
        {
            for (int i = 0; i < d.Length && data.Length > 0; i++) data[(offsetSamples * channels + i) % data.Length] = d[i];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        struct Voice { public AudioClip clip; public float time; public bool main; }
        List<Voice> voices = new List<Voice>();
        // A disabled source or inactive object stops, one-shots included.
        List<Voice> live { get { if (!isActiveAndEnabled) voices.Clear(); return voices; } }
        float vol = 1, pit = 1;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public float pitch { get { return pit; } set { pit = Mathf.Clamp(value, -3, 3); } }
        public bool isPlaying { get { return live.Count > 0; } }

        void Start(AudioClip c, bool main)
        {
            if (!isActiveAndEnabled) Debug.LogWarning("Can not play a disabled audio source");
            else if (c != null && c.length > 0) voices.Add(new Voice { clip = c, main = main });
        }
        public void Play()
        {
            live.RemoveAll(v => v.main);
            Start(clip, true);
        }
        /// <summary>
        /// A null clip is skipped silently here, whereas Unity logs an error.
        /// </summary>
        public void PlayOneShot(AudioClip c) { Start(c, false); }
        public void Stop() { voices.Clear(); }

        // Magnitude spectrum of the last 2n samples played (all voices summed): plain DFT, rectangular window, scaled by 1/(2n).
        public void GetSpectrumData(float[] spectrum, int channel, FFTWindow window)
        {
            // This stub accepts any spectrum length, whereas Unity requires a power of two from 64
            // to 8192.
            int n = spectrum.Length, m = 2 * n;
            float[] x = new float[m];
            foreach (Voice v in live)
            {
                int end = (int)(v.time * v.clip.frequency), ch = v.clip.channels;
                for (int j = 0; j < m && channel < ch; j++)
                {
                    int s = end - m + j;
                    if (s >= 0 && s < v.clip.samples) x[j] += v.clip.data[s * ch + channel];
                }
            }
            for (int k = 0; k < n; k++)
            {
                double re = 0, im = 0;
                for (int j = 0; j < m; j++)
                {
                    double a = 2 * System.Math.PI * j * k / m;
                    re += x[j] * System.Math.Cos(a);
                    im -= x[j] * System.Math.Sin(a);
                }
                spectrum[k] = (float)(System.Math.Sqrt(re * re + im * im) / m);
            }
        }

        // Engine hook, after Update each frame: playing voices advance by dt*pitch and stop at their clip's end.
        internal static void EngineStep(float dt)
        {
            foreach (AudioSource s in Engine.AllLive<AudioSource>())
            {
                for (int i = s.live.Count - 1; i >= 0; i--)
                {
                    Voice v = s.voices[i];
                    v.time += dt * s.pitch;
                    if (v.main && s.loop) v.time %= v.clip.length;
                    if (v.time >= v.clip.length || v.time < 0) s.voices.RemoveAt(i);
                    else s.voices[i] = v;
                }
            }
        }
    }
}
