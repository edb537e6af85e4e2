/*
 * Turns the audio from this object's AudioSource into haptic pulses on the listed hands. Each
 * frame it takes the lowest spectrum bin, smooths it, and sends a pulse to every hand that has a
 * controller while the smoothed value is at or above deadZone.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ViveHapticBySound : MonoBehaviour
{
    public Valve.VR.InteractionSystem.Hand[] viveHands;

    private AudioSource mySource;
    private float smootedValue;

    [Range(100, 2000)]
    public ushort hapticForce = 2000;
    [Range(0,0.2f)]
    public float hapticSmooth = 0.04f;
    [Range(0, 1)]
    public float deadZone = 0.4f;

    private float delta;

    public void Awake()
    {
        mySource = GetComponent<AudioSource>();
    }

    public void Update()
    {
        // 64 is the smallest spectrum size Unity accepts. Only bin 0, the lowest frequencies, is
        // used.
        float[] samples = new float[64];
        mySource.GetSpectrumData(samples, 0, FFTWindow.Rectangular);
        // delta holds SmoothDamp's velocity between frames; hapticSmooth is its smoothing time.
        this.smootedValue = Mathf.SmoothDamp(this.smootedValue, samples[0], ref this.delta, hapticSmooth);


        for (int i = 0; i < viveHands.Length; i++)
        {
            if (viveHands[i].controller != null && this.smootedValue >= deadZone)
            {
                // Pulse strength is the smoothed value scaled by hapticForce: 0.5 × 2000 gives
                // 1000.
                viveHands[i].controller.TriggerHapticPulse((ushort)(this.smootedValue * hapticForce), Valve.VR.EVRButtonId.k_EButton_Axis0);
            }
        }
    }
}
